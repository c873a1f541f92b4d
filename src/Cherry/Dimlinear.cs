/*
 * Represents a linear dimension between two points that measures either their horizontal or their
 * vertical distance, and draws extension lines, a dimension line, two ticks and the measured
 * value. Its state is SP, EP, the isY flag and len. When isY is false, the horizontal distance is
 * shown on a horizontal line at y = SP.Y + len. When isY is true, the vertical distance is shown
 * on a vertical line at x = SP.X + len. SetBpoint derives isY and len from a placement point,
 * DrawDimlinear renders from that state, and DBox bounds it.
 */
using System;
using Bamboo;
namespace Cherry
{
	public class Dimlinear:Entity
	{
        private Point2D SP = null,EP=null;
        private int len = 0;
        /// <summary>
        /// Sizes in model units: Overshoot is how far the lines run past the points where they
        /// meet, Gap is the space left between a measured point and its extension line, TickSize
        /// sets the tick size, and TextHeight and TextOffset are passed to the text call.
        /// </summary>
        private int Overshoot=100,Gap=100,V3=4,TickSize=100,TextHeight=200,TextOffset=20;
        private bool isY = false; 
        public Dimlinear(Point2D sp, Point2D ep, int l = 0, bool isy = false)
        {
            SP = sp;
            EP = ep;
            this.len = l;
            this.isY = isy;
            Color = Color3ub.White;
        }
        /// <summary>
        /// panyi sets the extension-line Gap and textsize the TextHeight.
        /// </summary>
        public Dimlinear(Point2D sp, Point2D ep, int l, bool isy,int panyi,int textsize)
        {
            SP = sp;
            EP = ep;
            this.len = l;
            this.isY = isy;
            this.Gap = panyi;
            this.TextHeight = textsize;
            Color = Color3ub.White;
        }
        /// <summary>
        /// isY starts false, so a placement point that SetBpoint cannot classify leaves a
        /// horizontal measurement.
        /// </summary>
        public Dimlinear(Point2D sp, Point2D ep, Point2D pt)
        {
            SP = sp;
            EP = ep;
            this.SetBpoint(pt);
            Color = Color3ub.White;
        }
        public void SetBpoint(Point2D pt)
        {
            VECTOR2D vt = EP - SP;
            // Deltas are truncated to int, so a difference below one unit counts as zero and
            // selects the axis in the branches below.
            int a = (int)Math.Abs(vt.X);
            int b = (int)Math.Abs(vt.Y);
            if (a > 0 && b > 0)
            {
                double minx = Math.Min(SP.X, EP.X);
                double miny = Math.Min(SP.Y, EP.Y);
                double maxx = Math.Max(SP.X, EP.X);
                double maxy = Math.Max(SP.Y, EP.Y);
                // Only a point more than 10 units outside the points' bounding box switches
                // orientation, and only if it lies within the box's X span (horizontal) or Y span
                // (vertical); otherwise isY is kept. Example: SP(0,0), EP(1000,500), pt(500,800)
                // is outside and within the X span, so isY becomes false and len = 800.
                if (pt.X < minx - 10 || pt.Y < miny - 10 || pt.X > maxx + 10 || pt.Y > maxy + 10)
                {
                    if (pt.X >= minx && pt.X <= maxx)
                        this.isY = false;
                    else if (pt.Y >= miny && pt.Y <= maxy)
                        this.isY = true;
                }
            }
            else if (b == 0)
                this.isY = false;
            else if (a == 0)
                this.isY = true;

            if (isY)
                this.len = (int)(pt.X - SP.X);
            else
                this.len = (int)(pt.Y - SP.Y);
        }
        public Point2D EndPoint
        {
            set
            {
                this.EP =value;
                this.Created();
            }
            get
            {
                return this.EP;
            }
        }
        public Point2D StartPoint
        {
            set
            {
                this.SP =value;
                this.Created();
            }
            get
            {
                return this.SP;
            }
        }
        public override void DrawShow(bool sel = false)
        {
            this.DrawDimlinear();
        }
        public void DrawDimlinear()
        {
            // Each tick runs from (x−rx, y−rx) to (x+rx, y+rx) around a meeting point, and r is
            // also passed to DrawLineS; TickSize 100 gives r = 50 and rx ≈ 70.7.
            double r = TickSize * 0.5;
            double rx = r * 1.4142125;
            int chax, chay, d;
            double x1, x2;
            if (isY)
            {
                // The sign factors make the extension lines start Gap from the point and overshoot
                // the dimension line by Overshoot on whichever side it lies.
                chax = len >= 0 ? 1 : -1;
                ZAN.DrawLine(SP.X + Gap * chax, SP.Y, SP.X + len + Overshoot * chax, SP.Y);
                // The second extension line's direction depends on which side of EP the dimension
                // line lies, not on len, so both lines head toward it even when it sits between
                // the points.
                chax = SP.X + len >= EP.X ? 1 : -1;
                ZAN.DrawLine(EP.X + Gap * chax, EP.Y, SP.X + len + Overshoot * chax, EP.Y);
                chay = SP.Y <= EP.Y ? 1 : -1;
                ZAN.DrawLine(SP.X + len, SP.Y - Overshoot * chay, SP.X + len, EP.Y + Overshoot * chay);
                ZAN.DrawLineS(Color, new double[] { SP.X + len - rx, SP.Y - rx, SP.X + len + rx, SP.Y + rx }, r, false);
                ZAN.DrawLineS(Color, new double[] { SP.X + len - rx, EP.Y - rx, SP.X + len + rx, EP.Y + rx }, r, false);
                // The label is the absolute distance truncated to an integer, e.g. SP.Y 0 and EP.Y
                // 250.7 give 250.
                d = (int)Math.Abs(SP.Y - EP.Y);
                x1 = Math.Min(EP.Y, SP.Y);
                x2 = Math.Max(EP.Y, SP.Y);
                SHX.DrawText(d.ToString(), new Point2D(SP.X + len, x1), new Point2D(SP.X + len, x2), TextHeight, TextOffset, 0.7);
            }
            else
            {
                chay = len >= 0 ? 1 : -1;
                ZAN.DrawLine(SP.X, SP.Y + Gap * chay, SP.X, SP.Y + len + Overshoot * chay);
                chay = SP.Y + len >= EP.Y ? 1 : -1;
                ZAN.DrawLine(EP.X, EP.Y + Gap * chay, EP.X, SP.Y + len + Overshoot * chay);
                chax = SP.X <= EP.X ? 1 : -1;
                ZAN.DrawLine(SP.X - Overshoot * chax, SP.Y + len, EP.X + Overshoot * chax, SP.Y + len);
                ZAN.DrawLineS(Color, new double[] { SP.X - rx, SP.Y + len - rx, SP.X + rx, SP.Y + len + rx }, r, false);
                ZAN.DrawLineS(Color, new double[] { EP.X - rx, SP.Y + len - rx, EP.X + rx, SP.Y + len + rx }, r, false);
                d = (int)Math.Abs(SP.X - EP.X);
                x1 = Math.Min(EP.X, SP.X);
                x2 = Math.Max(EP.X, SP.X);
                SHX.DrawText(d.ToString(), new Point2D(x1, SP.Y + len), new Point2D(x2, SP.Y + len), TextHeight, TextOffset, 0.7);
            }
        }
		/// <summary>
		/// The box is padded on every side by the larger extent, or by the offset of the dimension
		/// line with its text (TextOffset + TextHeight) where that is more, so the line and its
		/// text fall inside it.
		/// </summary>
		public override Box2D DBox()
		{
            double minx = Math.Min(SP.X, EP.X);
            double miny = Math.Min(SP.Y, EP.Y);
            double maxx = Math.Max(SP.X, EP.X);
            double maxy = Math.Max(SP.Y, EP.Y);
            // Example: SP(0,0), EP(1000,500) and len 800 give d = max(1000, 800+20+200) = 1020 and
            // the box (−1020, −1020, 2020, 1520).
            double d = Math.Max(Math.Max(maxx - minx, maxy - miny), Math.Abs(len) + TextOffset + TextHeight);
            return new Box2D(minx - d, miny - d, maxx + d, maxy + d);
		}

    }
}
