/*
 * A 4×4 matrix stored as 16 doubles in column-major order, the layout OpenGL's fixed-function
 * matrix calls use. It has named element accessors, a product, in-place translation and axis-angle
 * rotation builders. The constructor copies its input and the double[] conversion returns a clone,
 * so no caller holds the inner array.
 */
using System;

namespace Bamboo
{
    /// <summary>
    /// 4×4 矩阵，按 OpenGL 的列优先次序存放：下标 c*4+r 为第 c 列第 r 行
    /// </summary>
    public class Matrix3D
    {
        double[] m = new double[16];
        public Matrix3D(double[] v)
        {
            // Only the first 16 elements are copied; a shorter array makes Array.Copy throw
            // ArgumentException.
            Array.Copy(v, m, 16);
        }
        public static explicit operator double[](Matrix3D M)
        {
            return (double[])M.m.Clone();
        }
        public double C0R0 { get { return m[0]; } set { m[0] = value; } }
        public double C0R1 { get { return m[1]; } set { m[1] = value; } }
        public double C0R2 { get { return m[2]; } set { m[2] = value; } }
        public double C0R3 { get { return m[3]; } set { m[3] = value; } }
        public double C1R0 { get { return m[4]; } set { m[4] = value; } }
        public double C1R1 { get { return m[5]; } set { m[5] = value; } }
        public double C1R2 { get { return m[6]; } set { m[6] = value; } }
        public double C1R3 { get { return m[7]; } set { m[7] = value; } }
        public double C2R0 { get { return m[8]; } set { m[8] = value; } }
        public double C2R1 { get { return m[9]; } set { m[9] = value; } }
        public double C2R2 { get { return m[10]; } set { m[10] = value; } }
        public double C2R3 { get { return m[11]; } set { m[11] = value; } }
        public double C3R0 { get { return m[12]; } set { m[12] = value; } }
        public double C3R1 { get { return m[13]; } set { m[13] = value; } }
        public double C3R2 { get { return m[14]; } set { m[14] = value; } }
        public double C3R3 { get { return m[15]; } set { m[15] = value; } }
        public VECTOR3D VectorX
        {
            // Takes row 0 across the first three columns, not column 0; VectorY likewise takes row
            // 1.
            get { return new VECTOR3D(m[0], m[4], m[8]); }
        }
        public VECTOR3D VectorY
        {
            get { return new VECTOR3D(m[1], m[5], m[9]); }
        }
        /// <summary>
        /// 右乘一个平移，同 glTranslated
        /// </summary>
        public void Move(double x, double y, double z)
        {
            // Adds x·column0 + y·column1 + z·column2 into column 3, the same as multiplying by a
            // translation on the right. E.g. starting from identity, Move(1,2,3) sets C3R0..C3R2
            // to 1, 2, 3.
            for (int r = 0; r < 4; r++)
                m[12 + r] += m[r] * x + m[4 + r] * y + m[8 + r] * z;
        }
        public static Matrix3D operator *(Matrix3D a, Matrix3D b)
        {
            double[] v = new double[16];
            // Element (r, c) sums a's row r times b's column c, so when transforming column
            // vectors a*b applies b first.
            for (int c = 0; c < 4; c++)
                for (int r = 0; r < 4; r++)
                    for (int k = 0; k < 4; k++)
                        v[c * 4 + r] += a.m[k * 4 + r] * b.m[c * 4 + k];
            return new Matrix3D(v);
        }
        /// <summary>
        /// 绕轴 n 旋转 A 弧度，同 glRotated
        /// </summary>
        public static Matrix3D Rotate(double A, VECTOR3D n)
        {
            // The axis is normalized first, so any non-zero length works; each group of four
            // literals below is one column.
            n = n.Normal;
            double c = Math.Cos(A), s = Math.Sin(A), t = 1 - c;
            return new Matrix3D(new double[16] {
                t * n.X * n.X + c, t * n.X * n.Y + s * n.Z, t * n.X * n.Z - s * n.Y, 0,
                t * n.X * n.Y - s * n.Z, t * n.Y * n.Y + c, t * n.Y * n.Z + s * n.X, 0,
                t * n.X * n.Z + s * n.Y, t * n.Y * n.Z - s * n.X, t * n.Z * n.Z + c, 0,
                0, 0, 0, 1 });
        }
        /// <summary>
        /// E.g. RotateMatrixZ(π/2) has column 0 equal to (0,1,0,0), so it maps the x axis onto the
        /// y axis.
        /// </summary>
        public static Matrix3D RotateMatrixX(double A)
        {
            return Rotate(A, new VECTOR3D(1, 0, 0));
        }
        public static Matrix3D RotateMatrixY(double A)
        {
            return Rotate(A, new VECTOR3D(0, 1, 0));
        }
        public static Matrix3D RotateMatrixZ(double A)
        {
            return Rotate(A, new VECTOR3D(0, 0, 1));
        }
    }
}
