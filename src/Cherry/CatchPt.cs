/*
 * Snap results, each a copied point plus a kind name; the subclasses only fix the name. Also holds
 * the integer codes for Drawing's cursor.
 */
using Bamboo;

namespace Cherry
{
    /// <summary>
    /// 捕捉到的点及其种类
    /// </summary>
    public class CatchPt
    {
        public Point2D Point;
        public string Name;
        public CatchPt(Point2D pt, string name)
        {
            // Copies the coordinates so later changes to pt do not move the snap.
            Point = new Point2D(pt.X, pt.Y);
            Name = name;
        }
    }
    /// <summary>
    /// 端点
    /// </summary>
    public class CatchEndPoint : CatchPt
    {
        public CatchEndPoint(Point2D pt) : base(pt, "EndPoint")
        { }
    }
    /// <summary>
    /// 中点
    /// </summary>
    public class CatchMidpoint : CatchPt
    {
        public CatchMidpoint(Point2D pt) : base(pt, "Midpoint")
        { }
        public CatchMidpoint(double x, double y) : this(new Point2D(x, y))
        { }
    }
    /// <summary>
    /// 最近点
    /// </summary>
    public class CatchNearestPoint : CatchPt
    {
        public CatchNearestPoint(Point2D pt) : base(pt, "NearestPoint")
        { }
    }
    /// <summary>
    /// Drawing.CursorV 的取值
    /// </summary>
    public static class CursorType
    {
        /// <summary>
        /// Drawing.CursorV shows CROSS as the cross cursor, POINT as the hand, and any other value
        /// as the default cursor.
        /// </summary>
        public const int DEFAULT = 0;
        public const int POINT = 1;
        public const int CROSS = 2;
    }
}
