/*
 * Pinch is a drag handle on an entity's point. It keeps the position it started at (nX, nY) and
 * the current one (X, Y). Setting Point during a drag copies the entity once and runs Operation on
 * that copy, so Draw can show a preview while the real entity is untouched. Change commits the
 * move: MoveEnd may veto it, otherwise the copy is dropped and Operation runs on the real entity
 * between DelFenGe and FenGe. Handles are drawn and hit-tested around the start position, not the
 * current one, and PinchData bundles a handle with six caller-supplied numbers.
 */
using System;
namespace Cherry
{
    public class Pinch
    {
        /// <summary>
        /// Start position; no setter in this class changes it after construction, so isMove, Draw
        /// and Select all compare against or centre on it.
        /// </summary>
        public double nX;   //记录原始状态的X,Y
        public double nY;   //记录原始状态的X,Y
        public double X, Y; //坐标
        public int ID;      //序号
        public string N;    //名称
        public bool isSele; //是否选中
        public Entity Entity;   //所支持实体
        /// <summary>
        /// Preview copy made on the first real move; Change sets it back to null so the next drag
        /// copies the entity afresh.
        /// </summary>
        public Entity CopyEntity;   //备份实体
        /// <summary>
        /// Called with the handle and the entity to edit: the preview copy while dragging, the real
        /// entity in Change.
        /// </summary>
        public Action<Pinch, Entity> Operation; //附带操作函数
        /// <summary>
        /// When it returns true, Change stops before clearing CopyEntity or touching the entity.
        /// </summary>
        public Func<Pinch, Entity, Boolean> MoveEnd;    //移动结束时调用，返回true则不再修改实体
        public Action<Pinch, Entity> DrawSub;   //附带作用
        public object Tag;
        /// <summary>
        /// Indexed handle; N stays null.
        /// </summary>
        public Pinch(Entity e, Bamboo.Point2D pt, int i, Action<Pinch, Entity> op = null)
        {
            Entity = e;
            nX = pt.X;
            nY = pt.Y;
            X = pt.X;
            Y = pt.Y;
            ID = i;
            Operation = op;
            DrawSub = new Action<Pinch, Entity>(drawsub);
        }
        /// <summary>
        /// Named handle; ID stays 0.
        /// </summary>
        public Pinch(Entity e, Bamboo.Point2D pt, String n, Action<Pinch, Entity> op = null)
        {
            Entity = e;
            nX = pt.X;
            nY = pt.Y;
            X = pt.X;
            Y = pt.Y;
            N = n;
            Operation = op;
            DrawSub = new Action<Pinch, Entity>(drawsub);
        }
        /// <summary>
        /// Handle with no entity: Point only runs Operation, Change stops after MoveEnd, and Draw
        /// shows the line whenever the handle has moved.
        /// </summary>
        public Pinch(Bamboo.Point2D pt)
        {
            nX = pt.X;
            nY = pt.Y;
            X = pt.X;
            Y = pt.Y;
            DrawSub = new Action<Pinch, Entity>(drawsub);
        }
        /// <summary>
        /// 是否变化
        /// </summary>
        public bool isMove
        {
            get
            {
                return (X != nX || Y != nY);
            }
        }
        /// <summary>
        /// 坐标
        /// </summary>
        public Bamboo.Point2D Point
        {
            get
            {
                return new Bamboo.Point2D(X, Y, 0);
            }
            set
            {
                // Setting the same coordinates returns before any copy is made or Operation is
                // called.
                double vx = value.X - X, vy = value.Y - Y;
                if (vx == 0 && vy == 0)
                {
                    return;
                }

                X = value.X;
                Y = value.Y;
                if (Entity != null)
                {
                    // Only the first move copies; later moves run Operation again on that same
                    // copy.
                    if (CopyEntity == null)
                    {
                        CopyEntity = Entity.Copy();
                    }
                }
                if (Operation != null)
                {
                    // With no entity, CopyEntity is still null here and Operation receives null.
                    Operation(this, CopyEntity);
                }
            }
        }
        public void Change()
        {
            if (MoveEnd != null)
            {
                if (MoveEnd(this, Entity))
                {
                    return;
                }
            }
            if (Entity == null)
            {
                return;
            }
            // Clearing the copy first means Draw stops showing the preview, and the next drag
            // starts from the edited entity.
            CopyEntity = null;
            Entity.DelFenGe();
            if (Operation != null)
            {
                Operation(this, Entity);
            }
            Entity.FenGe();
        }
        public virtual void Draw(double z)
        {
            // The outer square's half-width is 6 times the scale z and the inner one's is 5 times
            // it, so for z = 2 the border is 2 units wide (12 against 10).
            double R = 6 * z;
            //绘制外侧
            if (!isSele)
            {
                OpenGLV.VGL.glColor3ub(91, 91, 91);
            }
            else
            {
                OpenGLV.VGL.glColor3ub(255, 0, 0);
            }
            OpenGLV.VGL.glBegin(OpenGLV.VGL.GL_QUADS);
            OpenGLV.VGL.glVertex2d(nX - R, nY - R);
            OpenGLV.VGL.glVertex2d(nX - R, nY + R);
            OpenGLV.VGL.glVertex2d(nX + R, nY + R);
            OpenGLV.VGL.glVertex2d(nX + R, nY - R);
            OpenGLV.VGL.glEnd();
            //绘制里侧
            R = 5 * z;
            // When selected, the inner colour is left unchanged, so the whole square stays red.
            if (!isSele)
            {
                OpenGLV.VGL.glColor3ub(0, 127, 255);
            }
            OpenGLV.VGL.glBegin(OpenGLV.VGL.GL_QUADS);
            OpenGLV.VGL.glVertex2d(nX - R, nY - R);
            OpenGLV.VGL.glVertex2d(nX - R, nY + R);
            OpenGLV.VGL.glVertex2d(nX + R, nY + R);
            OpenGLV.VGL.glVertex2d(nX + R, nY - R);
            OpenGLV.VGL.glEnd();
            // The preview is drawn only after a move, and only when there is a copy to show or no
            // entity at all.
            if (nX != X || nY != Y)
            {
                if (CopyEntity != null || Entity == null)
                {
                    if (CopyEntity != null)
                    {
                        OpenGLV.VGL.glColor3ub(CopyEntity.Color.R, CopyEntity.Color.G, CopyEntity.Color.B);
                        CopyEntity.DrawShow(false);
                    }
                    if (DrawSub != null)
                    {
                        DrawSub(this, Entity);
                    }
                }
            }
        }
        /// <summary>
        /// Default DrawSub: a white line from the start position to the current one.
        /// </summary>
        private void drawsub(Pinch pt, Entity e)
        {
            OpenGLV.VGL.glColor3ub(255, 255, 255);
            OpenGLV.VGL.glBegin(OpenGLV.VGL.GL_LINES);
            OpenGLV.VGL.glVertex3d(nX, nY, 0);
            OpenGLV.VGL.glVertex3d(X, Y, 0);
            OpenGLV.VGL.glEnd();
        }
        /// <summary>
        /// 判断点列表中是否与Pinch相交
        /// </summary>
        /// <param name="pt">待测点</param>
        /// <param name="z">当前显示缩放比例</param>
        /// <returns>被选择返回true，未被选择返回false</returns>
        public virtual bool Select(Bamboo.Point2D pt, double z)
        {
            // Square hit test matching the outer square. With z = 2, R is 12, so a point 10 off in
            // X and 3 off in Y is selected, while one 13 off in X is not.
            double mx = Math.Abs(pt.X - nX), my = Math.Abs(pt.Y - nY);
            double R = 6 * z;
            return (mx <= R && my <= R);
        }
    }
    /// <summary>
    /// Value bundle carried with a handle; eX, eY and Point read the handle's current position, and
    /// nX and nY its start.
    /// </summary>
    public struct PinchData
    {

        public Pinch Pinch;
        public double vX;
        public double vY;
        public double mX;
        public double mY;
        public double sX;
        public double sY;
        /// <summary>
        /// v1 to v6 fill vX, vY, mX, mY, sX and sY in that order.
        /// </summary>
        public PinchData(Pinch p, double v1, double v2, double v3, double v4, double v5, double v6)
        {
            Pinch = p;
            vX = v1;
            vY = v2;
            mX = v3;
            mY = v4;
            sX = v5;
            sY = v6;
        }
        public double eX { get { return Pinch.Point.X; } }
        public double eY { get { return Pinch.Point.Y; } }
        public Bamboo.Point2D Point { get { return Pinch.Point; } }
        public double nX { get { return Pinch.nX; } }
        public double nY { get { return Pinch.nY; } }
        public int ID { get { return Pinch.ID; } }
        public string N { get { return Pinch.N; } }
    }
}
