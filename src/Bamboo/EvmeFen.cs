/*
 * Degree/radian conversion and a circumference formula; ZhangLin's ToDu and Max only forward to
 * EvmeFen.
 */
using System;

namespace Bamboo
{
    public static class EvmeFen
    {
        /// <summary>
        /// 角度转弧度
        /// </summary>
        public static double ToHu(double du)
        {
            // E.g. 90 degrees gives π/2 ≈ 1.5708, and ToDu turns that back into 90.
            return du * Math.PI / 180;
        }
        /// <summary>
        /// 弧度转角度
        /// </summary>
        public static double ToDu(double hu)
        {
            return hu * 180 / Math.PI;
        }
        public static double Max(double a, double b)
        {
            return Math.Max(a, b);
        }
    }
    public static class ZhangLin
    {
        public static double ToDu(double hu)
        {
            return EvmeFen.ToDu(hu);
        }
        public static double Max(double a, double b)
        {
            return EvmeFen.Max(a, b);
        }
        /// <summary>
        /// 圆周长
        /// </summary>
        public static double Girth(double r)
        {
            // E.g. r = 1 gives 2π ≈ 6.2832.
            return 2 * Math.PI * r;
        }
    }
}
