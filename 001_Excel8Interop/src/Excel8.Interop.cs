namespace Excel8.Interop
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, TypeLibType(4112), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("0002441B-0000-0000-C000-000000000046")]
    public interface RefreshEvents
    {
        /// <summary>
        /// Events arrive through IDispatch by DispId, so these numbers must match the type library.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x63c)]
        void BeforeRefresh([In] ref bool Cancel);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x63d)]
        void AfterRefresh([In] bool Success);
    }

    [ComVisible(false)]
    public delegate void RefreshEvents_AfterRefreshEventHandler([In] bool Success);

    /// <summary>
    /// Setting Cancel to true stops the refresh before it starts.
    /// </summary>
    [ComVisible(false)]
    public delegate void RefreshEvents_BeforeRefreshEventHandler([In] ref bool Cancel);
}
