/*
 * Provides interactive selection of entities and points for a Drawing. SelectionSets and
 * SelectionPoint install a tool as Doc.Tool, set Doc.ENDCOMM, then spin in an empty loop until
 * ENDCOMM is cleared outside that loop, so these calls block their thread for the whole
 * interaction. ToolBase picks a single entity with one click, or drags a Rectangular for a box
 * selection across two clicks. Selection_ToolBoxSelect does the same and then filters the result
 * by type, and ToolSelePoint stores one picked point. Operating carries a result value with a
 * None, OK or Cancel status.
 */
using System;
using Bamboo;
using System.Linq;
using OpenGLV;
using Autumn;
using System.Windows.Forms;

namespace Cherry
{
    //选择集
    public class SelectionSets
    {
        Drawing Doc;
        /// <summary>
        /// 过滤实体类型
        /// </summary>
        public Type[] TypeS;
        public SelectionSets(Drawing d)
        {
            Doc = d;
        }
        //从屏幕选择对象
        public void SelectOnScreen(string txt = "选择对象")
        {
            // The tool is installed before ENDCOMM is raised, so it is in place when the wait
            // begins.
            Doc.Tool = new Selection_ToolBoxSelect(this, txt);
            Doc.ENDCOMM = true;
            // Empty busy-wait that only ends when Doc.ENDCOMM becomes false.
            do
            {

            } while (Doc.ENDCOMM);
        }
        //选择集长度
        public int Count
        {
            // Count and the indexer read Doc.Selections live, so they reflect its current contents
            // rather than a snapshot.
            get { return Doc.Selections.Count; }
        }
        //索引器
        public Entity this[int i]
        {
            get { return Doc.Selections[i]; }
        }
        /// <summary>
        /// 根据类型过滤
        /// </summary>
        public void Filter()
        {
            // No filtering happens when TypeS is null or empty.
            if (Count > 0 && TypeS != null &&
                TypeS.Length > 0)
            {
                // Runs backwards so RemoveAt does not shift entries that have not been checked
                // yet.
                for (int i = Count - 1; i >= 0; i--)
                {
                    Type t = this[i].GetType();
                    // Matches the exact type, so an instance of a subclass of a listed type is
                    // removed.
                    if (TypeS.Contains(t) == false)
                    {
                        this[i].isSelected = false;
                        Doc.Selections.RemoveAt(i);
                    }
                }
            }
            // Grips are cleared and the view repainted even when nothing was filtered.
            Doc.Pinchs.Clear();
            Doc.DPaint();
        }
    }
    //用户自定义交互基类
    public class ToolBase
    {
        //交互基础
        public Drawing Doc;
        //初始化
        public virtual void Initialization()
        { }
        //左键按下
        public virtual void LMouseDown(int x, int y)
        {
            // The first click either hits a single entity or, when nothing is under the cursor,
            // starts a rubber-band rectangle with both corners at the mouse point. The second
            // click ends the rectangle.
            if (Doc.DrawEntity == null)
            {
                Entity e = Doc.AloneSelect(x, y);
                if (e == null)
                    Doc.DrawEntity = new Rectangular(MousePoint, MousePoint);
            }
            else
            {
                Rectangular R = Doc.DrawEntity as Rectangular;
                // The box selection is skipped while the right Shift key is held down.
                if (ZAN.isKeyDown((int)Keys.RShiftKey) == false)
                {
                    Doc.BoxSelect(R.DBox(), R.isR);
                }
                Doc.DrawEntity = null;
            }
        }
        //右键按下
        public virtual void RMouseDown(int x, int y)
        {

        }
        //鼠标移动
        public virtual void MouseMove(int x, int y)
        {
            // While a rectangle is being dragged, its far corner follows the cursor.
            if (Doc.DrawEntity != null)
                (Doc.DrawEntity as Rectangular).EndPoint = MousePoint;
            Doc.DPaint();
        }
        //鼠标弹起
        public virtual void MouseUp(int x, int y)
        {

        }
        public virtual void KeyDown(KeyEventArgs e)
        { }
        public virtual void KeyUp(KeyEventArgs e)
        { }
        public virtual void InputEvent(string e)
        { }
        public virtual void DoubleClick(int x, int y)
        { }


