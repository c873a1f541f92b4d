/*
 * Runs the Drawing on a real, shown form, with a button that can take focus away from it. It
 * checks on-screen output, raw GL output of the UGL helpers, commands that block on a worker
 * thread, and in-place text editing. xUnit creates a fresh form for each test and disposes it
 * afterwards. Pump runs the message loop in 5 ms steps for at most 1000 rounds until a condition
 * holds, then asserts it, so a hang ends as a failed test instead of an endless wait. The GL reads
 * call libGL.so.1 directly.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Bamboo;
using OpenGLV;
using Xunit;

namespace Cherry.Tests
{
    /// <summary>
    /// Tests that need the Drawing on a shown form (a GL context, focus, a message loop).
    /// </summary>
    public class WindowTests : IDisposable
    {
        [DllImport("libGL.so.1")]
        static extern void glReadPixels(int x, int y, int w, int h, uint format, uint type, byte[] data);
        [DllImport("libGL.so.1")]
        static extern void glReadBuffer(uint mode);
        const uint GL_RGB = 0x1907, GL_UNSIGNED_BYTE = 0x1401, GL_BACK = 0x0405;

        Form form = new Form() { Width = 300, Height = 300 };
        Button other = new Button() { Dock = DockStyle.Top };
        TestDrawing d = new TestDrawing() { Dock = DockStyle.Fill };

        public WindowTests()
        {
            // The fill control is added before the top-docked button, so the button takes the top
            // strip and d gets the rest.
            form.Controls.Add(d);
            form.Controls.Add(other);
            form.Show();
            Pump(() => d.IsHandleCreated);
            // Lets the window be mapped and exposed before a test reads the screen.
            for (int i = 0; i < 40; i++)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }
        public void Dispose()
        {
            form.Dispose();
        }
        static void Pump(Func<bool> done)
        {
            for (int i = 0; i < 1000 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            Application.DoEvents();
            Assert.True(done());
        }
        byte[] BackPixels()
        {
            byte[] px = new byte[d.ClientSize.Width * d.ClientSize.Height * 3];
            glReadBuffer(GL_BACK);
            glReadPixels(0, 0, d.ClientSize.Width, d.ClientSize.Height, GL_RGB, GL_UNSIGNED_BYTE, px);
            return px;
        }
        bool Lit(int x, int y)
        {
            byte[] px = new byte[4];
            glReadBuffer(GL_BACK);
            glReadPixels(x, y, 1, 1, GL_RGB, GL_UNSIGNED_BYTE, px);
            // A pixel counts as lit when R is 255 and G is 0, and blue is not checked. x and y are
            // GL window coordinates, counted from the bottom-left.
            return px[0] == 255 && px[1] == 0;
        }

        [Fact]
        public void DrawingPaintsItsEntities()
        {
            d.AddEntity(new DBLine(20, 100.5, 180, 100.5));
            d.AddEntity(new DBPoint(100, 50, 20) { W = 5, Color = new Color3ub(255, 255, 255) });
            d.DPaint();
            // What the screen shows, read back from the X server.
            System.Drawing.Bitmap sc = new System.Drawing.Bitmap(d.ClientSize.Width, d.ClientSize.Height);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(sc))
                g.CopyFromScreen(d.PointToScreen(System.Drawing.Point.Empty), System.Drawing.Point.Empty, sc.Size);
            // The line at y 100.5 falls on GL row 100, and a screen row counts from the top, so
            // the row is Height - 1 - 100.
            int row = d.ClientSize.Height - 101;   // GL row 100, counted from the bottom
            for (int x = 30; x < 170; x += 10)
                Assert.Equal(System.Drawing.Color.White.ToArgb(), sc.GetPixel(x, row).ToArgb());
            // Thirty rows above the line, and at x 10 before it starts at 20, the screen must stay
            // black.
            Assert.Equal(System.Drawing.Color.Black.ToArgb(), sc.GetPixel(100, row - 30).ToArgb());
            Assert.Equal(System.Drawing.Color.Black.ToArgb(), sc.GetPixel(10, row).ToArgb());
            // The point's ring, 15 to 20 units about its own X,Y.
            row = d.ClientSize.Height - 51;
            // x 83 and 117 are 17 from the point's x of 100, inside the ring, while the centre
            // itself stays black.
            Assert.Equal(System.Drawing.Color.White.ToArgb(), sc.GetPixel(83, row).ToArgb());
            Assert.Equal(System.Drawing.Color.White.ToArgb(), sc.GetPixel(117, row).ToArgb());
            Assert.Equal(System.Drawing.Color.Black.ToArgb(), sc.GetPixel(100, row).ToArgb());
        }

        [Fact]
        public void SteelBarHelpersDraw()
        {
            Action[] draws =
            {
                () => UGL.Cylinder(new Color3ub(255, 0, 0), new Point3D(-50, 0, 0), new Point3D(50, 0, 0), 5, 5),
                () => UGL.DrawCylinderPolyline(new[] { new Point3D(-50, -50, 0), new Point3D(50, -50, 0), new Point3D(50, 50, 0) }, 4, 6),
                () => UGL.DrawGuJing(new Point3D(-40, -40, 0), new VECTOR3D(80, 0, 0), new VECTOR3D(0, 80, 0), 10, 3, 4),
                () => UGL.DrawGuJing(new[] { new Point3D(-40, 40, 0), new Point3D(-40, -40, 0), new Point3D(40, -40, 0), new Point3D(40, 40, 0), new Point3D(-40, 40, 0) }, 10, 3, 4),
                () => UGL.DrawLaGou(new Point3D(-40, 0, 0), new Point3D(40, 0, 0), new VECTOR3D(0, 0, 1), 10, 3, 4),
                () => UGL.DrawSteel(new Color3ub(255, 0, 0), new[] { new Point3D(-50, 0, 0), new Point3D(0, 50, 0), new Point3D(50, 0, 0) }, 10),
                () => UGL.DrawTorus(new Color3ub(255, 0, 0), 50, 10),
            };
            // After one DPaint, each helper is drawn on its own into a cleared buffer, moved to
            // (100,100). The result is read from the back buffer, and at least 50 red pixels are
            // required.
            d.DPaint();
            for (int k = 0; k < draws.Length; k++)
            {
                Action draw = draws[k];
                VGL.glClear(VGL.GL_COLOR_BUFFER_BIT);
                VGL.glColor3ub(255, 0, 0);
                VGL.glPushMatrix();
                VGL.glTranslated(100, 100, 0);
                draw();
                VGL.glPopMatrix();
                VGL.glFinish();
                byte[] px = BackPixels();
                int red = Enumerable.Range(0, px.Length / 3).Count(i => px[i * 3] == 255 && px[i * 3 + 1] == 0);
                Assert.True(red > 50, "red pixels: " + red);
                // The L's corner at (50,-50), moved by (100,100), is at (150,50). (147,53) lies
                // toward the inside of the corner and (154,46) toward the outside.
                if (k == 1)
                {
                    // The L's bend is rounded on the inside of its corner at (150, 50), not outside.
                    Assert.True(Lit(147, 53));
                    Assert.False(Lit(154, 46));
                }
                if (k == 2)
                    Assert.True(Lit(138, 138));   // the stirrup's corner at (140, 140) is joined
            }
        }

        [Fact]
        public void CommandsOnAWorkerThread()
        {
            DBLine L = new DBLine(10, 10, 100, 10);
            d.AddEntity(L);
            d.AddEntity(new Circle(new Point2D(150, 150), 20));
            // TypeS limits the set to DBLine, so the box from (199,199) to (0,0) takes in both
            // entities but keeps only the line.
            SelectionSets ss = new SelectionSets(d) { TypeS = new[] { typeof(DBLine) } };
            Thread t = new Thread(() => ss.SelectOnScreen());
            t.Start();
            // The clicks wait until the worker has put in the box tool and ENDCOMM holds, so they
            // reach that tool.
            Pump(() => d.Tool is Selection_ToolBoxSelect && d.ENDCOMM);
            d.Click(199, 199);
            d.Click(0, 0);
            // The worker is still waiting after the box is drawn, and only the right click below
            // ends the selection.
            Assert.True(t.IsAlive);
            d.RightClick();
            Pump(() => !t.IsAlive);
            Assert.Equal(1, ss.Count);
            Assert.Same(L, ss[0]);

            SelectionPoint sp = new SelectionPoint(d);
            t = new Thread(sp.Selection);
            t.Start();
            Pump(() => d.Tool is ToolSelePoint && d.ENDCOMM);
            // The click at (98,11) lies near the line's end (100,10), and the picked point comes
            // out exactly at that end.
            d.Click(98, 11);
            Pump(() => !t.IsAlive);
            Assert.True(sp.isSele);
            Assert.Equal("100,10", sp.pt.ToString());

            sp = new SelectionPoint(d);
            t = new Thread(sp.Selection);
            t.Start();
            Pump(() => d.Tool is ToolSelePoint && d.ENDCOMM);
            // A right click with no point picked leaves isSele false and puts back a plain
            // ToolBase.
            d.RightClick();
            Pump(() => !t.IsAlive);
            Assert.False(sp.isSele);
            Assert.IsType<ToolBase>(d.Tool);
        }

        [Fact]
        public void EditTextInPlace()
        {
            SHX.OpenFontFile(AppDomain.CurrentDomain.BaseDirectory);
            DBText T = new DBText("AB", new Point2D(50, 50), 20, 0);
            d.AddEntity(T);
            // Each pass opens the edit box by double-clicking inside the text and closes it by
            // moving focus to the button. The first pass sets "XY", and the second, which types
            // only blanks, leaves "XY" in place.
            foreach (string typed in new[] { "XY", "  " })
            {
                d.DoubleClick(52, 60);
                TextBox box = d.Controls.OfType<TextBox>().Single();
                Pump(() => box.Focused);
                box.Text = typed;
                other.Focus();
                Pump(() => box.IsDisposed);
                Assert.Empty(d.Controls.OfType<TextBox>());
                Assert.Equal("XY", T.TextString);
            }
        }
    }
}
