/*
 * Value-type 2D and 3D vectors used for point differences. & is the cross product in both: a
 * scalar in 2D and a vector in 3D. * between two VECTOR3D values is the dot product.
 */
using System;

namespace Bamboo
{
    /// <summary>
    /// 二维向量
    /// </summary>
    public struct VECTOR2D
    {
        public double X, Y;
        public VECTOR2D(double x, double y)
        {
            X = x;
            Y = y;
        }
        public double Length
        {
            get { return Math.Sqrt(X * X + Y * Y); }
        }
        public VECTOR2D Normal
        {
            // Scales by 1/Length; a zero vector gives NaN components because double division by
            // zero does not throw.
            get { return this * (1 / Length); }
        }
        /// <summary>
        /// Reads the vector as a point measured from the origin.
        /// </summary>
        public Point2D Point
        {
            get { return new Point2D(X, Y); }
        }
        public static VECTOR2D operator *(VECTOR2D v, double d)
        {
            return new VECTOR2D(v.X * d, v.Y * d);
        }
        public static VECTOR2D operator +(VECTOR2D a, VECTOR2D b)
        {
            return new VECTOR2D(a.X + b.X, a.Y + b.Y);
        }
        public static VECTOR2D operator -(VECTOR2D a, VECTOR2D b)
        {
            return new VECTOR2D(a.X - b.X, a.Y - b.Y);
        }
        /// <summary>
        /// 叉积 a.X*b.Y - a.Y*b.X
        /// </summary>
        public static double operator &(VECTOR2D a, VECTOR2D b)
        {
            // Positive when b turns counter-clockwise from a; e.g. (1,0) & (0,1) = 1 and (0,1) &
            // (1,0) = -1.
            return a.X * b.Y - a.Y * b.X;
        }
    }
    /// <summary>
    /// 三维向量
    /// </summary>
    public struct VECTOR3D
    {
        public double X, Y, Z;
        public VECTOR3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
        public double Length
        {
            // this * this is the dot product with itself, so this is the Euclidean length.
            get { return Math.Sqrt(this * this); }
        }
        public VECTOR3D Normal
        {
            get { return this * (1 / Length); }
        }
        /// <summary>
        /// 两向量夹角，弧度 0..π
        /// </summary>
        public double Angle(VECTOR3D v)
        {
            double c = this * v / (Length * v.Length);
            // Clamping keeps Acos in its domain when rounding pushes c just past ±1, as can happen
            // for parallel vectors.
            return Math.Acos(Math.Max(-1, Math.Min(1, c)));
        }
        /// <summary>
        /// 绕轴 axis 按右手法则旋转 angle 弧度
        /// </summary>
        public VECTOR3D Rotate(VECTOR3D axis, double angle)
        {
            // The axis is normalized first, so only its direction matters; the k(k·v) term keeps
            // the part of this along the axis.
            VECTOR3D k = axis.Normal;
            double c = Math.Cos(angle), s = Math.Sin(angle);
            return this * c + (this & k) * s + k * ((k * this) * (1 - c));
        }
        public static VECTOR3D operator *(VECTOR3D v, double d)
        {
            return new VECTOR3D(v.X * d, v.Y * d, v.Z * d);
        }
        /// <summary>
        /// Dot product of two vectors, unlike the vector-by-scalar overload above.
        /// </summary>
        public static double operator *(VECTOR3D a, VECTOR3D b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }
        public static VECTOR3D operator +(VECTOR3D a, VECTOR3D b)
        {
            return new VECTOR3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }
        public static VECTOR3D operator -(VECTOR3D v)
        {
            return new VECTOR3D(-v.X, -v.Y, -v.Z);
        }
        /// <summary>
        /// 叉积
        /// </summary>
        public static VECTOR3D operator &(VECTOR3D a, VECTOR3D b)
        {
            // E.g. (1,0,0) & (0,1,0) = (0,0,1).
            return new VECTOR3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }
    }
}
