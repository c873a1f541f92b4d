using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Bamboo;
using Xunit;

namespace Cherry.Tests
{
    public class DrawingTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test starts with an empty
        /// drawing.
        /// </summary>
        TestDrawing d = new TestDrawing();
        static void Near(double x, double y, Point2D p)
        {
            Assert.True(Math.Abs(p.X - x) < 1e-6 && Math.Abs(p.Y - y) < 1e-6, p + " != " + x + "," + y);
        }
        static string TextOf(Entity e)
        {
            // DataS and WriteData are static. A fresh list keeps out records from earlier draws,
            // and the flag makes DrawShow record instead of calling GL.
            ZAN.DataS = new List<byte[]>();
            ZAN.WriteData = true;
            e.DrawShow();
            ZAN.WriteData = false;
            // First throws if the entity wrote no record with tag 12.
            byte[] t = ZAN.DataS.First(r => r[0] == 12);
            // The text is UTF-16 from byte 41 onward; trailing NULs are cut off.
            return System.Text.Encoding.Unicode.GetString(t, 41, t.Length - 41).TrimEnd('\0');
        }

        [Fact]
        public void DrawLines()
        {
            d.Tool = new ToolLine();
            d.Click(10, 10);
            d.Click(100, 10);
            d.Click(100, 100);
            // Each click after the first ends one line and starts the next line at the same point.
            Assert.Equal(2, d.Count);
            DBLine a = (DBLine)d.At(50, 10), b = (DBLine)d.At(100, 50);
            Near(10, 10, a.StartPoint);
            Near(100, 10, a.EndPoint);
            Near(100, 10, b.StartPoint);
            Near(100, 100, b.EndPoint);
            // The first right click ends the chain but keeps the tool; the second returns to
            // ToolBase.
            d.RightClick();
            Assert.Null(d.DrawEntity);
            Assert.IsType<ToolLine>(d.Tool);
            d.RightClick();
            Assert.IsType<ToolBase>(d.Tool);
            Assert.Equal(2, d.Count);
            // Undo takes back only the last line.
            d.Undo();
            Assert.Equal(-1, d.FindIndex(b));
            Assert.Equal(0, d.FindIndex(a));
        }

        [Fact]
        public void DrawPolylines()
        {
            d.Tool = new ToolLineS();
            d.Click(0, 0);
            d.Click(50, 0);
            d.Click(50, 50);
            d.Move(70, 70);
            // The point under the mouse at the right click is not kept.
            d.RightClick();
            Polyline p = (Polyline)d.At(25, 0);
            Assert.Equal(new[] { "0,0", "50,0", "50,50" }, p.Coordinates.Select(c => c.ToString()));
            Assert.False(p.Closed);

            d.Click(200, 0);
            d.Click(250, 0);
            d.Click(250, 50);
            d.Move(260, 60);
            // Typing c closes the polyline at once.
            d.Type("c");
            Polyline q = (Polyline)d.At(225, 0);
            Assert.Equal(3, q.Count);
            Assert.True(q.Closed);
            Assert.Same(q, d.At(225, 25));  // the closing edge

            // A single clicked point makes no polyline.
            d.Click(300, 100);
            d.Move(310, 100);
            d.RightClick();
            Assert.Equal(2, d.Count);
            d.RightClick();
            Assert.IsType<ToolBase>(d.Tool);
        }

        [Fact]
        public void DrawLinearDimensions()
        {
            SHX.OpenFontFile(AppDomain.CurrentDomain.BaseDirectory);
            d.Tool = new ToolDimlinear(true);
            d.Click(0, 0);
            d.Click(100, 20);
            // The third click sets the direction. Placed above the points, the width 100 is
            // measured; placed to their right, the height 20.
            d.Click(50, 80);
            Assert.Equal(1, d.Count);
            Assert.Equal("100", TextOf(d.At(50, 80)));
            d.Click(200, 0);
            d.Click(300, 20);
            d.Click(350, 10);
            Assert.Equal(2, d.Count);
            Assert.Equal("20", TextOf(d.At(330, 10)));

            // With no argument, the same three clicks add nothing.
            d.Tool = new ToolDimlinear();
            d.Click(0, 200);
            d.Click(100, 200);
            d.Click(50, 250);
            Assert.Equal(2, d.Count);
        }

