/*
 * OLE control interface whose methods return HRESULTs through PreserveSig and take raw pointers.
 * OnAmbientPropertyChange names the changed ambient property by dispatch ID.
 */
namespace Sylavel.PaperBoy.UI.Interop
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport, Guid("B196B288-BAB4-101A-B69C-00AA00341D07"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleControl
    {
        [PreserveSig]
        int GetControlInfo(IntPtr pCI);

        [PreserveSig]
        int OnMnemonic(IntPtr pMsg);

        [PreserveSig]
        int OnAmbientPropertyChange(int dispID);
    }
}
