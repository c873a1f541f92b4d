/*
 * Declares Win32 entry points for loading a DLL and looking up its exports, getting and releasing
 * a window's device context, choosing and setting its pixel format, and swapping its buffers.
 * Calls declared with SetLastError let GetLastError report why they failed.
 */
using System;
using System.Runtime.InteropServices;
namespace OpenGLV
{
    public static class Windows
    {
        [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "LoadLibrary", SetLastError = true)]
        public static extern System.IntPtr LoadLibrary(string fileName);
        [DllImport("User32", EntryPoint = "GetDC", SetLastError = true)]
        public static extern System.IntPtr GetDC(System.IntPtr hwnd);
        /// <summary>
        /// ReleaseDC is declared without SetLastError, so GetLastError does not reflect it.
        /// </summary>
        [DllImport("User32", EntryPoint = "ReleaseDC")]
        public static extern int ReleaseDC(System.IntPtr hwnd, System.IntPtr dc);
        [DllImport("GDI32", EntryPoint = "ChoosePixelFormat", SetLastError = true)]
        public static extern int ChoosePixelFormat(System.IntPtr dc, [In]IntPtr pfd);
        [DllImport("GDI32", EntryPoint = "SwapBuffers", SetLastError = true)]
        public static extern void SwapBuffers(System.IntPtr dc);
        [DllImport("GDI32", EntryPoint = "SetPixelFormat", SetLastError = true)]
        public static extern System.Boolean SetPixelFormat(System.IntPtr dc, int format, [In, MarshalAs(UnmanagedType.LPStruct)]PixelFormatDescriptor pfd);
        /// <summary>
        /// This reads the last error code that the runtime saved after a native call above. It is
        /// only meaningful straight after a failing one.
        /// </summary>
        public static int GetLastError()
        {
            return Marshal.GetLastWin32Error();
        }
        [DllImport("Kernel32", EntryPoint = "GetProcAddress", SetLastError = true)]
        public static extern System.IntPtr GetProcAddress(System.IntPtr handle, string funcname);
    }
}
