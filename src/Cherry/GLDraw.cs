/*
 * Replays a list of binary drawing records, DataS, onto a System.Drawing Graphics, mapping ViewBox
 * model coordinates onto the PageBox rectangle. Each record's first byte selects an operation.
 * Colour records (1, 3) and the width record (4) set state that later records use: 10 for lines,
 * 11 for polylines, 21 for filled polygons, 12 for text and 13 for circles. Record order therefore
 * matters. Colour persists in a static field across Draw calls, while the width restarts at 1 on
 * each call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bamboo;
using System.Drawing.Drawing2D;
namespace Cherry
{
    /// <summary>
    /// Colour keeps record colours, Black draws everything black (type 3 records keep their alpha),
    /// and Gray turns each colour into a grey level.
    /// </summary>
    public enum GLDrawColorMode
    {
        Colour,
        Black,
        Gray
    }
    public class GLDraw
    {
        public static System.Drawing.Rectangle PageBox = new System.Drawing.Rectangle(0, 0, 200, 500);
        public static Box2D ViewBox = new Box2D(0, 0, 6000, 3000);
        public static GLDrawColorMode ColorMode = GLDrawColorMode.Colour;
        public static List<byte[]> DataS = null;
        private static System.Drawing.Color color = System.Drawing.Color.Black;
        public static void Draw(System.Drawing.Graphics g)
        {
            if (DataS == null || DataS.Count == 0)
                return;
            // After both translations the origin is the page's bottom-left corner, and model Y
            // values are negated below so that larger Y draws higher; this is why the clip spans
            // −Height to 0. The transforms and the clip stay on g after Draw returns.
            g.TranslateTransform(PageBox.X, PageBox.Y);
            g.TranslateTransform(0, PageBox.Height);
            g.SetClip(new System.Drawing.Rectangle(0, -PageBox.Height, PageBox.Width, PageBox.Height));
            // Separate X and Y factors map the view onto the page, so a view whose aspect differs
            // from the page's is stretched.
            float sx = (float)(PageBox.Width / ViewBox.Width);
            float sy = (float)(PageBox.Height / ViewBox.Height);
            g.ScaleTransform(sx, sy);
            float lineWidth = 1;
            foreach (byte[] bs in DataS)
            {
                switch (bs[0])
                {
                    case 1:
                        // Pure white (255,255,255) becomes black in every mode.
                        if (ColorMode == GLDrawColorMode.Black || (bs[1] == 255 && bs[2] == 255 && bs[3] == 255))
                            color = System.Drawing.Color.Black;
                        else if (ColorMode == GLDrawColorMode.Colour)
                            color = System.Drawing.Color.FromArgb(bs[1], bs[2], bs[3]);
                        else
                        {
                            // Grey is the weighted average (R + 2G + B) / 4, e.g. pure red
                            // (255,0,0) gives 63 and pure green gives 127.
                            int gr = (bs[1] + (bs[2] << 1) + bs[3]) >> 2;
                            color = System.Drawing.Color.FromArgb(gr, gr, gr);
                        }
                        break;
                    case 3:
                        // Bytes 1–3 are RGB and byte 4 is alpha, and pure black keeps its alpha in
                        // every mode.
                        if (ColorMode == GLDrawColorMode.Black || (bs[1] == 0 && bs[2] == 0 && bs[3] == 0))
                            color = System.Drawing.Color.FromArgb(bs[4], 0, 0, 0);
                        else if (ColorMode == GLDrawColorMode.Colour)
                            color = System.Drawing.Color.FromArgb(bs[4], bs[1], bs[2], bs[3]);
                        else
                        {
                            int gr = (bs[1] + (bs[2] << 1) + bs[3]) >> 2;
                            color = System.Drawing.Color.FromArgb(bs[4], gr, gr, gr);
                        }
                        break;
                    case 4:
                        // The float in bytes 1–4 reaches only text records, because lines,
                        // polylines and circles set their own pen widths.
                        lineWidth = BitConverter.ToSingle(bs, 1);
                        break;
                    case 10:
                        // Four doubles at offsets 1, 9, 17 and 25 give the endpoints; each is
                        // shifted by the ViewBox corner, and Y is negated to match the flipped
                        // axis.
                        double x1 = BitConverter.ToDouble(bs, 1) - ViewBox.X1,
                        y1 = -(BitConverter.ToDouble(bs, 9) - ViewBox.Y1),
                        x2 = BitConverter.ToDouble(bs, 17) - ViewBox.X1,
                        y2 = -(BitConverter.ToDouble(bs, 25) - ViewBox.Y1);
                        using (System.Drawing.Pen p = new System.Drawing.Pen(color, 1))
                            g.DrawLine(p, (float)x1, (float)y1, (float)x2, (float)y2);
                        break;
                    case 11:
                    case 21:
                        {
                            // Width is a double at offset 2, byte 1 is not read, and coordinate
                            // pairs start at offset 10. The value count is the number of whole
                            // doubles after offset 10, trimmed to even. Example: a 50-byte record
                            // gives count 5, which is trimmed to 4, so two points. Nothing is
                            // drawn unless count exceeds 3, that is, unless there are at least two
                            // points.
                            float width = (float)BitConverter.ToDouble(bs, 2);
                            int count = (bs.Length - 10) / 8;
                            if ((count % 2) > 0) count--;
                            System.Drawing.PointF[] pts = new System.Drawing.PointF[count / 2];
                            if (count > 3)
                            {
                                int ii = 10;
                                int icon = 0;
                                for (int i = 0; i < count; i = i + 2)
                                {
                                    x1 = BitConverter.ToDouble(bs, ii) - ViewBox.X1;
                                    ii += 8;
                                    y1 = -(BitConverter.ToDouble(bs, ii) - ViewBox.Y1);
                                    ii += 8;
                                    pts[icon++] = new System.Drawing.PointF((float)x1, (float)y1);
                                }
                                // Type 11 strokes the points as an open polyline with the record's
                                // width, and type 21 fills the polygon they enclose.
                                if (bs[0] == 11)
                                    using (System.Drawing.Pen p = new System.Drawing.Pen(color, width))
                                        g.DrawLines(p, pts);
                                else
                                {
                                    System.Drawing.Drawing2D.GraphicsPath gp = new GraphicsPath();
                                    gp.AddLines(pts);
                                    using (System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(color))
                                        g.FillPath(b, gp);
                                    gp.Dispose();
                                }
                            }
                        }
                        break;
                    case 12:
                        {
                            // Unlike the position, the second value is negated without the ViewBox
                            // offset, and the text is decoded as UTF-16 from offset 41 to the
                            // record's end.
                            double x = BitConverter.ToDouble(bs, 1),
                            y = -BitConverter.ToDouble(bs, 9),
                            height = BitConverter.ToDouble(bs, 17);
                            x1 = BitConverter.ToDouble(bs, 25) - ViewBox.X1;
                            y1 = -(BitConverter.ToDouble(bs, 33) - ViewBox.Y1);
                            string TextString = System.Text.Encoding.Unicode.GetString(bs, 41, bs.Length - 41);
                            SHX.GDIDrawText(g, color, TextString, new System.Drawing.PointF((float)x1, (float)y1), x, height, y, lineWidth);
                        }
                        break;
                    case 13:
                        {
                            float cx = (float)(BitConverter.ToDouble(bs, 1) - ViewBox.X1);
                            float cy = -(float)(BitConverter.ToDouble(bs, 9) - ViewBox.Y1);
                            float r0 = (float)BitConverter.ToDouble(bs, 17);
                            // The centre and radius become the bounding square that DrawArc needs,
                            // and a 360° sweep draws the full circle.
                            cx -= r0;
                            cy -= r0;
                            r0 = r0 * 2;
                            using (System.Drawing.Pen p = new System.Drawing.Pen(color))
                                g.DrawArc(p, new System.Drawing.RectangleF(cx, cy, r0, r0), 0, 360);
                        }
                        break;
                        
                }
            }
            
        }
    }


}
