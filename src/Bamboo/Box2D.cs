/*
 * An axis-aligned rectangle with sorted corners. It offers overlap tests against boxes, points and
 * segments, translation, and the bounding box of a rotated copy. Every test treats the edges as
 * inside.
 */
using System;

namespace Bamboo
{
    /// <summary>
    /// 二维矩形范围，X1 ≤ X2，Y1 ≤ Y2
    /// </summary>
    public class Box2D
    {
        public double X1, Y1, X2, Y2;
        /// <summary>
        /// Leaves all four values at zero; fields assigned directly afterwards are not re-sorted.
        /// </summary>
        public Box2D()
        { }
        /// <summary>
        /// Corners are sorted whatever order they come in; e.g. (5, 1, 2, 4) gives X1=2, Y1=1,
        /// X2=5, Y2=4.
        /// </summary>
        public Box2D(double x1, double y1, double x2, double y2)
        {
            X1 = Math.Min(x1, x2);
            Y1 = Math.Min(y1, y2);
            X2 = Math.Max(x1, x2);
            Y2 = Math.Max(y1, y2);
        }
        public Box2D(Point2D p1, Point2D p2) : this(p1.X, p1.Y, p2.X, p2.Y)
        { }
        public double Width
        {
            get { return X2 - X1; }
        }
        public double Height
        {
            get { return Y2 - Y1; }
        }
        public bool Intersection(Box2D b)
        {
            // Closed-interval overlap on both axes, so boxes that only share an edge or a corner
            // count as intersecting.
            return b.X1 <= X2 && b.X2 >= X1 && b.Y1 <= Y2 && b.Y2 >= Y1;
        }
        public bool Intersection(Point2D p)
        {
            return p.X >= X1 && p.X <= X2 && p.Y >= Y1 && p.Y <= Y2;
        }
        /// <summary>
        /// 线段有任一部分在范围内（裁剪法）
        /// </summary>
        public bool Intersection(Line2D L)
        {
            // Liang–Barsky clipping: the segment is (x + t·dx, y + t·dy) for t in [0,1], and each
            // of the four edges narrows [t0, t1]. An empty interval means no part lies inside.
            double x = L.StartPoint.X, y = L.StartPoint.Y;
            double dx = L.EndPoint.X - x, dy = L.EndPoint.Y - y;
            double t0 = 0, t1 = 1;
            double[] p = { -dx, dx, -dy, dy };
            double[] q = { x - X1, X2 - x, y - Y1, Y2 - y };
            for (int i = 0; i < 4; i++)
            {
                // A zero p means the segment runs parallel to that edge; it is then wholly outside
                // if its start lies beyond the edge (q < 0). A zero-length segment reduces to a
                // point-in-box test.
                if (p[i] == 0)
                {
                    if (q[i] < 0)
                        return false;
                    continue;
                }
                double t = q[i] / p[i];
                // Negative p is where the segment enters across that edge, raising t0; positive p
                // is where it leaves, lowering t1. E.g. (-5,0)-(5,0) against (0,-1,2,1) gives t0 =
                // 0.5 and t1 = 0.7, so true.
                if (p[i] < 0)
                    t0 = Math.Max(t0, t);
                else
                    t1 = Math.Min(t1, t);
                if (t0 > t1)
                    return false;
            }
            return true;
        }
        public static Box2D operator +(Box2D b, Point2D p)
        {
            return new Box2D(b.X1 + p.X, b.Y1 + p.Y, b.X2 + p.X, b.Y2 + p.Y);
        }
        /// <summary>
        /// 绕center旋转A弧度后四角的外包矩形；pts返回旋转后的四角
        /// </summary>
        public Box2D Rotation(Point2D center, double A, ref Point2D[] pts)
        {
            // Rotates each corner about center with the 2D rotation formula and grows b from the
            // first corner; pts gets a new array. E.g. the box (0,0,2,1) turned π/2 about (0,0)
            // gives corners (0,0), (0,2), (-1,2), (-1,0) and the box (-1,0,0,2).
            double s = Math.Sin(A), c = Math.Cos(A);
            double[] xs = { X1, X2, X2, X1 }, ys = { Y1, Y1, Y2, Y2 };
            pts = new Point2D[4];
            Box2D b = null;
            for (int i = 0; i < 4; i++)
            {
                double dx = xs[i] - center.X, dy = ys[i] - center.Y;
                pts[i] = new Point2D(center.X + dx * c - dy * s, center.Y + dx * s + dy * c);
                b = b == null ? new Box2D(pts[i], pts[i])
                    : new Box2D(Math.Min(b.X1, pts[i].X), Math.Min(b.Y1, pts[i].Y),
                    Math.Max(b.X2, pts[i].X), Math.Max(b.Y2, pts[i].Y));
            }
            return b;
        }
    }
}
