/*
 * Draws chained line segments. The first left click starts a DBLine at the snapped point and
 * MouseMove drags its end. Each later click records the line as one step and starts a new one at
 * its end point. A right click drops the line in progress, and a second right click leaves the
 * tool.
 */
using Bamboo;

namespace Cherry
{
	public class ToolLine : ToolBase
	{
		public override void Initialization()
		{
			Doc.DrawEntity = null;
			Doc.CommandString = "指定起点";
		}

		public override void LMouseDown(int x, int y)
		{
			if (Doc.DrawEntity == null)
			{
				Point2D pt = Doc.FindMousePoint;

				Doc.DrawEntity = new DBLine(pt, pt);
				Doc.SangPoint = new CatchPt(pt, "");
				Doc.CommandString = "指定终点";
			}
			else
			{
				Doc.Record_Begin();

				AddEntity(Doc.DrawEntity);

				Doc.Record_End();

				Point2D pt = (Doc.DrawEntity as DBLine).EndPoint;

				Doc.DrawEntity = new DBLine(pt, pt);
				Doc.SangPoint = new CatchPt(pt, "");
			}
		}

		public override void RMouseDown(int x, int y)
		{
			if (Doc.DrawEntity != null)
			{ 
				Doc.DrawEntity = null;
				Doc.CommandString = "指定起点";
				return;
			}

			Doc.Tool = null;
			Doc.DPaint();
		}

		public override void MouseMove(int x, int y)
		{
			Doc.FindPoint();

			Point2D Pt = Doc.FindMousePoint;

			if (Doc.DrawEntity != null)
			{
				(Doc.DrawEntity as DBLine).EndPoint = Pt;
			}

			Doc.DPaint();
		}

	}
}
