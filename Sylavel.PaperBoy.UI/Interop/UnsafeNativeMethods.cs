/*
 * Declares user32 and gdi32 entry points for device contexts, compatible bitmaps, object
 * selection, window printing, painting and block copies. A few imports are private and reached
 * through public wrappers. Those wrappers turn a zero or false result into a Win32Exception, whose
 * parameterless constructor reads the last Win32 error kept by SetLastError=true. Handles come
 * back as raw IntPtr values and are released by the caller. A DC from GetDC goes back through
 * ReleaseDC, one from CriticalCreateCompatibleDC through CriticalDeleteDC, and GDI objects such as
 * bitmaps through DeleteObject.
 */
namespace Sylavel.PaperBoy.UI.Interop
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;
    using System.Security;
    
    public class UnsafeNativeMethods
    {

        /// <summary>
        /// Private import; callers use GetDC, which checks the result.
        /// </summary>
        [DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError=true, ExactSpelling=true, EntryPoint="GetDC")]
        [ResourceExposure(ResourceScope.None)]
        [SecurityCritical()]
        [SuppressUnmanagedCodeSecurity()]
        private static extern IntPtr IntGetDC(HandleRef hWnd);

        /// <summary>
        /// A zero handle means failure and is turned into a Win32Exception carrying the last error.
        /// The returned DC belongs to the caller until it is passed to ReleaseDC with the same
        /// window handle.
        /// </summary>
        public static IntPtr GetDC(HandleRef hWnd)
        {
            IntPtr dc = IntGetDC(hWnd);
            if (dc == IntPtr.Zero)
            {
                throw new System.ComponentModel.Win32Exception();
            }
            return dc;
        }

        /// <summary>
        /// Reports whether the handle names an existing window. It has no SetLastError, so a false
        /// result carries no error code.
        /// </summary>
        [DllImport("user32.dll", CharSet=CharSet.Auto, ExactSpelling=true, EntryPoint="IsWindow")]
        [ResourceExposure(ResourceScope.None)]
        [SecurityCritical()]
        [SuppressUnmanagedCodeSecurity()]
        public static extern bool IsWindow(HandleRef hWnd);

        /// <summary>
        /// The Win32 SRCCOPY raster-operation code, suited to the dwRop argument of BitBlt and the
        /// operationCode argument of Win32BitBlt.
        /// </summary>
        public const int SRCCOPY = 13369376;

        /// <summary>
        /// Returns a memory DC compatible with hDC, or zero on failure, which is not checked here.
        /// Free it with CriticalDeleteDC.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError=true, CharSet=CharSet.Auto, EntryPoint="CreateCompatibleDC")]
        [ResourceExposure(ResourceScope.None)]
        [SecurityCritical()]
        [SuppressUnmanagedCodeSecurity()]
        public static extern IntPtr CriticalCreateCompatibleDC(HandleRef hDC);
        
        /// <summary>
        /// Creates a width by height bitmap matching the format of hDC. The handle is unchecked and
        /// is freed with DeleteObject.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError=true, CharSet=CharSet.Auto, ExactSpelling=true, EntryPoint="CreateCompatibleBitmap")]
        [ResourceExposure(ResourceScope.None)]
        [SecurityCritical()]
        [SuppressUnmanagedCodeSecurity()]
        public static extern IntPtr CriticalCreateCompatibleBitmap(HandleRef hDC, int width, int height);
        
        /// <summary>
        /// Returns the object that was selected before. In GDI that object is normally selected
        /// back before the new one is deleted.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError=true, CharSet=CharSet.Auto, ExactSpelling=true, EntryPoint="SelectObject")]
        [ResourceExposure(ResourceScope.None)]
        [SecurityCritical()]
        [SuppressUnmanagedCodeSecurity()]
        public static extern IntPtr CriticalSelectObject(HandleRef hdc, IntPtr obj);
        
        /// <summary>
        /// Stock objects are owned by the system and are not passed to DeleteObject.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError=true, CharSet=CharSet.Auto, EntryPoint="GetStockObject")]
        [ResourceExposure(ResourceScope.None)]
        [SecurityCritical()]
        [SuppressUnmanagedCodeSecurity()]
        public static extern IntPtr CriticalGetStockObject(int stockObject);

        /// <summary>
        /// Asks the window to draw itself into hDC; the flags value is passed straight to
        /// PrintWindow.
        /// </summary>
        [DllImport("user32.dll", SetLastError=true, ExactSpelling=true, CharSet=CharSet.Auto, EntryPoint="PrintWindow")]
        [ResourceExposure(ResourceScope.None)]
        [SecurityCritical()]
        [SuppressUnmanagedCodeSecurity()]
        public static extern bool CriticalPrintWindow(HandleRef hWnd, HandleRef hDC, int flags);

        /// <summary>
        /// Raw SendMessage with pointer-sized wParam and lParam; the result is returned unchecked
        /// and no last error is kept.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Passing IntPtr.Zero for both the rectangle and the region redraws the entire client
        /// area.
        /// </summary>
        [DllImport("user32.dll", CharSet=CharSet.Auto, ExactSpelling=true, EntryPoint="RedrawWindow")]
        [ResourceExposure(ResourceScope.None)]
        [SecurityCritical()]
        [SuppressUnmanagedCodeSecurity()]
        public static extern bool CriticalRedrawWindow(HandleRef hWnd, IntPtr lprcUpdate, IntPtr hrgnUpdate, int flags);

        /// <summary>
        /// Private import wrapped by ReleaseDC.
        /// </summary>
        [DllImport("user32.dll", CharSet=CharSet.Auto, ExactSpelling=true, EntryPoint="ReleaseDC")]
        [ResourceExposure(ResourceScope.None)]
        [SecurityCritical()]
        [SuppressUnmanagedCodeSecurity()]
        private static extern int IntReleaseDC(HandleRef hWnd, HandleRef hDC);
        
        /// <summary>
        /// Public raw form returning false on failure; DeleteObject wraps it and throws instead.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError=true, CharSet=CharSet.Auto, EntryPoint="DeleteObject", ExactSpelling=true)]
        [ResourceExposure(ResourceScope.None)]
        [SecurityCritical()]
        [SuppressUnmanagedCodeSecurity()]
        public static extern bool IntDeleteObject(HandleRef hObject);
        
        /// <summary>
        /// Private import; CriticalDeleteDC wraps it and throws on failure.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError=true, CharSet=CharSet.Auto, EntryPoint="DeleteDC", ExactSpelling=true)]
        [ResourceExposure(ResourceScope.None)]
        [SecurityCritical()]
        [SuppressUnmanagedCodeSecurity()]
        private static extern bool IntCriticalDeleteDC(HandleRef hDC);

        /// <summary>
        /// Fills rcFill on hdc with brush. A zero return means failure and is not checked here.
        /// </summary>
        [DllImport("user32.dll", SetLastError=true, EntryPoint="FillRect", CharSet=CharSet.Auto)]
        [ResourceExposure(ResourceScope.None)]
        [SecurityCritical()]
        [SuppressUnmanagedCodeSecurity()]
        public static extern int CriticalFillRect(IntPtr hdc, ref NativeMethods.RECT rcFill, IntPtr brush);

        /// <summary>
        /// Returns false on failure; Win32BitBlt wraps it with fixed zero offsets and throws
        /// instead.
        /// </summary>
        [DllImport("gdi32.dll", CharSet=CharSet.Auto, SetLastError=true, ExactSpelling=true, EntryPoint="BitBlt")]
        [ResourceExposure(ResourceScope.None)]
        public static extern bool BitBlt(HandleRef hDC, int x, int y, int nWidth, int nHeight, HandleRef hSrcDC, int xSrc, int ySrc, int dwRop);

        /// <summary>
        /// Marks the rectangle for repainting; erase asks for the background to be erased first.
        /// </summary>
        [DllImport("user32.dll", CharSet=CharSet.Auto, ExactSpelling=true, EntryPoint="InvalidateRect")]
        [ResourceExposure(ResourceScope.None)]
        [SecurityCritical()]
        [SuppressUnmanagedCodeSecurity()]
        public static extern bool InvalidateRect(HandleRef hWnd, ref NativeMethods.RECT rect, bool erase);

        /// <summary>
        /// Unlike the other wrappers, this one returns the raw result, 1 if released and 0 if not,
        /// and never throws.
        /// </summary>
        [SecurityCritical()]
        public static int ReleaseDC(HandleRef hWnd, HandleRef hDC)
        {
            return IntReleaseDC(hWnd, hDC);
        }
        
        [SecurityCritical()]
        public static void DeleteObject(HandleRef hObject)
        {
            // A false result becomes a Win32Exception built from the last error, which the import
            // keeps via SetLastError.
            if (!IntDeleteObject(hObject))
            {
                throw new System.ComponentModel.Win32Exception();
            }
        }
        
        [SecurityCritical()]
        public static void CriticalDeleteDC(HandleRef hDC)
        {
            // Same pattern: a failed DeleteDC throws with the last Win32 error.
            if (!IntCriticalDeleteDC(hDC))
            {
                throw new System.ComponentModel.Win32Exception();
            }
        }

        /// <summary>
        /// Uses PInvoke to call a function that copies one Image into another.
        /// </summary>
        /// <param name="handledestination">Destination image handle</param>
        /// <param name="width">width</param>
        /// <param name="height">height</param>
        /// <param name="handleSource">Source image handle</param>
        /// <param name="operationCode">Win32 copy operation</param>
        internal static void Win32BitBlt(HandleRef handledestination, int width, int height, HandleRef handleSource, int operationCode)
        {
            // Both the source and destination origins are fixed at 0,0. With width 100 and height
            // 50, the top-left 100 by 50 block of the source lands on the top-left of the
            // destination.
            bool success = BitBlt(handledestination, 0, 0, width, height, handleSource, 0, 0, operationCode);
            if(!success)
            {
                throw new System.ComponentModel.Win32Exception();
            }
        }
    }
}
