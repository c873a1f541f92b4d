using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Autumn;
using Bamboo;
using OpenGLV;

namespace Cherry
{
    /// <summary>
    /// 绘图与读写的公用函数。WriteData 为 true 时，DrawShow 不画图而把图元记入 DataS，供 GLDraw 打印。
    /// </summary>
    public static class ZAN
    {
        /// <summary>
        /// When true, the draw calls below append a byte record to DataS and return without any GL
        /// call; callers must set it back to false afterwards.
        /// </summary>
        public static bool WriteData = false;
        public static List<byte[]> DataS = new List<byte[]>();
        /// <summary>
        /// 选中实体的 32×32 多边形点画图案
        /// </summary>
        public static byte[] SelectionStipple = Enumerable.Range(0, 128).Select(i => (byte)((i / 4) % 2 == 0 ? 0xAA : 0x55)).ToArray();

        public static void DrawLine(double x1, double y1, double x2, double y2)
        {
            if (WriteData)
            {
                // Record tag 10, then x1, y1, x2 and y2 as 8-byte doubles at offsets 1, 9, 17 and
                // 25.
                byte[] ds = new byte[33];
                ds[0] = 10;
                Array.Copy(BitConverter.GetBytes(x1), 0, ds, 1, 8);
                Array.Copy(BitConverter.GetBytes(y1), 0, ds, 9, 8);
                Array.Copy(BitConverter.GetBytes(x2), 0, ds, 17, 8);
                Array.Copy(BitConverter.GetBytes(y2), 0, ds, 25, 8);
                DataS.Add(ds);
                return;
            }
            VGL.glBegin(VGL.GL_LINES);
            VGL.glVertex2d(x1, y1);
            VGL.glVertex2d(x2, y2);
            VGL.glEnd();
        }
        public static void DrawLineS(Color3ub c, double[] xy, double width, bool closed)
        {
            // A 4-byte colour record with tag 1 comes just before the polyline record.
            if (WriteData)
                DataS.Add(new byte[] { 1, c.R, c.G, c.B });
            else
                VGL.glColor3ub(c.R, c.G, c.B);
            List<Point2D> ps = new List<Point2D>();
            // Values are read in x, y pairs; an odd trailing value is dropped.
            for (int i = 0; i + 1 < xy.Length; i += 2)
                ps.Add(new Point2D(xy[i], xy[i + 1]));
            DrawLineS(ps, width, closed);
        }
        /// <summary>
        /// 折线；宽度大于0时以该宽度（模型单位）的四边形填充每段
        /// </summary>
        public static void DrawLineS(List<Point2D> ps, double width, bool closed)
        {
            // Copied so that closing the figure never appends to the caller's list. An empty list
            // stays empty even when closed is true.
            List<Point2D> pts = new List<Point2D>(ps);
            if (closed && pts.Count > 0)
                pts.Add(pts[0]);
            if (WriteData)
            {
                // Tag 11, byte 1 left zero, width at offset 2, then 16 bytes per point from offset
                // 10. Three points, closed, become four: 10 + 64 = 74 bytes.
                byte[] ds = new byte[10 + pts.Count * 16];
                ds[0] = 11;
                Array.Copy(BitConverter.GetBytes(width), 0, ds, 2, 8);
                for (int i = 0; i < pts.Count; i++)
                {
                    Array.Copy(BitConverter.GetBytes(pts[i].X), 0, ds, 10 + i * 16, 8);
                    Array.Copy(BitConverter.GetBytes(pts[i].Y), 0, ds, 18 + i * 16, 8);
                }
                DataS.Add(ds);
                return;
            }
            if (width <= 0)
            {
                VGL.glBegin(VGL.GL_LINE_STRIP);
                foreach (Point2D p in pts)
                    VGL.glVertex2d(p.X, p.Y);
                VGL.glEnd();
                return;
            }
            VGL.glBegin(VGL.GL_QUADS);
            for (int i = 0; i + 1 < pts.Count; i++)
            {
                // Equal consecutive points are skipped, since a zero-length segment has no
                // direction to offset along.
                if (pts[i] == pts[i + 1])
                    continue;
                Line2D L = new Line2D(pts[i], pts[i + 1]);
                Line2D a = L.Offset(width / 2), b = L.Offset(-width / 2);
                // Vertices go round the strip's edge (a start, a end, b end, b start), so the quad
                // never crosses itself.
                VGL.glVertex2d(a.StartPoint.X, a.StartPoint.Y);
                VGL.glVertex2d(a.EndPoint.X, a.EndPoint.Y);
                VGL.glVertex2d(b.EndPoint.X, b.EndPoint.Y);
                VGL.glVertex2d(b.StartPoint.X, b.StartPoint.Y);
            }
            VGL.glEnd();
        }
        /// <summary>
        /// 为单引号属性转义文字
        /// </summary>
        public static string Xtxt(string s)
        {
            // A null string becomes empty. Escape also replaces the apostrophe, which would
            // otherwise end a single-quoted attribute.
            return System.Security.SecurityElement.Escape(s ?? "");
        }
        /// <summary>
        /// entmake 用的真彩色组码 420
        /// </summary>
        public static string LispColor(Color3ub c)
        {
            // Packs the colour as 0xRRGGBB: (255, 128, 0) gives 16744448.
            return "(420 . " + (c.R * 65536 + c.G * 256 + c.B) + ")";
        }
        public static void WriteColor3ub(EFile f, Color3ub c)
        {
            f.WriteByte(c.R);
            f.WriteByte(c.G);
            f.WriteByte(c.B);
        }
        public static Color3ub ReadColor3ub(EFile f)
        {
            // Arguments are evaluated left to right, so the three reads follow the R, G, B order
            // that WriteColor3ub writes.
            return new Color3ub(f.ReadByte(), f.ReadByte(), f.ReadByte());
        }
        public static void WritePoint2D(EFile f, Point2D p)
        {
            f.WriteDouble(p.X);
            f.WriteDouble(p.Y);
        }
        public static Point2D ReadPoint2D(EFile f)
        {
            // Reads run left to right, X then Y, matching WritePoint2D; ReadPoint3D relies on the
            // same order.
            return new Point2D(f.ReadDouble(), f.ReadDouble());
        }
        public static void WritePoint3D(EFile f, Point3D p)
        {
            f.WriteDouble(p.X);
            f.WriteDouble(p.Y);
            f.WriteDouble(p.Z);
        }
        public static Point3D ReadPoint3D(EFile f)
        {
            return new Point3D(f.ReadDouble(), f.ReadDouble(), f.ReadDouble());
        }
        /// <summary>
        /// 按 comparison 就地稳定排序
        /// </summary>
        public static void OrderBy<T>(List<T> list, Comparison<T> comparison)
        {
            // Enumerable.OrderBy is stable, unlike List.Sort. ToList must run before Clear,
            // because the query reads list lazily.
            List<T> sorted = list.OrderBy(e => e, Comparer<T>.Create(comparison)).ToList();
            list.Clear();
            list.AddRange(sorted);
        }
        [DllImport("User32")]
        static extern short GetAsyncKeyState(int vk);
        public static bool isKeyDown(int vk)
        {
            // The high bit of the result is set while the key is held down at the moment of the
            // call.
            return (GetAsyncKeyState(vk) & 0x8000) != 0;
        }
        /// <summary>
        /// 文字转为数值，不是数值时为0
        /// </summary>
        public static double CDbl(this string s)
        {
            double v;
            // The invariant culture makes "1.5" parse the same under any system locale. Null,
            // empty or non-numeric text gives 0.
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0;
        }
    }
}
