/*
 * A WinForms control that owns an ordered entity list and draws it with OpenGL on the thread that
 * created its handle. Entities are indexed in 5000-unit grid cells for picking and snapping, and
 * edits are grouped into undo steps of Recovery records between Record_Begin and Record_End. Mouse
 * and key events go to the current ToolBase; the idle tool also gets grip dragging and
 * double-click text editing. Calls from other threads either re-queue themselves with
 * Invoke/BeginInvoke or put entities in the dirty set for the next DPaint to compile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Bamboo;
using OpenGLV;

namespace Cherry
{
    /// <summary>
    /// 图形文档及其 OpenGL 视图：实体列表、格子、选择集、夹点、撤销与重做，鼠标键盘交给当前工具。
    /// </summary>
    public class Drawing : UserControl
    {
        const string IdlePrompt = "命令";
        const double PickPixels = 5;
        /// <summary>
        /// Drawing order: later entries are drawn over earlier ones, and Candidates reverses it so
        /// the topmost is tried first.
        /// </summary>
        List<Entity> entities = new List<Entity>();
        /// <summary>
        /// Cells keyed by Key(ix, iy); FenGe creates them on demand and they stay here even once
        /// empty.
        /// </summary>
        Dictionary<long, Administ_Grid> grids = new Dictionary<long, Administ_Grid>();
        /// <summary>
        /// Entities whose display lists must be compiled on the GL thread; always accessed under
        /// lock(dirty) because other threads add to it.
        /// </summary>
        HashSet<Entity> dirty = new HashSet<Entity>();
        /// <summary>
        /// The step being built between Record_Begin and Record_End; null outside a step.
        /// </summary>
        List<Recovery> record;
        List<List<Recovery>> undoSteps = new List<List<Recovery>>();
        List<List<Recovery>> redoSteps = new List<List<Recovery>>();
        /// <summary>
        /// True while Run replays a step, so replayed changes are not recorded again.
        /// </summary>
        bool undoing;
        List<Entity> selections = new List<Entity>();
        ToolBase tool;
        ToolBase idle = new ToolBase();
        /// <summary>
        /// Grip picked up by the first click in GripClick; it follows the mouse until the second
        /// click.
        /// </summary>
        Pinch dragPinch;
        CatchPt catchPt;
        OpenGLContext context;
        Thread glThread;
        Label prompt = new Label() { Dock = DockStyle.Bottom, Height = 20 };
        string commandString = IdlePrompt;
        string input = "";
        int cursorV;
        /// <summary>
        /// Model coordinates of the control's bottom-left pixel.
        /// </summary>
        double OriginX, OriginY;

        public List<Pinch> Pinchs = new List<Pinch>();
        public Entity DrawEntity;
        public SelectionPoint SelectionPoint;
        public CatchPt SangPoint;
        /// <summary>
        /// Declared volatile for access from several threads; reset to false when Tool goes back to
        /// idle.
        /// </summary>
        public volatile bool ENDCOMM;
        public Point3D MousePoint = new Point3D();
        /// <summary>
        /// 每像素的模型单位
        /// </summary>
        public double ZoomNum = 1;

        public Drawing()
        {
            // Opaque user painting stops WinForms from erasing the background, since DPaint
            // redraws the whole client area with OpenGL.
            SetStyle(ControlStyles.Opaque | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            DoubleBuffered = false;
            prompt.BackColor = System.Drawing.Color.Black;
            prompt.ForeColor = System.Drawing.Color.White;
            Controls.Add(prompt);
            // Installs the idle tool and the idle prompt through the Tool setter.
            Tool = null;
        }

        public int Count
        {
            get { return entities.Count; }
        }
        public void AddEntity(Entity e)
        {
            Insert(entities.Count, e);
        }
        public void Insert(int i, Entity e)
        {
            // Document is set before CreatedE because DPaint compiles queued entities only if
            // their Document is this drawing. The add is recorded only inside an open step and
            // never during undo/redo.
            entities.Insert(i, e);
            e.Document = this;
            if (record != null && !undoing)
                record.Add(new Recovery_Add(e));
            CreatedE(e);
        }
        public int FindIndex(Entity e)
        {
            return entities.IndexOf(e);
        }
        /// <summary>
        /// Adds nothing to the current step. The display list is freed only on the GL thread;
        /// elsewhere DrawID is just cleared. A null Document also makes DPaint skip the entity if
        /// it is still queued.
        /// </summary>
        public void Remove(Entity e)
        {
            entities.Remove(e);
            DelFenGe(e);
            selections.Remove(e);
            e.isSelected = false;
            Pinchs.RemoveAll(p => p.Entity == e);
            if (OnGLThread && e.DrawID != 0)
                VGL.glDeleteLists(e.DrawID, 1);
            e.DrawID = 0;
            e.Document = null;
        }

        bool OnGLThread
        {
            // True only on the handle's thread while a context exists; GL work elsewhere is
            // deferred or skipped.
            get { return context != null && Thread.CurrentThread == glThread; }
        }
        void Compile(Entity e)
        {
            // Reuses the entity's list id when it has one, so a list is allocated only on first
            // compile.
            if (e.DrawID == 0)
                e.DrawID = VGL.glGenLists(1);
            VGL.glNewList(e.DrawID, VGL.GL_COMPILE);
            e.DrawShow();
            VGL.glEndList();
        }
        /// <summary>
        /// 重建实体的显示列表（收集其选择数据）并重新放入格子
        /// </summary>
        public void CreatedE(Entity e)
        {
            // Removes the entity from every cell first because its extent may have changed. Off
            // the GL thread DrawShow is still called, and the list is compiled by the next DPaint.
            DelFenGe(e);
            if (OnGLThread)
            {
                context.MakeCurrent();
                Compile(e);
            }
            else
            {
                e.DrawShow();
                lock (dirty)
                    dirty.Add(e);
            }
            FenGe(e);
        }

        static long Key(long ix, long iy)
        {
            // Puts ix in the high 32 bits and iy's low 32 bits below it; the mask stops a negative
            // iy's sign bits from overwriting ix. E.g. (1, -1) gives 0x1FFFFFFFF.
            return (ix << 32) ^ (iy & 0xFFFFFFFF);
        }
        /// <summary>
        /// 与box相交的格子
        /// </summary>
        IEnumerable<Administ_Grid> Cells(Box2D b, bool create)
        {
            // Cell (ix, iy) covers [ix·5000, (ix+1)·5000) on each axis, and Floor keeps negatives
            // right: x = -1 falls in cell -1, not 0. A large box loops over every cell it spans.
            for (long ix = (long)Math.Floor(b.X1 / 5000); ix <= (long)Math.Floor(b.X2 / 5000); ix++)
                for (long iy = (long)Math.Floor(b.Y1 / 5000); iy <= (long)Math.Floor(b.Y2 / 5000); iy++)
                {
                    Administ_Grid g;
                    // With create false a missing cell leaves g null and is skipped, so queries
                    // never add cells.
                    if (!grids.TryGetValue(Key(ix, iy), out g) && create)
                        grids.Add(Key(ix, iy), g = new Administ_Grid(ix * 5000, iy * 5000));
                    if (g != null)
                        yield return g;
                }
        }
        public void FenGe(Entity e)
        {
            // ToList runs the lazy Cells loop to the end before any Add. A cell receives the
            // entity only if its own Intersect test accepts it, and Contains stops duplicates.
            foreach (Administ_Grid g in Cells(e.DBox(), true).ToList())
                if (g.Intersect(e) && !g.Contains(e))
                    g.Add(e);
        }
        public void DelFenGe(Entity e)
        {
            // Scans every cell because the entity's previous extent is not stored.
            foreach (Administ_Grid g in grids.Values)
                g.Remove(e);
        }
        /// <summary>
        /// 在box所及格子中的实体，最上面的在前
        /// </summary>
        List<Entity> Candidates(Box2D box, Func<Entity, bool> fnc = null)
        {
            HashSet<Entity> inCells = new HashSet<Entity>();
            foreach (Administ_Grid g in Cells(box, false))
                if (g.Intersect(box))
                    inCells.UnionWith(g);
            // Filters the full list to keep drawing order, then reverses it so the topmost comes
            // first; the grid only narrows the candidates.
            return entities.Where(e => inCells.Contains(e) && (fnc == null || fnc(e))).Reverse().ToList();
        }

        public void Record_Begin()
        {
            // Ignored during undo/redo; otherwise starts a fresh list, replacing any step that was
            // never ended.
            if (!undoing)
                record = new List<Recovery>();
        }
        public void Record_End()
        {
            // Empty steps are dropped, and a real step clears the redo history.
            if (record != null && record.Count > 0)
            {
                undoSteps.Add(record);
                redoSteps.Clear();
            }
            record = null;
        }
        /// <summary>
        /// 记下实体变量修改前的值；不在一步之中时自成一步
        /// </summary>
        public void Record_SetValue(Entity e, string name)
        {
            if (undoing)
                return;
            if (record != null)
            {
                record.Add(new Recovery_SetValue(e, name));
                return;
            }
            // Outside a step, this one change becomes its own undo step.
            Record_Begin();
            record.Add(new Recovery_SetValue(e, name));
            Record_End();
        }
        /// <summary>
        /// 取出 from 的最后一步，倒序执行，把它的反操作记入 to
        /// </summary>
        void Run(List<List<Recovery>> from, List<List<Recovery>> to)
        {
            if (from.Count == 0)
                return;
            // Operations run newest first and each returns its inverse. back keeps them in that
            // order, so replaying back from its end re-applies them in the original order.
            List<Recovery> step = from[from.Count - 1];
            from.RemoveAt(from.Count - 1);
            List<Recovery> back = new List<Recovery>();
            // Set around the replay so Insert and Record_SetValue add nothing while operations
            // run.
            undoing = true;
            for (int i = step.Count - 1; i >= 0; i--)
                back.Add(step[i].Operation(this));
            undoing = false;
            to.Add(back);
            // Grips are rebuilt from the current selection because replayed entities may have
            // changed.
            GetPinchs();
            DPaint();
        }
        public void Undo()
        {
            Run(undoSteps, redoSteps);
        }
        public void Redo()
        {
            Run(redoSteps, undoSteps);
        }

        public List<Entity> Selections
        {
            get { return selections; }
            set
            {
                // The old selection is unflagged and all grips cleared; a null value becomes an
                // empty list.
                foreach (Entity e in selections)
                    e.isSelected = false;
                selections = value ?? new List<Entity>();
                Pinchs.Clear();
            }
        }
        public string CommandString
        {
            get { return commandString; }
            set
            {
                commandString = value;
                ShowPrompt();
            }
        }
        void ShowPrompt()
        {
            // Called from another thread, it re-queues itself on the label's thread with
            // BeginInvoke and returns without waiting.
            if (prompt.InvokeRequired)
                prompt.BeginInvoke(new Action(ShowPrompt));
            else
                prompt.Text = commandString + ": " + input;
        }
        public int CursorV
        {
            get { return cursorV; }
            set
            {
                cursorV = value;
                Cursor = value == CursorType.CROSS ? Cursors.Cross : value == CursorType.POINT ? Cursors.Hand : Cursors.Default;
            }
        }
        /// <summary>
        /// 当前工具；null 回到空闲工具（点选并显示夹点）
        /// </summary>
        public ToolBase Tool
        {
            get { return tool; }
            set
            {
                // Invoke waits, so a worker thread that sets Tool continues only after the new
                // tool is installed.
                if (InvokeRequired)
                {
                    Invoke(new Action(() => Tool = value));
                    return;
                }
                dragPinch = null;
                // Null installs idle. Only a real tool gets Initialization; choosing idle resets
                // DrawEntity, the cursor, the prompt and ENDCOMM instead.
                tool = value ?? idle;
                tool.Doc = this;
                if (value != null)
                {
                    tool.Initialization();
                    return;
                }
                DrawEntity = null;
                CursorV = CursorType.DEFAULT;
                CommandString = IdlePrompt;
                ENDCOMM = false;
            }
        }

        Point2D ModelPoint(double x, double y)
        {
            // Pixel to model, with y flipped because pixel rows grow downward. E.g. with origin
            // (0,0), ZoomNum 2 and height 600, pixel (10, 100) becomes (20, 1000).
            return new Point2D(OriginX + x * ZoomNum, OriginY + (ClientSize.Height - y) * ZoomNum);
        }
        /// <summary>
        /// 模型坐标转为控件像素坐标
        /// </summary>
        public System.Drawing.Point ModelToFormPoint(Point2D p)
        {
            // Inverse of ModelPoint, rounded to whole pixels.
            return new System.Drawing.Point((int)Math.Round((p.X - OriginX) / ZoomNum),
                (int)Math.Round(ClientSize.Height - (p.Y - OriginY) / ZoomNum));
        }
        /// <summary>
        /// 夹点对齐的距离（模型单位）
        /// </summary>
        public double ALIGNMENT
        {
            get { return 5 * ZoomNum; }
        }
        Box2D PickBox(Point2D p)
        {
            // A square of ±5 pixels around p in model units, e.g. ±10 at ZoomNum 2.
            double d = PickPixels * ZoomNum;
            return new Box2D(p.X - d, p.Y - d, p.X + d, p.Y + d);
        }
        /// <summary>
        /// 鼠标附近的捕捉点：端点、交点、最近点
        /// </summary>
        public CatchPt FindPoint()
        {
            Point2D p = MousePoint;
            Box2D box = PickBox(p);
            List<Entity> es = Candidates(box);
            // Snap priority: an endpoint from the topmost candidate, then a segment intersection,
            // then a nearest point. catchPt keeps the result for painting and FindMousePoint.
            catchPt = es.Select(e => e.FindEndCatch(box, p)).FirstOrDefault(c => c != null);
            if (catchPt != null)
                return catchPt;
            List<Line2D> ls = new List<Line2D>();
            foreach (Entity e in es)
                e.FindInterCatch(box, ls);
            // Each pair of offered segments is tested once. Only a single crossing (result 2) that
            // also lies inside the pick box becomes an intersection snap; overlapping collinear
            // pairs are passed over.
            for (int i = 0; i < ls.Count; i++)
                for (int j = i + 1; j < ls.Count; j++)
                    if (ls[i].Intersect(ls[j]) == 2 && box.Intersection(ls[i].IntersectPt(ls[j])))
                        return catchPt = new CatchPt(ls[i].IntersectPt(ls[j]), "Intersection");
            catchPt = es.Select(e => e.FindNearestCatch(box, p)).FirstOrDefault(c => c != null);
            return catchPt;
        }
        public Point2D FindMousePoint
        {
            get
            {
                // Returns a copy so callers can change it without moving the snap point or
                // MousePoint.
                Point2D p = catchPt != null ? catchPt.Point : (Point2D)MousePoint;
                return new Point2D(p.X, p.Y);
            }
        }

        /// <summary>
        /// 选取(x, y)处最上面的实体并加入选择集
        /// </summary>
        public Entity AloneSelect(int x, int y, bool pinch = true, bool paint = true, Func<Entity, bool> fnc = null)
        {
            Entity e = Pick(x, y, fnc);
            // An entity already selected is not added again.
            if (e != null && !e.isSelected)
                Select(e, pinch);
            if (paint)
                DPaint();
            return e;
        }
        Entity Pick(int x, int y, Func<Entity, bool> fnc)
        {
            Box2D box = PickBox(ModelPoint(x, y));
            List<Entity> es = Candidates(box, fnc);
            // The first pass trusts each entity's own Select; the Hit fallback runs only if none
            // accepts.
            return es.FirstOrDefault(e => e.Select(box)) ?? es.FirstOrDefault(e => Hit(e, box));
        }
        /// <summary>
        /// 实体的 Select 对其整个范围都不成立时（没有自己的点选），以 GridPick 判断
        /// </summary>
        static bool Hit(Entity e, Box2D box)
        {
            // && binds tighter than ||: Select(box), or else Select failing on the whole DBox
            // together with GridPick(box).
            return e.Select(box) || !e.Select(e.DBox()) && e.GridPick(box);
        }
        void Select(Entity e, bool pinch)
        {
            e.isSelected = true;
            selections.Add(e);
            if (pinch)
                e.GetPinch(Pinchs);
        }
        /// <summary>
        /// 框选：cross 时取框接触或包含的实体，否则只取完全在框内的
        /// </summary>
        public void BoxSelect(Box2D box, bool cross, bool pinch = true, Func<Entity, bool> fnc = null)
        {
            foreach (Entity e in Candidates(box, fnc))
            {
                Box2D b = e.DBox();
                // inside means the entity's whole extent lies in the box; with cross, LBoxSelect
                // or Hit also count.
                bool inside = b.X1 >= box.X1 && b.X2 <= box.X2 && b.Y1 >= box.Y1 && b.Y2 <= box.Y2;
                if (!e.isSelected && (inside || cross && (e.LBoxSelect(box) || Hit(e, box))))
                    Select(e, pinch);
            }
            DPaint();
        }

        /// <summary>
        /// 在模型范围box上放一个文本框，字高H
        /// </summary>
        public TextBox CreateTextBox(Box2D box, double H, string text, bool multiline)
        {
            // The box's top-left corner in pixels, since model Y grows upward and form Y grows
            // downward.
            System.Drawing.Point p = ModelToFormPoint(new Point2D(box.X1, box.Y2));
            TextBox t = new TextBox()
            {
                BorderStyle = BorderStyle.FixedSingle,
                Font = new System.Drawing.Font("宋体", (float)Math.Max(1, H / ZoomNum / 1.5)),
                Multiline = multiline,
                Text = text,
                Location = p,
                Size = new System.Drawing.Size((int)(box.Width / ZoomNum) + 1, (int)(box.Height / ZoomNum) + 1),
            };
            Controls.Add(t);
            t.Focus();
            return t;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The GL thread is whichever thread creates the handle. Every entity is queued, so
            // those added before the handle existed get compiled at the first paint.
            context = new OpenGLContext(Handle);
            glThread = Thread.CurrentThread;
            context.MakeCurrent();
            VGL.glBlendFunc(VGL.GL_SRC_ALPHA, VGL.GL_ONE_MINUS_SRC_ALPHA);
            lock (dirty)
                dirty.UnionWith(entities);
        }
        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Clearing context makes OnGLThread false, so later DPaint and CreatedE calls skip GL
            // work.
            context.Dispose();
            context = null;
            base.OnHandleDestroyed(e);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            DPaint();
        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }
        /// <summary>
        /// 重画：实体、正在画的实体、夹点、捕捉标记
        /// </summary>
        public void DPaint()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(DPaint));
                return;
            }
            // Off the GL thread, for example before the handle exists, nothing is drawn.
            if (!OnGLThread)
                return;
            context.MakeCurrent();
            int w = ClientSize.Width, h = ClientSize.Height;
            VGL.glViewport(0, 0, w, h);
            VGL.glMatrixMode(VGL.GL_PROJECTION);
            VGL.glLoadIdentity();
            // Orthographic view mapping the client area to model space: w·ZoomNum wide from
            // OriginX and h·ZoomNum high from OriginY. The wide depth range keeps any z visible.
            VGL.glOrtho(OriginX, OriginX + w * ZoomNum, OriginY, OriginY + h * ZoomNum, -1e6, 1e6);
            VGL.glMatrixMode(VGL.GL_MODELVIEW);
            VGL.glLoadIdentity();
            VGL.glClearColor(0, 0, 0, 1);
            VGL.glClear(VGL.GL_COLOR_BUFFER_BIT | VGL.GL_DEPTH_BUFFER_BIT);
            List<Entity> todo;
            // Takes the queue under the lock and compiles outside it; entities whose Document is
            // no longer this drawing are dropped.
            lock (dirty)
            {
                todo = dirty.Where(d => d.Document == this).ToList();
                dirty.Clear();
            }
            foreach (Entity d in todo)
                Compile(d);
            // Drawn in list order, so later entities cover earlier ones.
            foreach (Entity d in entities)
                d.Draw();
            if (DrawEntity != null)
            {
                VGL.glColor3ub(DrawEntity.Color.R, DrawEntity.Color.G, DrawEntity.Color.B);
                DrawEntity.DrawShow();
            }
            foreach (Pinch p in Pinchs)
                p.Draw(ZoomNum);
            if (catchPt != null)
                ZAN.DrawLineS(new Color3ub(255, 255, 0), Square(catchPt.Point, 4 * ZoomNum), 0, true);
            VGL.glFinish();
            context.SwapBuffers();
        }
        static double[] Square(Point2D p, double d)
        {
            return new double[] { p.X - d, p.Y - d, p.X + d, p.Y - d, p.X + d, p.Y + d, p.X - d, p.Y + d };
        }

        void SetMouse(MouseEventArgs e)
        {
            Point2D p = ModelPoint(e.X, e.Y);
            MousePoint = new Point3D(p.X, p.Y, 0);
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Focus is taken on every click so key events reach the tool.
            Focus();
            SetMouse(e);
            if (e.Button == MouseButtons.Left)
            {
                // Grips respond only under the idle tool with no DrawEntity; a click GripClick
                // handles never reaches the tool.
                if (tool == idle && DrawEntity == null && GripClick())
                    return;
                tool.LMouseDown(e.X, e.Y);
            }
            else if (e.Button == MouseButtons.Right)
                tool.RMouseDown(e.X, e.Y);
        }
        /// <summary>
        /// 空闲时：点中夹点则拿起它，再点一次则提交为一步
        /// </summary>
        bool GripClick()
        {
            // Second click: drops the grip and commits its Change as one undo step, then rebuilds
            // the grips from the changed entities.
            if (dragPinch != null)
            {
                Pinch p = dragPinch;
                dragPinch = null;
                p.isSele = false;
                Record_Begin();
                p.Change();
                Record_End();
                GetPinchs();
                DPaint();
                return true;
            }
            // First click: takes the first grip near the mouse at the current zoom.
            dragPinch = Pinchs.FirstOrDefault(p => p.Select(MousePoint, ZoomNum));
            if (dragPinch == null)
                return false;
            dragPinch.isSele = true;
            DPaint();
            return true;
        }
        void GetPinchs()
        {
            Pinchs.Clear();
            foreach (Entity s in selections)
                s.GetPinch(Pinchs);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            SetMouse(e);
            // The snap is cleared on every move. While a grip is held FindPoint snaps it to nearby
            // geometry; otherwise the tool decides.
            catchPt = null;
            if (dragPinch != null)
            {
                FindPoint();
                dragPinch.Point = FindMousePoint;
                DPaint();
                return;
            }
            tool.MouseMove(e.X, e.Y);
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            SetMouse(e);
            tool.MouseUp(e.X, e.Y);
        }
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            SetMouse(e);
            tool.DoubleClick(e.X, e.Y);
            // Text editing on double-click happens only under the idle tool, after the tool has
            // seen the event.
            if (tool != idle)
                return;
            Entity en = Pick(e.X, e.Y, null);
            TextBox t = en == null ? null : en.GetTextBox();
            if (t == null)
                return;
            DrawEntity = null;
            if (t.Parent != this)
                Controls.Add(t);
            // The box removes and disposes itself when it loses focus, then the drawing repaints.
            t.Leave += (s, a) => { Controls.Remove(t); t.Dispose(); DPaint(); };
            t.Focus();
        }
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            Point2D p = ModelPoint(e.X, e.Y);
            // Wheel up zooms in (fewer model units per pixel). The origin is then recomputed so
            // the model point under the cursor stays under it; e.g. ZoomNum goes from 1 to 0.8.
            ZoomNum *= e.Delta > 0 ? 0.8 : 1.25;
            OriginX = p.X - e.X * ZoomNum;
            OriginY = p.Y - (ClientSize.Height - e.Y) * ZoomNum;
            DPaint();
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            tool.KeyDown(e);
        }
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            tool.KeyUp(e);
        }
        /// <summary>
        /// 键入的文字显示在提示之后，回车交给工具的 InputEvent
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.KeyChar == '\r')
            {
                // input is cleared before InputEvent runs, so the tool's handler starts a fresh
                // line.
                string s = input;
                input = "";
                tool.InputEvent(s);
            }
            else if (e.KeyChar == '\b')
                input = input.Length > 0 ? input.Substring(0, input.Length - 1) : "";
            else if (!char.IsControl(e.KeyChar))
                input += e.KeyChar;
            // The prompt shows the text typed so far after the command string, and Handled keeps
            // these keys from further default processing.
            ShowPrompt();
            e.Handled = true;
        }
    }
}
