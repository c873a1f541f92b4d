/*
 * Selection tool. A left click tries a single pick at the cursor and, if nothing is hit, starts a
 * Rectangular in Doc.DrawEntity that MouseMove stretches. The next left click box-selects with its
 * box and direction, then clears it. Fnc filters both kinds of selection, and a right click ends
 * the tool.
 */
using System;
using Bamboo;

namespace Cherry
{
	public class ToolBoxSelect : ToolBase
	{
		Func<Entity, bool> Fnc;

		public ToolBoxSelect(Func<Entity, bool> fnc = null)
		{
			Fnc = fnc; 
		}

		public override void Initialization()
		{
			Doc.Selections = null;
			Doc.DrawEntity = null;
			Doc.CursorV = CursorType.POINT;
			Doc.CommandString = "选择对象";
		}

		public override void LMouseDown(int x, int y)
		{
			if (Doc.DrawEntity == null)
			{
				Entity e = Doc.AloneSelect(x, y, false, false, Fnc);

				if (e == null)
				{
					Doc.DrawEntity = new Rectangular(Doc.MousePoint, Doc.MousePoint);
				}
			}
			else
			{
				Rectangular rr = (Rectangular)Doc.DrawEntity;

				Box2D B = Doc.DrawEntity.DBox();

				Doc.BoxSelect(B, rr.isR, false, Fnc);

				Doc.DrawEntity = null;
			}


		}

		public override void RMouseDown(int x, int y)
		{

			Doc.Tool = null;
			Doc.DPaint();
		}

		public override void MouseMove(int x, int y)
		{
			if (Doc.DrawEntity != null)
			{
				(Doc.DrawEntity as Rectangular).EndPoint = Doc.MousePoint;
			}

			Doc.DPaint();
		}
	}
}
