// Stands in for Microsoft.Office.Interop.PowerPoint, the interop declarations of PowerPoint's
// type library (PowerPoint is a host program and is not rebuilt here). Declarations only, in the
// style of Excel8.Interop: COM dispatch interfaces holding just the members that CalroNex's
// PptxFileConverter calls. Calls bind by member name through IDispatch. The IIDs and the CLSID
// are PowerPoint's as far as known here; where PowerPoint is installed, its primary interop
// assembly can take this one's place. There is no COM on Linux, and without PowerPoint,
// new Application() fails into the converter's own error handling.
namespace Microsoft.Office.Interop.PowerPoint
{
    using System.Collections;
    using System.Runtime.InteropServices;
    using Microsoft.Office.Core;

    /// <summary>
    /// new Application() starts PowerPoint through ApplicationClass, the CLSID of PowerPoint.Application.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("91493442-5A91-11CF-8700-00AA0060263B"), CoClass(typeof(ApplicationClass))]
    public interface Application
    {
        Presentations Presentations { get; }
        void Quit();
    }

    [ComImport, Guid("91493441-5A91-11CF-8700-00AA0060263B")]
    public class ApplicationClass
    {
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("91493462-5A91-11CF-8700-00AA0060263B")]
    public interface Presentations
    {
        _Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow);
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("9149349D-5A91-11CF-8700-00AA0060263B")]
    public interface _Presentation
    {
        Slides Slides { get; }
        void SaveAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts);
        void Save();
        void Close();
    }

    /// <summary>
    /// Enumerated with foreach, each item a Slide.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("91493469-5A91-11CF-8700-00AA0060263B")]
    public interface Slides : IEnumerable
    {
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("9149346A-5A91-11CF-8700-00AA0060263B")]
    public interface Slide
    {
        Shapes Shapes { get; }
    }

    /// <summary>
    /// Enumerated with foreach, each item a Shape.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("91493475-5A91-11CF-8700-00AA0060263B")]
    public interface Shapes : IEnumerable
    {
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("91493479-5A91-11CF-8700-00AA0060263B")]
    public interface Shape
    {
        MsoTriState HasTextFrame { get; }
        TextFrame TextFrame { get; }
        MsoTriState HasTable { get; }
        Table Table { get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("91493484-5A91-11CF-8700-00AA0060263B")]
    public interface TextFrame
    {
        MsoTriState HasText { get; }
        TextRange TextRange { get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("9149348F-5A91-11CF-8700-00AA0060263B")]
    public interface TextRange
    {
        Font Font { get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("91493495-5A91-11CF-8700-00AA0060263B")]
    public interface Font
    {
        string Name { get; set; }
        string NameAscii { get; set; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("914934C3-5A91-11CF-8700-00AA0060263B")]
    public interface Table
    {
        Rows Rows { get; }
        Columns Columns { get; }
        Cell Cell(int Row, int Column);
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("914934C7-5A91-11CF-8700-00AA0060263B")]
    public interface Rows
    {
        int Count { get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("914934C5-5A91-11CF-8700-00AA0060263B")]
    public interface Columns
    {
        int Count { get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("914934C9-5A91-11CF-8700-00AA0060263B")]
    public interface Cell
    {
        Shape Shape { get; }
    }

    public enum PpSaveAsFileType
    {
        ppSaveAsOpenXMLPresentation = 24
    }
}
