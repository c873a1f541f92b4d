using System.Collections.Generic;
namespace Cherry
{
    /// <summary>
    /// 管理计算所用到的格子
    /// </summary>
    class Administ_Grid:List<Entity>
    {
        /// <summary>
        /// 格子的X坐标
        /// </summary>
        double nX;
        /// <summary>
        /// 格子的Y坐标
        /// </summary>
        double nY;
        /// <summary>
        /// 由左下角的X，Y坐标来创建格子
        /// </summary>
        /// <param name="x">格子的X坐标</param>
        /// <param name="y">格子的Y坐标</param>
        public Administ_Grid(double x, double y)
        {
            nX = x;
            nY = y;
        }
        /// <summary>
        /// 格子的X坐标
        /// </summary>
        public double X
        {
            get
            {
                return nX;
            }
        }
        /// <summary>
        /// 格子的Y坐标
        /// </summary>
        public double Y
        {
            get
            {
                return nY;
            }
        }
        /// <summary>
        /// 实体是否与格子相交
        /// </summary>
        /// <param name="e">判断相交的实体</param>
        /// <returns>相交返回ture，不相交返回false</returns>
        public bool Intersect(Entity e)
        {
            // The cell is a fixed 5000 by 5000 square with (nX, nY) as its lower-left corner. The
            // same size is written in both Intersect overloads, so changing it in one place only
            // makes entity tests and box tests disagree.
            return e.GridPick(new Bamboo.Box2D(nX, nY, nX + 5000, nY + 5000));
        }
        /// <summary>
        /// box是否与格子相交
        /// </summary>
        /// <param name="b">等待判断的box</param>
        /// <returns>相交返回true，不相交返回false</returns>
        public bool Intersect(Bamboo.Box2D b)
        {
            return b.Intersection(new Bamboo.Box2D(nX, nY, nX + 5000, nY + 5000));
        }
    }
}
