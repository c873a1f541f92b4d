/*
 * Checks SHX text handling: LISP entmake and XML export of entities, text widths and boxes for
 * each alignment, GDI stroke drawing, reading a hand-built big font file, and hit-testing of
 * SHXBox. The constructor loads the font files from the test output folder, and xUnit builds a new
 * instance for every test. Box rounds to six places, so tiny floating-point errors do not fail
 * comparisons written with one decimal.
 */
using System;
using System.Drawing;
using System.IO;
using Bamboo;
using Xunit;

namespace Cherry.Tests
{
    public class TextTests
    {
        public TextTests()
        {
            SHX.OpenFontFile(AppDomain.CurrentDomain.BaseDirectory);
        }
        static void Box(double x1, double y1, double x2, double y2, Box2D b)
        {
            Assert.Equal(new[] { x1, y1, x2, y2 }, new[] { Math.Round(b.X1, 6), Math.Round(b.Y1, 6), Math.Round(b.X2, 6), Math.Round(b.Y2, 6) });
        }

        [Fact]
        public void LispAndXmlExport()
        {
            Color3ub red = new Color3ub(255, 0, 0);
            string q = "a\"b";
            DBLine L = new DBLine(1, 2, 3, 4) { Color = red, Layer = q };
            // LispText shifts coordinates by (10,20), so (1,2) becomes (11,22). Red is written as
            // 255·65536 = 16711680. The layer's quote is escaped with a backslash in LISP and as
            // &quot; in XML.
            Assert.Equal("(entmake '((0 . \"LINE\")(420 . 16711680)(8 . \"a\\\"b\")(10 11 22)(11 13 24)))\r", L.LispText(10, 20, ""));
            Assert.Equal("<Cherry.DBLine SP='1,2,0' EP='3,4,0' Color='255,0,0' Layer='a&quot;b'/>", L.ToString());
            Circle C = new Circle(new Point2D(5, 6), 7) { Layer = q };
            // The circle, with no colour set, exports white as 16777215 = 0xFFFFFF, while the Arc
            // made with the parameterless constructor exports 0.
            Assert.Equal("(entmake '((0 . \"CIRCLE\")(100 . \"AcDbEntity\")(100 . \"AcDbCircle\")(420 . 16777215)(8 . \"a\\\"b\")(10 15 26 0)(40 . 7)))\r", C.LispText(10, 20, ""));
            Assert.Equal("<Cherry.Circle C='5,6' R='7' Color='255,255,255' Layer='a&quot;b'/>", C.ToString());
            Arc A = new Arc() { Center = new Point2D(0, 0), Radius = 5, StartAngle = 1, EndAngle = 2, Layer = q };
            Assert.Equal("(entmake '((0 . \"ARC\")(100 . \"AcDbEntity\")(100 . \"AcDbCircle\")(420 . 0)(8 . \"a\\\"b\")(10 10 20 0)(40 . 5)(50 . 1)(51 . 2)))\r", A.LispText(10, 20, ""));
            Polyline P = new Polyline(0, 0, 10, 0) { Closed = true, Width = 2, Layer = q };
            // Each vertex is written with group 10, followed by start and end widths 40 and 41,
            // both equal to Width. Group 90 gives the vertex count of 2, and 70 . 1 marks the
            // polyline closed.
            Assert.Equal("(entmake '((0 . \"LWPOLYLINE\")(100 . \"AcDbEntity\")(100 . \"AcDbPolyline\")(420 . 16777215)(90 . 2)" +
                "(10 10 20)(40 . 2)(41 . 2)\r(10 20 20)(40 . 2)(41 . 2)\r(70 . 1)(8 . \"a\\\"b\")))\r", P.LispText(10, 20, ""));
            Assert.Equal("<Cherry.Polyline PS='0,0,10,0' W='2' CD='True' Color='255,255,255' Layer='a&quot;b'/>", P.ToString());
            DBText T = new DBText("T'1", new Point2D(1, 2), 3, 0) { Color = red, Layer = q };
            // The apostrophe is left as is in LISP but becomes &apos; in XML.
            Assert.Equal("(entmake '((0 . \"TEXT\")(420 . 16711680)(7 . \"EvmeFen\")(8 . \"a\\\"b\")(40 . 3)(41 . 1)(1 . \"T'1\")(50 . 0)(72 . 0)(73 . 0)(10 11 22 0)(11 11 22 0)))\r", T.LispText(10, 20, ""));
            Assert.Equal("<Cherry.DBText S='T&apos;1' P='1,2' H='3' A='0' F='1' Color='255,0,0' Layer='a&quot;b'/>", T.ToString());
            // Text made only of a blank exports nothing at all.
            Assert.Equal("", new DBText(" ", new Point2D(), 3, 0).LispText(0, 0, ""));
        }

