using System;
namespace Cherry
{
    /// <summary>
    /// 表示一次修改
    /// </summary>
    class Recovery
    {
        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="dr">修改的目标</param>
        /// <returns>修改的逆</returns>
        public virtual Recovery Operation(Drawing dr)
        {
            // Operation applies the edit to dr and returns the edit that reverses it. Running that
            // returned edit yields the first one again, so undo and redo can swap the same pair.
            // The base edit does nothing and returns null.
            return null;
        }
        /// <summary>
        /// 为对象对应变量赋值
        /// </summary>
        /// <param name="o">对象</param>
        /// <param name="v">变量名称</param>
        /// <param name="value">值</param>
        protected void SetV(Object o,String v,Object value)
        {
            // Members are looked up by exact name and only public ones are found. A name matching
            // neither a property nor a field is ignored here, and GetV returns null for it.
            System.Reflection.PropertyInfo p = o.GetType().GetProperty(v);
            if (p != null)
            {
                p.SetValue(o, value, null);
            }
            System.Reflection.FieldInfo f = o.GetType().GetField(v);
            if (f != null)
            {
                f.SetValue(o, value);
            }
        }
        /// <summary>
        /// 读取对象的变量
        /// </summary>
        /// <param name="o">对象</param>
        /// <param name="v">变量名称</param>
        /// <returns>值</returns>
        protected Object GetV(Object o,String v)
        {
            System.Reflection.PropertyInfo p = o.GetType().GetProperty(v);
            if (p != null)
            {
                return p.GetValue(o, null);
            }
            System.Reflection.FieldInfo f = o.GetType().GetField(v);
            if (f != null)
            {
                return f.GetValue(o);
            }
            return null;
        }
        public String COMMAND = "";

    }
    /// <summary>
    /// 修改对象变量
    /// </summary>
    class Recovery_SetValue:Recovery
    {
        /// <summary>
        /// 为哪个对象
        /// </summary>
        Entity E;

        /// <summary>
        /// 变量的值
        /// </summary>
        Object Value;

        /// <summary>
        /// 变量名称
        /// </summary>
        String name = "";
        /// <summary>
        /// 修改对象为e中名称为n的变量赋值
        /// </summary>
        /// <param name="e">修改的对象</param>
        /// <param name="n">变量名称</param>
        /// <param name="v">等待赋的值</param>
        public Recovery_SetValue(Entity e,String n,Object v)
        {
            E = e;
            name = n;
            Value = v;
        }
        /// <summary>
        /// 读入一个变量，作为修改的开始状态
        /// </summary>
        /// <param name="e">修改的元素</param>
        /// <param name="n">修改元素的变量名</param>
        public Recovery_SetValue(Entity e, String n)
        {
            E = e;
            name = n;
            // Captures the value the member holds now, so a later Operation puts this value back.
            Value = GetV(E, n);
        }

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="dr">修改的目标</param>
        /// <returns>修改的逆</returns>
        public override Recovery Operation(Drawing dr)
        {
            // The current value must be read before SetV overwrites it, because the returned edit
            // carries it back.
            Object o = GetV(E, name);
            SetV(E, name, Value);
            return new Recovery_SetValue(E, name, o);
        }
    }
    /// <summary>
    /// 移除一个Entity
    /// </summary>
    class Recovery_Remove : Recovery
    {
        Entity E;
        int Index;
        /// <summary>
        /// 对实体e作为移除
        /// </summary>
        /// <param name="e">移除的实体</param>
        /// <param name="i">移除的序号</param>
        public Recovery_Remove(Entity e,int i)
        {
            E = e;
            Index = i;
        }

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="dr">修改的目标</param>
        /// <returns>修改的逆</returns>
        public override Recovery Operation(Drawing dr)
        {
            // An index at or past the end, as when the drawing has shrunk meanwhile, appends
            // instead of inserting.
            if (Index >= dr.Count)
            {
                dr.AddEntity(E);
            }
            else
            {
                dr.Insert(Index, E);
            }
            return new Recovery_Add(E);
        }
    }
    /// <summary>
    /// 增加一个实体
    /// </summary>
    class Recovery_Add : Recovery
    {
        /// <summary>
        /// 添加的实体
        /// </summary>
        Entity E;
        /// <summary>
        /// 针对实体e增加一个修改
        /// </summary>
        /// <param name="e">添加的实体</param>
        public Recovery_Add(Entity e)
        {
            E = e;
        }

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="dr">修改的目标</param>
        /// <returns>修改的逆</returns>
        public override Recovery Operation(Drawing dr)
        {
            // The position is taken before Remove so the reversing edit can reinsert the entity at
            // the same place.
            int i = dr.FindIndex(E);
            dr.Remove(E);
            return new Recovery_Remove(E, i);
        }
    }
}
