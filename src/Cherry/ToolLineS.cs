/*
 * Draws one polyline whose last vertex is a rubber-band point that follows the mouse. The first
 * click creates it with two equal points, and each later click appends the clicked point, which
 * stays fixed while the new last vertex follows. A right click or input C drops the trailing
 * vertex and, when more than two points existed, adds the polyline as one recorded step, closed
 * for C.
 */
using System;
using Bamboo;

namespace Cherry
{
	public class ToolLineS : ToolBase
	{
		public override void Initialization()
		{
			Doc.DrawEntity = null;
			Doc.CommandString = "指定起点";
		}

		public override void LMouseDown(int x, int y)
		{
			Point2D Pt = Doc.FindMousePoint;

			if (Doc.DrawEntity == null)
			{
				Doc.DrawEntity = new Polyline(Pt, Pt);
				Doc.SangPoint = new CatchPt(Pt, "");
				Doc.CommandString = "指定下一点";
			}
			else
			{
				Polyline pl = (Polyline)Doc.DrawEntity;
				pl.AddPoint(Pt);
			}

			Doc.DPaint();
		}

		public override void RMouseDown(int x, int y)
		{
			if (Doc.DrawEntity != null)
			{
				Polyline pl = (Polyline)Doc.DrawEntity;
				// Clicking A, clicking B, then right clicking gives [A, B, B] with Count 3, so the
				// trailing B is removed and [A, B] is added. Right clicking straight after the
				// first click leaves Count at 2, and nothing is added.
				if (pl.Count > 2)
				{
					pl.Coordinates.RemoveAt(pl.Count - 1);
					Doc.Record_Begin();
					AddEntity(pl);
					Doc.Record_End();
				}

				Doc.DrawEntity = null;
				Doc.CommandString = "指定起点";
			}
			else
			{ 
				Doc.Tool = null; 
			}

			Doc.DPaint();
		}

		public override void MouseMove(int x, int y)
		{
			Doc.FindPoint();

			Point2D Pt = Doc.FindMousePoint;

			if (Doc.DrawEntity != null)
			{
				Polyline pl = (Polyline)Doc.DrawEntity;
				pl[pl.Count - 1] = Pt;
			}

			Doc.DPaint();
		}

		public override void InputEvent(string e)
		{
			if (Doc.DrawEntity != null && e.Trim().ToUpper() == "C")
			{
				Polyline pl = (Polyline)Doc.DrawEntity;
				if (pl.Count > 2)
				{
					pl.Coordinates.RemoveAt(pl.Count - 1);
					pl.Closed = true;
					Doc.Record_Begin();
					AddEntity(pl);
					Doc.Record_End();
				}

				Doc.DrawEntity = null;
				Doc.CommandString = "指定起点";
			}

			Doc.DPaint();
		}
	}
}
