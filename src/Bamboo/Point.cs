/*
 * Mutable 2D and 3D point classes with exact, value-based == and !=, raw byte serialization, and
 * implicit conversions to each other. Subtracting two points gives a VECTOR2D/VECTOR3D, and adding
 * a vector moves a point.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Bamboo
{
    /// <summary>
    /// 二维点
    /// </summary>
    public class Point2D
    {
        public double X, Y;
        public Point2D()
        { }
        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }
        /// <summary>
        /// Z is ignored, so the point is flat.
        /// </summary>
        public Point2D(double x, double y, double z) : this(x, y)
        { }
        /// <summary>
        /// 8 bytes of X then 8 of Y in BitConverter's machine byte order, 16 bytes in all.
        /// </summary>
        public byte[] Bytes
        {
            get
            {
                List<byte> bytes = new List<byte>();
                bytes.AddRange(BitConverter.GetBytes(X));
                bytes.AddRange(BitConverter.GetBytes(Y));
                return bytes.ToArray();
            }
        }
        /// <summary>
        /// Converting to 3D sets Z = 0 and converting back drops Z, so a round trip loses any Z.
        /// </summary>
        public static implicit operator Point3D(Point2D p)
        {
            return new Point3D(p.X, p.Y, 0);
        }
        public static bool operator ==(Point2D a, Point2D b)
        {
            // Two nulls are equal and null never equals a point. Equals and GetHashCode are not
            // overridden, so they stay reference-based; two points equal under == are still
            // distinct HashSet keys.
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return ReferenceEquals(a, b);
            // Exact comparison: e.g. 0.1 + 0.2 and 0.3 differ here.
            return a.X == b.X && a.Y == b.Y;
        }
        public static bool operator !=(Point2D a, Point2D b)
        {
            return !(a == b);
        }
        public static VECTOR2D operator -(Point2D a, Point2D b)
        {
            return new VECTOR2D(a.X - b.X, a.Y - b.Y);
        }
        public static Point2D operator +(Point2D a, Point2D b)
        {
            return new Point2D(a.X + b.X, a.Y + b.Y);
        }
        public static Point2D operator +(Point2D a, VECTOR2D v)
        {
            return new Point2D(a.X + v.X, a.Y + v.Y);
        }
        public static Point2D operator -(Point2D a, VECTOR2D v)
        {
            return new Point2D(a.X - v.X, a.Y - v.Y);
        }
        /// <summary>
        /// 两点距离的平方
        /// </summary>
        public static double operator &(Point2D a, Point2D b)
        {
            // Squared distance, so no square root is taken; e.g. (0,0) & (3,4) is 25, not 5.
            return (a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y);
        }
        public override string ToString()
        {
            // The invariant culture keeps "." as the decimal point so the comma separator stays
            // unambiguous, e.g. "1.5,2".
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", X, Y);
        }
    }
    /// <summary>
    /// 三维点
    /// </summary>
    public class Point3D
    {
        public double X, Y, Z;
        public Point3D()
        { }
        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
        /// <summary>
        /// X, Y then Z, 24 bytes in all.
        /// </summary>
        public byte[] Bytes
        {
            get
            {
                List<byte> bytes = new List<byte>();
                bytes.AddRange(BitConverter.GetBytes(X));
                bytes.AddRange(BitConverter.GetBytes(Y));
                bytes.AddRange(BitConverter.GetBytes(Z));
                return bytes.ToArray();
            }
        }
        public static implicit operator Point2D(Point3D p)
        {
            return new Point2D(p.X, p.Y);
        }
        public static bool operator ==(Point3D a, Point3D b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return ReferenceEquals(a, b);
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }
        public static bool operator !=(Point3D a, Point3D b)
        {
            return !(a == b);
        }
        public static VECTOR3D operator -(Point3D a, Point3D b)
        {
            return new VECTOR3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }
        public static Point3D operator +(Point3D a, VECTOR3D v)
        {
            return new Point3D(a.X + v.X, a.Y + v.Y, a.Z + v.Z);
        }
        public static Point3D operator -(Point3D a, VECTOR3D v)
        {
            return new Point3D(a.X - v.X, a.Y - v.Y, a.Z - v.Z);
        }
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);
        }
    }
}
