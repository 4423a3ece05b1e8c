/*
 * Imports GetWindowRect, which fills RECT with a window's screen bounds and returns false on
 * failure.
 */
namespace Sylavel.PaperBoy.UI.Interop
{
    using System.Runtime.InteropServices;

    public class SafeNativeMethods
    {
        [DllImport("user32.dll", ExactSpelling=true, EntryPoint="GetWindowRect")]
        public static extern bool GetWindowRect(HandleRef hWnd, out NativeMethods.RECT rect);
    }
}
