/*
 * Empty OLE container interface, declared to type GetContainer's out parameter.
 */
namespace Sylavel.PaperBoy.UI.Interop
{
    using System.Runtime.InteropServices;

    [ComImport, Guid("0000011B-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleContainer
    {
    }
}
