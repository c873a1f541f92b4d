using System;
using System.Runtime.InteropServices;
namespace OpenGLV
{
    /// <summary>
    /// Native entry points for setting up an OpenGL window. Each one binds by export name to
    /// Kernel32, User32 or GDI32, so a misspelled EntryPoint fails only when that method is first
    /// called.
    /// </summary>
    public static class Windows
    {
        [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "LoadLibrary")]
        public static extern System.IntPtr LoadLibrary(string funcname);
        [DllImport("User32", EntryPoint = "GetDC")]
        public static extern System.IntPtr GetDC(System.IntPtr hwnd);
        [DllImport("GDI32", EntryPoint = "ChoosePixelFormat")]
        public static extern int ChoosePixelFormat(System.IntPtr dc, [In]IntPtr pfd);
        [DllImport("GDI32", EntryPoint = "SwapBuffers")]
        public static extern void SwapBuffers(System.IntPtr dc);
        [DllImport("GDI32", EntryPoint = "SetPixelFormat")]
        public static extern System.Boolean SetPixelFormat(System.IntPtr dc, int format, [In, MarshalAs(UnmanagedType.LPStruct)]PixelFormatDescriptor pfd);
        /// <summary>
        /// This reads the thread's last error code. It is only meaningful straight after a failing
        /// native call above.
        /// </summary>
        [DllImport("Kernel32", EntryPoint = "GetLastError")]
        public static extern int GetLastError();
        [DllImport("Kernel32", EntryPoint = "GetProcAddress")]
        public static extern System.IntPtr GetProcAddress(System.IntPtr handle, string funcname);
    }
}
