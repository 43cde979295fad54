// Stands in for Word11.Interop, the interop declarations of Word's type library (Word is a host
// program and is not rebuilt here). Declarations only, in the style of Excel8.Interop: COM
// dispatch interfaces holding just the members that CalroNex's WordConvert calls. Calls bind
// by member name through IDispatch; default members (the collections' indexers) are DISPID 0.
// The IIDs are Word's as far as known here; where Word is installed, the interop assembly that
// tlbimp generates from Word's type library can take this one's place. There is no COM on Linux,
// and without Word, creating Word.Application fails into WordConvert's own error handling.
namespace Word11.Interop
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// WordConvert creates Word by its CLSID 000209FF-0000-0000-C000-000000000046.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("00020970-0000-0000-C000-000000000046")]
    public interface Application
    {
        Documents Documents { get; }
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("0002096C-0000-0000-C000-000000000046")]
    public interface Documents
    {
        Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles, ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument, ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform);
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("0002096B-0000-0000-C000-000000000046")]
    public interface Document
    {
        Characters Characters { get; }
        Range Content { get; }
        Shapes Shapes { get; }
        Hyperlinks Hyperlinks { get; }
        Tables Tables { get; }
        Range Range(ref object Start, ref object End);
        void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password, ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks);
        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("0002095E-0000-0000-C000-000000000046")]
    public interface Range
    {
        string Text { get; set; }
        int Start { get; set; }
        int End { get; set; }
        Tables Tables { get; }
        Hyperlinks Hyperlinks { get; }
        Find Find { get; }
        int MoveEndWhile(ref object Cset, ref object Count);
        int MoveEndUntil(ref object Cset, ref object Count);
        int MoveEnd(ref object Unit, ref object Count);
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("000209B0-0000-0000-C000-000000000046")]
    public interface Find
    {
        bool Execute(ref object FindText, ref object MatchCase, ref object MatchWholeWord, ref object MatchWildcards, ref object MatchSoundsLike, ref object MatchAllWordForms, ref object Forward, ref object Wrap, ref object Format, ref object ReplaceWith, ref object Replace, ref object MatchKana, ref object MatchDiacritics, ref object MatchAlefHamza, ref object MatchControl);
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("0002094D-0000-0000-C000-000000000046")]
    public interface Tables
    {
        int Count { get; }
        [DispId(0)]
        Table this[int Index] { get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("00020951-0000-0000-C000-000000000046")]
    public interface Table
    {
        Rows Rows { get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("0002094C-0000-0000-C000-000000000046")]
    public interface Rows
    {
        int Count { get; }
        [DispId(0)]
        Row this[int Index] { get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("00020950-0000-0000-C000-000000000046")]
    public interface Row
    {
        Cells Cells { get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("0002094A-0000-0000-C000-000000000046")]
    public interface Cells
    {
        int Count { get; }
        [DispId(0)]
        Cell this[int Index] { get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("0002094E-0000-0000-C000-000000000046")]
    public interface Cell
    {
        Range Range { get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("0002095D-0000-0000-C000-000000000046")]
    public interface Characters
    {
        int Count { get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("0002099F-0000-0000-C000-000000000046")]
    public interface Shapes
    {
        int Count { get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("0002099C-0000-0000-C000-000000000046")]
    public interface Hyperlinks
    {
        int Count { get; }
    }

    public enum WdConstants
    {
        wdForward = 1073741823
    }

    public enum WdUnits
    {
        wdTable = 15
    }

    public enum WdReplace
    {
        wdReplaceAll = 2
    }
}
