/*
 * Holds an ordered list of 2D vertices with a width and an open/closed flag, and implements the
 * Entity operations for it: drawing, moving, hit tests against a pick box, snap points, grips,
 * file and byte serialization, offsetting and AutoLISP export. Most geometry walks segments i to
 * i+1 through the wrapping indexer, so this[Count] maps back to the first vertex and a closed
 * polyline gets its closing segment without special code. Setters and mutators call Created only
 * while Document is set, and writes made straight into Coordinates skip that call. WriteFile and
 * ReadFile must keep the same field order.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Bamboo;

namespace Cherry
{
	public class Polyline : Entity
	{
		/// <summary>
		/// Public and mutable. ToolLineS removes items from it directly, and those changes raise no
		/// Created notification.
		/// </summary>
		public List<Point2D> Coordinates;

		bool isClosed;

		double nWidth;

		public Polyline()
		{
			Coordinates = new List<Point2D>();
			Color = Color3ub.White;
		}

		/// <summary>
		/// Values are read in x, y pairs with Z set to 0, so (0, 0, 10, 0) gives the points (0,0)
		/// and (10,0). An even count is expected.
		/// </summary>
		public Polyline(params double[] ps)
		{
			Coordinates = new List<Point2D>();

			for (int i = 0; i < ps.Length; i += 2)
			{
				double px = ps[i];
				double py = ps[i + 1];

				Coordinates.Add(new Point2D(px, py, 0));
			}
			Color = Color3ub.White;
		}

		public Polyline(params Point2D[] ps)
		{
			Coordinates = new List<Point2D>();
			Coordinates.AddRange(ps);
			Color = Color3ub.White;
		}

		/// <summary>
		/// Builds a new list from the vertex array and carries over the closed flag, width, colour
		/// and layer. Document is not assigned here.
		/// </summary>
		public override Entity Copy()
		{
			Polyline p = new Polyline(Coordinates.ToArray());
			p.isClosed = isClosed;
			p.nWidth = nWidth;
			p.Color = Color;
			p.Layer = Layer;
			return p;
		}

		public int Count { 
			get { return Coordinates.Count; } 
		}

		public Point2D Last
		{
			// Last() throws on an empty list. The setter writes index Count - 1 and likewise needs
			// at least one vertex.
			get { return Coordinates.Last(); }
			set
			{
				Coordinates[Count - 1] = value;
				if(Document != null)Created();
			}
		}

		public Point2D this[int i]
		{
			get
			{
				// Reads wrap by one step. Any index at or past Count returns the first vertex and
				// any negative index returns the last, so this[Count] closes the ring and this[-1]
				// is the final point. The setter does not wrap.
				if (i >= Count) return Coordinates[0];
				else if (i < 0) return Coordinates.Last();
				else return Coordinates[i];
			}
			set
			{
				// Assigning an equal point does nothing, so no Created is raised.
				if (Coordinates[i] == value) return;
				Coordinates[i] = value;
				if (Document != null) Created();
			}
		}

		public Line2D Line(int i)
		{
			// An index of Count - 1 or higher, and any negative index, gives the closing segment
			// from the last vertex back to the first. For 3 points, Line(2) and Line(5) are both
			// (p2, p0).
			if (i >= Count - 1) return new Line2D(this[Count - 1], this[0]);
			if (i < 0) return new Line2D(this[Count - 1], this[0]);
			return new Line2D(this[i], this[i + 1]);
		}

		public bool Closed
		{
			get { return isClosed; }
			set
			{
				if (isClosed == value) return;
				isClosed = value;
				if (Document != null) Created();
			}
		}

		public double Width
		{
			get { return nWidth; }
			set
			{
				if (nWidth == value) return;
				nWidth = value;
				if (Document != null) Created();
			}
		}

		public void AddPoint(double x, double y)
		{
			Coordinates.Add(new Point2D(x, y, 0));
			if (Document != null) Created();
		}

		public void AddPoint(Point2D pt)
		{
			Coordinates.Add(pt);
			if (Document != null) Created();
		}

		public void Insert(int i, Point2D pt)
		{
			// An index past the last vertex appends through AddPoint rather than going to
			// List.Insert.
			if (i > Count - 1) AddPoint(pt);
			else Coordinates.Insert(i, pt);
			if (Document != null) Created();
		}

		public override void DrawShow(bool sel = false)
		{
			ZAN.DrawLineS(Coordinates, nWidth, isClosed);
		}

		public override void Move(double x, double y, double z)
		{
			// Each point is shifted by (x, y) and stored back by index. z is not applied.
			for (int i = 0; i < Count; i++)
			{
				Point2D p = this[i];
				p.X = p.X + x;
				p.Y = p.Y + y;
				Coordinates[i] = p;
			}
			if (Document != null) Created();
		}

		public override string ToString()
		{
			// Produces an XML-like element holding the comma-joined points, the width and the
			// closed flag, followed by the text from Data().
			string f = @"<Cherry.Polyline PS='{0}' W='{1}' CD='{2}' {3}/>";

			string[] ar = Coordinates.Select(p => p.ToString()).ToArray();

			string ps = string.Join(",", ar);

			return string.Format(f, ps, Width, isClosed.ToString(), Data());
		}


		/// <summary>
		/// The layout is marker byte, base entity data, width, closed flag, point count, then
		/// points; ReadFile reads the same sequence.
		/// </summary>
		public override void WriteFile(Autumn.EFile f)
		{
			f.WriteByte(1);
			base.WriteFile(f);

			f.WriteDouble(Width);

			f.WriteBool(isClosed);

			f.WriteInt32(Coordinates.Count);

			if (Coordinates.Count > 0)
			{
				foreach (Point2D p in Coordinates)
				{
					ZAN.WritePoint2D(f, p);
				}
			}
		}

		public override void ReadFile(Autumn.EFile f)
		{
			// Skips the marker byte that WriteFile emits, then reads the fields in the same order.
			// Points are appended to the existing Coordinates, so the list should be empty
			// beforehand to match the file.
			f.ReadByte();
			base.ReadFile(f);

			Width = f.ReadDouble();

			isClosed = f.ReadBool();

			int count = f.ReadInt32();

			while (count > 0)
			{
				Coordinates.Add(ZAN.ReadPoint2D(f));
				count--;
			}

			Coordinates.TrimExcess();
		}

		public override Box2D DBox()
		{
			// Gives the axis-aligned bounds of all vertices. Min and Max throw on an empty list.
			return new Box2D(Coordinates.Min(P => P.X),
					Coordinates.Min(P => P.Y),
					Coordinates.Max(P => P.X),
					Coordinates.Max(P => P.Y));
		}

		public override bool Select(Box2D e)
		{
			// Returns true as soon as any segment touches the box. Fewer than two points never
			// select.
			if (Count < 2) return false;

			// There are Count - 1 segments when open and Count when closed, and the last closed
			// segment uses this[Count], which wraps to vertex 0. Four closed points give 0-1, 1-2,
			// 2-3 and 3-0.
			int n = Count - 1;
			if (isClosed) n++;

			for (int i = 0; i < n; i++)
			{
				if (e.Intersection(new Line2D(this[i], this[i + 1])))
					return true;
			}

			return false;
		}

		public override bool GridPick(Box2D e)
		{
			if (Count < 2) return false;

			int n = Count - 1;
			if (isClosed) n++;

			// Tests the start vertex of each segment before the segment itself. LBoxSelect runs
			// the same two tests in the opposite order.
			for (int i = 0; i < n; i++)
			{
				if (e.Intersection(this[i])) return true;
				if (e.Intersection(new Line2D(this[i], this[i + 1])))
					return true;
			}

			return false;
		}

		public override bool LBoxSelect(Box2D e)
		{
			if (Count < 2) return false;

			int n = Count - 1;
			if (isClosed) n++;

			for (int i = 0; i < n; i++)
			{
				if (e.Intersection(new Line2D(this[i], this[i + 1]))) return true;

				if(e.Intersection(this[i])) return true;
			}

			return false;
		}

		public override CatchPt FindEndCatch(Box2D e, Point2D p)
		{
			if (Count < 2) return null;
			// Vertices take priority: the first vertex inside the box wins, and midpoints are
			// tried only when no vertex is hit.
			for (int i = 0; i < Count; i++)
			{
				if (e.Intersection(this[i]))
				{
					return new CatchEndPoint(this[i]);
				}
			}

			int n = Count - 1;
			if (isClosed) n++;

			for (int i = 0; i < n; i++)
			{
				// Takes the midpoint of segment i, so (0,0)-(4,2) gives (2,1). The midpoint of the
				// closing segment is included when the polyline is closed.
				double rx = (this[i].X + this[i + 1].X) / 2;
				double ry = (this[i].Y + this[i + 1].Y) / 2;

				if (e.Intersection(new Point2D(rx, ry, 0)))
				{
					return new CatchMidpoint(rx, ry);
				}

			}

			return null;
		}

		public override CatchPt FindNearestCatch(Box2D e, Point2D p)
		{
			// With fewer than two points n is 0 or -1, so the loop does not run and null is
			// returned. Otherwise the first segment touching the box yields its point nearest p.
			int n = Count - 1;
			if (isClosed) n++;

			for (int i = 0; i < n; i++)
			{
				Line2D L = new Line2D(this[i], this[i + 1]);

				if (e.Intersection(L))
				{
					return new CatchNearestPoint(L.NearestPt(p));
				}
			}

			return null;
		}

		public override void FindInterCatch(Box2D e, List<Line2D> es)
		{
			if (Count < 2) return;

			// Only the first segment crossing the box is added before returning, so each call adds
			// at most one segment to es.
			int n = Count - 1;
			if (isClosed) n++;

			for (int i = 0; i < n; i++)
			{
				Line2D L = new Line2D(this[i], this[i + 1]);

				if (e.Intersection(L))
				{
					es.Add(L);
					return;
				}
			}
		}

		public override byte[] GetBytes()
		{
			// The layout is base bytes, width as 8 bytes, closed as 1 byte, count as 4 bytes, then
			// each point's Bytes in list order.
			List<byte> bytes = new List<byte>();
			bytes.AddRange(base.GetBytes());
			bytes.AddRange(BitConverter.GetBytes(this.Width));
			bytes.AddRange(BitConverter.GetBytes(this.isClosed));
			bytes.AddRange(BitConverter.GetBytes(Count));
			for (int i = 0; i < Count; i++)
			{
				bytes.AddRange(Coordinates[i].Bytes);
			}

			return bytes.ToArray();
		}

		public override bool isInside(Point2D Pt)
		{
			// Uses ray casting. A horizontal ray from Pt runs right to 50 past the segment's
			// larger X, and a crossing counts when Intersect returns a positive value; an odd
			// total means inside. The loop runs Count times, so the closing segment through
			// this[Count] is always tested. For the square (0,0),(10,0),(10,10),(0,10) and Pt
			// (5,5), only the edge at X = 10 qualifies, n is 1, and the result is true.
			int n = 0;
			for (int i = 0; i < Count; i++)
			{
				Point2D P1 = this[i];
				Point2D P2 = this[i + 1];

				if (Pt.Y >= Math.Min(P1.Y, P2.Y) && Pt.Y <= Math.Max(P1.Y, P2.Y))
				{
					double x = Math.Max(P1.X, P2.X);
					if (Pt.X < x) 
					{
						if (new Line2D(Pt, new Point2D(x + 50, Pt.Y, 0)).Intersect(new Line2D(P1, P2)) > 0)
						{
							n++;
						}
					}
				}
			}

			if (n == 0) return false;
			if (n % 2 == 0) return false;
			return true;
		}

		public Point2D[] Offset(double u)
		{
			// Returns one offset point per vertex. Ls holds every segment offset by u, including
			// the closing one at index Count - 1, because Line wraps that index.
			Point2D[] pts = new Point2D[Count];

			Line2D[] Ls = new Line2D[Count];
			for (int i = 0; i < Count; i++)
			{
				Ls[i] = Line(i).Offset(u);
			}

			for (int i = 0; i < Count - 1; i++)
			{
				if (i == 0)
				{
					pts[0] = Ls[0].StartPoint;
				}
				else
				{
					Line2D L = Line(i);
					// Each interior vertex takes the intersection of the two neighbouring offset
					// segments. When Intersect reports 1 for the source segments, the start of the
					// offset segment is used instead.
					if (L.Intersect(Line(i - 1)) == 1)
					{
						pts[i] = Ls[i].StartPoint;
					}
					else
					{
						pts[i] = Ls[i].IntersectPt(Ls[i - 1]);
					}
				}

				// The last vertex of an open run is the end of the last real offset segment.
				if (i == Count - 2)
				{
					pts[Count - 1] = Ls[Count - 2].EndPoint;
				}
			}

			if (isClosed)
			{
				// For a closed shape, Line(Count) is the closing segment. The first and last
				// points are recomputed as intersections with the offset closing segment unless
				// Intersect reports 1.
				Line2D CA = Line(Count);
				if (CA.Intersect(Line(0)) != 1)
				{
					pts[0] = Ls[0].IntersectPt(Ls[Count - 1]);
				}

				CA = Line(Count);
				if (CA.Intersect(Line(Count - 2)) != 1)
				{
					pts[Count - 1] = Ls[Count - 1].IntersectPt(Ls[Count - 2]);
				}
			}

			return pts;
		}

		public override void GetPinch(List<Pinch> Pinchs)
		{
			// Creates one grip per vertex, and the grip's ID is the vertex index that MovePinch
			// later writes.
			for (int i = 0; i < Count; i++)
			{
				Pinchs.Add(new Pinch(this, this[i], i, MovePinch));
			}
		}

		void MovePinch(Pinch p, Entity e)
		{
			Polyline pl = (Polyline)e;

			double X = p.X;
			double Y = p.Y;

			// Snaps the dragged vertex to a neighbour's X or Y when it is within
			// Document.ALIGNMENT, which lines edges up horizontally or vertically. Neighbours come
			// from the wrapping indexer, so vertex 0 compares with the last vertex, and the last
			// with vertex 0, even when the polyline is open. The checks against the next vertex
			// run last, so they win when both neighbours are in range.
			if (Math.Abs(pl[p.ID - 1].X - X) < Document.ALIGNMENT) X = pl[p.ID - 1].X;
			if (Math.Abs(pl[p.ID - 1].Y - Y) < Document.ALIGNMENT) Y = pl[p.ID - 1].Y;
			if (Math.Abs(pl[p.ID + 1].X - X) < Document.ALIGNMENT) X = pl[p.ID + 1].X;
			if (Math.Abs(pl[p.ID + 1].Y - Y) < Document.ALIGNMENT) Y = pl[p.ID + 1].Y;

			pl[p.ID] = new Point2D(X, Y, 0);

			pl.Created();
		}

		public override string LispText(double x, double y, string layer)
		{
			if (Count < 2) return "";

			// Builds an AutoLISP entmake form for an LWPOLYLINE. Group 90 is the vertex count,
			// each vertex is a 10 entry with 40 and 41 set to the width, and cl adds 70 . 1 when
			// closed and 8 for the layer. Fewer than two points give an empty string.
			string format = "(entmake '((0 . \"LWPOLYLINE\")(100 . \"AcDbEntity\")(100 . \"AcDbPolyline\"){0}(90 . {1}){2}{3}))\r";
			string fpoint = "(10 {0} {1})(40 . {2})(41 . {2})\r";

			string cl = "";
			if (Closed) cl = "(70 . 1)";
			// Backslashes are escaped before quotes, so the backslashes added for quotes are not
			// doubled.
			if (Layer != null && Layer != "") cl += "(8 . \"" + Layer.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\")";

			string c = ZAN.LispColor(Color);

			string fts = "";
			foreach(Point2D p in Coordinates)
			{
				// Every vertex is shifted by (x, y) and formatted with the invariant culture, so the
				// decimal separator is always a point.
				fts += string.Format(fpoint, (p.X + x).ToString(CultureInfo.InvariantCulture), (p.Y + y).ToString(CultureInfo.InvariantCulture), nWidth.ToString(CultureInfo.InvariantCulture));
			}

			return string.Format(format, c, Count.ToString(), fts, cl);
		}

	}
}
