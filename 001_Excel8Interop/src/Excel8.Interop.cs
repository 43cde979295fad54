/*
 * Declares late-bound COM interfaces for driving Excel over IDispatch. A caller creates an
 * Application, reaches Workbooks, opens a Workbook, indexes its Worksheets, reads or writes cells
 * through Range.Value2, then saves, closes and calls Quit. Each call is routed by its DispId, so
 * the DispId and the parameter order matter to Excel, not the C# member name.
 */
namespace Excel8.Interop
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Dispatch-only event interface: a sink implementing it is called by these DispIds, and the
    /// two delegates below give the matching handler shapes.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("0002441B-0000-0000-C000-000000000046")]
    public interface RefreshEvents
    {
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x63c)]
        void BeforeRefresh([In, Out] ref bool Cancel);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x63d)]
        void AfterRefresh([In] bool Success);
    }

    [ComVisible(false)]
    public delegate void RefreshEvents_AfterRefreshEventHandler([In] bool Success);

    [ComVisible(false)]
    public delegate void RefreshEvents_BeforeRefreshEventHandler([In] ref bool Cancel);

    /// <summary>
    /// new Application() starts Excel through ApplicationClass, the CLSID of Excel.Application.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("000208D5-0000-0000-C000-000000000046"), CoClass(typeof(ApplicationClass))]
    public interface Application
    {
        [DispId(0x23c)]
        Workbooks Workbooks { get; }
        [DispId(0x12e)]
        void Quit();
    }

    [ComImport, Guid("00024500-0000-0000-C000-000000000046")]
    public class ApplicationClass
    {
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("000208DB-0000-0000-C000-000000000046")]
    public interface Workbooks
    {
        /// <summary>
        /// Arguments go positionally over IDispatch, so pass Type.Missing for any optional argument
        /// to let Excel use its default.
        /// </summary>
        [DispId(0x2aa)]
        Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter, object AddToMru);
        [DispId(0x115)]
        void Close();
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("000208DA-0000-0000-C000-000000000046")]
    public interface Workbook
    {
        [DispId(0x1ee)]
        Worksheets Worksheets { get; }
        /// <summary>
        /// AccessMode is typed as the enum, so it cannot be left out, and xlNoChange keeps the
        /// current access mode.
        /// </summary>
        [DispId(0x11c)]
        void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout);
        /// <summary>
        /// Passing false for SaveChanges discards unsaved edits.
        /// </summary>
        [DispId(0x115)]
        void Close(object SaveChanges, object Filename, object RouteWorkbook);
    }

    /// <summary>
    /// Workbook.Worksheets hands back Excel's Sheets collection, so this carries the Sheets IID.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("000208D7-0000-0000-C000-000000000046")]
    public interface Worksheets
    {
        [DispId(0x76)]
        int Count { get; }
        /// <summary>
        /// DispId 0 is the default member, so this indexer accepts a 1-based sheet number or a
        /// sheet name.
        /// </summary>
        [DispId(0)]
        Worksheet this[object Index] { get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("000208D8-0000-0000-C000-000000000046")]
    public interface Worksheet
    {
        [DispId(0x124)]
        bool ProtectContents { get; }
        /// <summary>
        /// Call this before writing to a sheet whose ProtectContents is true.
        /// </summary>
        [DispId(0x11d)]
        void Unprotect(object Password);
        /// <summary>
        /// Spans from the first to the last non-empty cell, which is not necessarily A1.
        /// </summary>
        [DispId(0x19c)]
        Range UsedRange { get; }
        [DispId(0xee)]
        Range Cells { get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("00020846-0000-0000-C000-000000000046")]
    public interface Range
    {
        [DispId(0xf1)]
        Range Columns { get; }
        [DispId(0x102)]
        Range Rows { get; }
        [DispId(0x76)]
        int Count { get; }
        /// <summary>
        /// A multi-cell range yields a 1-based two-dimensional object array. Unlike Value, it
        /// returns dates and currency as plain doubles.
        /// </summary>
        [DispId(0x56c)]
        object Value2 { get; set; }
        [DispId(0x92)]
        Font Font { get; }
        /// <summary>
        /// Indexes are 1-based and relative to the range, so Cells[1, 1] on a worksheet is A1.
        /// </summary>
        [DispId(0)]
        Range this[object RowIndex, object ColumnIndex] { get; }
    }

    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1
    }
}
