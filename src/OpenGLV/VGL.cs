using System;
using System.Runtime.InteropServices;

namespace OpenGLV
{
    /// <summary>
    /// OpenGL 1.1 的入口与常量（opengl32），以及选择像素格式的 GDI32 函数。
    /// </summary>
    public static class VGL
    {
        public const uint GL_LINES = 0x0001;
        public const uint GL_LINE_STRIP = 0x0003;
        public const uint GL_TRIANGLE_FAN = 0x0006;
        public const uint GL_QUADS = 0x0007;
        public const uint GL_QUAD_STRIP = 0x0008;
        public const uint GL_LINE_STIPPLE = 0x0B24;
        public const uint GL_POLYGON_STIPPLE = 0x0B42;
        public const uint GL_BLEND = 0x0BE2;
        public const uint GL_SRC_ALPHA = 0x0302;
        public const uint GL_ONE_MINUS_SRC_ALPHA = 0x0303;
        public const uint GL_MODELVIEW = 0x1700;
        public const uint GL_PROJECTION = 0x1701;
        /// <summary>
        /// glNewList with this mode records the calls without running them.
        /// </summary>
        public const uint GL_COMPILE = 0x1300;
        /// <summary>
        /// These are bit masks and can be combined with | in a single glClear call.
        /// </summary>
        public const uint GL_COLOR_BUFFER_BIT = 0x00004000;
        public const uint GL_DEPTH_BUFFER_BIT = 0x00000100;

        /// <summary>
        /// 在选择像素格式之前载入 opengl32
        /// </summary>
        public static IntPtr LoadOpenGL()
        {
            // This must run before ChoosePixelFormat and SetPixelFormat. The handle goes back to
            // the caller and is not freed here.
            return Windows.LoadLibrary("opengl32");
        }

        [DllImport("GDI32")]
        public static extern int ChoosePixelFormat(IntPtr dc, [In, MarshalAs(UnmanagedType.LPStruct)] PixelFormatDescriptor pfd);
        [DllImport("GDI32")]
        public static extern bool SetPixelFormat(IntPtr dc, int format, [In, MarshalAs(UnmanagedType.LPStruct)] PixelFormatDescriptor pfd);
        /// <summary>
        /// [In, Out] copies the fields that DescribePixelFormat fills back into the object. The
        /// size argument should match Size, which is 40.
        /// </summary>
        [DllImport("GDI32", EntryPoint = "DescribePixelFormat")]
        public static extern int wglDescribePixelFormat(IntPtr dc, int format, uint size, [In, Out] PixelFormatDescriptor pfd);
        [DllImport("opengl32")]
        public static extern IntPtr wglCreateContext(IntPtr dc);
        /// <summary>
        /// A context is current per thread. Passing IntPtr.Zero as rc releases the current one.
        /// </summary>
        [DllImport("opengl32")]
        public static extern bool wglMakeCurrent(IntPtr dc, IntPtr rc);
        [DllImport("opengl32")]
        public static extern bool wglDeleteContext(IntPtr rc);

