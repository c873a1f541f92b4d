/*
 * Loads stroke-glyph programs from two SHX font files into two char-keyed tables. It then
 * interprets those byte programs to draw text, either as OpenGL (VGL) line strips or through a
 * GDI+ Graphics. OpenFontFile must run first: until UniChars and BigChars are filled, every
 * character except the full-width comma and period draws nothing and measures zero. Lookups try
 * UniChars before BigChars, and DrawChar, GetWidthChar and GDIDrawChar walk the same opcodes, each
 * with its own scaling. The OpenGL DrawText overloads also append a binary text record to
 * ZAN.DataS when ZAN.WriteData is set. SHXBox draws a label once, then offers hit testing and an
 * editing TextBox over it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using Bamboo;
using OpenGLV;

namespace Cherry
{
    /// <summary>
    /// SHX文件读取、绘图
    /// </summary>
    public static class SHX
    {
        /// <summary>
        /// 文件路径
        /// </summary>
        /// <param name="ps">文件路径</param>
        public static void OpenFontFile(string ps)
        {
            // Each font file is optional; a missing one is skipped and its table is left as it
            // was.
            if (File.Exists(ps + "/Tssdeng.shx"))
                OpenUniFile(ps + "/Tssdeng.shx");
            if (File.Exists(ps + "/gbcbig.shx"))
                OpenBigFile(ps + "/gbcbig.shx");
        }
        /// <summary>
        /// 打开Tssdeng.shx文件
        /// </summary>
        /// <param name="pth"></param>
        static void OpenUniFile(string pth)
        {
            // Osz counts the bytes still unread after the header; the loop ends once it reaches
            // zero or goes below it.
            int Osz;
            short s;
            FileStream fs = new FileStream(pth, FileMode.Open, FileAccess.Read, FileShare.Read);
            byte[] t = new byte[81], C1, C2;
            // The first 81 bytes are a header and are read only to skip them.
            fs.Read(t, 0, 81);
            Osz = (int)fs.Length - 81;
            while (Osz > 0)
            {
                // Each record is a 2-byte UTF-16 character code, a 2-byte little-endian length s,
                // then s bytes of glyph program. Example: a record with length 12 consumes 16
                // bytes, so Osz drops by 16.
                C1 = new byte[2];
                fs.Read(C1, 0, 2);
                char c0 = BitConverter.ToChar(C1, 0);
                C2 = new byte[2];
                fs.Read(C2, 0, 2);
                s = BitConverter.ToInt16(C2, 0);
                byte[] ba = new byte[s];
                fs.Read(ba, 0, s);
                // When a code repeats, the first record wins; later records are still read in full
                // so the stream stays aligned on record boundaries.
                if (!UniChars.ContainsKey(c0))
                    UniChars.Add(c0, ba);
                Osz -= s + 4;
            }
            fs.Close();

            // The full-width semicolon and parentheses reuse the glyphs loaded for ';', '<' and
            // '>'. If any of those three codes was not in the file, the SortedList indexer throws
            // KeyNotFoundException here.
            UniChars['；'] = UniChars[';'];
            UniChars['（'] = UniChars['<'];
            UniChars['）'] = UniChars['>'];
        }
        /// <summary>
        /// 打开gbcbig.shx文件
        /// </summary>
        /// <param name="pth"></param>
        static void OpenBigFile(string pth)
        {
            // The whole file is read into memory because the index entries hold absolute offsets
            // into it.
            FileStream fs = new FileStream(pth, FileMode.Open, FileAccess.Read, FileShare.Read);
            byte[] u = new byte[fs.Length];
            fs.Read(u, 0, u.Length);
            fs.Close();
            byte[] t = new byte[2];
            // Header fields are little-endian shorts at fixed offsets: index entry size at 25,
            // entry count at 27, and further values at 31 and 33.
            Array.Copy(u, 25, t, 0, 2);
            short sh = BitConverter.ToInt16(t, 0);//每个描述单元占用字节数
            Array.Copy(u, 27, t, 0, 2);
            short n = BitConverter.ToInt16(t, 0);//描述单元个数
            Array.Copy(u, 31, t, 0, 2);
            short sum = BitConverter.ToInt16(t, 0);
            Array.Copy(u, 33, t, 0, 2);
            short h1 = BitConverter.ToInt16(t, 0);//单元最大高度

            // The index starts at byte 35 and its entries are sh bytes apart. Each entry holds the
            // code at +0, the record length at +2 and a 4-byte file offset at +4.
            int o = 35;
            List<SHXCHR> CX = new List<SHXCHR>();//1个单元
            for (short i = 0; i < n; i++)
            {
                Array.Copy(u, o, t, 0, 2);
                short c = BitConverter.ToInt16(t, 0);//单元代码
                Array.Copy(u, o + 2, t, 0, 2);
                short a = BitConverter.ToInt16(t, 0);//单元绘制字节数
                // t is swapped to a 4-byte buffer for the offset, then back to 2 bytes so the next
                // iteration's short reads still get a 2-byte array.
                t = new byte[4];
                Array.Copy(u, o + 4, t, 0, 4);
                int b = BitConverter.ToInt32(t, 0);//单元绘制指令相对位置
                t = new byte[2];
                // Entry 0 is read but not kept; only entries 1 to n-1 become glyphs.
                if (i > 0)
                    CX.Add(new SHXCHR(Chr(c), a, b));//每一个表示一个汉字数据坐标
                o += sh;
            }

            // This second pass runs only after the whole index is collected, and copies each
            // record from the in-memory file.
            for (int i = 0; i < CX.Count; i++)
            {
                int r = CX[i].Length, s = CX[i].Offset;
                byte[] bs = new byte[r];
                Array.Copy(u, s, bs, 0, r);//取得字符数据
                // A record starts with bytes up to its first zero, and only the bytes after that
                // zero are stored as the program. Example: record {0x41, 0x00, 0x01, 0x02} stores
                // {0x01, 0x02}. A record with no zero, or whose zero is its last byte, stores
                // nothing.
                for (int j = 0; j < bs.Length; j++)
                {
                    if (bs[j] == 0)
                    {
                        int m = bs.Length - j - 1;
                        if (m <= 0)
                            break;
                        byte[] bs2 = new byte[m];
                        Array.Copy(bs, j + 1, bs2, 0, m);
                        // Duplicate codes keep the first program found.
                        if (BigChars.ContainsKey(CX[i].Code))
                            break;
                        BigChars.Add(CX[i].Code, bs2);
                        break;
                    }
                }
            }

            // These two are removed so DrawChar and GetWidthChar fall through to the built-in
            // COMMA/PERIOD polylines with a 60-unit advance.
            BigChars.Remove('，');
            BigChars.Remove('。');
        }
        /// <summary>
        /// Index entry collected by OpenBigFile's first pass: the decoded character, the record's
        /// byte count and its absolute offset in the file.
        /// </summary>
        struct SHXCHR
        {
            public char Code;
            public short Length;
            public int Offset;
            public SHXCHR(char code, short length, int offset)
            {
                Code = code;
                Length = length;
                Offset = offset;
            }
        }
        /// <summary>
        /// 存储Tssdeng字体文字
        /// </summary>
        public static SortedList<char, byte[]> UniChars = new SortedList<char, byte[]>();
        /// <summary>
        /// 存储gbcbig字体文字
        /// </summary>
        public static SortedList<char, byte[]> BigChars = new SortedList<char, byte[]>();
        /// <summary>
        /// The full-width comma and period as polyline vertices, (x, y) pairs in glyph units, drawn
        /// by DrawPunctuation with a 60-unit advance.
        /// </summary>
        static double[] COMMA = new double[] { 18.4, 2.4, 24, 3.48, 29.8, 8, 32, 14, 32, 20.8, 31.4, 23.04, 29.84, 24.8, 27.56, 25.4, 25.2, 24.8, 23.6, 23.12, 22.8, 20.8, 23.52, 18.48, 25.2, 16.8, 27.56, 16.24, 29.84, 16.8, 31.44, 18.56 };
        /// <summary>
        /// Nine (x, y) vertices for the full-width period, drawn as one line strip.
        /// </summary>
        static double[] PERIOD = new double[] { 12, 8.5, 14.34, 14.15, 20, 16.5, 25.65, 14.15, 28, 8.5, 25.65, 2.843, 20, 0.5, 14.34, 2.843, 12, 8.5 };
        /// <summary>
        /// 绘制文字顺旋转
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="spt"></param>
        /// <param name="ept"></param>
        /// <param name="H"></param>
        /// <param name="panyi">偏移</param>
        /// <param name="Fz">宽</param>
        /// <returns></returns>
        public static double DrawText(String txt, Point2D spt, Point2D ept, double H, double panyi = 0, double Fz = 1)
        {
            // Blank or whitespace-only text becomes "?". That still draws nothing and measures
            // zero if '?' is in neither table.
            if (txt.Trim() == "")
                txt = "?";
            Line2D L2 = new Line2D(spt, ept);
            // Angle of the spt to ept line in degrees, then folded so the text never reads upside
            // down. Above 275 it becomes negative (300 becomes -60). Above 95 up to 275 it is
            // turned by 180 (180 becomes 0) and the layout is mirrored.
            double angle = EvmeFen.ToDu(L2.Angle);
            double panx = L2.Length / 2;
            bool NoD = false;
            if (angle > 275) //方向垂直底部在上
            {
                angle -= 360;
            }
            else if (angle > 95) //方向垂直底部在下
            {
                // After the 180-degree turn the line's midpoint lies on the local -x side, so panx
                // flips. panyi becomes -panyi - H so the text covers the same strip beside the
                // line as before. Example: H = 5 and panyi = 1 give -6, so the text spans -6 to -1
                // in the turned frame, the mirror of 1 to 6.
                angle -= 180;
                panx = -panx;
                panyi = -panyi - H;
                NoD = true;
            }
            // Transform order: move to spt, rotate, move to the line's midpoint plus the panyi
            // offset, then move back by half the measured width so the text is centred on the
            // midpoint.
            VGL.glPushMatrix();
            VGL.glTranslated(spt.X, spt.Y, 0);
            VGL.glRotated(angle, 0, 0, 1);
            VGL.glTranslated(panx, panyi, 0);
            // Centring uses GetWidth's fixed per-character advances, while the pen below advances
            // by each glyph's own extent returned from DrawChar.
            double w1 = GetWidth(txt, H, Fz);
            VGL.glTranslated(-w1 / 2, 0, 0);

            CharEnumerator ce = txt.GetEnumerator();
            double Lx = 0;
            // Glyph units are one hundredth of H, so 100 units equal H, and Fz stretches only x.
            // Lx stays in glyph units and is passed to DrawChar, which shifts vertices by it
            // inside the scaled frame.
            double D = H * 0.01;
            double Dx = D * Fz;
            while (ce.MoveNext())
            {
                // Each character gets its own push/pop so the scale is applied once and never
                // compounds across characters.
                VGL.glPushMatrix();
                VGL.glScaled(Dx, D, 1);
                Lx += DrawChar(ce.Current, Lx);
                VGL.glPopMatrix();
            }
            VGL.glPopMatrix();

            // Along is the drawn length in world units, the same value the method returns.
            double Along = Lx * Dx;
            if (ZAN.WriteData && txt.Trim() != "")
            {
                // The stored point starts at the line midpoint and moves half the drawn length
                // along V1 and panyi across it. NoD picks the signs that match the mirrored
                // layout.
                double LL=Along/2;
                VECTOR2D V1 = L2.Vector.Normal;
                VECTOR2D V2 = V1 * (NoD ? LL : -LL);
                V2 += (NoD ? new VECTOR2D(V1.Y, -V1.X) : new VECTOR2D(-V1.Y, V1.X)) * panyi;
                Point2D pt = L2.MidPoint + V2;
                // Record layout: byte 0 holds 12. H sits at 1, the angle in radians at 9, Fz at
                // 17, x at 25 and y at 33, each an 8-byte double. The UTF-16 text starts at 41.
                // The 12 + 16 + 4 + 9 terms add up to 41, so "AB" (4 bytes) gives a 45-byte
                // record.
                byte[] s = Encoding.Unicode.GetBytes(txt);
                byte[] dta = new byte[s.Length + 12 + 16 + 4+9];
                dta[0] = 12;//文字编码
                Array.Copy(BitConverter.GetBytes(H), 0, dta, 1, 8);//H
                Array.Copy(BitConverter.GetBytes(EvmeFen.ToHu(angle)), 0, dta, 9, 8);//A
                Array.Copy(BitConverter.GetBytes(Fz), 0, dta, 17, 8);//Fz
                Array.Copy(BitConverter.GetBytes(pt.X), 0, dta, 25, 8);//pt.X
                Array.Copy(BitConverter.GetBytes(pt.Y), 0, dta, 33, 8);//pt.Y
                Array.Copy(s, 0, dta, 41, s.Length);//文字字节
                ZAN.DataS.Add(dta);
            }
            return Lx * Dx;
        }
        /// <summary>
        /// 获取文本包含在内的矩形
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="spt"></param>
        /// <param name="ept"></param>
        /// <param name="H"></param>
        /// <param name="panyi"></param>
        /// <param name="Fz"></param>
        /// <returns></returns>
        public static Box2D DrawTextBox(String txt, Point2D spt, Point2D ept, double H, double panyi = 0, double Fz = 1)
        {
            if (txt.Trim() == "")
                txt = "?";
            // The same folding as DrawText is done here in radians, so the box matches what that
            // overload draws.
            Line2D L2 = new Line2D(spt, ept);
            double angle = L2.Angle;
            double panx = L2.Length / 2;
            if (angle > EvmeFen.ToHu(275)) //方向垂直底部在上
                angle -= 2 * Math.PI;
            else if (angle > EvmeFen.ToHu(95)) //方向垂直底部在下
            {
                angle -= Math.PI;
                panx = -panx;
                panyi = -panyi - H;
            }

            // The local box is centred horizontally on panx, with half the width on either side,
            // and spans panyi to panyi + H vertically.
            double w1 = GetWidth(txt, H, Fz) / 2;
            Box2D B = new Box2D(-w1 + panx, panyi, w1 + panx, H + panyi);

            Point2D[] pS = null;
            // Rotating about the local origin, then translating by spt, maps the box into world
            // coordinates.
            B = B.Rotation(new Point2D(), angle, ref pS);

            B += spt;
            return B;
        }
        /// <summary>
        /// 绘制文字任意角度
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="pt"></param>
        /// <param name="H"></param>
        /// <param name="v"></param>
        /// <param name="A"></param>
        /// <param name="Fz"></param>
        /// <returns></returns>
        public static double DrawText(String txt, Point3D pt, double H, VECTOR3D v, double A = 0, double Fz = 1, int Alignment = 0)
        {
            if (txt.Trim() == "")
                txt = "?";
            // v sets the text plane. n, from v & v0 with v0 the Z axis, is the rotation axis. The
            // text is first turned by minus the angle between v and Z, then by A degrees about
            // that same axis.
            VECTOR3D v0 = new VECTOR3D(0, 0, 1);
            VECTOR3D n = v & v0;
            double angle = EvmeFen.ToDu(v.Angle(v0));
            VGL.glPushMatrix();
            VGL.glTranslated(pt.X, pt.Y, pt.Z);
            VGL.glRotated(-angle, n.X, n.Y, n.Z);
            VGL.glRotated(A, n.X, n.Y, n.Z);
            // Alignment 1 shifts the text left by half its width and 2 by the whole width; any
            // other value leaves pt at the left end.
            if (Alignment == 1 || Alignment == 2)//左中右
            {
                double d = GetWidth(txt, H, Fz);
                if (Alignment == 1)//中
                    VGL.glTranslated(-d / 2, 0, 0);
                if (Alignment == 2)//右
                    VGL.glTranslated(-d, 0, 0);
            }

            CharEnumerator ce = txt.GetEnumerator();
            double Lx = 0;
            double D = H * 0.01;
            double Dx = D * Fz;
            while (ce.MoveNext())
            {
                VGL.glPushMatrix();
                VGL.glScaled(Dx, D, 1);
                Lx += DrawChar(ce.Current, Lx);
                VGL.glPopMatrix();
            }
            VGL.glPopMatrix();
            // The recorded position is the X1, Y1 corner of DrawTextBox's box. That box is
            // computed in the XY plane with rotation A only and does not use v.
            if (ZAN.WriteData && txt.Trim() != "")
            {
                byte[] s = Encoding.Unicode.GetBytes(txt);
                Box2D tmp = DrawTextBox(txt, pt, H, A, Fz, Alignment);
                byte[] dta = new byte[s.Length + 12 + 16 + 4 + 9];
                dta[0] = 12;//文字编码
                Array.Copy(BitConverter.GetBytes(H), 0, dta, 1, 8);//H
                Array.Copy(BitConverter.GetBytes(EvmeFen.ToHu(A)), 0, dta, 9, 8);//A
                Array.Copy(BitConverter.GetBytes(Fz), 0, dta, 17, 8);//Fz
                Array.Copy(BitConverter.GetBytes(tmp.X1), 0, dta, 25, 8);//pt.X
                Array.Copy(BitConverter.GetBytes(tmp.Y1), 0, dta, 33, 8);//pt.Y
                Array.Copy(s, 0, dta, 41, s.Length);//文字字节
                ZAN.DataS.Add(dta);
            }
            // The return value is the drawn length in world units, from the glyph extents rather
            // than GetWidth.
            return Lx * Dx;
        }
        /// <summary>
        /// 绘制文字
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="pt"></param>
        /// <param name="H"></param>
        /// <returns></returns>
        public static double DrawText(String txt, Point3D pt, double H, double A = 0, double Fz = 1, int Alignment = 0)
        {
            if (txt.Trim() == "")
                txt = "?";
            // The text lies in a plane parallel to XY at pt.Z, turned A degrees about Z.
            VGL.glPushMatrix();
            VGL.glTranslated(pt.X, pt.Y, pt.Z);
            VGL.glRotated(A, 0, 0, 1);
            if (Alignment == 1 || Alignment == 2)//左中右
            {
                double d = GetWidth(txt, H, Fz);
                if (Alignment == 1)//中
                    VGL.glTranslated(-d / 2, 0, 0);
                if (Alignment == 2)//右
                    VGL.glTranslated(-d, 0, 0);
            }

            CharEnumerator ce = txt.GetEnumerator();
            double Lx = 0;
            double D = H * 0.01;
            double Dx = D * Fz;
            while (ce.MoveNext())
            {
                VGL.glPushMatrix();
                VGL.glScaled(Dx, D, 1);
                Lx += DrawChar(ce.Current, Lx);
                VGL.glPopMatrix();
            }
            VGL.glPopMatrix();
            // Here too the stored x and y are the X1, Y1 corner of DrawTextBox's rotated and
            // translated box, so they depend on A and Alignment as well as pt.
            if (ZAN.WriteData && txt.Trim() != "")
            {
                byte[] s = Encoding.Unicode.GetBytes(txt);
                Box2D tmp = DrawTextBox(txt, pt, H, A, Fz, Alignment);
                byte[] dta = new byte[s.Length + 12 + 16 + 4 + 9];
                dta[0] = 12;//文字编码
                Array.Copy(BitConverter.GetBytes(H), 0, dta, 1, 8);//H
                Array.Copy(BitConverter.GetBytes(EvmeFen.ToHu(A)), 0, dta, 9, 8);//A
                Array.Copy(BitConverter.GetBytes(Fz), 0, dta, 17, 8);//Fz
                Array.Copy(BitConverter.GetBytes(tmp.X1), 0, dta, 25, 8);//pt.X
                Array.Copy(BitConverter.GetBytes(tmp.Y1), 0, dta, 33, 8);//pt.Y
                Array.Copy(s, 0, dta, 41, s.Length);//文字字节
                ZAN.DataS.Add(dta);
            }
            return Lx * Dx;
        }
        /// <summary>
        /// 获取文本包含在内的矩形
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="pt"></param>
        /// <param name="H"></param>
        /// <param name="A"></param>
        /// <param name="Fz"></param>
        /// <param name="Alignment"></param>
        /// <returns></returns>
        public static Box2D DrawTextBox(String txt, Point3D pt, double H, double A = 0, double Fz = 1, int Alignment = 0)
        {
            if (txt.Trim() == "")
                txt = "?";
            // The box is built before rotation, with pt as the local origin. Left alignment spans
            // 0 to w, centre spans -w/2 to w/2, right spans -w to 0, and the height runs 0 to H.
            // Example: width 10 with Alignment 1 gives (-5, 0) to (5, H).
            Box2D B = new Box2D();
            double w1 = GetWidth(txt, H, Fz);
            if (Alignment == 1)//中
            {
                w1 = w1 / 2;
                B = new Box2D(-w1, 0, w1, H);
            }
            else if (Alignment == 2)//右
            {
                B = new Box2D(-w1, 0, 0, H);
            }
            else
            {
                B = new Box2D(0, 0, w1, H);
            }
            Point2D[] pS = null;
            // A arrives in degrees and is converted to radians for Rotation; the cast to Point2D
            // drops pt's Z.
            B = B.Rotation(new Point2D(), EvmeFen.ToHu(A), ref pS);
            B += (Point2D)pt;
            return B;
        }
        /// <summary>
        /// 绘制标准2个字符
        /// </summary>
        /// <param name="num"></param>
        /// <param name="Lx"></param>
        static void DrawPunctuation(double[] num, double Lx)
        {
            // Draws num as (x, y) pairs in one strip shifted right by Lx glyph units; num must
            // hold an even count.
            VGL.glBegin(VGL.GL_LINE_STRIP);
            for (int j = 0; j < num.Length; j += 2)
                VGL.glVertex2d(num[j] + Lx, num[j + 1]);
            VGL.glEnd();
        }
        /// <summary>
        /// 绘制指定字符
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="Lx"></param>
        /// <returns></returns>
        static double DrawChar(char txt, double Lx)
        {
            // A NUL character draws nothing and advances zero.
            if (txt == 0)
                return 0;
            byte[] cs = null;
            // Hz multiplies every displacement: 4 for UniChars programs and 1 for BigChars
            // programs.
            double Hz = 1;
            if (UniChars.ContainsKey(txt))
            {
                cs = UniChars[txt];
                Hz = 4;
            }
            else if (BigChars.ContainsKey(txt))
            {
                cs = BigChars[txt];
            }
            else
            {
                // Characters in neither table draw nothing and advance zero, except the full-width
                // period and comma, which draw the built-in polylines and advance 60.
                switch (txt)
                {
                    case '。':
                        DrawPunctuation(PERIOD, Lx);
                        return 60;
                    case '，':
                        DrawPunctuation(COMMA, Lx);
                        return 60;
                    default: return 0;
                }
            }
            if (cs.Length == 0)
                return 0;
            // Walk state: dis and ky are the pen's x and y in glyph units, and mx is the largest x
            // reached, which is the return value. m_draw says whether a line strip is open, and
            // pen is a one-shot flag that makes the next movement be skipped.
            bool pen = false;
            bool m_draw = false;
            double dis = 0;
            double ky = 0;
            double mx = 0;
            int i = 0;
            // Emit adds a vertex only while a strip is open, offset by Lx so this character lands
            // after those drawn before it.
            Action<double, double> Emit = (x, y) =>
            {
                if (!m_draw)
                    return;
                x += Lx;
                VGL.glVertex2d(x, y);
            };
            // The loop stops before the last byte, so a final byte is never interpreted.
            while (i < cs.Length - 1)
            {
                byte b = cs[i];
                switch (b)
                {
                    case 0:
                        i++;
                        break;
                    // Opcode 1 opens a new strip whose first vertex is the current pen position.
                    case 1:
                        pen = false;
                        m_draw = true;
                        VGL.glBegin(VGL.GL_LINE_STRIP);
                        Emit(dis, ky);
                        i++;
                        break;
                    // Opcode 2 closes the strip; later movements still update the position but
                    // emit nothing.
                    case 2:
                        pen = false;
                        if (m_draw)
                            VGL.glEnd();
                        m_draw = false;
                        i++;
                        break;
                    // Opcode 7 skips itself and one following byte.
                    case 7:
                        pen = false;
                        i += 2;
                        break;
                    // Opcode 8 reads one (x, y) displacement as signed bytes: values above 127
                    // wrap down by 256, so 0xF6 (246) becomes -10. With Hz 4, (10, -10) moves the
                    // pen 40 right and 40 down. After a 14 the pair is read but not applied.
                    case 8:
                        i++;
                        int x1 = cs[i++];
                        int y1 = cs[i++];
                        if (x1 > 127) x1 -= 256;
                        if (y1 > 127) y1 -= 256;
                        if (!pen)
                        {
                            dis += Hz * x1;
                            ky += Hz * y1;
                            mx = EvmeFen.Max(dis, mx);
                            Emit(dis, ky);
                        }
                        else
                            pen = false;
                        break;
                    // Opcode 9 reads displacement pairs like 8 until it meets a (0, 0) pair, which
                    // is also consumed. The list must end inside cs, or the reads run past the
                    // array. A preceding 14 skips only the first pair.
                    case 9:
                        i++;
                        int x2 = cs[i++];
                        int y2 = cs[i++];
                        while (x2 != 0 || y2 != 0)
                        {
                            if (x2 > 127) x2 -= 256;
                            if (y2 > 127) y2 -= 256;
                            if (!pen)
                            {
                                dis += Hz * x2;
                                ky += Hz * y2;
                                mx = EvmeFen.Max(dis, mx);
                                Emit(dis, ky);
                            }
                            else
                                pen = false;
                            x2 = cs[i++];
                            y2 = cs[i++];
                        }
                        break;
                    // Opcode 14 sets the one-shot flag consumed by the next 8 pair, 9 pair or
                    // vector byte.
                    case 14:
                        pen = true;
                        i++;
                        break;
                    // Bytes above 15 pack a length and direction, which FangPt decodes. Bytes 3 to
                    // 6, 10 to 13 and 15 advance one byte and do nothing else.
                    default:
                        if (b > 15)
                        {
                            if (!pen)
                            {
                                double[] tmp = FangPt(b);
                                dis += tmp[0] * Hz;
                                ky += tmp[1] * Hz;
                                mx = EvmeFen.Max(dis, mx);
                                Emit(dis, ky);
                            }
                            else
                                pen = false;
                        }
                        i++;
                        break;
                }
            }
            // A strip still open at the end is closed so glBegin and glEnd stay balanced.
            if (m_draw)
                VGL.glEnd();
            // The advance is the rightmost x reached, not the final pen position; a glyph that
            // only moves left returns 0.
            return mx;
        }
        /// <summary>
        /// 获取文本一个匹配文字宽度
        /// </summary>
        /// <param name="txt"></param>
        /// <returns></returns>
        static double GetWidthChar(char txt)
        {
            // Uses the same lookup, scaling and opcode walk as DrawChar, keeps x only and draws
            // nothing; the result is again the rightmost x reached.
            if (txt == 0)
                return 0;
            byte[] cs = null;
            double Hz = 1;
            if (UniChars.ContainsKey(txt))
            {
                cs = UniChars[txt];
                Hz = 4;
            }
            else if (BigChars.ContainsKey(txt))
            {
                cs = BigChars[txt];
            }
            else
            {
                switch (txt)
                {
                    case '。':
                        return 60;
                    case '，':
                        return 60;
                    default: return 0;
                }
            }
            if (cs.Length == 0)
                return 0;
            bool pen = false;
            double dis = 0;
            double mx = 0;
            int i = 0;
            while (i < cs.Length - 1)
            {
                byte b = cs[i];
                switch (b)
                {
                    case 0:
                        i++;
                        break;
                    case 1:
                        pen = false;
                        i++;
                        break;
                    case 2:
                        pen = false;
                        i++;
                        break;
                    case 7:
                        pen = false;
                        i += 2;
                        break;
                    case 8:
                        i++;
                        int x1 = cs[i++];
                        i++;
                        if (x1 > 127) x1 -= 256;
                        if (!pen)
                        {
                            dis += Hz * x1;
                            mx = EvmeFen.Max(dis, mx);
                        }
                        else
                            pen = false;
                        break;
                    case 9:
                        i++;
                        int x2 = cs[i++];
                        i++;
                        while (x2 != 0 || cs[i] != 0)
                        {
                            if (x2 > 127) x2 -= 256;
                            if (!pen)
                            {
                                dis += Hz * x2;
                                mx = EvmeFen.Max(dis, mx);
                            }
                            else
                                pen = false;
                            x2 = cs[i++];
                        }
                        break;
                    case 14:
                        pen = true;
                        i++;
                        break;
                    default:
                        if (b > 15)
                        {
                            if (!pen)
                            {
                                double[] tmp = FangPt(b);
                                dis += tmp[0] * Hz;
                                mx = EvmeFen.Max(dis, mx);
                            }
                            else
                                pen = false;
                        }
                        i++;
                        break;
                }
            }
            return mx;
        }
        /// <summary>
        /// 获取宽度
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="H"></param>
        /// <param name="Fz"></param>
        /// <returns></returns>
        public static double GetWidth(String txt, double H, double Fz)
        {
            // The width is estimated from fixed advances, not measured. Each UniChars character
            // counts 77 glyph units, each BigChars character and the full-width period or comma
            // count 60, and anything else counts 0. The sum is scaled like DrawText's frame.
            // Example: two UniChars characters at H = 10 and Fz = 1 give 154 × 0.1 = 15.4.
            if (txt.Trim() == "")
                txt = "?";
            CharEnumerator ce = txt.GetEnumerator();
            double Lx = 0;
            while (ce.MoveNext())
            {
                char c = ce.Current;
                if (UniChars.ContainsKey(c))
                    Lx += 77;
                else if (BigChars.ContainsKey(c))
                    Lx += 60;
                else
                {
                    switch (c)
                    {
                        case '。':
                            Lx += 60;
                            break;
                        case '，':
                            Lx += 60;
                            break;
                    }
                }
            }
            return Lx * Fz * H * 0.01;
        }
        /// <summary>
        /// 获取放缩命令点坐标
        /// </summary>
        /// <param name="Cmd"></param>
        /// <returns></returns>
        static double[] FangPt(byte Cmd)
        {
            // The low nibble selects one of 16 directions and the high nibble is the length.
            // Example: 0x34 gives DIR 4 and LEN 3, so (0, 3); 0x38 gives (-3, 0).
            byte DIR = (byte)(Cmd & 0x0F);
            int LEN = Cmd & 0xFF;
            LEN >>= 4;
            double X = 0;
            double Y = 0;
            switch (DIR)
            {
                // Directions 0, 4, 8 and 12 run along the axes; the others combine LEN with the
                // two fixed factors or with equal X and Y magnitudes.
                case 0x0000:
                    X = LEN;
                    break;
                case 0x0001:
                    X = LEN * 0.923879532511287;
                    Y = LEN * 0.382683432365090;
                    break;
                case 0x0002:
                    X = LEN * 1.0;
                    Y = LEN * 1.0;
                    break;
                case 0x0003:
                    X = LEN * 0.382683432365090;
                    Y = LEN * 0.923879532511287;
                    break;
                case 0x0004:
                    Y = LEN;
                    break;
                case 0x0005:
                    X = -LEN * 0.382683432365090;
                    Y = LEN * 0.923879532511287;
                    break;
                case 0x0006:
                    X = -LEN;
                    Y = LEN;
                    break;
                case 0x0007:
                    X = -LEN * 0.923879532511287;
                    Y = LEN * 0.382683432365090;
                    break;
                case 0x0008:
                    X = -LEN;
                    break;
                case 0x0009:
                    X = -LEN * 0.923879532511287;
                    Y = -LEN * 0.382683432365090;
                    break;
                case 0x000A:
                    X = -LEN * 1.0;
                    Y = -LEN * 1.0;
                    break;
                case 0x000B:
                    X = -LEN * 0.382683432365090;
                    Y = -LEN * 0.923879532511287;
                    break;
                case 0x000C:
                    Y = -LEN;
                    break;
                case 0x000D:
                    X = LEN * 0.382683432365090;
                    Y = -LEN * 0.923879532511287;
                    break;
                case 0x000E:
                    X = LEN * 1.0;
                    Y = -LEN * 1.0;
                    break;
                case 0x000F:
                    X = LEN * 0.923879532511287;
                    Y = -LEN * 0.382683432365090;
                    break;
            }
            return new double[] { X, Y };
        }
        /// <summary>
        /// 绘制GDI
        /// </summary>
        /// <param name="g"></param>
        /// <param name="C"></param>
        /// <param name="txt"></param>
        /// <param name="pt"></param>
        /// <param name="H"></param>
        /// <param name="Fz"></param>
        /// <param name="A"></param>
        /// <returns></returns>
        public static double GDIDrawText(System.Drawing.Graphics g, System.Drawing.Color C, String txt, System.Drawing.PointF pt, double H, double Fz, double A, float Pen_Width)
        {
            if (txt.Trim() == "")
                txt = "?";
            // iX and iY are the pen position in device units, and they move with each character.
            // Hz1 = H/26 scales UniChars programs, and Hz2 = H/90 scales BigChars programs and the
            // punctuation. A is in radians here.
            double iX = pt.X;
            double iY = pt.Y;
            double Hz1 = H / 26;
            double Hz2 = H / 90;
            double S = Math.Sin(A);
            double C1 = Math.Cos(A);
            double Lx = 0;
            // Returns the sum of the per-character advances along the baseline.
            foreach (char c in txt)
                Lx += GDIDrawChar(g, C, c, ref iX, ref iY, Hz1, Hz2, Fz, S, C1, Pen_Width);
            return Lx;
        }
        /// <summary>
        /// Draws one character with Graphics.DrawLines and moves iX, iY past it along the rotated
        /// baseline; a character in no table returns 0 and leaves the position unchanged.
        /// </summary>
        static double GDIDrawChar(System.Drawing.Graphics g, System.Drawing.Color C, char txt, ref double iX, ref double iY, double Hz1, double Hz2, double Fz, double sin, double cos, float Pen_Width)
        {
            if (txt == 0)
                return 0;
            byte[] cs = null;
            double[] num = null;
            double Hz = 0;
            bool fullwidth = false;
            if (UniChars.ContainsKey(txt))
            {
                cs = UniChars[txt];
                Hz = Hz1;
            }
            else if (BigChars.ContainsKey(txt))
            {
                cs = BigChars[txt];
                Hz = Hz2;
                fullwidth = true;
            }
            else if (txt == '。' || txt == '，')
            {
                // As in DrawChar, these two draw the PERIOD/COMMA polylines and advance 60 units.
                num = txt == '。' ? PERIOD : COMMA;
                cs = new byte[0];
                Hz = Hz2;
            }
            else
                return 0;
            if (cs.Length == 0 && num == null)
                return 0;

            List<double> PS = new List<double>();
            List<System.Drawing.PointF> PtS = new List<System.Drawing.PointF>();
            bool pen = false;
            bool m_draw = false;
            double dis = 0;
            double ky = 0;
            // mx and my hold the character's start point, and every vertex is placed relative to
            // it.
            double mx = iX;
            double my = iY;
            int i = 0;
            // Emit scales x by Hz*Fz and y by Hz, rotates by the angle, and negates y's
            // contribution because GDI y grows downward. With A = 0 and Hz 1, a point (10, 20)
            // lands at (mx + 10, my - 20).
            Action<double, double> Emit = (x, y) =>
            {
                if (!m_draw)
                    return;
                x *= Hz * Fz;
                y *= Hz;
                double xx = x * cos + y * sin + mx;
                double yy = x * sin - y * cos + my;
                PS.Add(xx);
                PS.Add(yy);
                PtS.Add(new System.Drawing.PointF((float)xx, (float)yy));
            };
            // Draw needs at least two points, and each stroke uses a new Pen that is disposed
            // right after.
            Action Draw = () =>
            {
                if (PtS.Count > 1)
                    using (System.Drawing.Pen p = new System.Drawing.Pen(C, Pen_Width))
                        g.DrawLines(p, PtS.ToArray());
            };
            // Punctuation polylines go straight into PtS and leave the pen at x 60. With an empty
            // cs the loop below is skipped, and the final Draw strokes them.
            if (num != null)
            {
                m_draw = true;
                for (int j = 0; j < num.Length; j += 2)
                    Emit(num[j], num[j + 1]);
                dis = 60;
            }
            // The walk matches DrawChar, but displacements stay in raw units here and Emit applies
            // Hz.
            while (i < cs.Length - 1)
            {
                byte b = cs[i];
                switch (b)
                {
                    case 0:
                        i++;
                        break;
                    // Opcode 1 starts a new point list, so each stroke is drawn separately.
                    case 1:
                        pen = false;
                        m_draw = true;
                        PtS = new List<System.Drawing.PointF>();
                        Emit(dis, ky);
                        i++;
                        break;
                    case 2:
                        pen = false;
                        if (m_draw)
                            Draw();
                        m_draw = false;
                        PS.Clear();
                        i++;
                        break;
                    case 7:
                        pen = false;
                        i += 2;
                        break;
                    case 8:
                        i++;
                        int x1 = cs[i++];
                        int y1 = cs[i++];
                        if (x1 > 127) x1 -= 256;
                        if (y1 > 127) y1 -= 256;
                        if (!pen)
                        {
                            dis += x1;
                            ky += y1;
                            Emit(dis, ky);
                        }
                        else
                            pen = false;
                        break;
                    case 9:
                        i++;
                        int x2 = cs[i++];
                        int y2 = cs[i++];
                        while (x2 != 0 || y2 != 0)
                        {
                            if (x2 > 127) x2 -= 256;
                            if (y2 > 127) y2 -= 256;
                            if (!pen)
                            {
                                dis += x2;
                                ky += y2;
                                Emit(dis, ky);
                            }
                            else
                                pen = false;
                            x2 = cs[i++];
                            y2 = cs[i++];
                        }
                        break;
                    case 14:
                        pen = true;
                        i++;
                        break;
                    default:
                        if (b > 15)
                        {
                            if (!pen)
                            {
                                double[] tmp = FangPt(b);
                                dis += tmp[0];
                                ky += tmp[1];
                                Emit(dis, ky);
                            }
                            else
                                pen = false;
                        }
                        i++;
                        break;
                }
            }
            if (m_draw)
                Draw();
            // BigChars characters advance a fixed 66 × Hz × Fz along the baseline, ignoring where
            // the walk ended. Example: H = 90 and Fz = 1 give Hz 1 and an advance of 66.
            if (fullwidth)
            {
                dis = 66 * Hz * Fz;
                iX = iX + dis * cos;
                iY = iY + dis * sin;
                return dis;
            }
            // Other characters advance by the walk's final position, including any vertical
            // offset, rotated the same way as Emit. Only the x part is returned.
            dis *= Hz * Fz;
            ky *= Hz;
            mx = dis * cos + ky * sin;
            my = dis * sin - ky * cos;
            iX = iX + mx;
            iY = iY + my;
            return dis;
        }
        /// <summary>
        /// 包含矩形
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="W"></param>
        /// <param name="H"></param>
        /// <param name="A"></param>
        /// <returns></returns>
        public static Box2D GetBox(Point2D pt, double W, double H, double A)
        {
            // Passes the corners (W, 0), (W, H) and (0, H) through RLibrary.RotationV with the
            // sine and cosine of A, in radians. It returns the bounds of those points together
            // with (0, 0).
            double S = Math.Sin(A);
            double C = Math.Cos(A);

            Point2D Pt2 = RLibrary.RotationV(new Point2D(W, 0, 0), S, C);
            Point2D Pt3 = RLibrary.RotationV(new Point2D(W, H, 0), S, C);
            Point2D Pt4 = RLibrary.RotationV(new Point2D(0, H, 0), S, C);
            double[] tx;
            double[] ty;
            tx = new double[] { 0, Pt2.X, Pt3.X, Pt4.X };
            ty = new double[] { 0, Pt2.Y, Pt3.Y, Pt4.Y };
            return new Box2D(tx.Min(), ty.Min(), tx.Max(), ty.Max());
        }
        /// <summary>
        /// 返回Unicode字符
        /// </summary>
        /// <param name="CharCode"></param>
        /// <returns></returns>
        public static Char Chr(int CharCode)
        {
            // Decodes a 16-bit code through the current culture's ANSI code page and returns the
            // first decoded char.
            Char c;

            try
            {
                // Get an encoding object for the applications current encoding.
                Encoding thisEnc = Encoding.GetEncoding(Thread.CurrentThread.CurrentCulture.TextInfo.ANSICodePage);

                // Create a character buffer, holding enough room to store any character 
                // that the current system encoding might throw at us.
                char[] chars = new char[2];

                // Create a byte array into which we can stuff our character code data.
                byte[] bytes = new byte[2];

                // Get a native decoder object, which will be used to convert our bytes to a
                // character.
                Decoder decoder = thisEnc.GetDecoder();

                // Codes 0 to 255 decode as one byte; other codes split into high byte then low
                // byte. A negative short from OpenBigFile still splits correctly because the masks
                // act on its two's-complement bits: -20319 (0xFFFFB0A1) gives 0xB0, 0xA1.
                if (CharCode >= 0 && CharCode <= 255)
                {
                    // Just store the lowest 2 bytes as it should all fit
                    bytes[0] = (byte)(CharCode & 0xFF);

                    // Use the decoder object to fill our output buffer with our
                    // single decoded character
                    decoder.GetChars(bytes, 0, 1, chars, 0);
                }
                else
                {
                    // Seperate out the components of the integer (which is really 2 bytes)
                    bytes[0] = (byte)((CharCode & 0xFF00) >> 8);
                    bytes[1] = (byte)(CharCode & 0xFF);

                    // Use the decoder object to fill our output buffer with our
                    // single decoded character
                    decoder.GetChars(bytes, 0, 2, chars, 0);
                }
                c = chars[0];
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return c;
        }
    }
}
/// <summary>
/// Draws one label at construction and keeps its left-end point, direction, width and height, so
/// later calls can hit-test it or put an editing TextBox over it.
/// </summary>
public class SHXBox
{
    /// <summary>
    /// 用户数据
    /// </summary>
    public int A, B, C;
    /// <summary>
    /// 文字左下角起始点坐标
    /// </summary>
    private Point2D Point;
    /// <summary>
    /// 文字旋转向量
    /// </summary>
    private VECTOR2D V;
    /// <summary>
    /// 文字宽度
    /// </summary>
    private double W;
    /// <summary>
    /// 文字高度
    /// </summary>
    private double H;
    /// <summary>
    /// 对齐方式
    /// </summary>
    private int Alignment;
    /// <summary>
    /// CreateTextBox seeds the TextBox with this text; LostFocus passes the edited text to the
    /// callback without writing it here.
    /// </summary>
    public string Text;
    /// <summary>
    /// 用户数据
    /// </summary>
    public object Tag;
    /// <summary>
    /// Sets the VGL colour, then draws at once with the plain DrawText overload; W is the drawn
    /// length that call returns.
    /// </summary>
    public SHXBox(Cherry.Color3ub Color, string txt, Point2D pt, double h, double a = 0, int alignment = 0, double fz = 1)
    {
        Point = pt;
        H = h;
        Alignment = alignment;
        this.Text = txt;
        VGL.glColor3ub(Color.R, Color.G, Color.B);
        W = Cherry.SHX.DrawText(txt, (Point3D)pt, h, a, fz, Alignment);
        // a arrives in degrees; V becomes the unit baseline direction.
        a = EvmeFen.ToHu(a);
        V = new VECTOR2D(Math.Cos(a), Math.Sin(a));
        // Point is moved back to the left end, so Selection and Box never need Alignment. Example:
        // a centred label of width 10 at angle 0 moves Point 5 units to the left.
        if (Alignment == 1)
        {
            Point -= V * W * 0.5;
        }
        else if (Alignment == 2)
        {
            Point -= V * W;
        }
    }
    /// <summary>
    /// Tests pt against the label rectangle with four sign checks of the &amp; operator, one per
    /// edge. The checks are against V at Point, against L (V turned a quarter-turn left) at Point,
    /// against V at Point + L*H, and against L at Point + L*H + V*W. Returns true only if all four
    /// pass.
    /// </summary>
    public bool Selection(Point2D pt)
    {
        VECTOR2D P = pt - Point;
        if ((V & P) < 0)
            return false;
        VECTOR2D L = new VECTOR2D(-V.Y, V.X);
        if ((L & P) > 0)
            return false;
        P -= L * H;
        if ((V & P) > 0)
            return false;
        P -= V * W;
        if ((L & P) < 0)
            return false;
        return true;
    }
    private Box2D Box
    {
        get
        {
            // Bounds of the four corners Point, Point + L*H, that plus V*W, and Point + V*W.
            // Example: a 90-degree label has V (0, 1) and L (-1, 0), so the box extends H to the
            // left of Point.
            double x1 = Point.X, y1 = Point.Y;
            double x2 = Point.X, y2 = Point.Y;
            VECTOR2D L = new VECTOR2D(-V.Y, V.X);
            Point2D syzb = Point + L * H;
            x1 = Math.Min(syzb.X, x1);
            y1 = Math.Min(syzb.Y, y1);
            x2 = Math.Max(syzb.X, x2);
            y2 = Math.Max(syzb.Y, y2);
            syzb += V * W;
            x1 = Math.Min(syzb.X, x1);
            y1 = Math.Min(syzb.Y, y1);
            x2 = Math.Max(syzb.X, x2);
            y2 = Math.Max(syzb.Y, y2);
            syzb = Point + V * W;
            x1 = Math.Min(syzb.X, x1);
            y1 = Math.Min(syzb.Y, y1);
            x2 = Math.Max(syzb.X, x2);
            y2 = Math.Max(syzb.Y, y2);
            return new Box2D(x1, y1, x2, y2);
        }
    }
    /// <summary>
    /// 失去点击状态
    /// </summary>
    Action<SHXBox, string> LostFocusAction;
    /// <summary>
    /// Forwards this box and the TextBox's current text to the callback given to CreateTextBox;
    /// with no callback nothing happens.
    /// </summary>
    void LostFocus(object sender, EventArgs e)
    {
        if (LostFocusAction != null)
            LostFocusAction(this, ((TextBox)sender).Text);
    }
    /// <summary>
    /// TextBox文本框
    /// </summary>
    /// <param name="dr"></param>
    /// <returns></returns>
    public TextBox CreateTextBox(Cherry.Drawing dr, Action<SHXBox, string> ff = null, bool Multiline = false)
    {
        // Each call replaces the stored callback, so a TextBox made earlier by this box reports to
        // the newest callback.
        LostFocusAction = ff;
        // The TextBox covers Box, is sized by H and shows Text; its alignment follows the label's.
        TextBox d = dr.CreateTextBox(Box, H, Text, Multiline);
        if (Alignment == 1)//中
            d.TextAlign = HorizontalAlignment.Center;
        else if (Alignment == 2)//右
            d.TextAlign = HorizontalAlignment.Right;

        // The handler reads the text from the sender, so each TextBox created here reports its own
        // contents.
        d.LostFocus += LostFocus;
        return d;
    }

}
