/*
 * An RGB colour of three bytes, written as raw bytes in R, G, B order or as text such as
 * "255,128,0".
 */
namespace Cherry
{
    /// <summary>
    /// 颜色，R、G、B 各一字节
    /// </summary>
    public struct Color3ub
    {
        public byte R, G, B;
        public Color3ub(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
        }
        public static Color3ub White
        {
            get { return new Color3ub(255, 255, 255); }
        }
        public byte[] Bytes
        {
            get { return new byte[] { R, G, B }; }
        }
        public override string ToString()
        {
            return R + "," + G + "," + B;
        }
    }
}
