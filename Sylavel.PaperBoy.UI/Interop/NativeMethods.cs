/*
 * Holds a Win32 constant and the RECT structure for platform calls. Sequential layout keeps RECT's
 * four ints in the order Win32 expects: left, top, right, bottom.
 */
namespace Sylavel.PaperBoy.UI.Interop
{
    using System.Runtime.InteropServices;

    public class NativeMethods
    {
        /// <summary>
        /// Stock object number of the white brush.
        /// </summary>
        public const int WHITE_BRUSH = 0;

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }
        }
    }
}