        public Point3D MousePoint
        {
            get { return Doc.MousePoint; }
        }
        public void AddEntity(Entity e)
        {
            Doc.AddEntity(e);
        }
        protected TextBox ThisTextBox(int FH, string txt, int H, System.Drawing.Point pt)
        {
            return new TextBox()
            {
                BorderStyle = BorderStyle.FixedSingle,
                Font = new System.Drawing.Font("宋体", FH),
                Multiline = true,
                Text = txt,
                Height = H,
                Location = pt,
            };
        }
    }
    /// <summary>
    /// 从屏幕上选择对象
    /// </summary>
    public class Selection_ToolBoxSelect : ToolBase
    {
        SelectionSets SelectionSets;
        string TEXT = "";
        public Selection_ToolBoxSelect(SelectionSets sel, string txt)
        {
            SelectionSets = sel;
            TEXT = txt;
        }
        public override void Initialization()
        {
            // Clears the previous selection and any rectangle in progress before prompting with
            // TEXT.
            Doc.Selections = null;
            Doc.DrawEntity = null;
            Doc.CursorV = CursorType.POINT;
            Doc.CommandString = TEXT;
        }
        public override void LMouseDown(int x, int y)
        {
            if (Doc.DrawEntity == null)
            {
                // Same two-click logic as ToolBase, but with extra false arguments to AloneSelect
                // and BoxSelect and no right-Shift check.
                Entity e = Doc.AloneSelect(x, y, false, false);
                if (e == null)
                    Doc.DrawEntity = new Rectangular(Doc.MousePoint, Doc.MousePoint);
            }
            else
            {
                Rectangular R = Doc.DrawEntity as Rectangular;
                Box2D Box = Doc.DrawEntity.DBox();
                Doc.BoxSelect(Box, R.isR, false);
                Doc.DrawEntity = null;
            }
            // Filter runs after every click, so the selection only ever holds the allowed types.
            SelectionSets.Filter();
        }
        public override void RMouseDown(int x, int y)
        {
            // A right click ends the selection by removing the tool.
            Doc.Tool = null;
            Doc.DPaint();
        }
        public override void MouseMove(int x, int y)
        {
            if (Doc.DrawEntity != null)
                (Doc.DrawEntity as Rectangular).EndPoint = Doc.MousePoint;
            Doc.DPaint();
        }
    }
    /// <summary>
    /// 选择点
    /// </summary>
    public class SelectionPoint
    {
        Drawing Doc;
        public Point2D pt;
        public bool isSele;
        /// <summary>
        /// Previous point in a chain of prompts. When present, Selection hands it to the document
        /// as SelectionPoint and as the SangPoint catch.
        /// </summary>
        SelectionPoint SP;
        public string Text = "";
        public SelectionPoint(Drawing d, SelectionPoint sp = null, string s = "指定点")
        {
            Doc = d;
            Text = s;
            SP = sp;
        }
        public void Selection()
        {
            Doc.Tool = new ToolSelePoint(this);
            Doc.CommandString = Text;
            Doc.SelectionPoint = SP;
            if (SP != null)
            {
                // A CatchPt with an empty label, built at the previous point.
                Doc.SangPoint = new CatchPt(SP.pt, "");
            }
            Doc.ENDCOMM = true;
            // Same blocking wait as SelectOnScreen.
            do
            {

            } while (Doc.ENDCOMM);
        }
    }
    /// <summary>
    /// 选择点
    /// </summary>
    public class ToolSelePoint : ToolBase
    {
        SelectionPoint pt;
        public ToolSelePoint(SelectionPoint p)
        {
            pt = p;
        }
        public override void LMouseDown(int x, int y)
        {
            // FindMousePoint is stored as the result, and isSele marks success before the tool is
            // removed.
            pt.pt = Doc.FindMousePoint;
            pt.isSele = true;
            Doc.Tool = null;
            Doc.DPaint();
        }
        public override void RMouseDown(int x, int y)
        {
            // Cancel path: the tool is removed without touching pt or isSele, so isSele keeps its
            // earlier value.
            Doc.Tool = null;
            Doc.DPaint();
        }
        public override void MouseMove(int x, int y)
        {
            // FindPoint runs on every move, before the repaint.
            Doc.FindPoint();
            Doc.DPaint();
        }
    }
    /// <summary>
    /// 绘图开发的接口
    /// </summary>
    public class Operating
    {
        private object value;
        /// <summary>
        /// Starts as None. Finish sets OK and Cancel sets Cancel, and whichever is called last
        /// wins.
        /// </summary>
        private PromptStatus promptStatus = PromptStatus.None;
        /// <summary>
        /// 交互返回内容
        /// </summary>
        /// <typeparam name="T">返回时类型</typeparam>
        public T Value<T>()
        {
            // Casts the stored object. A wrong T throws InvalidCastException; before Finish the
            // value is null, which throws for value types and yields null for reference types.
            return (T)value;
        }
        /// <summary>
        /// 结束交互
        /// </summary>
        /// <param name="v">返回值</param>
        public virtual void Finish(object v)
        {
            value = v;
            promptStatus = PromptStatus.OK;
        }
        /// <summary>
        /// 取消交互
        /// </summary>
        public virtual void Cancel()
        {
            // Only the status changes, so any value stored by an earlier Finish stays readable.
            promptStatus = PromptStatus.Cancel;
        }
        /// <summary>
        /// 交互状态
        /// </summary>
        public PromptStatus PromptStatus
        {
            get { return promptStatus; }
        }
    }
}