        [Fact]
        public void TextWidthsAndBoxes()
        {
            Assert.True(SHX.UniChars.ContainsKey('A') && SHX.UniChars.ContainsKey('；'));
            Assert.Equal(15.4, SHX.GetWidth("AB", 10, 1), 6);
            Assert.Equal(SHX.GetWidth("?", 10, 1), SHX.GetWidth("  ", 10, 1));
            Point3D pt = new Point3D(100, 50, 0);
            // Alignments 0, 1 and 2 place the 15.4-wide text from the point, centred on it (100 -
            // 7.7 = 92.3), or ending at it (84.6). At 90° the width runs up the y axis instead.
            Box(100, 50, 115.4, 60, SHX.DrawTextBox("AB", pt, 10, 0, 1, 0));
            Box(92.3, 50, 107.7, 60, SHX.DrawTextBox("AB", pt, 10, 0, 1, 1));
            Box(84.6, 50, 100, 60, SHX.DrawTextBox("AB", pt, 10, 0, 1, 2));
            Box(90, 50, 100, 65.4, SHX.DrawTextBox("AB", pt, 10, 90, 1, 0));
            // Along a line the text is centred on its middle; a line running right to left
            // flips the text to the other side so that it never reads upside down.
            Box(42.3, 2, 57.7, 12, SHX.DrawTextBox("AB", new Point2D(0, 0), new Point2D(100, 0), 10, 2, 1));
            Box(42.3, -12, 57.7, -2, SHX.DrawTextBox("AB", new Point2D(100, 0), new Point2D(0, 0), 10, 2, 1));
            Box(-2, 0, 0, 10, SHX.GetBox(new Point2D(5, 5), 10, 2, Math.PI / 2));
        }

        [Fact]
        public void GdiTextDrawsStrokes()
        {
            Bitmap b = new Bitmap(100, 100);
            double w;
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(Color.White);
                // The returned width of 38 sets the right edge of the area checked below, 10 + 38
                // = 48. The rows 24..51 span from 50 - 26 up to one pixel below the baseline.
                w = SHX.GDIDrawText(g, Color.Black, "AB", new PointF(10, 50), 26, 1, 0, 1);
            }
            Assert.Equal(38, w, 6);
            int ink = 0, outside = 0;
            for (int x = 0; x < 100; x++)
                for (int y = 0; y < 100; y++)
                    if (b.GetPixel(x, y).R < 128)
                    {
                        ink++;
                        if (x < 10 || x > 48 || y < 24 || y > 51)
                            outside++;
                    }
            Assert.True(ink > 40);
            Assert.Equal(0, outside);
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(Color.White);
                // The full-width comma at height 27 returns 18, and its ink is looked for in a
                // small area just right of and above the start point.
                Assert.Equal(18, SHX.GDIDrawText(g, Color.Black, "，", new PointF(10, 50), 27, 1, 0, 1), 6);
            }
            ink = 0;
            for (int x = 14; x < 21; x++)
                for (int y = 42; y < 50; y++)
                    if (b.GetPixel(x, y).R < 128)
                        ink++;
            Assert.True(ink > 3);
        }

        [Fact]
        public void BigFontIsRead()
        {
            // The folder has a fixed name, so each run overwrites the same file.
            string dir = Path.Combine(Path.GetTempPath(), "cherry-bigfont");
            Directory.CreateDirectory(dir);
            byte[] u = new byte[60];
            byte[] glyph = { 1, 8, 10, 10, 2, 0 };
            BitConverter.GetBytes((short)8).CopyTo(u, 25);   // bytes an index entry
            BitConverter.GetBytes((short)2).CopyTo(u, 27);   // entries, the first one skipped
            BitConverter.GetBytes((short)0x7E).CopyTo(u, 43);
            BitConverter.GetBytes((short)(2 + glyph.Length)).CopyTo(u, 45);
            BitConverter.GetBytes(51).CopyTo(u, 47);
            u[51] = (byte)'x';
            glyph.CopyTo(u, 53);
            File.WriteAllBytes(Path.Combine(dir, "gbcbig.shx"), u);
            SHX.OpenFontFile(dir);
            // The entry keyed 0x7E, the code of '~', is expected back with exactly the six glyph
            // bytes.
            Assert.Equal(glyph, SHX.BigChars['~']);
            Assert.Equal(6, SHX.GetWidth("~", 10, 1), 6);
        }

        [Fact]
        public void TextBoxTellsInsideFromOutside()
        {
            // "AB" at height 10 is 15.4 wide, so the box runs from 0 to 15.4 and from 0 to 10.
            // Each rejected point lies just outside one of its four sides.
            SHXBox t = new SHXBox(Color3ub.White, "AB", new Point2D(0, 0), 10);
            Assert.True(t.Selection(new Point2D(5, 5)));
            Assert.False(t.Selection(new Point2D(5, -1)));
            Assert.False(t.Selection(new Point2D(20, 5)));
            Assert.False(t.Selection(new Point2D(5, 11)));
            Assert.False(t.Selection(new Point2D(-1, 5)));
            SHXBox c = new SHXBox(Color3ub.White, "AB", new Point2D(0, 0), 10, 90, 1);
            Assert.True(c.Selection(new Point2D(-5, -5)));
            Assert.False(c.Selection(new Point2D(5, 5)));
        }
    }
}
