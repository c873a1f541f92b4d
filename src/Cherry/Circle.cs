/*
 * Circle entity stored as a centre and a radius. It draws itself as an OpenGL line strip, or
 * queues a byte record instead when ZAN.WriteData is set. It writes itself to an EFile and to an
 * AutoLISP entmake form, and supplies snap points and drag handles. DrawShow also fills PS with
 * the vertices it drew, and Select tests against those, so a hit depends on the last draw.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Windows.Forms;
using Autumn;
using Bamboo;
using Bitmap = System.Drawing.Bitmap;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using OpenGLV;
namespace Cherry
{
	//圆
	public class Circle : Entity {
		Point2D center;//中心点
		double radius;//半径
		/// <summary>
		/// Vertices of the last drawn polygon, with the first point added again at the end. PS is
		/// empty until DrawShow runs, and it stays empty when the radius is under 1 or data is
		/// being recorded.
		/// </summary>
		List<Point2D> PS = new List<Point2D>();
		public Circle(Point2D pt, double r){
			center = pt;
			radius = r;
			Color = Color3ub.White;
		}
		public Circle(){
			Color = Color3ub.White;
		}

		public Point2D Center{
			get{
				return center;
			}
			// Setters skip unchanged values and call Created only once the circle belongs to a
			// Document.
			set{
				if(center == value) return;
				center = value;
				if(Document != null){
					Created();
				}
			}
		}
		public double Radius{
			get{
				return radius;
			}
			set{
				if(radius == value) return;
				radius = value;
				if(Document != null){
					Created();
				}
			}
		}


		public override void DrawShow(bool sel = false){
			PS = new List<Point2D>();
			
			// Radii under 1 draw nothing and leave PS empty, so Select then never hits.
			if(radius < 1.0) return;




			// In recording mode a 25-byte record is queued instead of drawing: a tag byte, then
			// centre X, centre Y and radius as 8-byte doubles at offsets 1, 9 and 17.
			if(ZAN.WriteData){
				byte[] dt = new byte[25];
				dt[0] = 13;
				Array.Copy(BitConverter.GetBytes(Center.X), 0, dt, 1,8);
				Array.Copy(BitConverter.GetBytes(Center.Y), 0, dt, 9,8);
				Array.Copy(BitConverter.GetBytes(radius), 0, dt, 17,8);

				ZAN.DataS.Add(dt);
				return;
			}
			// Segment count is 30 below radius 50, else one per 2.5 units, e.g. radius 100 gives
			// 40. Since i runs to cnt inclusive, the last vertex lands back on the first.
			int cnt = radius < 50 ? 30 : (int)(radius / 2.5);
			double v = Math.PI * 2 / cnt;
			VGL.glBegin(VGL.GL_LINE_STRIP);
			for (int i = 0; i <= cnt; ++i) {
				double x = Center.X + radius * Math.Cos(v * i);
				double y = Center.Y + radius * Math.Sin(v * i);
				VGL.glVertex2d(x, y);
				PS.Add(new Point2D(x,y,0));
			}
			// PS gets the start point once more, so it ends with cnt + 2 points.
			if(PS.Count > 0){
				PS.Add(PS[0]);
			}
			VGL.glEnd();

			
		}
		public override void Move(double x, double y, double z){
			center.X += x;
			center.Y += y;
			if(Document != null){
				Created();
			}
		}
		public override string ToString(){
			string s = "<Cherry.Circle C='{0}' R='{1}' {2}/>";
			return string.Format(s, center.ToString(), radius.ToString(), Data());
		}
		public override void WriteFile(EFile f){
			// ReadFile must read back in exactly this order: the leading byte, base data, centre,
			// then radius.
			f.WriteByte(1);
			base.WriteFile(f);
			ZAN.WritePoint2D(f, center);
			f.WriteDouble(radius);
		}

		public override void ReadFile (EFile f){
			f.ReadByte();
			base.ReadFile(f);
			center = ZAN.ReadPoint2D(f);
			radius = f.ReadDouble();
			
		}
		public override Box2D DBox(){
			return new Box2D(center.X-radius,center.Y-radius,center.X+radius,center.Y+radius);
		}
		/// <summary>
		/// Each sampled vertex and each segment between consecutive PS points is tested against the
		/// box.
		/// </summary>
		public override bool Select(Box2D e) {
			for (int i = 0; i < PS.Count-1; i++) {
			    if (e.Intersection(PS[i])) return true ;
				if (e.Intersection(new Line2D(PS[i],PS[i+1]))) return true;//小区域选
			}
			return false;
		}
		public override bool LBoxSelect(Box2D e){
			return Select(e);
		}	

		public override CatchPt FindEndCatch(Box2D e, Point2D p){
			if(e.Intersection(Center)){
				return new CatchEndPoint(Center);
			}
			return null;
		}
		public override CatchPt FindNearestCatch(Box2D e, Point2D p){
			// Projects p onto the circle along the direction from the centre, then accepts that
			// point only if it lies in the box.
			Line2D l = new Line2D(Center, p);
			double angle = l.Angle;
			double x = Center.X + radius * Math.Cos(angle);
			double y = Center.Y + radius * Math.Sin(angle);
			if(e.Intersection(new Point2D(x,y,0)) == false){
				return null;
			}
			return new CatchNearestPoint(new Point2D(x,y,0));
		}

		/// <summary>
		/// Five handles are added: ID 0 at the centre and IDs 1 to 4 at the left, right, bottom and
		/// top. Each handle routes back to MovePinch.
		/// </summary>
		public override void GetPinch(List<Pinch> Pinchs){
			Action<Pinch, Entity> op = (p, e) => ((Circle)e).MovePinch(p);
			Pinchs.Add(new Pinch(this, center, 0, op));
			Pinchs.Add(new Pinch(this, new Point2D(center.X - radius, center.Y), 1, op));
			Pinchs.Add(new Pinch(this, new Point2D(center.X + radius, center.Y), 2, op));
			Pinchs.Add(new Pinch(this, new Point2D(center.X, center.Y - radius), 3, op));
			Pinchs.Add(new Pinch(this, new Point2D(center.X, center.Y + radius), 4, op));
		}

		void MovePinch(Pinch p){
			switch (p.ID) {
				case 0:
					Center = p.Point;
					break;
				case 1://左
					// A side handle changes the radius only while it stays more than 1 unit beyond
					// the centre on its own side. For example, with centre X 10, dropping the left
					// handle at 4 gives radius 6, while dropping it at 9.5 is ignored.
					if(p.X < center.X-1){
						Radius = center.X - p.X;
					}
					break;
				case 2://右
					if(p.X  > center.X + 1){
						Radius = p.X - center.X;
					}
					break;
				case 3:
					if(p.Y < center.Y-1){
						Radius = center.Y - p.Y;
					}
					break;
				case 4:
					if(p.Y > center.Y + 1){
						Radius = p.Y - center.Y;
					}
					break;
			}
		}//MovePinch

		public override bool isInside(Point2D Pt){
			// Compares Pt & center against the squared radius, so equality counts as inside.
			return ((Pt & center) <= radius * radius); 
		}

		public override Entity Copy(){
			// Only the centre, radius and colour are carried to the copy.
			return(new Circle(center, radius){Color = Color});
		}

		public override string LispText (double x, double y, string layer){
			// Builds an entmake list with DXF group 10 for the centre and 40 for the radius.
			// Placeholders 3 and 4 take the colour and layer pairs, and either may be empty.
			string s = "(entmake '((0 . \"CIRCLE\")(100 . \"AcDbEntity\")(100 . \"AcDbCircle\"){3}{4}";
			s += "(10 {0} {1} 0)(40 . {2})))\r";
			string ly = "";
			if(Layer != null && Layer != ""){
				// Backslashes are doubled before quotes are escaped, so the layer name stays a
				// single Lisp string.
				ly = "(8 . \"" + Layer.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\")";
			}
			string c = ZAN.LispColor(Color);
			// The centre is shifted by x and y, and invariant culture keeps a dot as the decimal
			// separator, unlike ToString.
			return string.Format(s, (center.X + x).ToString(CultureInfo.InvariantCulture), (center.Y  + y).ToString(CultureInfo.InvariantCulture), radius.ToString(CultureInfo.InvariantCulture),c,ly);
		}
	}//Circle
}//n
