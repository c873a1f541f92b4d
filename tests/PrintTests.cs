/*
 * Records entity drawing into ZAN.DataS as byte records and checks some record bytes. It then
 * plays the records back through GLDraw onto a 200 by 200 bitmap and probes pixels in each colour
 * mode. The view box 0..1000 maps onto 200 pixels, so model units shrink by 5 and y flips: model y
 * 900 lands on pixel row (1000-900)/5 = 20. Recording is switched off in finally blocks so that a
 * draw that throws does not leave it on for later tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Bamboo;
using Xunit;

namespace Cherry.Tests
{
    public class PrintTests
    {
        /// <summary>
        /// Both ranges are inclusive, so the call (100,19,100,20) probes exactly two pixels.
        /// </summary>
        static bool Any(Bitmap b, int x1, int y1, int x2, int y2, Func<Color, bool> f)
        {
            for (int x = x1; x <= x2; x++)
                for (int y = y1; y <= y2; y++)
                    if (f(b.GetPixel(x, y)))
                        return true;
            return false;
        }
        static bool Is(Color c, int r, int g, int b)
        {
            return c.R == r && c.G == g && c.B == b;
        }
        static List<byte[]> Record(params Entity[] es)
        {
            // A new list is made on each call, so records from an earlier test do not mix in.
            ZAN.DataS = new List<byte[]>();
            ZAN.WriteData = true;
            try
            {
                foreach (Entity e in es)
                    e.DrawShow();
            }
            finally
            {
                ZAN.WriteData = false;
            }
            return ZAN.DataS;
        }
        static Bitmap Play(List<byte[]> data, GLDrawColorMode mode)
        {
            Bitmap b = new Bitmap(200, 200);
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(Color.White);
                GLDraw.DataS = data;
                GLDraw.ViewBox = new Box2D(0, 0, 1000, 1000);
                GLDraw.PageBox = new Rectangle(0, 0, 200, 200);
                GLDraw.ColorMode = mode;
                GLDraw.Draw(g);
            }
            return b;
        }

        [Fact]
        public void RecordedEntitiesPlayBackOntoThePage()
        {
            SHX.OpenFontFile(AppDomain.CurrentDomain.BaseDirectory);
            List<byte[]> data = Record(
                new Rectangular(new Point2D(-10, -10), new Point2D(-20, -20)) { Color = new Color3ub(0, 0, 255) },
                new DBLine(100, 900, 900, 900),
                new Polyline(100, 700, 900, 700) { Width = 20 },
                new Circle(new Point2D(500, 500), 100),
                new DBText("AB", new Point2D(100, 300), 50, 0),
                new Dimlinear(new Point2D(100, 200), new Point2D(900, 200), -100) { Color = new Color3ub(255, 0, 0) });
            // The first record carries the rectangle's colour 0,0,255 in its last three bytes,
            // even though the rectangle lies outside the view box. The double read at byte 2 of
            // record 3 equals the polyline's Width of 20.
            Assert.Equal(new byte[] { 1, 0, 0, 255 }, data[0]);
            Assert.Equal(10, data[2][0]);
            Assert.Equal(11, data[3][0]);
            Assert.Equal(20.0, BitConverter.ToDouble(data[3], 2));
            Assert.Equal(13, data[4][0]);
            Assert.Equal(12, data[5][0]);

            Bitmap b = Play(data, GLDrawColorMode.Colour);
            // Text and lines drawn with no colour set show up as 0,0,255 in Colour mode.
            Assert.True(Any(b, 100, 19, 100, 20, c => Is(c, 0, 0, 255)));         // the line, y 900
            // The polyline at model y 700 maps to row 60, and its width of 20 becomes 4 px, so
            // rows 59 and 61 are both covered.
            Assert.True(Is(b.GetPixel(100, 61), 0, 0, 255) && Is(b.GetPixel(100, 59), 0, 0, 255)); // 4 px wide
            // The circle's centre (500,500) maps to (100,100) and its radius of 100 to 20 px, so
            // its right side falls near x 120.
            Assert.True(Any(b, 118, 98, 122, 102, c => Is(c, 0, 0, 255)));        // circle's right side
            Assert.True(Any(b, 20, 130, 40, 140, c => Is(c, 0, 0, 255)));         // the text "AB"
            // The dimension line offset to model y 100 maps to row 180, at x 100/5 = 20.
            Assert.True(Is(b.GetPixel(20, 180), 255, 0, 0));                       // a dimension tick
            // Pixel (160,120) is model (800,400), where nothing is drawn.
            Assert.True(Is(b.GetPixel(160, 120), 255, 255, 255));
            Assert.True(Is(b.GetPixel(100, 100), 255, 255, 255));                  // inside the circle

            // Black mode draws every stroke black, including the red dimension, and Gray mode
            // draws every stroke 63,63,63.
            b = Play(data, GLDrawColorMode.Black);
            Assert.True(Is(b.GetPixel(20, 180), 0, 0, 0));
            Assert.True(Any(b, 100, 19, 100, 20, c => Is(c, 0, 0, 0)));
            b = Play(data, GLDrawColorMode.Gray);
            Assert.True(Is(b.GetPixel(20, 180), 63, 63, 63));
            Assert.True(Any(b, 100, 19, 100, 20, c => Is(c, 63, 63, 63)));
        }

        [Fact]
        public void TextAlongALineIsRecordedAtItsCorner()
        {
            SHX.OpenFontFile(AppDomain.CurrentDomain.BaseDirectory);
            ZAN.DataS = new List<byte[]>();
            ZAN.WriteData = true;
            try
            {
                SHX.DrawText("AB", new Point2D(0, 0), new Point2D(100, 0), 10, 2);
                // The second line runs to (100,-100), at 315°, and its middle is (50,-50).
                SHX.DrawText("AB", new Point2D(0, 0), new Point2D(100, -100), 10, 2);
            }
            finally
            {
                ZAN.WriteData = false;
            }
            // At 315° the text is not flipped: its corner lies off the line's middle as at 0°,
            // turned by -45°.
            double u = BitConverter.ToDouble(ZAN.DataS[0], 25) - 50, v = BitConverter.ToDouble(ZAN.DataS[0], 33);
            double c = Math.Cos(-Math.PI / 4), s = Math.Sin(-Math.PI / 4);
            Assert.Equal(50 + u * c - v * s, BitConverter.ToDouble(ZAN.DataS[1], 25), 6);
            Assert.Equal(-50 + u * s + v * c, BitConverter.ToDouble(ZAN.DataS[1], 33), 6);
        }

        [Fact]
        public void PointLabelIsRecordedInsideItsRing()
        {
            SHX.OpenFontFile(AppDomain.CurrentDomain.BaseDirectory);
            // The label's record is the one whose first byte is 12. Its corner must lie less than
            // 35 from the point's centre (1000,1000), which keeps it within the ring.
            List<byte[]> data = Record(new DBPoint(1000, 1000, 40) { Text = "P1", W = 5 });
            byte[] t = data.Find(d => d[0] == 12);
            Assert.NotEqual(0.0, BitConverter.ToDouble(t, 17));   // width factor
            Assert.Equal(0.0, BitConverter.ToDouble(t, 9));       // angle
            double x = BitConverter.ToDouble(t, 25) - 1000, y = BitConverter.ToDouble(t, 33) - 1000;
            Assert.True(x * x + y * y < 35 * 35);
        }
    }
}