        /// <summary>
        /// Between glBegin and glEnd, only vertex, normal and colour calls are valid.
        /// </summary>
        [DllImport("opengl32")]
        public static extern void glBegin(uint mode);
        [DllImport("opengl32")]
        public static extern void glEnd();
        [DllImport("opengl32")]
        public static extern void glVertex2d(double x, double y);
        [DllImport("opengl32")]
        public static extern void glVertex3d(double x, double y, double z);
        [DllImport("opengl32")]
        public static extern void glNormal3d(double x, double y, double z);
        [DllImport("opengl32")]
        public static extern void glColor3ub(byte r, byte g, byte b);
        [DllImport("opengl32")]
        public static extern void glColor4d(double r, double g, double b, double a);
        [DllImport("opengl32")]
        public static extern void glEnable(uint cap);
        [DllImport("opengl32")]
        public static extern void glDisable(uint cap);
        [DllImport("opengl32")]
        public static extern void glBlendFunc(uint sfactor, uint dfactor);
        /// <summary>
        /// pattern is a 16-bit mask repeated along the line, with each bit stretched over factor
        /// pixels. It has effect only while GL_LINE_STIPPLE is enabled.
        /// </summary>
        [DllImport("opengl32")]
        public static extern void glLineStipple(int factor, ushort pattern);
        /// <summary>
        /// mask must hold 128 bytes, a 32 by 32 bit pattern such as ZAN.SelectionStipple. It
        /// applies only while GL_POLYGON_STIPPLE is enabled.
        /// </summary>
        [DllImport("opengl32")]
        public static extern void glPolygonStipple(byte[] mask);
        [DllImport("opengl32")]
        public static extern void glMatrixMode(uint mode);
        [DllImport("opengl32")]
        public static extern void glLoadIdentity();
        /// <summary>
        /// m holds 16 doubles in column-major order.
        /// </summary>
        [DllImport("opengl32")]
        public static extern void glLoadMatrixd(double[] m);
        [DllImport("opengl32")]
        public static extern void glPushMatrix();
        [DllImport("opengl32")]
        public static extern void glPopMatrix();
        [DllImport("opengl32")]
        public static extern void glTranslated(double x, double y, double z);
        [DllImport("opengl32")]
        public static extern void glRotated(double angle, double x, double y, double z);
        [DllImport("opengl32")]
        public static extern void glScaled(double x, double y, double z);
        [DllImport("opengl32")]
        public static extern void glOrtho(double left, double right, double bottom, double top, double near, double far);
        [DllImport("opengl32")]
        public static extern void glViewport(int x, int y, int width, int height);
        [DllImport("opengl32")]
        public static extern void glClearColor(float r, float g, float b, float a);
        [DllImport("opengl32")]
        public static extern void glClear(uint mask);
        /// <summary>
        /// Returns the first of range consecutive list names, or 0 if none could be made.
        /// </summary>
        [DllImport("opengl32")]
        public static extern uint glGenLists(int range);
        [DllImport("opengl32")]
        public static extern void glNewList(uint list, uint mode);
        [DllImport("opengl32")]
        public static extern void glEndList();
        [DllImport("opengl32")]
        public static extern void glCallList(uint list);
        [DllImport("opengl32")]
        public static extern void glDeleteLists(uint list, int range);
        [DllImport("opengl32")]
        public static extern void glFinish();
    }
    /// <summary>
    /// GLU 的入口（glu32）
    /// </summary>
    public static class VGLU
    {
        [DllImport("glu32")]
        public static extern IntPtr gluNewQuadric();
        [DllImport("glu32")]
        public static extern void gluCylinder(IntPtr quad, double baseRadius, double topRadius, double height, int slices, int stacks);
    }
    /// <summary>
    /// Win32 的 PIXELFORMATDESCRIPTOR
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class PixelFormatDescriptor
    {
        [Flags]
        public enum FLAGS : uint
        {
            /// <summary>
            /// These flags are combined with | in Flags.
            /// </summary>
            PFD_DOUBLEBUFFER = 0x00000001,
            PFD_DRAW_TO_WINDOW = 0x00000004,
            PFD_SUPPORT_OPENGL = 0x00000020,
        }
        /// <summary>
        /// Backed by byte so that it fills exactly one byte of the layout; a wider type would shift
        /// every field after it.
        /// </summary>
        public enum PIXEL_TYPE : byte
        {
            RGBA = 0,
        }
        /// <summary>
        /// Field order and widths must match PIXELFORMATDESCRIPTOR exactly. An 8-byte header, 20
        /// one-byte fields and three uints add up to 40 bytes with no padding.
        /// </summary>
        public ushort Size = 40;
        public ushort Version = 1;
        public FLAGS Flags;
        public PIXEL_TYPE PixelType;
        /// <summary>
        /// These are requested sizes; ChoosePixelFormat returns the closest format the device
        /// offers, which can differ.
        /// </summary>
        public byte ColorBits = 32;
        public byte RedBits, RedShift, GreenBits, GreenShift, BlueBits, BlueShift, AlphaBits, AlphaShift;
        public byte AccumBits, AccumRedBits, AccumGreenBits, AccumBlueBits, AccumAlphaBits;
        public byte DepthBits = 24;
        public byte StencilBits, AuxBuffers, LayerType, Reserved;
        public uint LayerMask, VisibleMask, DamageMask;
    }
}
