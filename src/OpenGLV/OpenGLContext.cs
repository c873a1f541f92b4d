/*
 * Creates a WGL rendering context on either a window handle's device context or a Graphics
 * object's HDC, requesting a double-buffered RGBA pixel format. MakeCurrent binds the context
 * before OpenGL calls and SwapBuffers presents the back buffer. Dispose deletes the context, then
 * releases the device context in the same way it was obtained.
 */
using System;
using System.Drawing;

namespace OpenGLV
{
    /// <summary>
    /// OpenGL上下文
    /// </summary>
    public class OpenGLContext : IDisposable
    {
        IntPtr fdc;
        IntPtr frc;
        IntPtr hwnd;
        Graphics graphics;
        PixelFormatDescriptor pfd;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="handle">控件句柄</param>
        public OpenGLContext(IntPtr handle)
        {
            hwnd = handle;
            // Loads the OpenGL entry points before any VGL call below.
            VGL.LoadOpenGL();
            //DC
            fdc = Windows.GetDC(hwnd);

            pfd = new PixelFormatDescriptor();
            pfd.Flags = PixelFormatDescriptor.FLAGS.PFD_DRAW_TO_WINDOW |
                PixelFormatDescriptor.FLAGS.PFD_SUPPORT_OPENGL | PixelFormatDescriptor.FLAGS.PFD_DOUBLEBUFFER;
            pfd.PixelType = PixelFormatDescriptor.PIXEL_TYPE.RGBA;
            // The pixel format must be set on the DC before wglCreateContext, and Windows allows
            // setting it only once per window. wglDescribePixelFormat then fills pfd with the
            // format actually chosen.
            int pixelFormat = VGL.ChoosePixelFormat(fdc, pfd);
            VGL.SetPixelFormat(fdc, pixelFormat, pfd);
            VGL.wglDescribePixelFormat(fdc, pixelFormat, (uint)pfd.Size, pfd);
            //RC
            frc = VGL.wglCreateContext(fdc);
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="g">图形对象</param>
        public OpenGLContext(Graphics g)
        {
            VGL.LoadOpenGL();
            //DC
            graphics = g;
            // The Graphics object stays locked to this HDC until ReleaseHdc in Dispose; hwnd stays
            // zero on this path.
            fdc = g.GetHdc();

            pfd = new PixelFormatDescriptor();
            pfd.Flags = PixelFormatDescriptor.FLAGS.PFD_DRAW_TO_WINDOW |
                PixelFormatDescriptor.FLAGS.PFD_SUPPORT_OPENGL | PixelFormatDescriptor.FLAGS.PFD_DOUBLEBUFFER;
            pfd.PixelType = PixelFormatDescriptor.PIXEL_TYPE.RGBA;
            int pixelFormat = VGL.ChoosePixelFormat(fdc, pfd);
            VGL.SetPixelFormat(fdc, pixelFormat, pfd);
            VGL.wglDescribePixelFormat(fdc, pixelFormat, (uint)pfd.Size, pfd);
            //RC
            frc = VGL.wglCreateContext(fdc);
        }
        /// <summary>
        /// 应用上下文
        /// </summary>
        public void MakeCurrent()
        {
            // wglMakeCurrent binds per thread, so it must be called on the thread that issues the
            // GL calls.
            VGL.wglMakeCurrent(fdc, frc);
        }
        /// <summary>
        /// 交换缓冲区
        /// </summary>
        public void SwapBuffers()
        {
            Windows.SwapBuffers(fdc);
        }

        public void Dispose()
        {
            // The rendering context goes first, then the device context it was made on.
            VGL.wglDeleteContext(frc);
            if (graphics != null)
                graphics.ReleaseHdc(fdc);
            else
                Windows.ReleaseDC(hwnd, fdc);
        }
    }
}
