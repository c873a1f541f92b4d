/*
 * Drives placement of a linear dimension in three left clicks. The first click starts a
 * zero-length DBLine preview at the found point, and the second swaps it for a Dimlinear across
 * the same two points. The third click fixes its position. isTan marks that positioning phase, and
 * MouseMove updates whichever preview Doc.DrawEntity holds. A right click drops the dimension in
 * progress, or leaves the tool when there is none.
 */
using System.Windows.Forms;
using Bamboo;
namespace Cherry
{
	public class ToolDimlinear:ToolBase
	{
        private bool isAdd = false;
        private bool isTan = false;
        public ToolDimlinear(bool isad = false)
        {
            this.isAdd = isad;
        }
		public override void Initialization()
		{
			Doc.Selections = null;
            Doc.DrawEntity = null;
			Doc.CommandString="指定起点";
		}
		public override void LMouseDown(int x,int y)
		{
			if(Doc.DrawEntity==null)
			{
                Point2D sp = Doc.FindMousePoint;
                Doc.DrawEntity = new DBLine(sp,sp);
                Doc.SangPoint = new CatchPt(sp, "");
				Doc.CommandString="指定终点";
			}
			else if(isTan)
			{
                // Only a tool built with isAdd true stores the finished dimension, inside a
                // Record_Begin/Record_End pair; otherwise the dimension is discarded.
                if (isAdd)
                {
                    Doc.Record_Begin();
                    AddEntity(Doc.DrawEntity);
                    Doc.Record_End();
                }

				Doc.DrawEntity=null;
                isTan = false;
				Doc.CommandString="指定起点";
			}
			else
			{
				DBLine py=(DBLine)Doc.DrawEntity;
                Doc.DrawEntity = new Dimlinear(py.StartPoint, py.EndPoint, py.EndPoint);
				isTan=true;
				Doc.CommandString="指定位置";
			}

		}
        public override void RMouseDown(int x, int y)
        {
            if (Doc.DrawEntity != null)
            {
                isTan = false;
                Doc.DrawEntity = null;
                Doc.CommandString = "指定起点";
            }
            else
            {
                Doc.Tool = null;
                Doc.DPaint();
            }
        }
		public override void MouseMove(int x,int y)
		{
			if(Doc.DrawEntity==null)
				Doc.FindPoint();
            else if (isTan)
            {
                (Doc.DrawEntity as Dimlinear).SetBpoint(Doc.MousePoint);
            }
			else
			{
				Doc.FindPoint();
                (Doc.DrawEntity as DBLine).EndPoint =Doc.FindMousePoint;
            }
			Doc.DPaint();
		}
	}
}
