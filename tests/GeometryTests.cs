/*
 * Checks the plane geometry helpers, the scan-line fill tables, polyline offset and containment,
 * segment picking and the camera matrix, each against numbers worked out by hand. Near accepts a
 * difference below 1e-6, so rounding in the floating-point results does not break the
 * exact-looking expected values. The assembly attribute turns off parallel runs for every test
 * class in the assembly, which matters because PrintTests sets static state such as ZAN.DataS and
 * the GLDraw settings.
 */
using System;
using System.Collections.Generic;
using Bamboo;
using Cherry;
using OpenGLV;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cherry.Tests
{
    public class GeometryTests
    {
        static void Near(double expected, double actual)
        {
            // The message carries both values, so a failure shows how far off the result was.
            Assert.True(Math.Abs(expected - actual) < 1e-6, expected + " != " + actual);
        }
        static void Near(Point2D expected, Point2D actual)
        {
            Near(expected.X, actual.X);
            Near(expected.Y, actual.Y);
        }

        [Fact]
        public void RLibraryGeometry()
        {
            Near(5, RLibrary.Distance(new Point2D(0, 0), new Point2D(3, 4)));
            Near(Math.PI / 2, RLibrary.IncludedAngle(new Point2D(1, 0), new Point2D(0, 0), new Point2D(0, 1)));
            // Mirroring across the x axis keeps x and negates y, so (1,3) becomes (1,-3).
            Near(new Point2D(1, -3), RLibrary.Mirror(new Point2D(1, 3), new Line2D(-10, 0, 10, 0)));
            // All three points lie 5 from (2,3), so the expected result is the centre of the
            // circle through them.
            Near(new Point2D(2, 3), RLibrary.RoundPt(new Point2D(7, 3), new Point2D(2, 8), new Point2D(-3, 3)));
            // RotationR and RotationF turn (3,1) a quarter turn about (1,1) in opposite senses.
            // The point sits 2 to the right of the centre, so one result lands 2 above it at (1,3)
            // and the other 2 below it at (1,-1).
            Near(new Point2D(1, 3), RLibrary.RotationR(new Point2D(1, 1), new Point2D(3, 1), Math.PI / 2));
            Near(new Point2D(1, -1), RLibrary.RotationF(new Point2D(1, 1), new Point2D(3, 1), Math.PI / 2));
            // The vector (2,0) is expected to come out at (0,2), which is a quarter turn
            // anticlockwise with its length kept.
            Near(new Point2D(0, 2), RLibrary.RotationV(new Point2D(2, 0), 1, 0));
            // A right-angle corner at (10,0) of a path 2 wide: the mitre runs from the inner
            // corner (9,1) to the outer one (11,-1).
            Line2D m = RLibrary.TurnAngle(new Point2D(0, 0), new Point2D(10, 0), new Point2D(10, 10), 2);
            Near(new Point2D(9, 1), m.StartPoint);
            Near(new Point2D(11, -1), m.EndPoint);
            // A straight run gives the plain perpendicular.
            m = RLibrary.TurnAngle(new Point2D(0, 0), new Point2D(10, 0), new Point2D(20, 0), 2);
            Near(new Point2D(10, 1), m.StartPoint);
            Near(new Point2D(10, -1), m.EndPoint);
        }

        [Fact]
        public void ScanLineEdgeTable()
        {
            List<Point2D> py = new List<Point2D> { new Point2D(0, 0), new Point2D(4, 2), new Point2D(0, 4) };
            List<List<EDGE>> net = new List<List<EDGE>>();
            for (int i = 0; i <= 4; i++)
                net.Add(new List<EDGE>());
            // The table has one bucket per scan line from 0 to 4, so five empty lists must exist
            // before the call fills them.
            PolygonFill.InitScanLineNewEdgeTable(net, py, 0, 4);
            // Both rising edges start at y 0 and the falling one at y 2; the horizontal-free
            // triangle has no edge filed elsewhere.
            Assert.Equal(2, net[0].Count);
            Assert.Single(net[2]);
            Assert.Empty(net[1]);
            EDGE up = net[0].Find(e => e.dx == 2);
            Near(0, up.xi);
            Assert.Equal(1, up.ymax); // the next edge falls, so the top stays at 2 - 1
            Near(0, net[0].Find(e => e.dx == 0).xi);
            Near(4, net[2][0].xi);
            Near(-2, net[2][0].dx);

            // The first update adds dx to xi for each edge: 5-3, 1+1 and 2+0 all give 2. The
            // second update gives -1, 3 and 2, which the sort puts in the order -1, 2, 3.
            List<EDGE> aet = new List<EDGE> { new EDGE(5, -3, 3), new EDGE(1, 1, 1), new EDGE(2, 0, 3) };
            PolygonFill.UpdateAndResortAet(aet);
            Assert.Equal(new[] { 2.0, 2.0, 2.0 }, aet.ConvertAll(e => e.xi));
            Assert.Equal(new[] { 3, 1, 3 }, aet.ConvertAll(e => e.ymax)); // equal keys keep their order
            PolygonFill.UpdateAndResortAet(aet);
            Assert.Equal(new[] { -1.0, 2.0, 3.0 }, aet.ConvertAll(e => e.xi));
            PolygonFill.RemoveNonActiveEdgeFromAet(aet, 3);
            Assert.Single(aet);
            Assert.Equal(1, aet[0].ymax);
        }

        [Fact]
        public void PolylineOffsetAndInside()
        {
            Polyline r = new Polyline(0, 0, 10, 0, 10, 10, 0, 10) { Closed = true };
            // Offset(1) on this anticlockwise 10 by 10 square moves each side 1 inward, so each
            // corner moves diagonally, for example (0,0) to (1,1). Offset(-2) moves outward and
            // takes (0,10) to (-2,12).
            Point2D[] shrunk = r.Offset(1);
            Near(new Point2D(1, 1), shrunk[0]);
            Near(new Point2D(9, 1), shrunk[1]);
            Near(new Point2D(9, 9), shrunk[2]);
            Near(new Point2D(1, 9), shrunk[3]);
            Near(new Point2D(-2, 12), r.Offset(-2)[3]);
            // A straight middle vertex: the neighbouring segments overlap, so the shifted start
            // point is taken.
            Polyline s = new Polyline(0, 0, 5, 0, 10, 0);
            // On the open straight run, the middle vertex (5,0) moves 1 to the left of the
            // direction of travel, to (5,1).
            Near(new Point2D(5, 1), s.Offset(1)[1]);

            // The two outside points lie on opposite sides of the square, so a test that only
            // looked one way would fail on one of them.
            Assert.True(r.isInside(new Point2D(5, 5)));
            Assert.False(r.isInside(new Point2D(15, 5)));
            Assert.False(r.isInside(new Point2D(-3, 5)));
        }

        [Fact]
        public void SegmentBoxAndNearestPoint()
        {
            DBLine L = new DBLine(0, 0, 10, 10);
            Assert.True(L.GridPick(new Box2D(10, 10, 12, 12)));   // touching the end
            Assert.True(L.GridPick(new Box2D(4, 6, 6, 8)));       // crossing, no end inside
            Assert.False(L.GridPick(new Box2D(6, 0, 8, 3)));
            // The box contains the stretch of y = x from (4,4) to (8,8), and the foot of the
            // perpendicular from (8,4) onto that line is (6,6). When the box misses the line, the
            // result is null.
            CatchPt c = L.FindNearestCatch(new Box2D(4, 4, 8, 8), new Point2D(8, 4));
            Near(new Point2D(6, 6), c.Point);
            Assert.Null(L.FindNearestCatch(new Box2D(20, 20, 21, 21), new Point2D(20, 20)));
        }

        [Fact]
        public void CameraAndVectorRotation()
        {
            GLCamera cam = new GLCamera();
            // The expected entries are cos and sin of 3°, so in this setup 30 units of mouse
            // motion turn the view 3° about Y.
            cam.MouseRotate(30, 0);
            double[] m = cam.GetArray();
            double a = 3 * Math.PI / 180;
            Near(Math.Cos(a), m[0]);
            Near(-Math.Sin(a), m[2]);
            Near(Math.Sin(a), m[8]);
            Near(1, m[5]);
            cam.MoveView(1, 2, 3);
            m = cam.GetArray();
            // The move (1,2,3) goes through the rotation: x picks up cos(a)·1 + sin(a)·3, and y is
            // untouched at 2.
            Near(Math.Cos(a) + 3 * Math.Sin(a), m[12]);
            Near(2, m[13]);
            // A 90° roll about Z, applied after the earlier rotation, is checked through entries 1
            // and 4.
            cam.RotateLookMatrixZ(90);
            m = cam.GetArray();
            Near(1, m[1]);   // the X axis now points where Y did
            Near(-Math.Cos(a), m[4]);

            // After a roll, a drag still turns about the screen's Y axis: Ry(+30)·Rz(90).
            cam = new GLCamera();
            cam.RotateLookMatrixZ(90);
            // 300 units give 30°, so the expected entries are cos 30° and sin 30° = 0.5.
            cam.MouseRotate(300, 0);
            m = cam.GetArray();
            Near(1, m[1]);
            Near(-Math.Cos(Math.PI / 6), m[4]);
            Near(0.5, m[6]);
            Near(0.5, m[8]);
        }
    }
}
