/*
 * Writes five entity kinds and a camera one after another through a single EFile over a memory
 * stream, then reads them back in the same order into fresh objects. Entities are compared by
 * their ToString text and the camera by its GetArray matrix. The last check shows that the reads
 * use up exactly the bytes that were written.
 */
using System;
using System.IO;
using Autumn;
using Bamboo;
using OpenGLV;
using Xunit;

namespace Cherry.Tests
{
    public class FileTests
    {
        [Fact]
        public void EntitiesAndCameraReadBackAsWritten()
        {
            Entity[] written =
            {
                new DBLine(1, 2, 3, 4) { Color = new Color3ub(255, 0, 0), Layer = "图层 1" },
                new Circle(new Point2D(5, 6), 7) { Color = new Color3ub(0, 255, 0), Layer = "c" },
                new Arc() { Center = new Point2D(1, 1), Radius = 9, StartAngle = 1, EndAngle = 2, Color = new Color3ub(1, 2, 3), Layer = "a" },
                new Polyline(0, 0, 10, 0, 10, 10) { Closed = true, Width = 2.5, Color = new Color3ub(4, 5, 6), Layer = "p" },
                new DBText("Hi 'ü'", new Point2D(3, 4), 5, 0.5, 0.8) { Color = new Color3ub(7, 8, 9), Layer = "" },
            };
            GLCamera cam = new GLCamera();
            cam.MoveView(10, 20, 30);
            cam.MouseRotate(40, 70);

            MemoryStream ms = new MemoryStream();
            EFile f = new EFile(ms);
            foreach (Entity e in written)
                e.WriteFile(f);
            cam.WriteFile(f);
            // The same EFile serves for both writing and reading, so the stream must be rewound
            // before the first read.
            ms.Position = 0;

            // The types must come in the order they were written, because each ReadFile starts
            // where the previous one stopped.
            Entity[] read = { new DBLine(), new Circle(), new Arc(), new Polyline(), new DBText("", new Point2D(), 0, 0) };
            for (int i = 0; i < read.Length; i++)
            {
                read[i].ReadFile(f);
                Assert.Equal(written[i].ToString(), read[i].ToString());
            }
            GLCamera back = new GLCamera();
            back.ReadFile(f);
            Assert.Equal(cam.GetArray(), back.GetArray());
            // A ReadFile that left bytes unread, or read past its own record, would leave the
            // position away from the end and fail here.
            Assert.Equal(ms.Length, ms.Position);
        }
    }
}