        [Fact]
        public void SelectByClickAndBox()
        {
            DBLine inside = new DBLine(10, 10, 50, 10), across = new DBLine(40, 40, 200, 40);
            Circle c = new Circle(new Point2D(300, 200), 20);
            d.AddEntity(inside);
            d.AddEntity(across);
            d.AddEntity(c);
            d.Click(30, 10);
            Assert.Equal(new Entity[] { inside }, d.Selections);
            Assert.True(inside.isSelected);
            // A selected line shows a grip at each end.
            Assert.Equal(2, d.Pinchs.Count);
            d.Click(300, 200);                  // inside the circle, off its line: a box starts
            Assert.IsType<Rectangular>(d.DrawEntity);
            d.Click(301, 201);
            Assert.DoesNotContain(c, d.Selections);

            // Setting null clears the flag on each entity and removes the grips.
            d.Selections = null;
            Assert.False(inside.isSelected);
            Assert.Empty(d.Pinchs);
            d.Click(0, 0);
            d.Click(100, 60);                   // left to right: only what lies wholly inside
            Assert.Equal(new Entity[] { inside }, d.Selections);
            d.Selections = null;
            d.Click(100, 60);
            d.Click(0, 0);                      // right to left: also what it touches
            Assert.Equal(2, d.Selections.Count);
            Assert.Contains(across, d.Selections);

            // Setting the tool clears the selection. Only entities that pass the filter can be
            // picked, so the click on a line picks nothing.
            d.Tool = new ToolBoxSelect(e => e is Circle);
            Assert.Empty(d.Selections);
            d.Click(30, 10);
            Assert.Empty(d.Selections);
            d.Click(400, 300);
            d.Click(0, 0);
            Assert.Equal(new Entity[] { c }, d.Selections);
            d.RightClick();
            Assert.IsType<ToolBase>(d.Tool);
        }

        [Fact]
        public void EveryKindCanBePicked()
        {
            SHX.OpenFontFile(AppDomain.CurrentDomain.BaseDirectory);
            Entity[] es =
            {
                new DBLine(10, 10, 60, 10),
                new Polyline(100, 10, 150, 10, 150, 60),
                new Circle(new Point2D(250, 50), 30),
                new Arc() { Center = new Point2D(50, 150), Radius = 30, StartAngle = 0, EndAngle = Math.PI },
                new DBPoint(150, 150, 10),
                new DBText("AB", new Point2D(250, 150), 20, 0),
                new Dimlinear(new Point2D(3000, 3000), new Point2D(3100, 3000), 50),
                new Dimlinear(new Point2D(3000, 2000), new Point2D(3100, 2000), 500),
            };
            foreach (Entity e in es)
                d.AddEntity(e);
            Assert.Same(es[0], d.At(30, 11));
            Assert.Same(es[1], d.At(150, 40));
            Assert.Same(es[2], d.At(280, 50));
            Assert.Same(es[3], d.At(50, 180));
            Assert.Null(d.At(50, 120));         // below the arc's chord
            Assert.Same(es[4], d.At(150, 150));
            Assert.Same(es[5], d.At(255, 160));
            // A box lying inside the text's outline selects it under both tests.
            Assert.True(es[5].Select(new Box2D(248, 155, 252, 158)) && es[5].LBoxSelect(new Box2D(248, 155, 252, 158)));
            Assert.Same(es[6], d.At(3050, 3050));
            Assert.Same(es[7], d.At(3050, 2500));   // the dimension line, 500 off its points
            d.Click(0, 290);
            d.Click(399, 0);                    // a window round all but the dimension
            // These are the six shapes; both dimensions lie outside the window.
            Assert.Equal(6, d.Selections.Count);
            d.Selections = null;
            d.Click(70, 200);
            d.Click(40, 175);                   // a crossing box over part of the arc
            Assert.Equal(new Entity[] { es[3] }, d.Selections);
        }

