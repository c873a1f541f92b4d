/*
 * Holds one line of text as a drawable entity and handles drawing, picking, editing and export for
 * it. DrawShow measures the text through SHX and caches the text's length, its rotated box corners
 * and the outline in Leng, BoxPts, Box and PenS. GetLine, DBox, GridPick, Select, LBoxSelect and
 * GetTextBox read those caches, so they return empty or false results until the first draw. The
 * property setters, Move, the grip and the text box editor all report changes through Created.
 * WriteFile and ReadFile must keep the same field order.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Text;
using Bamboo;

namespace Cherry
{
    public class DBText : Entity
    {
        //---------------------------------------------------------------
        private Point2D cPosition;//标注内容的开始坐标
        /// <summary>
        /// 标注内容的开始坐标
        /// </summary>
        public Point2D Position
        {
            // Unlike the other setters, this one calls Created without first checking Document.
            get { return cPosition; }
            set
            {
                if (cPosition == value) { return; }
                cPosition = value;
                base.Created();
            }
        }

        double cOblique;
        /// <summary>
        /// 文字偏斜角
        /// </summary>
        public double Oblique
        {
            get { return cOblique; }
            set
            {
                if (cOblique == value) { return; }
                cOblique = value;
                if (Document != null)
                {
                    Created();
                }
            }
        }

        double cHeight;
        /// <summary>
        /// 标注中的文字高度
        /// </summary>
        public double Height
        {
            get { return cHeight; }
            set
            {
                if (cHeight == value) { return; }
                cHeight = value;
                if (Document != null)
                {
                    Created();
                }
            }
        }

        double cScaleFactor;
        /// <summary>
        /// 字体宽度比例系数
        /// </summary>
        public double ScaleFactor
        {
            // A stored zero reads as 1, but Copy, DrawShow, WriteFile and GetBytes use the raw
            // field, so only LispText sees the substitution.
            get
            {
                if (cScaleFactor == 0) { return 1; }
                return cScaleFactor;
            }
            set
            {
                if (cScaleFactor == value) { return; }
                cScaleFactor = value;
                if (Document != null)
                {
                    Created();
                }
            }
        }

        string cTextString;
        /// <summary>
        /// DXF 文件中的标注文字值
        /// </summary>
        public string TextString
        {
            get { return cTextString; }

            set
            {
                if (cTextString == value) { return; }
                cTextString = value;
                if (Document != null)
                {
                    Created();
                }
            }
        }

        int alignment;
        /// <summary>
        /// 文本对齐方式
        /// </summary>
        public int Alignment
        {
            get { return alignment; }
            set
            {
                if (alignment == value) { return; }
                alignment = value;
                if (Document != null)
                {
                    Created();
                }
            }
        }
        //---------------------------------------------------------------
        public DBText(string txt, Point2D inPt, double H, double A, double Z = 1)
        {
            cTextString = txt;
            cPosition = inPt;
            cHeight = H;
            cOblique = A;
            cScaleFactor = Z;
        }
        //---------------------------------------------------------------
        public override Entity Copy()
        {
            // Only Color and Layer are carried over from the base entity.
            return new Cherry.DBText(cTextString, cPosition, cHeight, cOblique, cScaleFactor) { Color = Color, Layer = Layer};//记住此必需按每个实体自行定制 
        }
        //---------------------------------------------------------------
        List<double[]> PenS;//圆弧转一组线段的线段数组列表
        Box2D Box;//文字所占空间范围。
        public double Leng;//单行文本的长度

        Point2D[] BoxPts;
        public override void DrawShow(bool sel = false)
        {
            // PenS and Leng are reset on every draw, so the cached outline and length always match
            // the latest call.
            PenS = new List<double[]>();
            Leng = 0;
            // SHX.DrawText returns the drawn length, which later sizes the box and the baseline.
            Leng += SHX.DrawText(cTextString, cPosition, cHeight, cOblique, cScaleFactor, 0);
            
            // The unrotated box runs from the insertion point to length by height; for example,
            // length 10 and height 2.5 at (0,0) give (0,0)-(10,2.5).
            Box = new Box2D(cPosition, cPosition + new Point2D(Leng, cHeight));
            // Rotates the box about the insertion point by cOblique and fills BoxPts with its four
            // corners through the ref argument.
            Box = Box.Rotation(cPosition, cOblique, ref BoxPts);
            // Lists five points, the first corner repeated at the end, so that the four edges form
            // a closed loop of ten doubles.
            PenS.Add(new double[] { BoxPts[0].X, BoxPts[0].Y, BoxPts[1].X, BoxPts[1].Y, BoxPts[2].X, BoxPts[2].Y, BoxPts[3].X, BoxPts[3].Y, BoxPts[0].X, BoxPts[0].Y });
        }
        public Line2D GetLine()//获取单行文本的基线端点
        {
            // Leng is still zero before the first draw, and a default line is returned then.
            if (Leng == 0) { return default(Line2D); }
            if (cOblique == 0)
            {
                return new Line2D(cPosition, new Point2D(cPosition.X + Leng, cPosition.Y));
            }
            // The end point is Leng along the angle, so length 10 at π/2 gives roughly (x, y+10).
            double C = Leng * Math.Cos(cOblique);
            double S = Leng * Math.Sin(cOblique);
            Point2D d = new Point2D(C, S);
            return new Line2D(cPosition, (cPosition + d));
        }
        //---------------------------------------------------------------
        public override void Move(double x, double y, double z)
        {
            // The z offset is ignored because the entity is two-dimensional.
            cPosition.X += x;
            cPosition.Y += y;
            if (Document != null)
            {
                Created();
            }
        }
        //---------------------------------------------------------------

        public override string ToString()
        {
            string A = "<Cherry.DBText S='{0}' P='{1}' H='{2}' A='{3}' F='{4}' {5}/>";
            // Data() appends the base entity's attributes after the text's own fields.
            return string.Format(A, ZAN.Xtxt(cTextString), cPosition.ToString(), cHeight, cOblique, cScaleFactor, Data());
        }
        public override void WriteFile(Autumn.EFile f)
        {
            // This leading byte is a format marker. ReadFile reads it and discards it, and the
            // field order below must match ReadFile exactly.
            f.WriteByte(1);
            // The base entity's fields come first, then the position, the text, the height, the
            // oblique angle and the width factor.
            base.WriteFile(f);
            ZAN.WritePoint2D(f, cPosition);
            f.WriteString(cTextString);
            f.WriteDouble(cHeight);
            f.WriteDouble(cOblique);
            f.WriteDouble(cScaleFactor);
        }

        public override void ReadFile(Autumn.EFile f)
        {
            // Discards the marker byte that WriteFile writes.
            f.ReadByte();
            base.ReadFile(f);
            cPosition = ZAN.ReadPoint2D(f);
            cTextString = f.ReadString();
            cHeight = f.ReadDouble();
            cOblique = f.ReadDouble();
            cScaleFactor = f.ReadDouble();
        }
        //---------------------------------------------------------------
        public override Box2D DBox()
        {
            // Returns the box from the last DrawShow, so it is stale or default until the text is
            // drawn again.
            return Box;
        }
        public override bool GridPick(Box2D e)
        {
            // Hits if any corner of the text box lies in e, or if any of its four edges meets e.
            if (BoxPts == null) { return false; }
            for (int i = 0; i < 4; i++)
            {
                if (e.Intersection(BoxPts[i])) { return true; }
            }
            if (e.Intersection(new Line2D(BoxPts[0], BoxPts[1]))) { return true; }
            if (e.Intersection(new Line2D(BoxPts[1], BoxPts[2]))) { return true; }
            if (e.Intersection(new Line2D(BoxPts[2], BoxPts[3]))) { return true; }
            if (e.Intersection(new Line2D(BoxPts[3], BoxPts[0]))) { return true; }
            return false;
        }

        public override bool Select(Box2D e)
        {
            // PenS is rebuilt on every draw and holds the outline of the text's box, so this returns
            // false only before the first draw.
            if (PenS == null) { return false; }
            if (PenS.Count == 0) { return false; }
            for (int i = 0; i < PenS.Count; i++)
            {
                double[] v = PenS[i];
                // With ten doubles, j takes the values 0, 2, 4 and 6, giving the four edges
                // (p0,p1), (p1,p2), (p2,p3) and (p3,p0).
                for (int j = 0; j < v.Length - 3; j += 2)
                {
                    if (e.Intersection(new Line2D(v[j], v[j + 1], v[j + 2], v[j + 3]))) { return true; }
                }
            }
            return false;
        }

        public override bool LBoxSelect(Box2D e)
        {
            if (PenS == null) { return false; }
            if (PenS.Count == 0) { return false; }
            for (int i = 0; i < PenS.Count; i++)
            {
                double[] v = PenS[i];
                for (int j = 0; j < v.Length - 3; j += 2)
                {
                    if (e.Intersection(new Line2D(v[j], v[j + 1], v[j + 2], v[j + 3])))
                    { return true; }
                    // Also counts a hit when the start point of an edge lies inside e, and not
                    // only when an edge crosses it.
                    if (e.Intersection(new Point2D(v[j], v[j + 1]))) { return true; }
                }
            }
            return false;
        }

        //---------------------------------------------------------------
        //获取二进制序列
        public override byte[] GetBytes()
        {
            // The layout is the base bytes, a 4-byte text length, the UTF-8 text, the position,
            // then height, oblique angle and width factor; BitConverter follows the machine's byte
            // order.
            List<byte> by = new List<byte>();
            by.AddRange(base.GetBytes());//序列化实体
            //---------------------------------------------
            byte[] txt = Encoding.UTF8.GetBytes(cTextString);//转换文字
            by.AddRange(BitConverter.GetBytes(txt.Length));//预留文字值长度
            if (txt.Length > 0) { by.AddRange(txt); }//添加文字值
            by.AddRange(cPosition.Bytes);//插入点
            by.AddRange(BitConverter.GetBytes(cHeight));//文字高度
            by.AddRange(BitConverter.GetBytes(cOblique));//文字偏斜角
            by.AddRange(BitConverter.GetBytes(cScaleFactor));//字体宽度比例系数
            //--------------------------------------------
            return by.ToArray();

        }

        public override void GetPinch(List<Pinch> Pinchs)
        {
            // The only grip sits on the insertion point and has index 0.
            Pinchs.Add(new Pinch(this, cPosition, 0, MovePinch));
        }

        private void MovePinch(Pinch p, Entity e)
        {
            // Acts on the entity passed in rather than on this, and assigns Position so that the
            // setter calls Created.
            DBText T = (DBText)e;
            T.Position = p.Point;
        }

        public override System.Windows.Forms.TextBox GetTextBox()
        {
            if (Document == null) { return null; }
            Box2D b = DBox();
            // Places the editor at the box's vertical midpoint plus half the height; Y1=0, Y2=2.5
            // and H=2.5 give 2.5.
            double y = (b.Y1 + b.Y2 + cHeight) / 2;

            double x = b.X1;
            System.Windows.Forms.TextBox T = ThisTextBox(x, y, cHeight, cTextString);
            T.Leave += new EventHandler(textBox_Leave);
            return T;
        }

        private void textBox_Leave(object sender, EventArgs e)
        {
            string v = ((System.Windows.Forms.TextBox)sender).Text;
            // Blank or whitespace-only input is ignored, so the old text stays.
            if (v.Trim() == "") { return; }
            if (v != cTextString)
            {
                cTextString = v;
                if (Document != null)
                {
                    Created();
                }
            }
        }

        public override string LispText(double x, double y, string layer)
        {
            // Emits nothing for missing or blank text or for a height of zero or less.
            if(cTextString == null|| cTextString.Trim()==""||cHeight<=0)return "";
            // The list uses DXF group codes: 0 for the entity type, 7 for the style, 40 for the
            // height, 41 for the width factor, 1 for the text, 50 for the rotation, and 72 and 73
            // for justification, with 10 and 11 given the same point.
            string inner = "(entmake '((0 . \"TEXT\"){5}(7 . \"EvmeFen\"){0}(40 . {4})(41 . {7})(1 . \"{1}\")(50 . {6})(72 . 0)(73 . 0)(10 {2} {3} 0)(11 {2} {3} 0)))\r";
            string lyr = "";
            // The layer group is left out entirely when no layer is set.
            if (Layer != null && Layer != "") { lyr = "(8 . \"" + LispEscape(Layer) + "\")"; }
            string C = ZAN.LispColor(Color);
            // Offsets the point by x and y and formats every number with the invariant culture, so
            // decimals always use a dot whatever the machine's locale.
            return string.Format(inner, lyr, LispEscape(cTextString), (cPosition.X + x).ToString(CultureInfo.InvariantCulture), (cPosition.Y + y).ToString(CultureInfo.InvariantCulture),cHeight.ToString(CultureInfo.InvariantCulture),C, cOblique.ToString(CultureInfo.InvariantCulture), ScaleFactor.ToString(CultureInfo.InvariantCulture));
        }

        private static string LispEscape(string s)
        {
            // Backslashes must be doubled before quotes are escaped; in the other order the added
            // backslashes would be doubled too. For example, a"b becomes a\"b.
            return s.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
    }
}
