/*
 * A segment held as two Point2D references, with length, direction angle, nearest point,
 * intersection, side test and parallel offset. Most methods work through the Vector difference and
 * the VECTOR2D & cross product.
 */
using System;

namespace Bamboo
{
    /// <summary>
    /// 二维线段
    /// </summary>
    public class Line2D
    {
        public Point2D StartPoint, EndPoint;
        /// <summary>
        /// Stores the given points, not copies, so later changes to them move this segment.
        /// </summary>
        public Line2D(Point2D sp, Point2D ep)
        {
            StartPoint = sp;
            EndPoint = ep;
        }
        public Line2D(double x1, double y1, double x2, double y2)
            : this(new Point2D(x1, y1), new Point2D(x2, y2))
        { }
        public VECTOR2D Vector
        {
            get { return EndPoint - StartPoint; }
        }
        public double Length
        {
            get { return Vector.Length; }
        }
        public Point2D MidPoint
        {
            get { return new Point2D((StartPoint.X + EndPoint.X) / 2, (StartPoint.Y + EndPoint.Y) / 2); }
        }
        /// <summary>
        /// 方向角，弧度 [0, 2π)
        /// </summary>
        public double Angle
        {
            get
            {
                double a = Math.Atan2(EndPoint.Y - StartPoint.Y, EndPoint.X - StartPoint.X);
                // Atan2 returns (-π, π]; adding 2π maps negatives into [0, 2π), e.g. a segment
                // pointing straight down gives 3π/2.
                return a < 0 ? a + 2 * Math.PI : a;
            }
        }
        /// <summary>
        /// 线段上离p最近的点
        /// </summary>
        public Point2D NearestPt(Point2D p)
        {
            VECTOR2D v = Vector;
            double l2 = v.X * v.X + v.Y * v.Y;
            // A zero-length segment returns a copy of its start, which also avoids dividing by
            // zero.
            if (l2 == 0)
                return new Point2D(StartPoint.X, StartPoint.Y);
            // t is p's projection measured in segment lengths, and clamping to [0,1] snaps to an
            // end. E.g. for (0,0)-(10,0) and p = (15,3), t = 1.5 is clamped to 1, giving (10,0).
            double t = ((p.X - StartPoint.X) * v.X + (p.Y - StartPoint.Y) * v.Y) / l2;
            t = Math.Max(0, Math.Min(1, t));
            return StartPoint + v * t;
        }
        /// <summary>
        /// 两条直线（无限长）的交点
        /// </summary>
        public Point2D IntersectPt(Line2D L)
        {
            VECTOR2D v1 = Vector, v2 = L.Vector;
            // Solves StartPoint + v1·t on L's line with cross products; parallel lines make the
            // divisor zero. Drawing.FindPoint calls this only after Intersect returned 2.
            double t = ((L.StartPoint - StartPoint) & v2) / (v1 & v2);
            return StartPoint + v1 * t;
        }
        /// <summary>
        /// 0 不相交，1 共线且重叠，2 交于一点（端点相接也算）
        /// </summary>
        public int Intersect(Line2D L)
        {
            VECTOR2D v1 = Vector, v2 = L.Vector, w = L.StartPoint - StartPoint;
            double cross = v1 & v2;
            // The parallel test is relative to both lengths, so it does not depend on drawing
            // scale.
            if (Math.Abs(cross) <= 1e-12 * v1.Length * v2.Length)
            {
                if (Math.Abs(v1 & w) > 1e-9 * v1.Length)
                    return 0;
                double l2 = v1.X * v1.X + v1.Y * v1.Y;
                // t0 and t1 place L's endpoints along this segment (0 = StartPoint, 1 = EndPoint);
                // they overlap when [min, max] meets [0, 1].
                double t0 = (w.X * v1.X + w.Y * v1.Y) / l2;
                double t1 = t0 + (v2.X * v1.X + v2.Y * v1.Y) / l2;
                return (Math.Max(t0, t1) >= 0 && Math.Min(t0, t1) <= 1) ? 1 : 0;
            }
            // t and u are the crossing's parameters on this segment and on L, and the tolerance
            // admits crossings exactly at an end. E.g. (0,0)-(1,0) and (1,0)-(1,1) give t = 1 and
            // u = 0, so the result is 2.
            double t = (w & v2) / cross, u = (w & v1) / cross;
            const double e = 1e-12;
            return (t >= -e && t <= 1 + e && u >= -e && u <= 1 + e) ? 2 : 0;
        }
        /// <summary>
        /// 点在直线的哪一侧：左 1，线上 0，右 -1
        /// </summary>
        public int Position(Point2D p)
        {
            double s = Vector & (p - StartPoint);
            // s equals Length times p's distance from the line, so this accepts points within 1e-9
            // model units.
            if (Math.Abs(s) <= 1e-9 * Length)
                return 0;
            return s > 0 ? 1 : -1;
        }
        /// <summary>
        /// 平移u，正值向方向的左侧
        /// </summary>
        public Line2D Offset(double u)
        {
            // (-Y, X) is the direction turned 90° left; e.g. (0,0)-(10,0) offset by 2 becomes
            // (0,2)-(10,2).
            VECTOR2D n = new VECTOR2D(-Vector.Y, Vector.X).Normal * u;
            return new Line2D(StartPoint + n, EndPoint + n);
        }
    }
}
