/*
 * Point marker drawn as a circle of radius R around X, Y. It is an outline when W is 0, a filled
 * disc when W exceeds R − 1, and otherwise a ring W thick, with optional Text fitted inside.
 * Property setters clamp their inputs, ignore unchanged values and call Created once the entity
 * belongs to a Document.
 */
using System;
using System.Windows.Forms;
using Autumn;
using Bamboo;
using System.Linq;
using Bitmap = System.Drawing.Bitmap;
using System.Drawing;
using System.Drawing.Drawing2D;
using OpenGLV;
namespace Cherry
{
	public class DBPoint : Entity{
		private double _X;
		private double _Y;
		private double _R;
		private double _W;
		private string txt="";
		public DBPoint(double x, double y, double r){
			_X = x;
			_Y = y;
			// The radius is floored at 1 here and in the R setter.
			_R = Math.Max(r, 1);
		}
		public DBPoint(Point2D p, double r):this(p.X,p.Y, r){}
		public Point2D Point{
			get{
				return new Point2D(_X, _Y, 0);
			}
			set{
				_X = value.X;
				_Y = value.Y;
				if(Document != null){
					Created();
				}
			}
		}
		public double X{
			get{
				return _X;
			}
			set{
				if(_X == value) return;
				_X = value;
				if(Document != null){
					Created();
				}
			}
		}
		public double Y{
			get{
				return _Y;
			}
			set{
				if(_Y == value) return;
				_Y = value;
				if(Document != null){
					Created();
				}
			}
		}
		public double R{
			get{
				return _R;
			}
			set{
				value = Math.Max(value, 1);
				if(_R == value) return;
				_R = value;
				if(Document != null){
					Created();
				}
			}
		}
		public double W{
			get{
				return _W;
			}
			set{
				if(value < 0) value = 0;
				// W is held between 0 and the radius current at the moment it is set.
				if(value > _R) value = _R;
				if(_W == value) return;
				_W = value;
				if(Document != null){
					Created();
				}
			}
		}
		public string Text{
			get{
				return txt;
			}
			set{
				// Text is stored trimmed, so surrounding spaces never count as a change.
				value = value.Trim();
				if(txt == value){
					return;
				}
				txt = value;
				if(Document != null){
					Created();
				}
			}
		}
	
		public override void DrawShow(bool sel = false){
			// Same segment count rule as Circle: 30 below radius 50, else R / 2.5.
			int cnt = R < 50 ? 30 : (int)(R / 2.5);
			double v = Math.PI*2 / cnt;
			if((W == 0) | (W > R-1)){
				if(W == 0)
					VGL.glBegin(VGL.GL_LINE_STRIP);
				else
					VGL.glBegin(VGL.GL_TRIANGLE_FAN);
	
				for (int i = 0; i <= cnt; ++i) {
					VGL.glVertex2d(X+R*Math.Cos(v*i),Y+R*Math.Sin(v*i));
				}
				VGL.glEnd();
			}else{
				// In the ring case, each quad joins the previous outer and inner vertices to the
				// current ones. For example, R 10 and W 3 give an inner radius of 7.
				double Rw = R - W;
				double x1=0, y1=0, x2=0, y2=0;
				VGL.glBegin(VGL.GL_QUADS);
				for (int i = 0; i <= cnt; ++i) {
					if(i > 0){
						VGL.glVertex2d(x2,y2);
						VGL.glVertex2d(x1,y1);
					}
					x1=X+R*Math.Cos(v*i); y1=Y+R*Math.Sin(v*i);
					x2=X+Rw*Math.Cos(v*i); y2=Y+Rw*Math.Sin(v*i);
					if(i > 0){
						VGL.glVertex2d(x1,y1);
						VGL.glVertex2d(x2,y2);
					}
				}

				VGL.glEnd();
			}

			if(txt != ""){
				// Text fills the square inscribed in the inner circle: its corner sits (R −
				// W)·0.707 below and left of the centre, its height is twice that, and p scales
				// the width to match. For example, R 10 and W 0 give a square of about 14.14.
				double r = (R - W) * 0.707;
				double x = X - r, y = Y - r;
				r *= 2;
				double w = SHX.GetWidth(txt, r, 1);
				double p = r / w;
				SHX.DrawText(txt, new Point2D(x, y, 0), r, 0, p);
			}
		}

		public override void Draw(){
			if(Visible) return;
			VGL.glColor3ub(Color.R, Color.G, Color.B);
			// Selection overrides the entity colour with red.
			if(isSelected){
				VGL.glColor3ub(255, 0, 0);
			}
			VGL.glCallList(DrawID);
		}

		public override Box2D DBox(){
			return new Box2D(X-R, Y-R, X+R, Y+R);
		}

		public override void Move(double x, double y, double z){
			_X += x;
			_Y += y;
			Created();
		}

		public override CatchPt FindEndCatch(Box2D e, Point2D p){
			// A cheap box reject comes first, then a squared-distance test, and a hit snaps to the
			// centre.
			if(DBox().Intersection(p) == false){
				return null;
			}
			double dx = p.X - X;
			double dy = p.Y - Y;
			dx*=dx;dy*=dy;
			if((dx+dy) <= R*R){
				return new CatchEndPoint(Point);
			}
			return null;
		}
		
		public override bool Select(Box2D e){
			return base.Select(e);
		}
		
	}
}