        [Fact]
        public void MoveSelection()
        {
            DBLine a = new DBLine(10, 10, 50, 10), b = new DBLine(40, 100, 200, 100);
            d.AddEntity(a);
            d.AddEntity(b);
            d.Tool = new MoveTool();
            // With MoveTool, a click selects without showing grips.
            d.Click(30, 10);
            Assert.Empty(d.Pinchs);
            d.RightClick();
            Assert.Equal(CursorType.CROSS, d.CursorV);
            // Moving from base (200, 200) to (230, 210) shifts a by (30, 10).
            d.Click(200, 200);
            d.Click(230, 210);
            Near(40, 20, a.StartPoint);
            Near(80, 20, a.EndPoint);
            d.RightClick();
            d.Click(200, 200);
            d.Move(180, 195);
            // A typed distance runs along the axis nearer the mouse direction. (180, 195) is
            // mostly left of (200, 200), so a moves 5 to the left.
            d.Type("5");
            Near(35, 20, a.StartPoint);
            d.Move(200, 220);
            d.RightClick();
            d.Click(200, 200);
            d.Move(202, 230);
            // (202, 230) is mostly upward, so a moves 7 up, from y 20 to 27.
            d.Type("7");
            Near(35, 27, a.StartPoint);

            d.Selections = null;
            d.Click(0, 0);
            d.Click(100, 120);                  // left to right: b lies partly outside
            Assert.Empty(d.Selections.Where(e => e == b));
            d.Selections = null;
            d.Click(100, 120);
            d.Click(0, 0);                      // right to left: b touches
            Assert.Contains(b, d.Selections);
            d.Selections = null;
            d.RightClick();
            Assert.IsType<ToolBase>(d.Tool);
        }

        [Fact]
        public void DragGrips()
        {
            SHX.OpenFontFile(AppDomain.CurrentDomain.BaseDirectory);
            DBLine L = new DBLine(10, 10, 100, 10);
            Polyline P = new Polyline(0, 100, 100, 100, 100, 200);
            DBText T = new DBText("AB", new Point2D(200, 200), 20, 0);
            Circle C = new Circle(new Point2D(300, 50), 20);
            Arc A = new Arc() { Center = new Point2D(200, 50), Radius = 30, StartAngle = 0, EndAngle = Math.PI };
            foreach (Entity e in new Entity[] { L, P, T, C, A })
                d.AddEntity(e);

            d.Click(50, 10);
            d.Click(10, 10);                    // takes the start grip
            d.Move(20, 30);
            Near(10, 10, L.StartPoint);         // only the copy follows the mouse
            d.Click(20, 30);
            Near(20, 30, L.StartPoint);
            d.Undo();
            Near(10, 10, L.StartPoint);
            Assert.Contains(d.Pinchs, p => p.X == 10 && p.Y == 10);   // the grip went back too
            d.Redo();
            Near(20, 30, L.StartPoint);

            d.Selections = null;
            d.Click(50, 100);
            d.Click(100, 100);
            d.Click(140, 103);                  // within ALIGNMENT of its neighbour's y
            // Only y is snapped, to 100.
            Near(140, 100, P[1]);

            d.Selections = null;
            d.Click(210, 205);
            d.Click(200, 200);
            d.Click(220, 210);
            Near(220, 210, T.Position);

            d.Selections = null;
            d.Click(320, 50);
            d.Click(320, 50);                   // the right grip
            d.Click(330, 50);
            // The radius becomes the distance from the centre (300, 50) to (330, 50).
            Assert.Equal(30, C.Radius);
            d.Selections = null;
            d.Click(300, 80);
            d.Click(300, 50);                   // the centre grip
            d.Click(310, 60);
            Near(310, 60, C.Center);

            d.Selections = null;
            d.Click(200, 80);
            d.Click(230, 50);                   // the start point grip
            d.Click(200, 130);
            // (200, 130) lies straight above the centre (200, 50), so the start angle becomes π/2.
            Assert.Equal(Math.PI / 2, A.StartAngle, 6);
        }

