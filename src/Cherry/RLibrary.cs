/*
 * Static 2D geometry helpers for Point2D and Line2D: distance, included angle, reflection,
 * rotation about a point, the miter line across a thick polyline corner, and the centre of the
 * circle through three points. Rotation is the core routine, and RotationR, RotationF and RoundPt
 * all reach it with a sine and cosine pair. Points built here get Z = 0.
 */
using System;
using Bamboo;
namespace Cherry
{
	public static class RLibrary
	{
		/// <summary>
		/// The constants are e, log2 e, log10 e, ln 2, ln 10, π, 2π, π/2, π/4, 1/π, 2/π, 2/√π, √2
		/// and 1/√2.
		/// </summary>
		public const double M_E = 2.71828182845904523536;
		public const double M_LOG2E = 1.44269504088896340736;
		public const double M_LOG10E = 0.434294481903251827651;
		public const double M_LN2 = 0.693147180559945309417;
		public const double M_LN10 = 2.30258509299404568402;
		public const double M_PI = 3.14159265358979323846;
		public const double M_2PI = 6.28318530717958647693;
		public const double M_PI_2 = 1.57079632679489661923;
		public const double M_PI_4 = 0.785398163397448309616;
		public const double M_1_PI = 0.318309886183790671538;
		public const double M_2_PI = 0.636619772367581343076;
		public const double M_2_SQRTPI = 1.12837916709551257390;
		public const double M_SQRT2 = 1.41421356237309504880;
		public const double M_SQRT1_2 = 0.707106781186547524401;


		public static double Distance(Point2D pt1, Point2D pt2)
		{
			// Plain Euclidean distance in X and Y.
			return Math.Sqrt((pt1.X - pt2.X) * (pt1.X - pt2.X) + (pt1.Y - pt2.Y) * (pt1.Y - pt2.Y));
		}

		public static double IncludedAngle(Point2D pt1, Point2D pt2, Point2D pt3)
		{
			double x1 = pt1.X - pt2.X;
			double y1 = pt1.Y - pt2.Y;
			double x2 = pt3.X - pt2.X;
			double y2 = pt3.Y - pt2.Y;

			// Gives the angle at pt2 between the legs to pt1 and pt3 from the normalised dot
			// product, in radians from 0 to π. A zero-length leg makes the denominator 0 and the
			// result NaN.
			double di = (x1 * x2 + y1 * y2) / Math.Sqrt((x1 * x1 + y1 * y1) * (x2 * x2 + y2 * y2));

			return Math.Acos(di);
		}

		public static Point2D Mirror(Point2D pt, Line2D L)
		{
			Point2D P = L.NearestPt(pt);

			// Reflects pt through the point P that L.NearestPt returns, giving 2P - pt. So pt
			// (3,1) with P (3,0) gives (3,-1).
			double px = P.X * 2 - pt.X;
			double py = P.Y * 2 - pt.Y;

			return new Point2D(px, py, 0);
		}

		public static Line2D TurnAngle(Point2D P1, Point2D P2, Point2D P3, double W)
		{
			// Only half the width is used as the offset to each side, and the sign of W is
			// ignored.
			W = Math.Abs(W); W /= 2;

			Line2D L1 = new Line2D(P1, P2);

			double a1 = L1.Angle;
			double dx1 = Math.Sin(a1) * W;
			double dy1 = Math.Cos(a1) * W;

			// If P3 repeats P1, or L1.Position reports 0 for it, there is no corner to miter. The
			// result is then a line through P2 from the (-dx1, +dy1) offset to the (+dx1, -dy1)
			// offset.
			if (P1 == P3 || L1.Position(P3) == 0)
			{
				return new Line2D(P2.X - dx1, P2.Y + dy1, P2.X + dx1, P2.Y - dy1);
			}

			Line2D L11 = new Line2D(P1.X - dx1, P1.Y + dy1, P2.X - dx1, P2.Y + dy1);
			Line2D L12 = new Line2D(P1.X + dx1, P1.Y - dy1, P2.X + dx1, P2.Y - dy1);

			Line2D L2 = new Line2D(P2, P3);

			double a2 = L2.Angle;
			double dx2 = Math.Sin(a2) * W;
			double dy2 = Math.Cos(a2) * W;

			Line2D L21 = new Line2D(P2.X - dx2, P2.Y + dy2, P3.X - dx2, P3.Y + dy2);
			Line2D L22 = new Line2D(P2.X + dx2, P2.Y - dy2, P3.X + dx2, P3.Y - dy2);

			// Each pair of same-side offset lines meets at one corner point, and the line between
			// the two corners crosses the joint at P2.
			Point2D p1 = L11.IntersectPt(L21);
			Point2D p2 = L12.IntersectPt(L22);

			return new Line2D(p1, p2);

		}

		public static Point2D Rotation(Point2D oP, Point2D Pt, double Si, double Co)
		{
			double dx = Pt.X - oP.X;
			double dy = Pt.Y - oP.Y;

			// Rotates Pt about oP given sine Si and cosine Co. Positive angles turn
			// counter-clockwise when Y points up.
			double X = (dx * Co - dy * Si) + oP.X;
			double Y = (dy * Co + dx * Si) + oP.Y;

			return new Point2D(X, Y, 0);
		}

		public static Point2D RotationV(Point2D Pt, double Si, double Co)
		{
			// Applies the same rotation about the origin.
			double x = Pt.X * Co - Pt.Y * Si;
			double y = Pt.Y * Co + Pt.X * Si;

			return new Point2D(x, y, 0);
		}

		/// <param name="A">弧度</param>
		public static Point2D RotationR(Point2D oP, Point2D Pt, double A)
		{
			double Si = Math.Sin(A);
			double Co = Math.Cos(A);

			return Rotation(oP, Pt, Si, Co);
		}

		public static Point2D RotationF(Point2D oP, Point2D Pt, double A)
		{
			// The negated sine turns by -A, the opposite sense to RotationR.
			double Si = Math.Sin(A) * -1;
			double Co = Math.Cos(A);

			return Rotation(oP, Pt, Si, Co);
		}

		public static Point2D RoundPt(Point2D P1, Point2D P2, Point2D P3)
		{
			Point2D m1 = new Point2D((P1.X + P2.X) / 2, (P1.Y + P2.Y) / 2, 0);
			Point2D m2 = new Point2D((P3.X + P2.X) / 2, (P3.Y + P2.Y) / 2, 0);

			// With Si = 1 and Co = 0, Rotation turns P1 by 90 degrees about m1, so L1 is the
			// perpendicular bisector of P1-P2 and L2 is that of P2-P3; they meet at the
			// circumcentre. For (0,0), (2,0), (2,2), L1 runs (1,0)-(1,-1), L2 runs (2,1)-(1,1),
			// and the result is (1,1).
			Line2D L1 = new Line2D(m1, RLibrary.Rotation(m1, P1, 1, 0));
			Line2D L2 = new Line2D(m2, RLibrary.Rotation(m2, P3, 1, 0));

			return L1.IntersectPt(L2);
		}

	}
}
