/*
 * Models a circular arc given by a center, a radius and start and end angles in radians, which the
 * angle setters keep wrapped into 0..2π. Property setters and Move notify the owning Drawing
 * through Created whenever the arc is attached to one. DrawShow samples the arc into a GL line
 * strip and keeps the same sample points in PS, and Select later hit-tests against them, so
 * picking only works after the arc has been drawn at least once. Snapping, grips, binary file I/O,
 * text output and a Lisp entmake expression are all built from the same four fields.
 */
using System;
using System.Globalization;
using Autumn;
using OpenGLV;
using Bamboo;
using System.Collections.Generic;

namespace Cherry
{
    public class Arc:Entity
    {
        Point2D center;
        double radius;
        /// <summary>
        /// Angles are measured from the positive X axis, as the Cos/Sin evaluation in DrawShow
        /// shows.
        /// </summary>
        double startAngle;
        double endAngle;
        public Point2D Center
        {
            get { return center; }
            set
            {
                // An equal value returns early, so reassigning the same center triggers no Created
                // notification.
                if (center == value)
                    return;
                center = value;
                if (Document != null)
                    Created();
            }
        }
        public double Radius
        {
            get { return radius; }
            set
            {
                if (radius == value)
                    return;
                radius = value;
                if (Document != null)
                    Created();
            }
        }
        public double StartAngle
        {
            get { return startAngle; }
            set
            {
                // Wraps the input into 0..2π by whole turns: 7.0 becomes 7.0 − 2π ≈ 0.717, and
                // −1.0 becomes ≈ 5.283. Exactly 2π stays 2π because the first loop only subtracts
                // while the value is strictly greater.
                double Angle = value;
                for (; Angle > 2 * Math.PI; Angle -= 2 * Math.PI) ;
                for (; Angle < 0; Angle += 2 * Math.PI) ;
                // The comparison happens after wrapping, so setting 2π + 0.5 while 0.5 is stored
                // counts as no change.
                if (startAngle == Angle)
                    return;
                startAngle = Angle;
                if (Document != null)
                    Created();
            }
        }
        public double EndAngle
        {
            get { return endAngle; }
            set
            {
                // Same wrapping as StartAngle. The start can end up greater than the end, and
                // drawing and snapping treat that as an arc passing through angle zero.
                double Angle = value;
                for (; Angle > 2 * Math.PI; Angle -= 2 * Math.PI) ;
                for (; Angle < 0; Angle += 2 * Math.PI) ;
                if (endAngle == Angle)
                    return;
                endAngle = Angle;
                if (Document != null)
                    Created();
            }
        }
        /// <summary>
        /// Vertices from the last DrawShow call. The list is replaced on each draw and stays empty
        /// when the radius is below 1, in which case Select never reports a hit.
        /// </summary>
        List<Point2D> PS = new List<Point2D>();
        public override void DrawShow(bool sel = false)
        {
            PS = new List<Point2D>();
            if (radius < 1)
                return;
            // Segment count for a full turn is 30 for radii under 50, otherwise radius/2.5. For
            // example, radius 100 gives 40 steps of 2π/40 ≈ 0.157 rad.
            int num = radius < 50 ? 30 : (int)(radius / 2.5);
            double ds = 2 * Math.PI / num;
            double Sa = startAngle, Ea = endAngle;
            // Emits one vertex and records it in PS, so the hit-test polyline matches exactly what
            // was drawn.
            Action<double> Fun = (a) =>
            {
                double x1 = center.X + radius * Math.Cos(a);
                double y1 = center.Y + radius * Math.Sin(a);
                VGL.glVertex2d(x1, y1);
                PS.Add(new Point2D(x1, y1, 0));
            };
            // Sweep from start to end. When the start exceeds the end the arc crosses zero: start
            // 5.5 and end 0.5 give 0.5 − 5.5 + 2π ≈ 1.283.
            double ewd = (Ea - Sa);
            if (Sa > Ea) ewd += 2 * Math.PI;
            VGL.glBegin(VGL.GL_LINE_STRIP);
            // Emits the start vertex, then one vertex per step while more than a step of sweep
            // remains, then the exact end vertex. With start 0, end π/2 and radius 10 (step ≈
            // 0.209), this yields 0, seven steps up to ≈ 1.466, then π/2, for nine vertices in
            // all. Equal angles give a sweep of 0 and two coincident vertices.
            Fun(Sa);
            Sa += ds;
            for (; ewd > ds; ewd -= ds)
            {
                Fun(Sa);
                Sa += ds;
            }
            Fun(Ea);
            VGL.glEnd();
        }
        public override void Move(double x, double y, double z)
        {
            // Only X and Y of the center shift; the z offset is not applied.
            center.X += x;
            center.Y += y;
            if (Document != null)
                Created();
        }
        public override string ToString()
        {
            // Numbers use the current culture's ToString, unlike LispText, which forces the
            // invariant culture.
            string str = "<Cherry.Arc C='{0}' R='{1}' S='{2}' E='{3}' {4}/>";
            return string.Format(str, center.ToString(), radius.ToString(),
                startAngle.ToString(), endAngle.ToString(), Data());
        }
        public override void WriteFile(EFile f)
        {
            // The leading byte is skipped by ReadFile; the write order here must match the read
            // order there.
            f.WriteByte(1);
            // Layout is the marker byte, the base colour and layer, the center point, then radius,
            // start angle and end angle as doubles.
            base.WriteFile(f);
            ZAN.WritePoint2D(f, center);
            f.WriteDouble(radius);
            f.WriteDouble(startAngle);
            f.WriteDouble(endAngle);
        }
        public override void ReadFile(EFile f)
        {
            // Fields are assigned directly, so neither angle wrapping nor Created runs on loaded
            // data.
            f.ReadByte();
            base.ReadFile(f);
            center = ZAN.ReadPoint2D(f);
            radius = f.ReadDouble();
            startAngle = f.ReadDouble();
            endAngle = f.ReadDouble();
        }
        public override Box2D DBox()
        {
            // The box covers the full circle whatever the angles are, so it can be larger than the
            // arc itself.
            return new Box2D(center.X - radius, center.Y - radius,
                center.X + radius, center.Y + radius);
        }
        public override bool Select(Box2D e)
        {
            // Each sampled point and each chord between consecutive points is tested against the
            // box.
            if (PS.Count == 0)
                return false;
            if (e.Intersection(PS[0]))
                return true;
            for (int i = 1; i < PS.Count; i++)
            {
                if (e.Intersection(PS[i]))
                    return true;
                if (e.Intersection(new Line2D(PS[i - 1], PS[i])))
                    return true;
            }
            return false;
        }
        public override bool LBoxSelect(Box2D e)
        {
            return Select(e);
        }
        public override CatchPt FindEndCatch(Box2D e, Point2D p)
        {
            // Checks the center, then the start point, then the end point; the first one inside
            // the box wins.
            if (e.Intersection(Center))
                return new CatchEndPoint(Center);
            double x1 = center.X + radius * Math.Cos(startAngle);
            double y1 = center.Y + radius * Math.Sin(startAngle);
            if (e.Intersection(new Point2D(x1, y1, 0)))
                return new CatchEndPoint(new Point2D(x1, y1, 0));
            x1 = center.X + radius * Math.Cos(endAngle);
            y1 = center.Y + radius * Math.Sin(endAngle);
            if (e.Intersection(new Point2D(x1, y1, 0)))
                return new CatchEndPoint(new Point2D(x1, y1, 0));
            return null;
        }
        public override CatchPt FindNearestCatch(Box2D e, Point2D p)
        {
            // Takes the direction from the center toward the cursor and keeps it only if it falls
            // within the arc's sweep.
            Line2D L = new Line2D(Center, p);
            double v = L.Angle;
            // A non-wrapping arc needs v within [start, end]. A wrapping arc (start > end) rejects
            // only angles strictly between end and start: with start 5.5 and end 0.5, v = 6.0 or
            // 0.2 passes while v = 3.0 is rejected.
            if (startAngle < endAngle)
            {
                if (v < startAngle || v > endAngle)
                    return null;
            }
            else
            {
                if (v < startAngle && v > endAngle)
                    return null;
            }
            // Projects the cursor direction onto the circle, and the projected point must itself
            // lie in the pick box.
            double x = Center.X + radius * Math.Cos(v);
            double y = Center.Y + radius * Math.Sin(v);
            if (!e.Intersection(new Point2D(x, y, 0)))
                return null;
            return new CatchNearestPoint(new Point2D(x, y, 0));
        }
        public override void GetPinch(List<Pinch> Pinchs)
        {
            // Grip IDs are 0 for the center, 1 for the start point and 2 for the end point;
            // MovePinch dispatches on these.
            Action<Pinch, Entity> op = (p, e) => ((Arc)e).MovePinch(p);
            Pinchs.Add(new Pinch(this, center, 0, op));
            Pinchs.Add(new Pinch(this, new Point2D(center.X + radius * Math.Cos(startAngle), center.Y + radius * Math.Sin(startAngle)), 1, op));
            Pinchs.Add(new Pinch(this, new Point2D(center.X + radius * Math.Cos(endAngle), center.Y + radius * Math.Sin(endAngle)), 2, op));
        }
        public override Entity Copy()
        {
            // Fields are assigned directly, so the copy has no Document and nothing is notified;
            // colour is the only base property carried over.
            return new Arc() { center = center, radius = radius, startAngle = startAngle, endAngle = endAngle, Color = Color };
        }
        void MovePinch(Pinch p)
        {
            switch (p.ID)
            {
                case 0:
                    // Moving the center keeps the radius and angles, so the whole arc shifts.
                    Center = p.Point;
                    break;
                case 1:
                    // The angle grips go through the setters, so the new angle from the center to
                    // the dragged point is wrapped and Created fires. The radius stays unchanged
                    // even if the point lies off the circle.
                    StartAngle = new Line2D(Center, p.Point).Angle;
                    break;
                case 2:
                    EndAngle = new Line2D(Center, p.Point).Angle;
                    break;
            }
        }
        public override string LispText(double x, double y, string layer)
        {
            // Group codes used are 0 for entity type, 10 for center, 40 for radius, 50 for start
            // angle and 51 for end angle. Slot {3} receives the colour text and {4} the optional
            // layer pair.
            string PointS = "(entmake '((0 . \"ARC\")(100 . \"AcDbEntity\")(100 . \"AcDbCircle\"){3}{4}" +
                "(10 {0} {1} 0)(40 . {2})(50 . {5})(51 . {6})))\r";
            string Lay = "";
            // Backslashes are doubled before quotes are escaped, so the backslashes added for
            // quotes are not doubled again.
            if (Layer != null && Layer != "")
                Lay = "(8 . \"" + Layer.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\")";
            string c = ZAN.LispColor(Color);
            // The invariant culture keeps the decimal separator a period; x and y offset only the
            // center.
            return string.Format(PointS, (center.X + x).ToString(CultureInfo.InvariantCulture),
                (center.Y + y).ToString(CultureInfo.InvariantCulture), radius.ToString(CultureInfo.InvariantCulture),c, Lay,
                startAngle.ToString(CultureInfo.InvariantCulture), endAngle.ToString(CultureInfo.InvariantCulture));
        }
    }
}
