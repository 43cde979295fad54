using System.Runtime.InteropServices;

namespace ISMLite
{
    /// <summary>
    /// Settings passed by reference to the driver's UIsmSetKbdDrvState and UIsmGetKbdDrvState and
    /// sent whole to the floating keyboard by WM_COPYDATA with cbData 1324: with Pack = 1 and ANSI
    /// strings the layout is 260 + 260 + 3 * 4 + 2 * 2 + 260 + 260 + 256 + 3 * 4 = 1324 bytes.
    /// Field order and sizes must match the native side; RegistryUpdates stores each field under
    /// its own name.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct STRUCT_DLL
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string cstrPath;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string cstrLangPath;
        public int bIsmDisable;
        public int bHyphenation;
        public int bRomanInternational;
        /// <summary>
        /// 0 = Caps Lock, 1 = Num Lock, 2 = Scroll Lock.
        /// </summary>
        public ushort nScriptKey;
        /// <summary>
        /// 0 = Inscript, 2 = Typewriter, 3 = custom, 4 = Easy Phonetic.
        /// </summary>
        public ushort nKeyboard;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string cstrKbdDllName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string cstrKbdTypName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string cstrScript;
        public int nAppCategory;
        public int nRomanCase;
        public int nBilingual;
    }
}
