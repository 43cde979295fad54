// Stands in for Microsoft.mshtml, the interop declarations of MSHTML, Internet Explorer's HTML
// engine (a host program, not rebuilt here). Declarations only, in the style of Excel8.Interop:
// COM dispatch interfaces holding just the members that CalroNex's HTMLCon and HTMLConvert call.
// Calls bind by member name through IDispatch. The IIDs and the CLSID are MSHTML's; where MSHTML
// is present, its primary interop assembly can take this one's place. There is no COM on Linux,
// and where MSHTML is missing, new HTMLDocumentClass() fails into the converters' own error
// handling.
namespace mshtml
{
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// new HTMLDocumentClass() creates MSHTML's HTML document by its CLSID.
    /// </summary>
    [ComImport, Guid("25336920-03F9-11CF-8FD0-00AA00686F13"), ClassInterface(ClassInterfaceType.None)]
    public class HTMLDocumentClass : IHTMLDocument2, IHTMLDocument3
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void write(params object[] psarray);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void close();
        public virtual extern IHTMLElementCollection all { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        public virtual extern IHTMLElement body { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        public virtual extern string defaultCharset { [MethodImpl(MethodImplOptions.InternalCall)] set; }
        public virtual extern IHTMLElement documentElement { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("332C4425-26CB-11D0-B483-00C04FD90119")]
    public interface IHTMLDocument2
    {
        void write(params object[] psarray);
        void close();
        IHTMLElementCollection all { get; }
        IHTMLElement body { get; }
        string defaultCharset { set; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("3050F485-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLDocument3
    {
        IHTMLElement documentElement { get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLElement
    {
        object children { get; }
        string tagName { get; }
        string outerHTML { get; }
        object all { get; }
    }

    /// <summary>
    /// Enumerated with foreach, each item an element (read as IHTMLElement or IHTMLDOMNode).
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("3050F21F-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLElementCollection : IEnumerable
    {
        int length { get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("3050F5DA-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLDOMNode
    {
        bool hasChildNodes();
        string nodeName { get; }
        object childNodes { get; }
        object nodeValue { get; set; }
    }

    /// <summary>
    /// Enumerated with foreach, each item an IHTMLDOMNode.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("3050F5AB-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLDOMChildrenCollection : IEnumerable
    {
    }
}
