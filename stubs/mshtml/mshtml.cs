// Stand-in for the MSHTML interop assembly (Microsoft.mshtml): declarations only of the DOM
// interfaces through which the HTML reader reads the browser's document. MSHTML itself is the
// browser's renderer and is not rebuilt: on Windows these interfaces are answered by it.
using System.Runtime.InteropServices;

namespace mshtml {
  [ComImport, Guid("3050F5DA-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IHTMLDOMNode {
    [DispId(-2147417066)]
    int nodeType { get; }

    [DispId(-2147417064)]
    bool hasChildNodes();

    [DispId(-2147417063)]
    object childNodes { get; }

    [DispId(-2147417062)]
    object attributes { get; }

    [DispId(-2147417038)]
    string nodeName { get; }

    [DispId(-2147417037)]
    object nodeValue { get; }
  }

  [ComImport, Guid("3050F4B0-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IHTMLDOMAttribute {
    [DispId(1000)]
    string nodeName { get; }

    [DispId(1001)]
    bool specified { get; }

    [DispId(1002)]
    object nodeValue { get; }
  }

  [ComImport, Guid("332C4425-26CB-11D0-B483-00C04FD90119"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IHTMLDocument2 {
    [DispId(1004)]
    object body { get; }
  }
}
