/*
 * Declares only SetClientSite, the first vtable method, so an OLE object can be given a client
 * site and return its HRESULT.
 */
namespace Sylavel.PaperBoy.UI.Interop
{
    using System.Runtime.InteropServices;

    [ComImport, Guid("00000112-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleObject
    {
        [PreserveSig]
        int SetClientSite([In, MarshalAs(UnmanagedType.Interface)] IOleClientSite pClientSite);
    }
}
