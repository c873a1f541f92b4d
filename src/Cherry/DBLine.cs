/*
 * Represents a straight segment between two 3D points, starting out white. The StartPoint and
 * EndPoint setters first report the change through Record_SetValue and then call Created, so each
 * edit is recorded while the old value is still in place. DrawShow either appends a packed 2D
 * record to ZAN.DataS, when ZAN.WriteData is set, or draws the segment with OpenGL, optionally
 * stippled. Picking and snapping work on the 2D line obtained through the implicit Line2D
 * conversion. The segment is also written to files, byte arrays and a Lisp entmake expression.
 */
using System;
using System.Globalization;
using Autumn;
using OpenGLV;
using Bamboo;
using System.Collections.Generic;

namespace Cherry
{
    /// <summary>
    /// 线对象
    /// </summary>
    public class DBLine:Entity
    {
        Point3D startPoint;
        Point3D endPoint;
        /// <summary>
        /// Any positive value turns on stippling in DrawShow; zero or a negative value draws a
        /// solid line.
        /// </summary>
        int linestipple;
        public DBLine(Point3D sp,Point3D ep)
        {
            startPoint = sp;
            endPoint = ep;
            // The Color setter calls Record_SetValue, which does nothing here because Document is
            // still unset.
            Color = Color3ub.White;
        }
        public DBLine()
        {
            startPoint = new Point3D();
            endPoint = new Point3D();
            Color = Color3ub.White;
        }
        public DBLine(double x1,double y1,double x2,double y2)
        {
            startPoint = new Point3D(x1, y1, 0);
            endPoint = new Point3D(x2, y2, 0);
            Color = Color3ub.White;
        }
        public Point3D MidPoint
        {
            get
            {
                // Component-wise average of the endpoints, recomputed on every read; FindEndCatch
                // uses it as the midpoint snap.
                return new Point3D((endPoint.X + startPoint.X) * 0.5,
                    (endPoint.Y + startPoint.Y) * 0.5,
                    (endPoint.Z + startPoint.Z) * 0.5);
            }
        }
        public Point3D StartPoint
        {
            get { return startPoint; }
            set 
            {
                if (startPoint == value)
                    return;
                // Called before the assignment, so the document is told about the property while
                // it still holds the old value.
                Record_SetValue("StartPoint");
                startPoint = value;
                Created();
            }
        }
        public Point3D EndPoint
        {
            get { return endPoint; }
            set 
            {
                if (endPoint == value)
                    return;
                Record_SetValue("EndPoint");
                endPoint = value;
                Created();
            }
        }
        /// <summary>
        /// Built from the two 3D points as a Line2D, which the snapping and picking code below work
        /// on.
        /// </summary>
        public Line2D Line
        {
            get
            { return new Line2D(startPoint, endPoint); }
        }
        public int LineStipple
        {
            get { return linestipple; }
            set
            {
                if (linestipple == value)
                    return;
                linestipple = value;
                if (Document != null)
                    Created();
            }
        }
        public override void DrawShow(bool sel = false)
        {
            if (ZAN.WriteData)
            {
                // Builds a 33-byte record: a leading 10, then start X, start Y, end X and end Y as
                // 8-byte doubles in machine byte order at offsets 1, 9, 17 and 25. Z is not
                // stored, and nothing is drawn in this mode.
                byte[] ds = new byte[33];
                ds[0] = 10;
                Array.Copy(BitConverter.GetBytes(startPoint.X),
                    0, ds, 1, 8);
                Array.Copy(BitConverter.GetBytes(startPoint.Y),
                    0, ds, 9, 8);
                Array.Copy(BitConverter.GetBytes(endPoint.X),
                    0, ds, 17, 8);
                Array.Copy(BitConverter.GetBytes(endPoint.Y),
                    0, ds, 25, 8);
                ZAN.DataS.Add(ds);
                return;
            }
            // Stippling is switched on only around this segment and switched off after glEnd, so
            // later primitives are not affected.
            if (linestipple > 0)
            {
                VGL.glLineStipple(3, 0xAAAA);
                VGL.glEnable(VGL.GL_LINE_STIPPLE);
            }
            VGL.glBegin(VGL.GL_LINES);
            VGL.glVertex3d(startPoint.X, startPoint.Y, startPoint.Z);
            VGL.glVertex3d(endPoint.X, endPoint.Y, endPoint.Z);
            VGL.glEnd();
            if (linestipple > 0)
            {
                VGL.glDisable(VGL.GL_LINE_STIPPLE);
            }
        }
        public override void Move(double x, double y, double z)
        {
            // All three coordinates shift, unlike Arc.Move, which ignores z.
            startPoint.X += x;
            startPoint.Y += y;
            startPoint.Z += z;
            endPoint.X += x;
            endPoint.Y += y;
            endPoint.Z += z;
            if (Document != null)
                Created();
        }
        public override string ToString()
        {
            string str = "<Cherry.DBLine SP='{0}' EP='{1}' {2}/>";
            return string.Format(str,StartPoint.ToString(),
                EndPoint.ToString(), Data());
        }
        public override void WriteFile(EFile f)
        {
            // The leading byte is read and discarded by ReadFile; the two orders must match.
            f.WriteByte(1);
            base.WriteFile(f);
            // After the marker byte and the base colour and layer come the start point and then
            // the end point.
            ZAN.WritePoint3D(f, startPoint);
            ZAN.WritePoint3D(f, endPoint);
        }
        public override void ReadFile(EFile f)
        {
            f.ReadByte();
            base.ReadFile(f);
            startPoint = ZAN.ReadPoint3D(f);
            endPoint  = ZAN.ReadPoint3D(f);
        }
        public override Box2D DBox()
        {
            // Axis-aligned box in X and Y only; a horizontal or vertical segment gives a box of
            // zero height or width.
            return new Box2D(Math.Min(startPoint.X, endPoint.X),
                Math.Min(startPoint.Y, endPoint.Y),
                Math.Max(startPoint.X, endPoint.X),
                Math.Max(startPoint.Y, endPoint.Y));
        }
        /// <summary>
        /// Lets a DBLine be passed wherever a Line2D is expected, as FindNearestCatch and
        /// FindInterCatch do.
        /// </summary>
        public static implicit operator Line2D(DBLine L)
        {
            return new Line2D(L.startPoint, L.endPoint);
        }
        public override CatchPt FindEndCatch(Box2D e, Point2D p)
        {
            // Priority is start, then end, then midpoint; only the first match inside the box is
            // returned.
            if (e.Intersection(startPoint))
                return new CatchEndPoint(startPoint);
            if (e.Intersection(endPoint))
                return new CatchEndPoint(endPoint);
            if (e.Intersection(MidPoint))
                return new CatchMidpoint(MidPoint);
            return null;
        }
        public override CatchPt FindNearestCatch(Box2D e, Point2D p)
        {
            // The segment must cross the pick box before the closest point on it to the cursor is
            // offered.
            if (e.Intersection(this) == false)
                return null;
            Line2D L = this;
            return new CatchNearestPoint(L.NearestPt(p));
        }
        public override void FindInterCatch(Box2D e, List<Line2D> es)
        {
            // Segments touching the box are collected so the caller can intersect them with each
            // other.
            if (e.Intersection(this))
                es.Add(this);
        }
        public override byte[] GetBytes()
        {
            // Base bytes (layer length, layer text, colour) come first, followed by the start and
            // end point bytes.
            List<byte> bytes = new List<byte>();
            bytes.AddRange(base.GetBytes());
            bytes.AddRange(startPoint.Bytes);
            bytes.AddRange(endPoint.Bytes);
            return bytes.ToArray();
        }
        public override void GetPinch(List<Pinch> Pinchs)
        {
            // Grip 0 is the start point and grip 1 the end point; MovePinch treats any ID other
            // than 0 as the end point.
            Pinchs.Add(new Pinch(this, startPoint, 0, MovePinch));
            Pinchs.Add(new Pinch(this, endPoint, 1, MovePinch));
        }
        private void MovePinch(Pinch p,Entity e)
        {
            DBLine L = e as DBLine;
            if (p.ID == 0)
            {
                // Going through the property setters records the change before the point is
                // replaced.
                L.StartPoint = p.Point;
            }
            else
            {
                L.EndPoint = p.Point;
            }
            if (Document != null)
                Created();
        }
        public override string LispText(double x, double y, string layer)
        {
            // Group codes used are 0 for entity type, 10 for start point and 11 for end point.
            // Slot {4} receives the colour and {5} the optional layer pair.
            string PointS = "(entmake '((0 . \"LINE\"){4}{5}(10 {0} {1})(11 {2} {3})))\r";
            string Lay = "";
            if (Layer != "")
                Lay = "(8 . \"" + (Layer ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\")";
            string c = ZAN.LispColor(Color);
            // The CultureInfo overload formats every double with a period as the decimal
            // separator. x and y offset both endpoints, and Z is omitted.
            return string.Format(CultureInfo.InvariantCulture, PointS, startPoint.X + x, startPoint.Y + y,
                endPoint.X + x, endPoint.Y + y, c, Lay);
        }
        public override Entity Copy()
        {
            // Only colour is carried over, and the copy has no Document until it is added to one.
            return new DBLine(startPoint, endPoint) { Color = Color };
        }
        public override bool GridPick(Box2D e)
        {
            // Endpoints are tested first, then the segment itself.
            if (e.Intersection(startPoint))
                return true;
            if (e.Intersection(endPoint))
                return true;
            return e.Intersection(new Line2D(startPoint, endPoint));
        }
    }
}
