/*
 * OLE client-site interface, the type that IOleObject.SetClientSite accepts. Methods of an
 * IUnknown interface are called by vtable order, so their order here matters. PreserveSig makes
 * each method return its HRESULT as an int instead of throwing.
 */
namespace Sylavel.PaperBoy.UI.Interop
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport, Guid("00000118-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleClientSite
    {
        [PreserveSig]
        int SaveObject();

        [PreserveSig]
        int GetMoniker(int dwAssign, int dwWhichMoniker, [MarshalAs(UnmanagedType.Interface)] out Object moniker);

        [PreserveSig]
        int GetContainer(out IOleContainer container);

        [PreserveSig]
        int ShowObject();

        [PreserveSig]
        int OnShowWindow(int fShow);

        [PreserveSig]
        int RequestNewObjectLayout();
    }
}
