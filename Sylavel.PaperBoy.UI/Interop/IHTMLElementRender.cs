/*
 * COM interface through which an HTML element draws itself onto a device context given by handle.
 */
namespace Sylavel.PaperBoy.UI.Interop
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport, Guid("3050F669-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IHTMLElementRender
    {
        void DrawToDC(IntPtr hDC);
    }
}
