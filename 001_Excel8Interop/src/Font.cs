namespace Excel8.Interop
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Microsoft Office Excel 97 Object Library
    /// guid: {00020813-0000-0000-C000-000000000046}
    /// resource format: TLB
    /// library_name: Excel8.Interop
    /// library_version: 9
    /// library_lcid: 0
    /// </summary>
    [ComImport, Guid("0002084D-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Font
    {
        /// <summary>
        /// Accessed late-bound through IDispatch, so DispId 110, not member order, selects the
        /// property.
        /// </summary>
        [DispId(110)]
        object Name
        {
            // Struct marshals the value as a VARIANT, so the getter returns it boxed as object.
            [DispId(110), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(110), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
        /// <summary>
        /// Size is a VARIANT too; callers box numbers and unbox results.
        /// </summary>
        [DispId(104)]
        object Size
        {
            [DispId(104), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(104), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
    }
}