        [Fact]
        public void ObjectSnap()
        {
            d.AddEntity(new DBLine(0, 0, 100, 100));
            d.AddEntity(new DBLine(0, 40, 80, 0));
            d.AddEntity(new DBLine(200, 0, 208, 0));
            d.Move(203, 1);
            // The endpoint wins over the nearest point on the same line.
            Assert.IsType<CatchEndPoint>(d.FindPoint());
            Near(200, 0, d.FindMousePoint);
            d.Move(28, 25);
            d.FindPoint();
            // This is where y = x meets y = 40 - x/2.
            Near(80.0 / 3, 80.0 / 3, d.FindMousePoint);
            d.Move(70, 72);
            Assert.IsType<CatchNearestPoint>(d.FindPoint());
            // This is the foot of the perpendicular from (70, 72) to y = x.
            Near(71, 71, d.FindMousePoint);
            d.Move(70, 84);
            // Nothing is near enough, so the mouse point stays as it is.
            Assert.Null(d.FindPoint());
            Near(70, 84, d.FindMousePoint);

            d.Tool = new ToolLine();
            d.Click(2, 1);
            d.Click(150, 150);
            DBLine L = (DBLine)d.At(150, 150);
            // The first click at (2, 1) snapped to the endpoint (0, 0).
            Near(0, 0, L.StartPoint);
        }

        [Fact]
        public void UndoAndRedo()
        {
            DBLine L = new DBLine(0, 0, 10, 10);
            d.AddEntity(L);
            // A property change made outside Record_Begin is undone on its own; the default colour
            // is white.
            L.Color = new Color3ub(255, 0, 0);
            d.Undo();
            Assert.Equal("255,255,255", L.Color.ToString());
            d.Redo();
            Assert.Equal("255,0,0", L.Color.ToString());
            // Both changes between Record_Begin and Record_End undo as one step.
            d.Record_Begin();
            L.EndPoint = new Point3D(20, 20, 0);
            L.Layer = "x";
            d.Record_End();
            d.Undo();
            Near(10, 10, L.EndPoint);
            Assert.Equal("", L.Layer);
            d.Undo();
            Assert.Equal("255,255,255", L.Color.ToString());
            d.Redo();
            d.Record_Begin();
            d.AddEntity(new Circle(new Point2D(50, 50), 5));
            d.Record_End();
            d.Redo();                           // the new step cleared what could be redone
            Near(10, 10, L.EndPoint);
            Assert.Equal(2, d.Count);
            d.Undo();
            Assert.Equal(1, d.Count);
        }

        [Fact]
        public void ZoomAboutTheCursor()
        {
            d.Move(100, 50);
            System.Drawing.Point before = d.ModelToFormPoint(new Point2D(100, 50));
            // One wheel step up gives 0.8 and keeps the model point under the cursor fixed. 20
            // model units then span 25 pixels, 20 / 0.8.
            d.Wheel(100, 50, 120);
            Assert.Equal(0.8, d.ZoomNum, 6);
            Assert.Equal(before, d.ModelToFormPoint(new Point2D(100, 50)));
            Assert.Equal(new System.Drawing.Point(before.X + 25, before.Y), d.ModelToFormPoint(new Point2D(120, 50)));
            // The opposite wheel step returns the zoom to 1.
            d.Wheel(100, 50, -120);
            Assert.Equal(1, d.ZoomNum, 6);
            // The box's left edge sits at the lower-left x of the given box. Its top sits 30
            // pixels above that point, with 30 passed as the second argument.
            TextBox t = d.CreateTextBox(new Box2D(100, 50, 200, 80), 30, "x", false);
            Assert.Equal(before.X, t.Left);
            Assert.Equal(before.Y - 30, t.Top);
            Assert.Same(d, t.Parent);
        }
    }
}
