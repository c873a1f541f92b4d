/*
 * Runs an interactive move command as a state machine driven by mouse clicks, mouse movement and
 * typed input. While Step is 0, left clicks pick entities or drag a selection box. A right click
 * with a non-empty selection sets Step 1, and the next left click fixes a base point and starts a
 * preview line. A second left click or a typed distance then moves every selected entity and
 * returns to Step 0. Doc.DrawEntity holds the temporary preview shape, and MouseMove stretches its
 * end point.
 */
using System;
using Bamboo;

namespace Cherry
{
    ///<summary>移动命令</summary>
    public class MoveTool :ToolBase
    {
        ///<summary>当前状态0:没执行,1~2等待输入</summary>
        int Step;
        ///<summary>初始化命令</summary>
        public override void Initialization()
        {
            Doc.DrawEntity = null;
            Doc.CursorV = CursorType.POINT;
            Doc.CommandString = "选择对象";
        }
        ///<summary>单击左鍵</summary>
        ///<param name="x">鼠标X坐标</param>
        ///<param name="y">鼠标Y坐标</param>
        public override void LMouseDown(int x, int y)
        {
            if (Step > 0)//Step=0,没有执行
            {
                if (Step == 1)//指定基点
                {
                    Point2D p1 = Doc.FindMousePoint;
                    Doc.CommandString = "指定第二点";
                    Doc.DrawEntity = new DBLine(p1, p1);
                    Doc.SangPoint = new CatchPt(p1, "");
                    Step = 2;
                }
                else
                {
                    if (Doc.DrawEntity is DBLine)
                    {
                        DBLine line = (DBLine)Doc.DrawEntity;
                        Point2D p1 = line.StartPoint;
                        // The offset is the cursor minus the line's start point, for example base
                        // (1,2) and cursor (4,6) give a move of (3,4).
                        Point2D p2 = (Doc.FindMousePoint - p1).Point;
                        MoveEntity(p2.X, p2.Y);
                    }
                    Doc.DrawEntity = null;
                    Step = 0;
                    Doc.CursorV = CursorType.POINT;
                    Doc.CommandString = "选择对象";
                }
            }
            else
            {
                if (Doc.DrawEntity == null)
                {
                    Entity entity=Doc.AloneSelect(x,y,false,true);
                    if (entity == null)
                    {
                        // With nothing under the cursor, a zero-size rectangle starts here;
                        // MouseMove grows it and the next left click turns it into a box
                        // selection.
                        Doc.DrawEntity = new Rectangular(Doc.MousePoint, Doc.MousePoint);
                    }
                }
                else
                {
                    // The cast relies on DrawEntity being a Rectangular here, because every path
                    // that sets Step back to 0 also clears the DBLine preview.
                    Rectangular Box=(Rectangular)Doc.DrawEntity;
                    Box2D Box1 = Doc.DrawEntity.DBox();
                    // A box dragged right to left passes true here, one dragged left to right
                    // passes false.
                    Doc.BoxSelect(Box1, Box.isR, false);
                    Doc.DrawEntity = null;
                }
            }
        }
        public override void RMouseDown(int x, int y)
        {
            // Right click during Step 1 or 2 cancels the move but keeps the selection.
            if (Step > 0)
            {
                Doc.CursorV = CursorType.POINT;
                Doc.CommandString = "选择对象";
                Doc.DrawEntity = null;
                Step = 0;
            }
            else//如果没有选择对象则退出
            {
                if (Doc.Selections.Count == 0)
                {
                    // Clearing Doc.Tool ends the command when nothing is selected.
                    Doc.Tool = null;
                    Doc.DPaint();
                    return;
                }
                Doc.CursorV = CursorType.CROSS;
                Doc.CommandString = "指定基点";
                Step = 1;
            }

        }
        public override void MouseMove(int x, int y)
        {
            if (Doc.DrawEntity is Rectangular)
            {
                (Doc.DrawEntity as Rectangular).EndPoint = Doc.MousePoint;
            }
            if (Doc.DrawEntity is DBLine)
            {
                (Doc.DrawEntity as DBLine).EndPoint = Doc.MousePoint;
            }
            // Point snapping runs only while a base or second point is being picked.
            if(Step>0)
                Doc.FindPoint();
            Doc.DPaint();
        }
        public override void InputEvent(string e)
        {
            if (Doc.DrawEntity is DBLine)
            {
                // The sign of the typed number is dropped; direction comes from the preview line
                // instead.
                double value = Math.Abs(e.CDbl());
                DBLine line = (DBLine)Doc.DrawEntity;
                VECTOR3D L1 = line.EndPoint - line.StartPoint;
                // The move follows the line's dominant axis, and ties go to Y. A line from (0,0)
                // to (-5,2) with input "10" moves by (-10,0).
                if (Math.Abs(L1.X) > Math.Abs(L1.Y))
                {
                    if (L1.X < 0)
                    {
                        value *= -1;
                    }
                    MoveEntity(value, 0);
                }
                else
                {
                    if (L1.Y < 0)
                    {
                        value *= -1;
                    }
                    MoveEntity(0, value);
                }
                Doc.DrawEntity = null;
                Step = 0;
                Doc.CursorV = CursorType.POINT;
                Doc.CommandString = "选择对象";
                Doc.DPaint();
            }

        }

        private void MoveEntity(double x, double y)
        {
            for (int i = 0; i < Doc.Selections.Count; i++)
            {
                // Offsets are planar, so z is always 0.
                Doc.Selections[i].Move(x, y, 0);
            }
        }
    }
}
