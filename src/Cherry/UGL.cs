/*
 * Draws rebar-like solids in OpenGL as chains of gluCylinder tubes. The hook builders (both
 * DrawGuJing overloads and DrawLaGou) compute extended end points and angled hook legs, then pass
 * one point list to DrawCylinderPolyline. That method rounds each corner into ten short tubes and
 * draws the straight parts through DrawCylinder and the private Cylinder. Cylinder and
 * DrawCylinder wrap the drawing in glPushMatrix/glPopMatrix because the inner routine translates
 * and rotates the current matrix. All tubes share one static quadric and take their slice count
 * from SLICES, while DrawTorus builds its ring from quad strips instead.
 */
using System.Collections.Generic;
using System;
using Bamboo;
using OpenGLV;
using System.Windows.Forms;
namespace Cherry
{
    public static class UGL
    {
        /// <summary>
        /// 分隔
        /// </summary>
        public static int SLICES = 2;
        /// <summary>
        /// 堆叉
        /// </summary>
        public static int STACKS = 50;
        /// <summary>
        /// 用于画柱体
        /// </summary>
        static IntPtr Quadric = VGLU.gluNewQuadric();
        /// <summary>
        /// 画柱体，由开始坐标结束坐标，开始半径，结束半径，柱平面分割，柱高分割
        /// </summary>
        /// <param name="sp">柱体一段坐标</param>
        /// <param name="ep">柱体另一端坐标</param>
        /// <param name="sr">柱体一段的半径</param>
        /// <param name="er">柱体另一端的半径</param>
        /// <param name="slices">柱圆周分割数</param>
        /// <param name="stacks">柱高分割数</param>
        static void Cylinder(Point3D sp, Point3D ep, double sr, double er, int slices, int stacks)
        {
            // A length of zero or less returns before any transform is applied; the callers still
            // pop the matrix they pushed.
            VECTOR3D V = ep - sp;
            double L = V.Length;
            if (L <= 0)
            {
                return;
            }
            // gluCylinder builds along +Z from the origin, so the matrix is turned to carry Z onto
            // V. The rotation axis is the & product of V and Z, and the angle between them goes
            // through ZhangLin.ToDu because glRotated takes degrees.
            VECTOR3D Z = new VECTOR3D(0, 0, 1);
            VECTOR3D N = V & Z;
            double A = ZhangLin.ToDu(V.Angle(Z));
            VGL.glTranslated(sp.X, sp.Y, sp.Z);
            VGL.glRotated(-A, N.X, N.Y, N.Z);
            // Radius sr at sp and radius er at distance L along the axis, which is ep.
            VGLU.gluCylinder(Quadric, sr, er, L, slices, stacks);
        }
        /// <summary>
        /// 绘制柱体
        /// </summary>
        /// <param name="Color">柱体颜色</param>
        /// <param name="sp">柱体一段坐标</param>
        /// <param name="ep">柱体另一段坐标</param>
        /// <param name="sr">柱体一段半径</param>
        /// <param name="er">柱体另一段半径</param>
        public static void Cylinder(Color3ub Color, Point3D sp, Point3D ep, double sr, double er)
        {
            // The colour is set before the push; DrawCylinder is the same code without this call
            // and draws in whatever colour is current.
            VGL.glColor3ub(Color.R, Color.G, Color.B);
            VGL.glPushMatrix();
            // If both end radii are 0 or less, nothing is drawn; the pop keeps the push balanced.
            double R = ZhangLin.Max(sr, er);
            if (R <= 0)
            {
                VGL.glPopMatrix();
                return;
            }
            // The slice count is ZhangLin.Girth(R) divided by SLICES and truncated, so it grows
            // with the radius; the height is always one stack.
            int C = (int)(ZhangLin.Girth(R) / SLICES);
            Cylinder(sp, ep, sr, er, C, 1);
            VGL.glPopMatrix();
        }
        /// <summary>
        /// 绘制柱体
        /// </summary>
        /// <param name="sp">柱体一段坐标</param>
        /// <param name="ep">柱体另一段坐标</param>
        /// <param name="sr">柱体一段半径</param>
        /// <param name="er">柱体另一段半径</param>
        public static void DrawCylinder(Point3D sp, Point3D ep, double sr, double er)
        {
            VGL.glPushMatrix();
            double R = ZhangLin.Max(sr, er);
            if (R <= 0)
            {
                VGL.glPopMatrix();
                return;
            }
            int C = (int)(ZhangLin.Girth(R) / SLICES);
            Cylinder(sp, ep, sr, er, C, 1);
            VGL.glPopMatrix();
        }
        /// <summary>
        /// 画折线形直径相等的钢筋
        /// </summary>
        /// <param name="ps">折线点</param>
        /// <param name="r">半径</param>
        /// <param name="chamfer">螺纹间距</param>
        public static void DrawCylinderPolyline(IList<Point3D> ps, double r, double chamfer)
        {
            // Needs at least two points. n0 is the unit direction from each vertex back toward the
            // previous point, and n1 the direction toward the next one.
            Point3D sp = ps[0];
            VECTOR3D v0 = ps[0] - ps[1];
            VECTOR3D n0 = v0.Normal;
            VECTOR3D n1, n2, n, nr;
            Point3D p1, p2, pc;
            // l = r + chamfer sets the corner radius used for every bend.
            double a, l = r + chamfer;
            double length;
            for (int i = 1; i < ps.Count - 1; i++)
            {
                VECTOR3D v1 = ps[i + 1] - ps[i];
                n1 = v1.Normal;
                a = n1.Angle(n0);
                // Angles between 0.02 and 3.14 radians get a rounded corner. Vertices that run
                // nearly straight through (close to π) or fold nearly back (close to 0) are drawn
                // as a sharp joint instead.
                if (a > 0.02 && a < 3.14)
                {
                    a *= 0.5;
                    // Tangent distance for a corner of radius l. For a right angle, a is π/2,
                    // halved to π/4, and its tan is 1, so both tangent points lie l from the
                    // vertex.
                    length = l / Math.Tan(a);
                    p1 = ps[i] + n0 * length;
                    p2 = ps[i] + n1 * length;
                    DrawCylinder(sp, p1, r, r);
                    sp = p2;
                    // n is the normal of the corner's plane; n2 is n0 turned a quarter turn about
                    // n, and the arc centre pc lies l from the incoming tangent point along -n2.
                    n = n0 & n1;
                    n2 = n0.Rotate(n, Math.PI * 0.5);
                    pc = p1 - n2 * l;
                    p1 += n2 * r;
                    // The arc sweeps the turning angle, π minus the corner angle, in 10 equal
                    // steps; in the right-angle example each step is 9°.
                    a = Math.PI - a * 2;
                    int c = 10;
                    a /= c;
                    for (int j = 0; j < c; j++)
                    {
                        n2 = n2.Rotate(n, a);
                        p2 = pc + n2 * (l + r);
                        VECTOR3D vs = p1 - p2;
                        // Each chord is shifted sideways by r, perpendicular to the chord within
                        // the corner's plane, before it is drawn.
                        nr = vs.Rotate(n, Math.PI * 0.5).Normal * r;
                        DrawCylinder(p1 - nr, p2 - nr, r, r);
                        p1 = p2;
                    }
                }
                else
                {
                    DrawCylinder(sp, ps[i], r, r);
                    sp = ps[i];
                }
                // The next vertex measures its corner against the reverse of this segment's
                // direction.
                n0 = -n1;
            }
            // Last straight run, from the last tangent point or vertex to the final point; with
            // only two points this is the whole bar.
            DrawCylinder(sp, ps[ps.Count - 1], r, r);
        }
        /// <summary>
        /// pt1点为箍筋的起点，为平面上一点；pt2点为第二个点，为平面上一点；
        /// wn 表示垂直于pt1.pt2所在平面的法向量
        /// hn表示一个向量，指向pt2
        /// wg表示螺纹间的距离；
        /// r表示半径；chamfer表示螺纹大小
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="wn"></param>
        /// <param name="hn"></param>
        /// <param name="wg"></param>
        /// <param name="r"></param>
        /// <param name="chamfer"></param>
        public static void DrawGuJing(Point3D pt, VECTOR3D wn, VECTOR3D hn, int wg, double r, double chamfer)
        {
            // Closed hoop over the rectangle spanned by wn and hn at pt. Both ends run past corner
            // pt by l and turn into legs of length l + wg, rotated 45° in opposite directions
            // about the plane normal n.
            VECTOR3D n = wn & hn, tn0, tn1;
            n = n.Normal;
            double l = (r + chamfer) * 1.475;
            tn0 = hn.Normal;
            Point3D pl1 = pt - tn0 * l;
            tn0 = tn0.Rotate(n, Math.PI * 0.25) * (l + wg);
            Point3D pl2 = pl1 + tn0;
            tn0 = wn.Normal;
            Point3D pr1 = pt - tn0 * l;
            tn0 = tn0.Rotate(n, Math.PI * -0.25) * (l + wg);
            Point3D pr2 = pr1 + tn0;
            // The two ends are pushed apart by r along +n and -n, so the overlapping legs lie side
            // by side.
            l = r;
            n = n * l;
            pl1 -= n;
            pl2 -= n;
            pr1 += n;
            pr2 += n;
            // Path order: hook leg, start end, the corners pt+hn, pt+wn+hn and pt+wn, then the
            // other end and its leg; pt itself is not a vertex.
            Point3D[] ps = new Point3D[] { pl2, pl1, pt + hn, pt + wn + hn, pt + wn, pr1, pr2 };
            DrawCylinderPolyline(ps, r, chamfer);
        }
        /// <summary>
        /// 绘制箍筋多边形
        /// ps[0]，和ps[1]表示箍筋的第一边，其他一次类推
        /// wg表示螺纹间的距离；
        /// r表示半径；chamfer表示螺纹大小
        /// </summary>
        /// <param name="ps">点集合</param>
        /// <param name="wg"></param>
        /// <param name="r"></param>
        /// <param name="chamfer"></param>
        public static void DrawGuJing(IList<Point3D> ps, int wg, double r, double chamfer)
        {
            // Needs at least three points. n is the plane normal from the first two sides, and d
            // is -1 or 1 from the sign of (n & v1)·v0; it picks which way the start leg turns by
            // 135°.
            VECTOR3D v0 = ps[0] - ps[1];
            VECTOR3D v1 = ps[2] - ps[1];
            VECTOR3D n = v0 & v1;
            n = n.Normal;
            int d = (n & v1) * v0 > 0 ? -1 : 1;
            double l = (r + chamfer) * 1.475;
            VECTOR3D tn = v0.Normal;
            Point3D pl1 = ps[0] + tn * l;
            tn = tn.Rotate(n, Math.PI * -0.75 * d) * (l + wg);
            Point3D pl2 = pl1 + tn;
            // The last corner is handled the same way, with m as its normal and the opposite sign
            // choice for d.
            v0 = ps[ps.Count - 1] - ps[ps.Count - 2];
            v1 = ps[ps.Count - 3] - ps[ps.Count - 2];
            VECTOR3D m = (v0 & v1).Normal;
            d = (m & v1) * v0 > 0 ? 1 : -1;
            tn = v0.Normal;
            Point3D pr1 = ps[ps.Count - 1] + tn * l;
            tn = tn.Rotate(m, Math.PI * 0.75 * d) * (l + wg);
            Point3D pr2 = pr1 + tn;
            // The start end shifts by r along n and the other end by r along m, so the two ends do
            // not end up in the same place.
            n *= r;
            m *= r;
            pl1 += n;
            pl2 += n;
            pr1 += m;
            pr2 += m;
            // The output has two more points than the input. The first and last input points are
            // replaced by ends pushed l past them, with a hook leg before and after: four input
            // points give pl2, pl1, ps[1], ps[2], pr1, pr2.
            Point3D[] ps1 = new Point3D[ps.Count + 2];
            ps1[0] = pl2;
            ps1[1] = pl1;
            for (int i = 1; i < ps.Count - 1; i++)
            {
                ps1[i + 1] = ps[i];
            }
            ps1[ps.Count] = pr1;
            ps1[ps.Count + 1] = pr2;
            DrawCylinderPolyline(ps1, r, chamfer);
        }
        /// <summary>
        /// 拉勾钢筋
        /// </summary>
        /// <param name="spt"></param>
        /// <param name="ept"></param>
        /// <param name="n"></param>
        /// <param name="wg"></param>
        /// <param name="r"></param>
        /// <param name="chamfer"></param>
        public static void DrawLaGou(Point3D spt, Point3D ept, VECTOR3D n, int wg, double r, double chamfer)
        {
            // Straight bar from spt to ept, with each end extended by l along the bar. Each end
            // then finishes in a leg of length l + wg, turned 45° at the start and 135° at the end
            // about n.
            VECTOR3D vn = ept - spt;
            VECTOR3D tn;
            vn = vn.Normal;
            n = n.Normal;
            double l = (r + chamfer) * 1.475;
            Point3D pt1 = spt - vn * l;
            tn = vn.Rotate(n, Math.PI * 0.25) * (l + wg);
            Point3D pt2 = pt1 + tn;
            Point3D pt3 = ept + vn * l;
            tn = vn.Rotate(n, Math.PI * 0.75) * (l + wg);
            Point3D pt4 = pt3 + tn;
            Point3D[] ps = new Point3D[] { pt2, pt1, pt3, pt4 };
            DrawCylinderPolyline(ps, r, chamfer);
        }
        /// <summary>
        ///  绘制钢筋集合
        /// </summary>
        /// <param name="Color">颜色</param>
        /// <param name="ps">点集合，表示直径为r的钢筋</param>
        /// <param name="r">半径</param>
        public static void DrawSteel(Color3ub Color, Point3D[] ps, double r)
        {
            if ((ps == null) || (ps.Length < 2))
            {
                return;
            }
            // The r argument is halved before being used as the tube radius.
            r /= 2;
            // Two points draw one tube; otherwise each consecutive pair becomes its own tube in
            // the given colour.
            if (ps.Length == 2)
            {
                Cylinder(Color, ps[0], ps[1], r, r);
                return;
            }
            Point3D p = ps[0];
            for (int i = 0; i < ps.Length - 1; i++)
            {
                Cylinder(Color, p, ps[i + 1], r, r);
                p = ps[i + 1];
            }
        }
        /// <summary>
        /// 画圆弧，pa点为起点，po为中心（旋转中心），pb为终点
        /// </summary>
        /// <param name="pa">起点</param>
        /// <param name="po">中心点</param>
        /// <param name="pb">终点</param>
        /// <param name="r">圆弧半径</param>
        public static void YuanJiao(Point3D pa, Point3D po, Point3D pb, double r)
        {
            VECTOR3D n;
            VECTOR3D v1, v2, n1, n2;
            double a2;
            v1 = po - pa;
            v2 = pb - po;
            n1 = v1.Normal;
            n2 = v2.Normal;
            VGL.glPushMatrix();
            VGL.glTranslated(po.X, po.Y, po.Z);
            a2 = n1.Angle(new VECTOR3D(0, 0, 1));
            n = n1 & new VECTOR3D(0, 0, 1);
            VGL.glRotated(-ZhangLin.ToDu(a2), n.X, n.Y, n.Z);
            MessageBox.Show(n2.X.ToString() + "  " + n2.Y.ToString() + "  " + n2.Z.ToString());
            Matrix3D.Rotate(-a2, n);
            VGL.glPopMatrix();
        }
        /// <summary>
        /// 绘制圆环
        /// </summary>
        /// <param name="Color">颜色</param>
        /// <param name="Radius">圆环半径</param>
        /// <param name="TubeRadius">圆环管道半径</param>
        /// <param name="Sides">垂直方向的面划分数</param>
        /// <param name="Rings">水平方向的面划分数</param>
        public static void DrawTorus(Color3ub Color, double Radius = 500, double TubeRadius = 100, int Sides = 20, int Rings = 30)
        {
            // The torus lies around the Z axis, centred at the origin: theta steps around the ring
            // and phi around the tube. With the default values the surface spans 400 to 600 from
            // the axis.
            double sidesInc = Math.PI * 2 / Sides;
            double ringsInc = Math.PI * 2 / Rings;
            double theta = 0, cosTheta = 1, sinTheta = 0;

            VGL.glColor3ub(Color.R, Color.G, Color.B);
            for (int i = 0; i < Rings; ++i)
            {
                // 水平方向循环
                double theta1 = theta + ringsInc;
                // Only the far edge's cos and sin are computed here; the near edge reuses the
                // values kept from the previous ring.
                double cosTheta1 = Math.Cos(theta1);
                double sinTheta1 = Math.Sin(theta1);

                VGL.glBegin(OpenGLV.VGL.GL_QUAD_STRIP);

                double phi = 0;
                for (int j = 0; j <= Sides; ++j)
                {  // 垂直方向循环
                    // phi is stepped before use, so vertices run from one step past 0 to one step
                    // past 2π, and the strip closes on itself.
                    phi += sidesInc;
                    double cosPhi = Math.Cos(phi);
                    double sinPhi = Math.Sin(phi);
                    double dist = Radius + (TubeRadius * cosPhi);

                    // Normals are unit vectors pointing out from the tube's centre line; the two
                    // edges differ only in theta.
                    VGL.glNormal3d(cosTheta * cosPhi, sinTheta * cosPhi, sinPhi);
                    VGL.glVertex3d(cosTheta * dist, sinTheta * dist,
                                    TubeRadius * sinPhi);
                    VGL.glNormal3d(cosTheta1 * cosPhi, sinTheta1 * cosPhi, sinPhi);
                    VGL.glVertex3d(cosTheta1 * dist, sinTheta1 * dist,
                                    TubeRadius * sinPhi);
                }
                VGL.glEnd();

                theta = theta1;
                cosTheta = cosTheta1;
                sinTheta = sinTheta1;
            }
        }
    }
}
