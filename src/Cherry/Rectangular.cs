/*
 * Selection rectangle shown while a box selection is dragged, defined by two opposite corners
 * given in any order. DrawShow fills it with a translucent colour, green-tinted when isR and
 * blue-tinted otherwise, then draws its outline, stippled only in the isR case. DBox returns the
 * corners sorted into minimum and maximum.
 */
using System;
using System.Linq;
using Bamboo;
using OpenGLV;

namespace Cherry
{
	public class Rectangular : Entity
	{
		Point2D startPoint;
		Point2D endPoint;

		public Rectangular(Point2D sp, Point2D ep)
		{
			startPoint = sp;
			endPoint = ep;
			Color = Color3ub.White;
		}

		public Point2D StartPoint
		{
			get { return startPoint; }
			set 
			{
				if (startPoint == value) return;
				startPoint = value;
				// Corner changes raise Created only while the entity belongs to a Document.
				// ToolBoxSelect moves EndPoint on every mouse move.
				if (Document != null) Created();
			}
		}

		public Point2D EndPoint
		{
			get { return endPoint; }
			set
			{
				if (endPoint == value) return;
				endPoint = value;
				if (Document != null) Created();
			}
		}

		/// <summary>
		/// True when dragged right to left; ToolBoxSelect passes this to BoxSelect to choose the
		/// selection mode.
		/// </summary>
		public bool isR
		{
			get { return startPoint.X > endPoint.X; }
		}

		public override void DrawShow(bool sel = false)
		{
			// Blending is enabled only for the 0.3-alpha fill and disabled right after, so later
			// drawing is not blended.
			VGL.glEnable(VGL.GL_BLEND);

			if (isR)
			{
				VGL.glColor4d(0, 255, 0, 0.3);
			}
			else
			{
				VGL.glColor4d(0, 0, 255, 0.3);
			}

			VGL.glBegin(VGL.GL_QUADS);
			VGL.glVertex2d(startPoint.X, startPoint.Y);
			VGL.glVertex2d(startPoint.X, endPoint.Y);
			VGL.glVertex2d(endPoint.X, endPoint.Y);
			VGL.glVertex2d(endPoint.X, startPoint.Y);
			VGL.glEnd();

			VGL.glDisable(VGL.GL_BLEND);

			if (isR)
			{
				// Stipple is enabled only around the outline and disabled after it, so it does not
				// carry over to later lines.
				VGL.glLineStipple(3, 0xAAAA);
				VGL.glEnable(VGL.GL_LINE_STIPPLE);
			}
			
			ZAN.DrawLineS(Color, new double[] { startPoint.X, startPoint.Y, 
					startPoint.X, endPoint.Y,
					endPoint.X, endPoint.Y,
					endPoint.X, startPoint.Y}, 0, true);

			if (isR)
			{
				VGL.glDisable(VGL.GL_LINE_STIPPLE);
			}
		}

		public override Box2D DBox()
		{
			// Sorting by min and max makes the box valid however the corners were dragged, so
			// (5,8) to (1,2) gives (1,2)-(5,8).
			return new Box2D(Math.Min(startPoint.X, endPoint.X),
			Math.Min(startPoint.Y, endPoint.Y),
			Math.Max(startPoint.X, endPoint.X),
			Math.Max(startPoint.Y, endPoint.Y));
		}
	}
}
