/*
 * Loads a native keyboard driver DLL (UGkbdrv.dll) from the working directory, initializes it,
 * fills one STRUCT_DLL settings record from the registry, shows those settings in the ribbon and
 * tray menu controls, and then passes the record to the driver. Each user choice goes through the
 * same path: the handler edits ISMStruct, writes the changed fields to the registry, calls
 * UIsmSetKbdDrvState with the whole record, and then updates the floating keyboard process. On a
 * 64-bit OS that update is a series of WM_COPYDATA messages to the floating keyboard window;
 * otherwise the floating keyboard is restarted with new command-line arguments. A one-second timer
 * keeps the status label and tray balloon in step with the chosen toggle key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Windows.Documents;
using System.Runtime.InteropServices;
using System.Text;
using RestClient_IsmLite;
using MessageBox = System.Windows.MessageBox;
using System.Net.NetworkInformation;


namespace ISMLite
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class ISMLiteMain : Window
    {
        #region VARIABLES

        #region Structs Defenitiion

        /// <summary>
        /// Single-field record sent as the first WM_COPYDATA payload in fnSendCopyData; Pack = 1
        /// keeps the layout free of padding so the receiving side can read it at a fixed offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FLTKBDPARAMS
        {
            /// <summary>
            /// ByValTStr with SizeConst 260 makes the string an inline fixed buffer of 260
            /// characters; the marshaller cuts longer paths to fit and ends them with a null.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szConverterPath;
        }
        // Message id used to pass data to C++ applications
        public const int WM_COPYDATA = 0x004A;

        /// <summary>
        /// Sequential layout in the same field order as the Win32 COPYDATASTRUCT: a pointer-sized
        /// tag, a byte count, and a pointer to the payload. fnSendCopyData fills one per message,
        /// copies it to unmanaged memory, and passes its address as lParam.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            /// <summary>
            /// Set to IntPtr.Zero for every message sent from this class.
            /// </summary>
            public IntPtr dwData;
            /// <summary>
            /// Number of payload bytes the receiver may read from lpData.
            /// </summary>
            public int cbData;
            /// <summary>
            /// Address of unmanaged memory holding the payload; it must stay valid until
            /// SendMessage returns.
            /// </summary>
            public IntPtr lpData;
        }


        /// <summary>
        /// Font list payload for the second WM_COPYDATA message: a count followed by one inline
        /// name. fnSendCopyData always sets the count to 1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SCRIPTFONTLIST
        {
            /// <summary>
            /// Number of valid names that follow; 1 here.
            /// </summary>
            public int m_FontCount;
            /// <summary>
            /// One name embedded in the record rather than referenced by pointer, so the whole
            /// record can be copied in one StructureToPtr call.
            /// </summary>
            [MarshalAs(UnmanagedType.Struct)]
            public StructFontList_Name m_FontList;
        }
        /// <summary>
        /// Inline font name entry held in a fixed buffer of 32 characters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct StructFontList_Name
        {
            /// <summary>
            /// Names longer than the buffer are cut short by the marshaller.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string name;
        }

        #endregion

        #region Dll Loads

        // Load Ism DLL
        IntPtr pDll;    // ISM DLL Handle, used in all function calls...

        // Fnction Pointers
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int UIsmInitDll();
        /// <summary>
        /// Bound only in btnExit_Click, just before the driver library is freed.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int UIsmExitDll();
        /// <summary>
        /// Gets the record by reference as input only; every call in this class passes flag 0.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int UIsmSetKbdDrvState([In] ref STRUCT_DLL s, int nflag);
        /// <summary>
        /// Declared with In and Out, so changes the native side makes to the record are copied
        /// back.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int UIsmGetKbdDrvState([In, Out] ref STRUCT_DLL s, int nflag);
        /// <summary>
        /// Export of each typewriter layout DLL; it writes the layout's display name into the
        /// buffer passed in.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int get_kbd_name([In, Out] StringBuilder DisplayName);
        /// <summary>
        /// keymap.dll export; the first argument selects a keyboard type, and this class always
        /// passes 3. The text written back is either a name or a name and a DLL joined by ';'.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int lpfnGetKeyboardName(int KbdType, [In, Out] StringBuilder KbdName);
        /// <summary>
        /// keymap.dll export that receives the full path of a custom .kbd file and prepares it for
        /// use.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int lpfnInitKeyBoard([In, Out] StringBuilder KbdName);

        /// <summary>
        /// Selected toggle key: 0 Caps Lock, 1 Num Lock, 2 Scroll Lock. It also indexes strLabelMsg
        /// for the matching "press key" hint. It is static and is read on every Timer_Tick.
        /// </summary>
        public static ushort CurScriptKey;
        /// <summary>
        /// The one settings record shared by all handlers. Each change edits its fields, saves them
        /// with RegistryUpdates.WriteToRegistry, and passes the record by ref to the driver.
        /// </summary>
        STRUCT_DLL ISMStruct;
        /// <summary>
        /// Field selector strings of the kind passed as the second argument of
        /// RegistryUpdates.WriteToRegistry in this class, headed by "ALL".
        /// </summary>
        public readonly string[] strismStruct = new string[]{
           
                "ALL",
                "cstrPath",
                "cstrLangPath",
                "bIsmDisable",
                " bHyphenation",
                "bRomanInternational",
                "nScriptKey",
                "nKeyboard",
                "cstrKbdDllName",
                "cstrKbdTypName",
                "cstrScript",
                "nAppCategory",
                "nRomanCase",
                "nBilingual"
        };
        /// <summary>
        /// Export addresses and the delegates made from them in the constructor;
        /// fn_pUIsmSetKbdDrvState is reused by every settings handler after startup.
        /// </summary>
        IntPtr pAddressOfUIsmInitDll;
        UIsmInitDll fn_puisminitdll;
        UIsmSetKbdDrvState fn_pUIsmSetKbdDrvState;
        IntPtr pAddressOfUIsmSetKbdDrvState;
        #endregion

        #region Processes

        /// <summary>
        /// Set from IntPtr.Size in the constructor: a pointer size of 8 means a 64-bit process.
        /// </summary>
        private static bool Is64BitProcess;
        /// <summary>
        /// Chooses how the floating keyboard is updated: WM_COPYDATA messages when true, restart
        /// through the button click when false.
        /// </summary>
        private static bool bIs64BitOS;
        /// <summary>
        /// The 32-bit typing helper, either started or adopted in the constructor; OnClosing kills
        /// it if it is still running.
        /// </summary>
        private static Process Typingprocess32;
        /// <summary>
        /// The floating keyboard process started by FloatingKeyboard_Click; null when this window
        /// holds none.
        /// </summary>
        private static Process Fltkbdprocess;

        #endregion

        #region Components

        //Variables
        List<KeyValuePair<string, string>> LangMNlist;
        /// <summary>
        /// True when GetSupportedKeyboards found at least one typewriter DLL for the current
        /// script; it sets whether the typewriter option is enabled.
        /// </summary>
        bool IsTyperwriterEnabled;
        /// <summary>
        /// Mirrors the language's EPKBD registry value; set only by IsSupportedEasyPhonetic.
        /// </summary>
        bool IsEasyPhoneticEnabled;
        /// <summary>
        /// Maps each typewriter display name to the full path of its DLL; GetTyperwriterKbdNames
        /// builds a new dictionary on each call.
        /// </summary>
        Dictionary<string, string> ListTyperwriterDLL;

        /// <summary>
        /// Whether a floating keyboard process is known to run. fnIsFloatingKbdRunning sets it from
        /// a process name lookup, and it is reset wherever Fltkbdprocess is killed or dropped.
        /// </summary>
        static bool IsFltkbdRunning;
        /// <summary>
        /// Handle to keymap.dll. LoadLibrary is called on it again every time a custom keyboard is
        /// set up.
        /// </summary>
        IntPtr hKeymapDll;
      
        private IntPtr PAddressofGetKeyboardName;
        IntPtr pAddressOfInitKeyboard;
        lpfnInitKeyBoard fn_pInitKeyBoard;
        lpfnGetKeyboardName fn_pGetKeyboardName;

        /// <summary>
        /// Script code read from the registry by UpdateScriptSettings; it is sent to the floating
        /// keyboard, except for the two Sindhi cases that have their own codes.
        /// </summary>
        private string g_curScriptMN;
        private ICall32BitDLL httpProxy;
        private DispatcherTimer timer;
        /// <summary>
        /// Becomes true only when LoadToolsListExpander finds the configurable keyboard tool; the
        /// constructor restores a saved custom keyboard only when this flag is set.
        /// </summary>
        private bool IsConfigKbd;
        /// <summary>
        /// Created in m_fnAddCustomkdbType; stays null when Tools.xml has no matching configurable
        /// keyboard entry.
        /// </summary>
        private RibbonRadioButton RibbonRadioCustom;
        /// <summary>
        /// Path of the last chosen .kbd file, read at startup from the CUSTOM_KBD_NAME registry
        /// value.
        /// </summary>
        private string CustomFilePath;
        /// <summary>
        /// Full path of test_copy.lin in the working directory; set only after a custom keyboard
        /// file has been copied there.
        /// </summary>
        private string CopyCustomFileName;
        /// <summary>
        /// Part of the keymap.dll keyboard name before ';', or the whole name when it has no ';'.
        /// </summary>
        public static string CustKbdTypeName;
        /// <summary>
        /// Part of the keymap.dll keyboard name after ';', or empty when the name has no ';' after
        /// its first character.
        /// </summary>
        public static string CustKbdTypeDll;
        #endregion

        /// <summary>
        /// Last text put in LabelMsg; ShowBallon shows this text, so each caller updates it first.
        /// </summary>
        string strLabelCurMsg;
        /// <summary>
        /// Entries 0 to 2 line up with CurScriptKey values; entry 3 is the message shown while the
        /// chosen key is toggled on.
        /// </summary>
        string[] strLabelMsg = { 
                                   "Press caps key for typing in Indian language.",
                                   "Press Num key for typing in Indian language.",
                                   "Press Scroll key for typing in Indian language.",
                                   "Indian language typing is enabled."
                               };

        #endregion

        #region Constructor

        public ISMLiteMain()
        {
            // Any exception during startup is caught below; the program then shows the message and
            // ends with exit code 1, so the window never opens half set up.
            try
            {
                InitializeComponent();
                // Runs before any native library is loaded; when a conflicting typing program is
                // found, the process ends with exit code 0.
                bool bExit = fnIsAnotherHookInstalled();
                if (bExit)
                {
                    Environment.Exit(0);
                }
                // Library paths are built from the current working directory, not from the
                // executable's folder, so the program must be started with its own folder as the
                // working directory.
                string strCurDir = Directory.GetCurrentDirectory();
                // The handle is kept for the life of the window; btnExit_Click calls the exit
                // export and then frees it.
                pDll = NativeMethods.LoadLibrary(strCurDir + "\\UGkbdrv.dll");

                ISMStruct = new STRUCT_DLL();
                // Exports are found by name; the delegates below wrap the addresses so they can be
                // called as StdCall functions.
                pAddressOfUIsmInitDll = NativeMethods.GetProcAddress(pDll, "UIsmInitDll");
                //Get all functions pointers..
                fn_puisminitdll = (UIsmInitDll)Marshal.GetDelegateForFunctionPointer(pAddressOfUIsmInitDll, typeof(UIsmInitDll));
                pAddressOfUIsmSetKbdDrvState = NativeMethods.GetProcAddress(pDll, "UIsmSetKbdDrvState");
                fn_pUIsmSetKbdDrvState = (UIsmSetKbdDrvState)Marshal.GetDelegateForFunctionPointer(pAddressOfUIsmSetKbdDrvState, typeof(UIsmSetKbdDrvState));

                // The driver is initialized before any state is sent to it; the first
                // UIsmSetKbdDrvState call comes after the registry settings have been read.
                fn_puisminitdll();
                LangMNlist = new List<KeyValuePair<string, string>>();
                // Fills ISMStruct from the registry; every branch below reads the fields it sets.
                RegistryUpdates.ReadRegistrySettings(ref ISMStruct);
                // Copied to the static field so that Timer_Tick and the label logic use the saved
                // key.
                CurScriptKey = ISMStruct.nScriptKey;
                IsTyperwriterEnabled = false;
                IsConfigKbd = false;
                // Must run before the nKeyboard == 3 check: it sets IsConfigKbd and creates
                // RibbonRadioCustom, and that branch needs both.
                LoadToolsListExpander();
                IsFltkbdRunning = false;

                // The saved key selects the matching radio button and menu item. The label shows
                // entry 3 when that key is already on, and otherwise the hint for that key.
                // Example: nScriptKey 1 with Num Lock off gives strLabelMsg[1]. A value outside 0
                // to 2 matches no branch, and the label keeps its XAML content.
                if (ISMStruct.nScriptKey == 0)
                {
                    ribbonRadioCapsLock.IsChecked = true;
                    CapsMenuItem.IsChecked = true; NumMenuItem.IsChecked = false;
                    ScrollMenuItem.IsChecked = false;
                    // The test is an equality check against Toggled alone, so it holds only while
                    // the key is toggled on and not held down at that moment.
                    if (System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.Capital) == System.Windows.Input.KeyStates.Toggled)
                        LabelMsg.Content = strLabelMsg[3];
                    else
                        LabelMsg.Content = strLabelMsg[CurScriptKey];
                }
                else if (ISMStruct.nScriptKey == 1)
                {
                    ribbonRadioNumLock.IsChecked = true;
                    CapsMenuItem.IsChecked = false; NumMenuItem.IsChecked = true;
                    ScrollMenuItem.IsChecked = false;
                    if (System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.NumLock) == System.Windows.Input.KeyStates.Toggled)
                        LabelMsg.Content = strLabelMsg[3];
                    else
                        LabelMsg.Content = strLabelMsg[CurScriptKey];
                }
                else if (ISMStruct.nScriptKey == 2)
                {
                    ribbonRadioScrollLock.IsChecked = true;
                    CapsMenuItem.IsChecked = false; NumMenuItem.IsChecked = false;
                    ScrollMenuItem.IsChecked = true;
                    if (System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.Scroll) == System.Windows.Input.KeyStates.Toggled)
                        LabelMsg.Content = strLabelMsg[3];
                    else
                        LabelMsg.Content = strLabelMsg[CurScriptKey];
                }

                // Keeps the balloon text the same as the label just chosen.
                strLabelCurMsg = LabelMsg.Content.ToString();

                // Layout codes used in this class: 0 Inscript, 2 typewriter, 3 custom, 4 Easy
                // Phonetic. The separate if statements can match at most one value.
                if (ISMStruct.nKeyboard == 0)
                {
                    ribbonRadioInscript.IsChecked = true; InscriptMenuItem.IsChecked = true;
                    EasyPhoneticMenuItem.IsChecked = false;
                }
                if (ISMStruct.nKeyboard == 4)
                {
                    ribbonRadioEasyPhonetic.IsChecked = true;
                    EasyPhoneticMenuItem.IsChecked = true; InscriptMenuItem.IsChecked = false;
                }
                if (ISMStruct.nKeyboard == 2)
                {
                    ribbonRadioTypewriter.IsChecked = true;
                    IsTyperwriterEnabled = true;
                    EasyPhoneticMenuItem.IsChecked = false;
                    InscriptMenuItem.IsChecked = false;
                }
                // Both operands are plain bools, so the non-short-circuit & gives the same result
                // as &&. A saved custom layout is restored only when the configurable keyboard
                // tool is present.
                if (ISMStruct.nKeyboard == 3 & IsConfigKbd)
                {
                    RibbonRadioCustom.IsChecked = true;
                    EasyPhoneticMenuItem.IsChecked = false;
                    InscriptMenuItem.IsChecked = false;
                    // Path of the .kbd file chosen earlier in OnRibbonRadioKeyboardCustom and
                    // saved under this name.
                    CustomFilePath = RegistryUpdates.ReadRegistry("Settings", "CUSTOM_KBD_NAME");

                


                    // Same load sequence as OnRibbonRadioKeyboardCustom, here run with the saved
                    // file path instead of one chosen in a dialog.
                    hKeymapDll = NativeMethods.LoadLibrary(strCurDir + "\\keymap.dll");
                    pAddressOfInitKeyboard = NativeMethods.GetProcAddress(hKeymapDll, "InitKeyBoard");
                    fn_pInitKeyBoard = (lpfnInitKeyBoard)Marshal.GetDelegateForFunctionPointer(pAddressOfInitKeyboard, typeof(lpfnInitKeyBoard));

                    PAddressofGetKeyboardName = NativeMethods.GetProcAddress(hKeymapDll, "GetKeyboardName");
                    fn_pGetKeyboardName = (lpfnGetKeyboardName)Marshal.GetDelegateForFunctionPointer(PAddressofGetKeyboardName, typeof(lpfnGetKeyboardName));

                    // When either delegate is null, the constructor returns here and skips the
                    // driver state call, the timer, the 32-bit helper and the language list below.
                    if (fn_pInitKeyBoard == null)
                        return;
                    if (fn_pGetKeyboardName == null)
                        return;

                    // The native side gets a 255-character buffer with the .kbd path written at
                    // its start.
                    StringBuilder KbdName;
                    KbdName = new StringBuilder(255);
                    KbdName.Insert(0, CustomFilePath);

                    fn_pInitKeyBoard(KbdName); //Load keymap.dll and initialize keyboards

                    StringBuilder KbdTypName;
                    KbdTypName = new StringBuilder(255);

                    // Type 3 asks for the custom keyboard's name. The result is either "name" or
                    // "name;dll", which the split below handles.
                    fn_pGetKeyboardName(3, KbdTypName); //keyboard type //custom keyboard is 3 in itranslator keymap.

                    // The chosen file is copied over test_copy.lin in the working directory,
                    // replacing any earlier copy; the floating keyboard is later pointed at this
                    // copy.
                    CopyCustomFileName = strCurDir + "\\test_copy.lin";
                    File.Copy(CustomFilePath, CopyCustomFileName, true);       //to make the custom keyboard temporarily                                           
                    // Split example: "A;B" gives nIndex 1, so the DLL name is "B", the type name
                    // is "A", and the language path is cleared.
                    int nIndex = KbdTypName.ToString().IndexOf(';');
                    if (nIndex > 0)   //code for typewriter.
                    {
                        CustKbdTypeDll = KbdTypName.ToString().Substring(nIndex + 1);
                        CustKbdTypeName = KbdTypName.ToString().Substring(0, nIndex);
                        ISMStruct.cstrKbdDllName = CustKbdTypeDll;
                        ISMStruct.cstrKbdTypName = CustKbdTypeName;
                        ISMStruct.cstrLangPath = "";
                    }
                    else             //code for other custom keyboards.
                    {
                        CustKbdTypeDll = "";
                        // nIndex -1 (no ';') keeps the whole text as the name. nIndex 0 (a leading
                        // ';') gives an empty name, because Substring(0, 0) is empty.
                        CustKbdTypeName = nIndex < 0 ? KbdTypName.ToString() : KbdTypName.ToString().Substring(0, nIndex);
                        ISMStruct.cstrKbdDllName = CustKbdTypeDll;
                        ISMStruct.cstrKbdTypName = CustKbdTypeName;
                        ISMStruct.cstrLangPath = CustKbdTypeDll;
                    }
                }
                // Sends the settings now filled in to the driver; flag 0 is used in every call in
                // this class.
                fn_pUIsmSetKbdDrvState(ref ISMStruct, 0);  //pUIsmSetKbdDrvState

                // A DispatcherTimer ticks on the UI thread, so Timer_Tick can change controls
                // directly.
                timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 1); //1 second
                timer.Tick += new EventHandler(Timer_Tick);
                timer.Start();

             
                // Removes 330 units of height at startup; the editor expander handlers later add
                // or remove 280.
                wndIsmLite.Height = wndIsmLite.Height - 330;
                 // A 64-bit process proves the OS is 64-bit, so IsWow64Check runs only for a
                 // 32-bit process, where either OS is possible.
                 Is64BitProcess  = (IntPtr.Size == 8); //(Performance) E.g.: Wow64Process check unnecessarily only in case of 64-bit process.
                 bIs64BitOS = Is64BitProcess || IsWow64Check(); //E.g.: If the current application is 64 bit then the underlying OS is a 64 bit.
                //If the current application is 32 bit then the OS could still be a 32 bit or 64 bit, and hence a manual check is needed..
                if (bIs64BitOS)
                {
                    strCurDir = Directory.GetCurrentDirectory();
                    strCurDir = strCurDir + "\\32BitTypingExe.exe";
                    //if 32BitTypingExe.exe is already running then no need to execute this exe again         
                    Process[] localByName = Process.GetProcessesByName("32BitTypingExe");
                    if (localByName.Length == 0)
                    {
                        // The "runas" verb asks for elevation and needs UseShellExecute set to
                        // true; the helper runs with a hidden window.
                        ProcessStartInfo pidDesc = new ProcessStartInfo
                            {
                                FileName = strCurDir,
                                Verb = "runas",
                                WindowStyle = ProcessWindowStyle.Hidden,
                                UseShellExecute = true
                            };

                        Typingprocess32 = Process.Start(pidDesc);
                        if (Typingprocess32 != null)
                        {
                            // Short pause after a successful start, before startup continues.
                            System.Threading.Thread.Sleep(100);
                        }
                    }
                    else
                    {
                        // Adopts the running helper; Refresh drops cached process information so
                        // later HasExited and handle reads are current.
                        Typingprocess32 = localByName[0];
                        Typingprocess32.Refresh();
                    }
                }

                // Reads LanguageList.ini and selects the language that matches the saved script;
                // it runs last because the selection handlers need the driver delegates and
                // ISMStruct set up above.
                LoadLangListCmbox();
         

            }
            catch (Exception exp)
            {
                // A hidden owner window makes the message box appear even though the main window
                // may not be shown yet. The window is not opened half set up: the program ends.
                MessageBox.Show(CreateHiddenWindow(), exp.Message);
                // Exit code 1 tells this failure apart from the exit code 0 used when a
                // conflicting program is running.
                Environment.Exit(1);
            }
        }
      
        #endregion

        /// <summary>
        /// Returns true after telling the user when a process with either of two fixed names is
        /// running; false means startup may go on. The second case waits two seconds before its
        /// message appears.
        /// </summary>
        bool fnIsAnotherHookInstalled()
        {
            const string title = "ISM Basic";
            string strMsg;
            Process[] localByName = Process.GetProcessesByName("OT TypingTool");
            if (localByName.Length > 0)
            {
                strMsg = "OT Typing Tool is running on your system. /n please close OT Typing Tool to run this application.";
                MessageBox.Show(CreateHiddenWindow(), strMsg, title, MessageBoxButton.OK);
                return true;
            }
            localByName = Process.GetProcessesByName("ISM2000");
            if (localByName.Length > 0)
            {
               
                strMsg = "Earlier version of ISM is running on your system. /n please close it to run this application.";
                System.Threading.Thread.Sleep(2000);
                MessageBox.Show(CreateHiddenWindow(), strMsg, title, MessageBoxButton.OK);
                return true;
            }
           
            return false;
        }

        /// <summary>
        /// Builds a 1×1 transparent, borderless window at the top-left corner that is kept off the
        /// taskbar, and shows it so it can own message boxes before the main window is visible.
        /// </summary>
        private Window CreateHiddenWindow()
        {
            var simpleWin = new Window
                {
                    AllowsTransparency = true,
                    Background = Brushes.Transparent,
                    WindowStyle = WindowStyle.None,
                    Top = 0,
                    Left = 0,
                    Width = 1,
                    Height = 1,
                    ShowInTaskbar = false
                };

            simpleWin.Show();
            return simpleWin;
        }

        #region Event Handling

        #region Taskbar Notify Icon Events

        // imStateChanged Method Overided to minimize to Tray
        protected override void OnStateChanged(EventArgs e)
        {
            // Minimizing hides the window and leaves only the tray icon; the tray context menu is
            // enabled here, so it becomes usable once the window is hidden.
            if (WindowState == WindowState.Minimized)
            {
                 Hide();
                 MyNotifyIcon.ContextMenu.IsEnabled = true;
            }
 
            base.OnStateChanged(e);
        }

        //Destroy application
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The 32-bit helper exists only on a 64-bit OS, so it is killed only there; each
            // process field is set to null after being killed.
            if (bIs64BitOS)
                if ((Typingprocess32 != null) && !Typingprocess32.HasExited)
                {
                    Typingprocess32.Kill();
                    Typingprocess32 = null;
                }
            // Only the floating keyboard this window holds is killed; an instance found only by
            // its name is left running.
            if (Fltkbdprocess != null && !Fltkbdprocess.HasExited)
            {
                Fltkbdprocess.Kill();
                Fltkbdprocess = null;
                IsFltkbdRunning = false;
            }
            // The tray icon is disposed before the base closing logic runs.
            MyNotifyIcon.Dispose();
            base.OnClosing(e);
        }

 
        //mouse left click
        void MyNotifyIcon_TrayLeftMouseDown(object sender, RoutedEventArgs e)
        {


        }

        /// <summary>
        /// Marking the preview event handled stops the left-click routing at this point.
        /// </summary>
        public void MyNotifyIcon_PreviewTrayLeftMouseDown(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void MyNotifyIcon_TrayContextMenuOpen(object sender, RoutedEventArgs e)
        {

        }

        private void MyNotifyIcon_PreviewTrayContextMenuOpen(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region ISM Main Events
        /// <summary>
        /// Shutdown order: save every field of ISMStruct, call the driver's exit export, free the
        /// driver library, and then close the window, which raises OnClosing to stop the child
        /// processes.
        /// </summary>
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            RegistryUpdates.WriteToRegistry(ref ISMStruct, "ALL");
            // The exit export is looked up only now, from the handle loaded in the constructor.
            IntPtr pAdd = NativeMethods.GetProcAddress(pDll, "UIsmExitDll");
            UIsmExitDll fn_UIsmExitDll = (UIsmExitDll)Marshal.GetDelegateForFunctionPointer(pAdd, typeof(UIsmExitDll));
            if (fn_UIsmExitDll != null)
            {
                fn_UIsmExitDll();
            }
            NativeMethods.FreeLibrary(pDll);

            Close();

        }
        /// <summary>
        /// Same steps as the Num and Scroll handlers: set the key, choose the label (entry 3 when
        /// the key is on), save nScriptKey, send the record to the driver, update the floating
        /// keyboard, then show the balloon.
        /// </summary>
        private void rdBtncaps_Click(object sender, RoutedEventArgs e)
        {
            CurScriptKey = 0;
            if (System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.Capital) == System.Windows.Input.KeyStates.Toggled)
                LabelMsg.Content = strLabelMsg[3];
            else
                LabelMsg.Content = strLabelMsg[CurScriptKey];

            ISMStruct.nScriptKey = 0;
            RegistryUpdates.WriteToRegistry(ref ISMStruct, "nScriptKey");
            fn_pUIsmSetKbdDrvState(ref ISMStruct, 0);
            if (bIs64BitOS)
            {
                // On a 64-bit OS the running floating keyboard receives the new settings by
                // message and keeps running.
                fnSendCopyData();
            }
            else
            {
                // On a 32-bit OS the floating keyboard is found by process name; when it runs, the
                // click handler restarts it with arguments built from the new settings.
                fnIsFloatingKbdRunning();
                if (IsFltkbdRunning)
                    FloatingKeyboard.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
            }

            strLabelCurMsg = LabelMsg.Content.ToString();
            ShowBallon();
        }
        /// <summary>
        /// Num Lock version of rdBtncaps_Click; key value 1 picks strLabelMsg[1] while Num Lock is
        /// off.
        /// </summary>
        private void rdBtnNum_Click(object sender, RoutedEventArgs e)
        {
            CurScriptKey = 1;
            if (System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.NumLock) == System.Windows.Input.KeyStates.Toggled)
                LabelMsg.Content = strLabelMsg[3];
            else
                LabelMsg.Content = strLabelMsg[CurScriptKey];

            ISMStruct.nScriptKey = 1;
            RegistryUpdates.WriteToRegistry(ref ISMStruct, "nScriptKey");
            fn_pUIsmSetKbdDrvState(ref ISMStruct, 0);
            if (bIs64BitOS)
            {
                fnSendCopyData();
            }
            else
            {
                fnIsFloatingKbdRunning();
                if (IsFltkbdRunning)
                    FloatingKeyboard.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
            }

            strLabelCurMsg = LabelMsg.Content.ToString();
            ShowBallon();
        }
        /// <summary>
        /// Scroll Lock version of rdBtncaps_Click with key value 2.
        /// </summary>
        private void rdBtnScroll_Click(object sender, RoutedEventArgs e)
        {
            CurScriptKey = 2;
            if (System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.Scroll) == System.Windows.Input.KeyStates.Toggled)
                LabelMsg.Content = strLabelMsg[3];
            else
                LabelMsg.Content = strLabelMsg[CurScriptKey];

            ISMStruct.nScriptKey = 2;
            RegistryUpdates.WriteToRegistry(ref ISMStruct, "nScriptKey");
            fn_pUIsmSetKbdDrvState(ref ISMStruct, 0);
            // Here the label text is saved before the floating keyboard update instead of after
            // it; the label does not change in between, so the balloon text is the same.
            strLabelCurMsg = LabelMsg.Content.ToString();
            if (bIs64BitOS)
            {
                fnSendCopyData();
            }
            else
            {
                fnIsFloatingKbdRunning();
                if (IsFltkbdRunning)
                    FloatingKeyboard.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
            }
            ShowBallon();
        }
        /// <summary>
        /// File names are rebuilt only when leaving another layout; when Inscript is already
        /// active, the saved names stay.
        /// </summary>
        private void rdBtnInscript_Click(object sender, RoutedEventArgs e)
        {
            if (ISMStruct.nKeyboard != 0)
            {
                // The selected display name is mapped back to its script code through LangMNlist;
                // when several entries match, the last one wins, and when none match, the names
                // stay as they are.
                string strCurLang = LangCmbBox.SelectedItem.ToString();
                var LangMN = from val in LangMNlist
                             where val.Value == strCurLang
                             select val.Key;
                foreach (var strMN in LangMN)
                {
                    // Inscript has no layout DLL, only a .lin file. Naming rule: UR, SN and SND
                    // have fixed names, and any other code is lower-cased with "0kbd32.lin" added,
                    // for example "XY" becomes "xy0kbd32.lin".
                    ISMStruct.cstrKbdDllName = null;
                    if (strMN.Equals("UR"))
                        ISMStruct.cstrKbdTypName = "ud0kbd32.lin";
                    else if (strMN.Equals("SN"))
                        ISMStruct.cstrKbdTypName = "sndv0kbd32.lin";
                    else if (strMN.Equals("SND"))
                        ISMStruct.cstrKbdTypName = "snd0kbd32.lin";
                    else
                        ISMStruct.cstrKbdTypName = strMN.ToLower() + "0kbd32.lin";
                }
            }

            // Hides the typewriter choice expander and shows the typewriter radio again, so it can
            // be picked later.
            ISMStruct.nKeyboard = 0;
            ExpTyperwriterChoices.Visibility = Visibility.Hidden;
            ribbonRadioTypewriter.Visibility = Visibility.Visible;
            InscriptMenuItem.IsChecked = true; EasyPhoneticMenuItem.IsChecked = false;
            // The three fields that may have changed are saved one by one, and then the whole
            // record is sent to the driver.
            RegistryUpdates.WriteToRegistry(ref ISMStruct, "nKeyboard");
            RegistryUpdates.WriteToRegistry(ref ISMStruct, "cstrKbdDllName");
            RegistryUpdates.WriteToRegistry(ref ISMStruct, "cstrKbdTypName");
            fn_pUIsmSetKbdDrvState(ref ISMStruct, 0);
            if (bIs64BitOS)
            {
                fnSendCopyData();
            }
            else
            {
                fnIsFloatingKbdRunning();
                if (IsFltkbdRunning)
                    FloatingKeyboard.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
            }
        }
        /// <summary>
        /// Support is checked again from the registry first. When the language lacks Easy Phonetic,
        /// the handler falls back by raising the Inscript click, which runs that handler in full,
        /// including its own floating keyboard update, before this one updates it again below.
        /// </summary>
        private void rdBtnEasyPhonetic_Click(object sender, RoutedEventArgs e)
        {
            IsSupportedEasyPhonetic();
            if (IsEasyPhoneticEnabled)
            {
                // The fixed Easy Phonetic file names are set only when switching from another
                // layout.
                if (ISMStruct.nKeyboard != 4)
                {
                    ISMStruct.cstrKbdDllName = "EP1KBD32.DLL";
                    ISMStruct.cstrKbdTypName = "EP1KBD32.LIN";
                }
                ISMStruct.nKeyboard = 4;
                InscriptMenuItem.IsChecked = false; EasyPhoneticMenuItem.IsChecked = true;
                ExpTyperwriterChoices.Visibility = Visibility.Hidden;
                ribbonRadioTypewriter.Visibility = Visibility.Visible;
                RegistryUpdates.WriteToRegistry(ref ISMStruct, "nKeyboard");
                RegistryUpdates.WriteToRegistry(ref ISMStruct, "cstrKbdTypName");
                RegistryUpdates.WriteToRegistry(ref ISMStruct, "cstrKbdDllName");
                fn_pUIsmSetKbdDrvState(ref ISMStruct, 0);
            }
            else
            {
                InscriptMenuItem.IsChecked = true; EasyPhoneticMenuItem.IsChecked = false;
                ExpTyperwriterChoices.Visibility = Visibility.Hidden;
                ribbonRadioTypewriter.Visibility = Visibility.Visible;
                ribbonRadioInscript.IsChecked = true;
                ribbonRadioInscript.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
            }
            if (bIs64BitOS)
            {
                fnSendCopyData();
            }
            else
            {
                fnIsFloatingKbdRunning();
                if (IsFltkbdRunning)
                    FloatingKeyboard.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
            }
        }

        /// <summary>
        /// Each tick checks whether the chosen toggle key is on, and changes the label and shows a
        /// balloon only when the label text differs. Example: with Caps chosen and Caps Lock turned
        /// on, the next tick shows entry 3 once, and later ticks change nothing until Caps Lock
        /// goes off.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (((CurScriptKey == 0) && (System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.Capital) == System.Windows.Input.KeyStates.Toggled)) ||
                ((CurScriptKey == 1) && (System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.NumLock) == System.Windows.Input.KeyStates.Toggled)) ||
                ((CurScriptKey == 2) && (System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.Scroll) == System.Windows.Input.KeyStates.Toggled)))
            {
                if (LabelMsg.Content.ToString() != strLabelMsg[3])
                {
                    LabelMsg.Content = strLabelMsg[3];
                    strLabelCurMsg = LabelMsg.Content.ToString();
                    ShowBallon();
                }
            }
            else
            {
                if (LabelMsg.Content.ToString() != strLabelMsg[CurScriptKey])
                {
                    LabelMsg.Content = strLabelMsg[CurScriptKey];
                    strLabelCurMsg = LabelMsg.Content.ToString();
                    ShowBallon();
                }
            }
        }

        /// <summary>
        /// Tray menu entries mirror their ribbon radio buttons and then raise that button's click,
        /// so the same handler runs either way.
        /// </summary>
        private void EasyPhoneticMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ribbonRadioEasyPhonetic.IsChecked = true;
            InscriptMenuItem.IsChecked = false; EasyPhoneticMenuItem.IsChecked = true;
            ribbonRadioEasyPhonetic.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
        }

        /// <summary>
        /// Same pattern as EasyPhoneticMenuItem_Click, sending the choice to rdBtnInscript_Click.
        /// </summary>
        private void InscriptMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ribbonRadioInscript.IsChecked = true;
            InscriptMenuItem.IsChecked = true; EasyPhoneticMenuItem.IsChecked = false;
            ribbonRadioInscript.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
        }

        /// <summary>
        /// CurScriptKey is set before the raised click, whose handler sets it to the same value
        /// again.
        /// </summary>
        private void CapsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            CurScriptKey = 0;
            ribbonRadioCapsLock.IsChecked = true;
            CapsMenuItem.IsChecked = true; NumMenuItem.IsChecked = false;
            ScrollMenuItem.IsChecked = false;
            ribbonRadioCapsLock.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
        }

        private void NumMenuItem_Click(object sender, RoutedEventArgs e)
        {
            CurScriptKey = 1;
            ribbonRadioNumLock.IsChecked = true;
            CapsMenuItem.IsChecked = false; NumMenuItem.IsChecked = true;
            ScrollMenuItem.IsChecked = false;
            ribbonRadioNumLock.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
        }

        private void ScrollMenuItem_Click(object sender, RoutedEventArgs e)
        {
            CurScriptKey = 2;
            ribbonRadioScrollLock.IsChecked = true;
            CapsMenuItem.IsChecked = false; NumMenuItem.IsChecked = false;
            ScrollMenuItem.IsChecked = true;
            ribbonRadioScrollLock.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
        }

        /// <summary>
        /// Callers update strLabelCurMsg before calling this, since the balloon shows whatever it
        /// holds.
        /// </summary>
        public void ShowBallon()
        {
            // Shows the current typing status as a tray notification.
            MyNotifyIcon.ShowNotification("ISM Basic", strLabelCurMsg);
        }
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Routes through the Exit button so the menu runs the same shutdown steps as
        /// btnExit_Click.
        /// </summary>
        private void ExitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            btnExit.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
        }

        /// <summary>
        /// Shows the window again after it was hidden to the tray and restores it from minimized.
        /// </summary>
        private void OpenMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Show();
            WindowState = WindowState.Normal;
        }
        #endregion
      
        #endregion

        #region For 32/64 bit processes of ISM

        private void Load32BitTypingService()
        {

        }
        /// <summary>
        /// The condition groups as (major 5 and minor at least 1) or major above 5, so any OS
        /// version from 5.1 up asks IsWow64Process. Example: version 6.1 takes the first branch. A
        /// failed native call or an older OS gives false.
        /// </summary>
        public bool IsWow64Check()
        {
            if (Environment.OSVersion.Version.Major == 5 &&
                (Environment.OSVersion.Version.Minor == 1 || Environment.OSVersion.Version.Minor > 1) || Environment.OSVersion.Version.Major > 5)
            {
                // The Process object is disposed after its handle has been used.
                using (Process p = Process.GetCurrentProcess())
                {
                    Boolean retVal;
                    if (!NativeMethods.IsWow64Process(p.Handle, out retVal))
                    {
                        return false;
                    }
                    return (retVal);
                }
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region Keyboard Layout

        /// <summary>
        /// Rebuilds the list of typewriter layouts for the current script. When typewriter is not
        /// yet active, it takes the first entry: the DLL name is the text after the last backslash,
        /// and the .lin name keeps everything up to the last dot. Example: "C:\K\XY1kbd32.dll"
        /// gives "XY1kbd32.dll" and "XY1kbd32.lin".
        /// </summary>
        private void rdBtnTypeWriter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string strFileLoc;
                IsTyperwriterEnabled = true;
                GetSupportedKeyboards();               
                TyperwriterNames.ItemsSource = null;
                // ItemsSource is set to null first, so the control rebinds to the newly built
                // dictionary.
                TyperwriterNames.ItemsSource = ListTyperwriterDLL.Keys;
                if (ISMStruct.nKeyboard != 2)
                {
                    // First() throws when the dictionary is empty; the catch below then reports
                    // the error.
                    string firstvalue = ListTyperwriterDLL.Keys.First();
                    if (ListTyperwriterDLL.ContainsKey(firstvalue))
                    {
                        strFileLoc = ListTyperwriterDLL[firstvalue];
                        ISMStruct.cstrKbdDllName = strFileLoc.Substring(strFileLoc.LastIndexOf(@"\") + 1);
                        string strDllFileName = strFileLoc.Substring(strFileLoc.LastIndexOf(@"\") + 1);
                                            
                        ISMStruct.cstrKbdTypName = strDllFileName.Substring(0, strDllFileName.LastIndexOf(".") + 1) + "lin";
                    }
                }
                // Selects the entry whose path contains the current DLL name; when several match,
                // the last one stays selected.
                var FirstDllName = from val in ListTyperwriterDLL
                                   where val.Value.Contains(ISMStruct.cstrKbdDllName)
                                   select val.Key;

                foreach (string val in FirstDllName)
                {
                    TyperwriterDLLCmbBox.SelectedItem = val;
                }

                // While typewriter is active, the expander with the layout choices replaces the
                // typewriter radio button.
                ExpTyperwriterChoices.IsExpanded = true;
                ExpTyperwriterChoices.Visibility = Visibility.Visible;
                ribbonRadioTypewriter.Visibility = Visibility.Hidden;

                ISMStruct.nKeyboard = 2;
                RegistryUpdates.WriteToRegistry(ref ISMStruct, "nKeyboard");
                RegistryUpdates.WriteToRegistry(ref ISMStruct, "cstrKbdTypName");
                RegistryUpdates.WriteToRegistry(ref ISMStruct, "cstrKbdDllName");


                fn_pUIsmSetKbdDrvState(ref ISMStruct, 0);
                if (bIs64BitOS)
                {
                    fnSendCopyData();
                }
                else
                {
                    fnIsFloatingKbdRunning();
                    if (IsFltkbdRunning)
                        FloatingKeyboard.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                }

            }
            catch (Exception ex)
            {
                // Errors are shown in a Windows Forms message box; fields already changed in
                // ISMStruct before the failure keep their new values.
                System.Windows.Forms.MessageBox.Show(ex.Message, "ISMBasic");
            }
        }

        #endregion

        #region Language Cmbox Load

        //Triggered on Startup
        public void LoadLangListCmbox()
        {
            // Reads LanguageList.ini line by line until a line equal to "END", splitting each line
            // at the first '-' into a code and a display name. Example: "XY-Some Name" gives key
            // "XY" and value "Some Name". The file must contain the END line, because at end of
            // file ReadLine returns null.
            List<String> strList = new List<String>();
            string strCurLang;
            string strLangListPath = Directory.GetCurrentDirectory();
            strLangListPath = strLangListPath + "\\LanguageList.ini";
            StreamReader langListReader = new StreamReader(strLangListPath);
            while ((strCurLang = langListReader.ReadLine()) != "END")
            {
                string[] strCurLangSplit = strCurLang.Split(new char[] { '-' }, 2, StringSplitOptions.RemoveEmptyEntries);
                // Renames "UD" to "UR" so the code matches the Urdu checks used elsewhere in this
                // class.
                if (strCurLangSplit[0].Equals("UD")) //Urdu
                    strCurLangSplit[0] = "UR";
                LangMNlist.Add(new KeyValuePair<string, string>(strCurLangSplit[0], strCurLangSplit[1]));
                strList.Add(strCurLangSplit[1]);
            }

            // The list shows display names sorted alphabetically; LangMNlist keeps file order and
            // is used to map names back to codes.
            strList.Sort();
            Languages.ItemsSource = strList;

            // Selects the display name whose code equals the saved script; when no code matches,
            // nothing is selected.
            var LangMN = from val in LangMNlist
                         where val.Key == ISMStruct.cstrScript
                         select val.Value;
            foreach (var strLangName in LangMN)
            {
                LangCmbBox.SelectedItem = strLangName;
            }
        }        
        #endregion

        #region Tools Availability
        public void LoadToolsListExpander()
        {
            // Reads Tools.xml from the working directory and adds one ribbon button per tool
            // entry. Tool folders live in a "Tools" folder next to the working directory. Example:
            // "C:\A\Bin" gives "C:\A\Tools\".
            Int32 nIterator;
            string strToolsFileLoc;
            strToolsFileLoc = Directory.GetCurrentDirectory()+"\\Tools.xml";
            string strToolsPath= Directory.GetCurrentDirectory();
            strToolsPath = strToolsPath.Remove(strToolsPath.LastIndexOf(@"\")) + "\\Tools\\";



            StreamReader objStream = new StreamReader(strToolsFileLoc);
            XmlSerializer objSerializer = new XmlSerializer(typeof(ISMLiteToolsList));
            ISMLiteToolsList ismLiteToolsList = (ISMLiteToolsList)objSerializer.Deserialize(objStream);
            for (nIterator = 0; nIterator < ismLiteToolsList.ToolsElement.ToolList.Count ; nIterator++)
            {
                RibbonButton rib = new RibbonButton();
          
            
                string strExePath = ismLiteToolsList.ToolsElement.ToolList[nIterator].Exe;
                // The button name is the exe name without its extension, for example "X.exe" gives
                // "X". An exe name without a dot would make Substring throw.
                int nIndex = strExePath.LastIndexOf(".");
                rib.Name = strExePath.Substring(0, nIndex);
                rib.Label = ismLiteToolsList.ToolsElement.ToolList[nIterator].folder;
                rib.ToolTip = "Click to open " + rib.Label;
                // Icon path is Tools\<folder>\<icon file>, with the folder name also used as the
                // button label.
                string strIconLoc =strToolsPath+ rib.Label + "\\" + ismLiteToolsList.ToolsElement.ToolList[nIterator].Iconname;
                BitmapImage iconImage = new BitmapImage();
                iconImage.BeginInit();
                iconImage.UriSource = new Uri(strIconLoc);
                iconImage.EndInit();
                rib.LargeImageSource = iconImage;
                rib.SmallImageSource = iconImage;
                // Custom keyboard support is added only when an entry's folder, exe and icon all
                // contain the configurable keyboard names.
                if ((ismLiteToolsList.ToolsElement.ToolList[nIterator].folder.Contains("Configurable keyboard")) &
                    (ismLiteToolsList.ToolsElement.ToolList[nIterator].Exe.Contains("ConfigKbd.exe")) &
                    ismLiteToolsList.ToolsElement.ToolList[nIterator].Iconname.Contains("ConfigKbd.ico"))
                {
                    IsConfigKbd = true;
                    m_fnAddCustomkdbType();
                }
                // The lambda captures rib and strToolsPath and builds the exe path from the
                // button's label and name when clicked; the tool starts elevated through the
                // "runas" verb with a fixed argument.
                rib.Click += (o, e) =>
                        {
                            string  strFilePath = strToolsPath + rib.Label + "//" + rib.Name + ".exe";
                                 ProcessStartInfo pidDesc = new ProcessStartInfo
                                 {
                                FileName = strFilePath,
                                Verb = "runas",
                                WindowStyle = ProcessWindowStyle.Hidden,
                                Arguments = "ISMmLITEe.ExE",
                                UseShellExecute = true
                                };
                            Process.Start(pidDesc);
                  
                        };
                AdvToolsGroup.Items.Add(rib);
            }
            
         

        }
        /// <summary>
        /// Returns a handler that shows the sender's ToString text in a Windows Forms message box.
        /// </summary>
        private Action<Object, RoutedEventArgs> MakeRibbonButtonClickHandler()
        {
            return (sender, e) =>
                {
                    System.Windows.Forms.MessageBox.Show(sender.ToString());
                };
        }
        #endregion

        #region Other GUI (Language Selection)

        //get MN for the selected LanguageName
        //Update all settings based on language
        private void LangCmbBox_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Maps the selected display name to its script code and makes it the current script.
            // It refreshes the registry script settings, typewriter availability and Easy Phonetic
            // availability, then rebuilds the file names for the active layout. After the loop it
            // saves the names, sends the record to the driver, updates the floating keyboard, and
            // changes the editor font.
            string strCurLang = LangCmbBox.SelectedItem.ToString();

            var LangMN = from val in LangMNlist
                         where val.Value == strCurLang
                         select val.Key;
            foreach (var strMN in LangMN)
            {

                
                ISMStruct.cstrScript = strMN;
                // Must run before the registry reads below, since it sets g_curScriptMN and the
                // Settings script values for the new language.
                UpdateScriptSettings();

                GetSupportedKeyboards();
                // The typewriter radio is enabled only when DLLs exist for the new script.
                if (!IsTyperwriterEnabled)
                {
                    ribbonRadioTypewriter.IsEnabled = false;
                }
                else
                {
                    ribbonRadioTypewriter.IsEnabled = true;
                }

                IsSupportedEasyPhonetic();
                // Same Inscript naming rule as rdBtnInscript_Click, applied to the new script
                // code.
                if (ISMStruct.nKeyboard == 0) //Inscript Keyboard layout needs update based on Language..
                {
                    ISMStruct.cstrKbdDllName = null;
                    if (strMN.Equals("UR"))
                        ISMStruct.cstrKbdTypName = "ud0kbd32.lin";
                    else if (strMN.Equals("SN"))
                        ISMStruct.cstrKbdTypName = "sndv0kbd32.lin";
                    else if (strMN.Equals("SND"))
                        ISMStruct.cstrKbdTypName = "snd0kbd32.lin";
                    else
                        ISMStruct.cstrKbdTypName = strMN.ToLower() + "0kbd32.lin";
                    InscriptMenuItem.IsChecked = true;
                    EasyPhoneticMenuItem.IsChecked = false;
                }

                // An active typewriter layout moves to the first DLL of the new script and runs
                // the typewriter handler again. When the new script has no typewriter DLLs, the
                // handler falls back to Inscript by raising its click.
                if (ISMStruct.nKeyboard == 2)
                {
                    if (ribbonRadioTypewriter.IsEnabled)
                    {
                        if (!IsTyperwriterEnabled)
                        {
                            ribbonRadioTypewriter.IsEnabled = false;
                            ribbonRadioInscript.IsChecked = true;
                            InscriptMenuItem.IsChecked = true;
                            EasyPhoneticMenuItem.IsChecked = false;
                            ribbonRadioInscript.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                        }
                        else
                        {
                            InscriptMenuItem.IsChecked = false;
                            EasyPhoneticMenuItem.IsChecked = false;
                            string firstvalue = ListTyperwriterDLL.Values.First();
                            ISMStruct.cstrKbdDllName = firstvalue.Substring(firstvalue.LastIndexOf(@"\") + 1);
                            string strDllFileName = firstvalue.Substring(firstvalue.LastIndexOf(@"\") + 1);
                            ISMStruct.cstrKbdTypName = strDllFileName.Substring(0, strDllFileName.LastIndexOf(".") + 1) + "lin";
                            // Because nKeyboard is already 2, rdBtnTypeWriter_Click keeps the
                            // names just set and only refreshes the list, the selection and the
                            // driver.
                            ribbonRadioTypewriter.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));

                        }
                    }
                    else
                    {
                        ribbonRadioTypewriter.IsEnabled = false;
                        ribbonRadioInscript.IsChecked = true;
                        InscriptMenuItem.IsChecked = true;
                        EasyPhoneticMenuItem.IsChecked = false;
                        ribbonRadioInscript.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    }
                }
                // Easy Phonetic uses the same fixed file names for every language; when the new
                // language does not support it, Inscript is used instead.
                if (ISMStruct.nKeyboard == 4)
                {
                    if (IsEasyPhoneticEnabled)
                    {
                        ISMStruct.cstrKbdDllName = "EP1KBD32.DLL";
                        ISMStruct.cstrKbdTypName = "EP1KBD32.LIN";
                        InscriptMenuItem.IsChecked = false;
                        EasyPhoneticMenuItem.IsChecked = true;
                    }
                    else
                    {
                        ribbonRadioInscript.IsChecked = true;
                        InscriptMenuItem.IsChecked = true;
                        EasyPhoneticMenuItem.IsChecked = false;
                        ribbonRadioInscript.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    }

                }
            }
            // These writes and the driver call run even when no code matched, in which case the
            // earlier values are saved again.
            RegistryUpdates.WriteToRegistry(ref ISMStruct, "cstrScript");
            RegistryUpdates.WriteToRegistry(ref ISMStruct, "cstrKbdTypName");
            RegistryUpdates.WriteToRegistry(ref ISMStruct, "cstrKbdDllName");

            fn_pUIsmSetKbdDrvState(ref ISMStruct, 0);
            if (bIs64BitOS)
            {
                fnSendCopyData();
            }
            else
            {
                fnIsFloatingKbdRunning();
                if (IsFltkbdRunning)
                    FloatingKeyboard.RaiseEvent
                        (new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
            }
            // The editor font follows the selected language's default font.
            setEditorFont();
            
        }
        private void UpdateScriptSettings()
        {
            // Reads the Script and ScriptMn values under Languages\<display name> and copies them,
            // with the display name, into the Settings key.
            string strLangPath = @"Languages\" + LangCmbBox.SelectedItem;
            string strScript = RegistryUpdates.ReadRegistry(strLangPath, "Script");
            g_curScriptMN = RegistryUpdates.ReadRegistry(strLangPath, "ScriptMn");
            strLangPath = @"Settings\";

            RegistryUpdates.WriteToRegistry(strLangPath, "SCRIPT", strScript);
            RegistryUpdates.WriteToRegistry(strLangPath, "LANGUAGE", LangCmbBox.SelectedItem.ToString());
            RegistryUpdates.WriteToRegistry(strLangPath, "SCRIPTMN", g_curScriptMN);       
        }

        private void IsSupportedEasyPhonetic()
        {
            // Only the exact registry value "Y" enables Easy Phonetic; any other value disables
            // the radio button.
            string strLangPath = @"Languages\" + LangCmbBox.SelectedItem;
            string strEPKBD = RegistryUpdates.ReadRegistry(strLangPath, "EPKBD");
            if (strEPKBD.Equals("Y"))
            {
                IsEasyPhoneticEnabled = true;
                ribbonRadioEasyPhonetic.IsEnabled = true;
            }
            else
            {
                IsEasyPhoneticEnabled = false;
                ribbonRadioEasyPhonetic.IsEnabled = false;
            }
        }

        //Search for the typewriter keyboard files of the current script.
        private void GetSupportedKeyboards()
        {
            string filextype;

            // Typewriter DLLs live in a KbdFiles folder next to the working directory. Example:
            // "C:\A\Bin" gives "C:\A\KbdFiles\".
            string strKbdFilesDir = Directory.GetCurrentDirectory();

            strKbdFilesDir = strKbdFilesDir.Substring(0, strKbdFilesDir.LastIndexOf(@"\") + 1);
            strKbdFilesDir = strKbdFilesDir + "KbdFiles\\";


            string strFileScriptMN = ISMStruct.cstrScript;
            // Urdu uses the script code "UR" in the settings but the prefix "UD" in file names.
            if (strFileScriptMN.CompareTo("UR") == 0)
            {
                strFileScriptMN = "UD";
            }
            // In Directory.GetFiles a '?' stands for zero or one character, so "XY?kbd32.dll"
            // matches "XY1kbd32.dll".
            filextype = strFileScriptMN + @"?kbd32.dll";
            string[] strFileList = Directory.GetFiles(strKbdFilesDir, filextype);
            // With no match the flag is cleared and the dictionary from an earlier call is left as
            // it was.
            if (strFileList.Length == 0)
            {
                IsTyperwriterEnabled = false;
                return;
            }
            IsTyperwriterEnabled = true;
            GetTyperwriterKbdNames(strFileList);
        }

        private void GetTyperwriterKbdNames(string[] TypewriterDllPath)
        {
            // Each DLL is loaded and asked for its display name, which becomes the key with the
            // full path as the value; two DLLs that report the same name make Add throw.
            ListTyperwriterDLL = new Dictionary<string, string>();
            get_kbd_name fn_get_kbd_name;
            foreach (string typDll in TypewriterDllPath)
            {
                StringBuilder StrDisplayName;
                // The native function writes into a buffer with a capacity of 50 characters.
                StrDisplayName = new StringBuilder(50);
                IntPtr LoadDll = NativeMethods.LoadLibrary(typDll);
                IntPtr Procaddress = NativeMethods.GetProcAddress(LoadDll, "get_kbd_name");
                fn_get_kbd_name = (get_kbd_name)Marshal.GetDelegateForFunctionPointer(Procaddress, typeof(get_kbd_name));
                fn_get_kbd_name(StrDisplayName);
                ListTyperwriterDLL.Add(StrDisplayName.ToString(), typDll);
            }
        }
        #endregion

        #region UI Changes
        private void MainRibbon_Loaded(object sender, RoutedEventArgs e)
        {
            // Sets the first row of the ribbon's root grid to zero height; when the first visual
            // child is not a Grid, nothing changes.
            Grid grid = VisualTreeHelper.GetChild((DependencyObject)sender, 0) as Grid;
            if (grid != null)
                grid.RowDefinitions[0].Height = new GridLength(0);
        }
        #endregion

        #region ISM LITE EDITOR
        private void IsmLiteEditor_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
        #endregion

        #region Check New Version

        private void RibbonBtnGISTCONV_Click(object sender, RoutedEventArgs e)
        {
            // Opens a web address through the shell and then hides the window.
            Process.Start("http://tools-portal.example/downloads/citizen");
            Hide();
        }
        #endregion

        #region  Floating Keyboard

        private void fnIsFloatingKbdRunning()
        {
            // Checks by process name, so it also sees instances this window did not start; when
            // one is found, Fltkbdprocess is left unchanged.
            Process[] localByName = Process.GetProcessesByName("IPFltKbd");
            if (localByName.Length == 0)
            {
                IsFltkbdRunning = false;
                Fltkbdprocess = null;
            }
            else
            {
                IsFltkbdRunning = true;
            }
        }
        /// <summary>
        /// Works as a restart: any floating keyboard this window holds is killed and forgotten
        /// first, and a new one starts with arguments built from the current settings, so each
        /// settings change that raises this click leaves a fresh process.
        /// </summary>
        private void FloatingKeyboard_Click(object sender, RoutedEventArgs e)
        {
            if (Fltkbdprocess != null)
                if (Fltkbdprocess.HasExited)
                {
                    IsFltkbdRunning = false;
                    Fltkbdprocess = null;
                }
                else
                {
                    Fltkbdprocess.Kill();
                    Fltkbdprocess = null;
                    IsFltkbdRunning = false;
                }
            string strFloatingKbdPath = Directory.GetCurrentDirectory();
            string strFloatingKbdExe = strFloatingKbdPath + @"\IPFltKbd.exe";

            // When the executable is missing, a message is shown and nothing is started.
            if (!File.Exists(strFloatingKbdExe))
            {
                System.Windows.Forms.MessageBox.Show("Floating Keyboard not supported or not installed properly.");
                return;
            }

            //KbdType,ScriptMN,KbdFile,KbdDllFile,CapsLock,GetRomChar,DefaultOTF
            string strLangPath = @"Languages\" + LangCmbBox.SelectedItem + @"\Fonts";
            // Font name of the current language, taken from its Fonts registry key.
            string strfontFamilyName = RegistryUpdates.ReadRegistry(strLangPath, "6DefOTF");
            string strKbdFile;
            string strConvFile;
            // A custom layout passes the literal "null" as the keyboard file and the test_copy.lin
            // copy as the converter; the custom radio is only marked as checked when no copy
            // exists yet.
            if (ISMStruct.nKeyboard == 3)
            {
                if (CopyCustomFileName == null)
                {
                    RibbonRadioCustom.IsChecked = true;
                }

                strKbdFile = "null";
                strConvFile = @"\test_copy.lin";
            }
            else
            {
                // Other layouts pass paths relative to the working directory's parent KbdFiles
                // folder.
                strKbdFile = @"..\KbdFiles\" + ISMStruct.cstrKbdDllName;
                strConvFile = @"..\KbdFiles\" + ISMStruct.cstrKbdTypName;
            }
            string strscriptmn;
            // Sindhi special cases: "Sindhi(PA)" with script code PA sends SNDW, "Sindhi(Dev)"
            // sends SNW, and other languages send g_curScriptMN. fnSendCopyData uses the same
            // rule.
            if (g_curScriptMN == "PA" && LangCmbBox.SelectedItem.ToString() == "Sindhi(PA)")
            {
                strscriptmn = "SNDW";
            }
            else if (LangCmbBox.SelectedItem.ToString() == "Sindhi(Dev)")
            {
                strscriptmn = "SNW";
            }
            else
            {
                strscriptmn = g_curScriptMN;
            }
            // Example: "C:\A\Bin" becomes "C:\A\Bin\" with the surrounding quotes added.
            strFloatingKbdPath = "\"" + strFloatingKbdPath + @"\"+"\"";
            // Space-separated arguments in the order given in the comment above, with the keyboard
            // flag set to the toggle key and the default-character slot fixed at 1. Example:
            // layout 0, script XY, "..\KbdFiles\xy0kbd32.lin", "..\KbdFiles\" (no DLL), key 0, 1,
            // the font name, then the quoted folder.
            string strArgs = ISMStruct.nKeyboard.ToString() + 
                " " + 
                strscriptmn + " " +
                strConvFile +
                " " +
                strKbdFile +
                " " +
                ISMStruct.nScriptKey.ToString() +
                " " +
                "1"+
                " " +strfontFamilyName+
                " " + strFloatingKbdPath;


            if (Fltkbdprocess == null)
            {
                // Shell start with a normal window; the Process object is kept so OnClosing and
                // later clicks can kill it.
                Fltkbdprocess = Process.Start(new ProcessStartInfo{
                    FileName = strFloatingKbdExe,
                    Arguments = strArgs,
                    WindowStyle = ProcessWindowStyle.Normal,
                    UseShellExecute = true
                });
                     
                IsFltkbdRunning = true;
            }
            else
            {
                if (Fltkbdprocess.HasExited)
                {

                    Fltkbdprocess.StartInfo.Arguments = strArgs;
                    Fltkbdprocess.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                    Fltkbdprocess.StartInfo.UseShellExecute = true;
                    Fltkbdprocess.Start();
                    IsFltkbdRunning = true;
                }
                else
                {
                    Fltkbdprocess = null;
                    IsFltkbdRunning = false;
                }
            }
        }

        #endregion

        #region IPC

        // Send a Message from the C# wpf process to the C++ floating keyboard process
        private void fnSendCopyData()
        {
            // Sends three WM_COPYDATA messages in fixed order to the floating keyboard's main
            // window: the keyboard files folder, the font list, and the adjusted settings record.
            // Nothing is sent unless this window holds a live floating keyboard with a main
            // window.
            IntPtr otherWindow= IntPtr.Zero;
            if (Fltkbdprocess != null)
            {
                // Refresh drops cached values so HasExited and MainWindowHandle show the process
                // as it is now.
                Fltkbdprocess.Refresh();
                if (!Fltkbdprocess.HasExited)
                {
                    otherWindow = Fltkbdprocess.MainWindowHandle;
                }
            }
            if (otherWindow != IntPtr.Zero)
            {
                // Folder given to the receiver: KbdFiles next to the working directory, ending in
                // a backslash.
                string strKbdDLLPath = Directory.GetCurrentDirectory() + @"\..\Kbdfiles\";
                FLTKBDPARAMS fltKbdParams;
                fltKbdParams = new FLTKBDPARAMS();
                fltKbdParams.szConverterPath = strKbdDLLPath;
                // Each payload goes into fresh unmanaged memory, so StructureToPtr is called with
                // fDeleteOld false.
                IntPtr IpcStrPtr_FltKbdParams = Marshal.AllocCoTaskMem(Marshal.SizeOf(fltKbdParams));
                Marshal.StructureToPtr(fltKbdParams, IpcStrPtr_FltKbdParams, false);

                COPYDATASTRUCT cds_kbd;
                cds_kbd = new COPYDATASTRUCT();
                cds_kbd.dwData = IntPtr.Zero;
                cds_kbd.cbData = 260 ;
                cds_kbd.lpData = IpcStrPtr_FltKbdParams;

                IntPtr IpcStrPtr_FltKbd = Marshal.AllocCoTaskMem(Marshal.SizeOf(cds_kbd));
                Marshal.StructureToPtr(cds_kbd, IpcStrPtr_FltKbd, false);
                // SendMessage returns only after the receiver has handled the message, so both
                // blocks can be freed right after it.
                NativeMethods.SendMessage(otherWindow, WM_COPYDATA, IntPtr.Zero, IpcStrPtr_FltKbd);

                Marshal.FreeCoTaskMem(IpcStrPtr_FltKbdParams);
                Marshal.FreeCoTaskMem(IpcStrPtr_FltKbd);


                string strLangPath = @"Languages\" + LangCmbBox.SelectedItem + @"\Fonts";
                string strfontFamilyName = RegistryUpdates.ReadRegistry(strLangPath, "6DefOTF");

                SCRIPTFONTLIST scriptfontlist;
                scriptfontlist = new SCRIPTFONTLIST();
                // Only the first of the receiver's font slots is filled.
                scriptfontlist.m_FontCount = 1;
                scriptfontlist.m_FontList = new StructFontList_Name();
                scriptfontlist.m_FontList.name = strfontFamilyName;
                // The receiver's font list holds 32 names: 32 * 32 + 4 gives 1028 bytes, the declared
                // payload size, and the buffer is allocated at that size so the copy stays inside it.
                IntPtr IpcStrPtr_Font = Marshal.AllocCoTaskMem(32 * 32 + 4);
                Marshal.StructureToPtr(scriptfontlist, IpcStrPtr_Font, false);
                cds_kbd.dwData = IntPtr.Zero;
                cds_kbd.cbData = 32 * 32+4 ;
                cds_kbd.lpData = IpcStrPtr_Font;

                IntPtr IpcStrPtr_FltKbd2 = Marshal.AllocCoTaskMem(Marshal.SizeOf(cds_kbd));
                Marshal.StructureToPtr(cds_kbd, IpcStrPtr_FltKbd2, false);
                NativeMethods.SendMessage(otherWindow, WM_COPYDATA, IntPtr.Zero, IpcStrPtr_FltKbd2);

                Marshal.FreeCoTaskMem(IpcStrPtr_Font);
                Marshal.FreeCoTaskMem(IpcStrPtr_FltKbd2);

                STRUCT_DLL fltKbdStruct = ISMStruct;
                // A custom layout sends test_copy.lin with no DLL and uses cstrPath as the
                // language path; other layouts get both file names prefixed with the relative
                // KbdFiles folder.
                if (ISMStruct.nKeyboard == 3)
                {
                    fltKbdStruct.cstrKbdTypName = @"test_copy.lin";
                    fltKbdStruct.cstrKbdDllName = @"";
                    fltKbdStruct.cstrLangPath = ISMStruct.cstrPath;
                }
                else
                {
                    fltKbdStruct.cstrKbdDllName = @"..\Kbdfiles\" + ISMStruct.cstrKbdDllName;
                    fltKbdStruct.cstrKbdTypName = @"..\Kbdfiles\" + ISMStruct.cstrKbdTypName;
                }
                // Same Sindhi script code rule as in FloatingKeyboard_Click.
                if (g_curScriptMN == "PA" && LangCmbBox.SelectedItem.ToString() == "Sindhi(PA)")
                {
                    fltKbdStruct.cstrScript = "SNDW";
                }
                else if (LangCmbBox.SelectedItem.ToString() == "Sindhi(Dev)")
                {
                    fltKbdStruct.cstrScript = "SNW";
                }
                else
                {
                    fltKbdStruct.cstrScript = g_curScriptMN;
                }


                // Buffer size comes from Marshal.SizeOf of the settings record, matching what
                // StructureToPtr writes.
                IntPtr IpcStrPtr_pathStruct = Marshal.AllocCoTaskMem(Marshal.SizeOf(ISMStruct));
                Marshal.StructureToPtr(fltKbdStruct, IpcStrPtr_pathStruct, false);
                cds_kbd.dwData = IntPtr.Zero;
                cds_kbd.cbData = 1324;
                cds_kbd.lpData = IpcStrPtr_pathStruct;

                IntPtr IpcStrPtr_FltKbd3 = Marshal.AllocCoTaskMem(Marshal.SizeOf(cds_kbd));
                Marshal.StructureToPtr(cds_kbd, IpcStrPtr_FltKbd3, false);
                NativeMethods.SendMessage(otherWindow, WM_COPYDATA, IntPtr.Zero, IpcStrPtr_FltKbd3);

                // Both blocks are freed after the synchronous send, as with the first two
                // messages.
                Marshal.FreeCoTaskMem(IpcStrPtr_pathStruct);
                Marshal.FreeCoTaskMem(IpcStrPtr_FltKbd3);
            }
        }

        #endregion

        private void TyperwriterDLLCmbBox_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            string strFileLoc;

            // Takes the chosen display name, finds its DLL path, and builds the DLL and .lin names
            // the same way as rdBtnTypeWriter_Click. A name missing from the dictionary leaves the
            // names unchanged, but they are still saved and sent.
            string strKbdLanguageKey = TyperwriterDLLCmbBox.SelectedItem.ToString();
            if (ListTyperwriterDLL.ContainsKey(strKbdLanguageKey))
            {
                strFileLoc = ListTyperwriterDLL[strKbdLanguageKey];
                ISMStruct.cstrKbdDllName = strFileLoc.Substring(strFileLoc.LastIndexOf(@"\") + 1);
                string strDllFileName = strFileLoc.Substring(strFileLoc.LastIndexOf(@"\") + 1);
                ISMStruct.cstrKbdTypName = strDllFileName.Substring(0, strDllFileName.LastIndexOf(".") + 1) + "lin";
            }
            RegistryUpdates.WriteToRegistry(ref ISMStruct, "cstrKbdTypName");
            RegistryUpdates.WriteToRegistry(ref ISMStruct, "cstrKbdDllName");


            fn_pUIsmSetKbdDrvState(ref ISMStruct, 0);
            if (bIs64BitOS)
            {
                fnSendCopyData();
            }
            else
            {
                fnIsFloatingKbdRunning();
                if (IsFltkbdRunning)
                    FloatingKeyboard.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
            }
        }

        private void expndEditor_Collapsed(object sender, RoutedEventArgs e)
        {

            // Collapsing removes the same 280 units that expanding adds, so the window returns to
            // its earlier height.
            wndIsmLite.Height = wndIsmLite.Height - 280;
        }

        private void expndEditor_Expanded(object sender, RoutedEventArgs e)
        {

            wndIsmLite.Height = wndIsmLite.Height + 280;
        }

        private void btnIncreaseEditorFont_Click(object sender, RoutedEventArgs e)
        {
            // Sizes from 10 to 72 go up by 1, for example 12 becomes 13; a size above 72 is set to
            // 72 and a size below 10 to 10.
            if ((IsmLiteEditor.FontSize >= 10) && (IsmLiteEditor.FontSize <= 72))
            {
                IsmLiteEditor.FontSize += 1;
            }
            else if (IsmLiteEditor.FontSize >= 72)
            {
                IsmLiteEditor.FontSize = 72;
            }
            else if (IsmLiteEditor.FontSize <=10)
            {
                IsmLiteEditor.FontSize = 10;
            }
        }

        private void btnDecreaseEditorFont_Click(object sender, RoutedEventArgs e)
        {
            
            // Sizes strictly between 10 and 72 go down by 1, for example 11 becomes 10; a size
            // outside that range is clamped to 10 or 72.
            if (IsmLiteEditor.FontSize > 10 && IsmLiteEditor.FontSize < 72)
            {
                IsmLiteEditor.FontSize -= 1;
            }
            else if (IsmLiteEditor.FontSize > 72)
            {
                IsmLiteEditor.FontSize = 72;
            }
            else if (IsmLiteEditor.FontSize < 10)
            {
                IsmLiteEditor.FontSize = 10;
            }
        }

        //Load a text document for stream data...
        private void btnLoadTextFile_Click(object sender, RoutedEventArgs e)
        {
            // Windows Forms dialog limited to .txt files, starting at the root of drive C.
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.InitialDirectory = @"c:\";
            openFileDialog.Filter = "Text files (*.txt)|*.txt";
            openFileDialog.RestoreDirectory = true;

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                LoadTextDocument(openFileDialog.FileName);
            }
        }

        //Load text document streamedly
        private void LoadTextDocument(string fileName)
        {
            if (File.Exists(fileName))
            {
                // The range covers the whole document, so loading replaces all editor content with
                // the file's plain text.
                TextRange range = new TextRange(IsmLiteEditor.Document.ContentStart, IsmLiteEditor.Document.ContentEnd);
                // The file was just checked to exist, so OpenOrCreate opens it; the stream is
                // closed after Load returns.
                FileStream fStream = new FileStream(fileName, FileMode.OpenOrCreate);
                range.Load(fStream, System.Windows.DataFormats.Text);
                fStream.Close();
            }
        }

        void setEditorFont()
        {
            // Reads the language's default font name from the registry and sets it as the editor's
            // font family; the label shows the family name followed by spaces.
            string strLangPath = @"Languages\" + LangCmbBox.SelectedItem + @"\Fonts";
            string strDefOTFName = RegistryUpdates.ReadRegistry(strLangPath, "6DefOTF");
            IsmLiteEditor.FontFamily = new FontFamily(strDefOTFName);
            lblIsmEditorFont.Content = IsmLiteEditor.FontFamily+"   ";
            //Editor uses font family instead of font.. so load corresponding language fonts
        
        }

        void m_fnAddCustomkdbType()
        {

            // Builds the Custom radio button in code with a packaged image, because it exists only
            // when the configurable keyboard tool is installed.
            RibbonRadioCustom = new RibbonRadioButton();
            RibbonRadioCustom.Label = "Custom";
            RibbonRadioCustom.Name = "RibbonradioCustom";
            RibbonRadioCustom.Height = 72;
            RibbonRadioCustom.Width = 50;
            RibbonRadioCustom.ToolTip = "Select custom keybord files for typing";

            var _Image = new BitmapImage();
            _Image.BeginInit();
            _Image.UriSource = new Uri(@"pack://application:,,,/Images/keyboard.png");
            _Image.EndInit();
            RibbonRadioCustom.LargeImageSource = _Image;
            RibbonRadioCustom.SmallImageSource = _Image;
            // The canvas is cleared first, because a WPF element can have only one parent; the
            // XAML controls are then added back with Custom placed among them.
            KeybrdCanvas.Children.Clear();
            KeybrdCanvas.Children.Add(ribbonRadioInscript);
            KeybrdCanvas.Children.Add(ribbonRadioEasyPhonetic);
            KeybrdCanvas.Children.Add(RibbonRadioCustom);
            KeybrdCanvas.Children.Add(ribbonRadioTypewriter);
            KeybrdCanvas.Children.Add(ExpTyperwriterChoices);
            // Custom goes at x 125, and the typewriter radio and its expander move to x 180 to
            // make room.
            Canvas.SetLeft(RibbonRadioCustom, 125);
            Canvas.SetTop(RibbonRadioCustom, 1);
            Canvas.SetLeft(ribbonRadioTypewriter, 180);
            Canvas.SetTop(ribbonRadioTypewriter, 1);
            Canvas.SetLeft(ExpTyperwriterChoices, 180);
            Canvas.SetTop(ExpTyperwriterChoices, 4);
             // Clicking Custom always opens the file dialog, even when a custom layout is already
             // active.
             RibbonRadioCustom.Click += (o, e) =>
             {
                 OnRibbonRadioKeyboardCustom();
            };
        }

        void OnRibbonRadioKeyboardCustom()
        {
            // Opens a dialog for a .kbd file in Tools\Configurable keyboard next to the working
            // directory. On OK it makes layout 3 active, loads keymap.dll, prepares the file,
            // copies it to test_copy.lin, saves the settings, sends the record to the driver, and
            // updates the floating keyboard. On cancel it shows a message.
            StringBuilder cst_kbdpath = new StringBuilder(255);
            string strCurDir = Directory.GetCurrentDirectory();
            string strToolsDir = strCurDir.Substring(0, strCurDir.LastIndexOf(@"\") + 1);
            strToolsDir = strToolsDir + "Tools"+@"\"+"Configurable keyboard";
            Microsoft.Win32.OpenFileDialog dlgOpen = new Microsoft.Win32.OpenFileDialog();
            dlgOpen.DefaultExt = ".kbd";
            dlgOpen.Filter = "KBD Files (*.kbd)|*.kbd";
            dlgOpen.Title = "Open Kbd File";
            dlgOpen.Multiselect = false;
            dlgOpen.InitialDirectory = strToolsDir;
            Nullable<bool> result = dlgOpen.ShowDialog();
            if (result == true)
            {
                cst_kbdpath.Insert(0, dlgOpen.FileName);
                // The chosen file is loaded, also when Custom is already active.
                {
                    ISMStruct.nKeyboard = 3;
                    ExpTyperwriterChoices.Visibility = Visibility.Hidden;
                    ribbonRadioTypewriter.Visibility = Visibility.Visible;
                    InscriptMenuItem.IsChecked = false;
                    EasyPhoneticMenuItem.IsChecked = false;
                    




                    // Same keymap.dll setup as the constructor's custom branch, with the newly
                    // chosen file.
                    hKeymapDll = NativeMethods.LoadLibrary(strCurDir + "\\keymap.dll");
                    pAddressOfInitKeyboard = NativeMethods.GetProcAddress(hKeymapDll, "InitKeyBoard");
                    fn_pInitKeyBoard = (lpfnInitKeyBoard)Marshal.GetDelegateForFunctionPointer(pAddressOfInitKeyboard, typeof(lpfnInitKeyBoard));

                    PAddressofGetKeyboardName = NativeMethods.GetProcAddress(hKeymapDll, "GetKeyboardName");
                    fn_pGetKeyboardName = (lpfnGetKeyboardName)Marshal.GetDelegateForFunctionPointer(PAddressofGetKeyboardName, typeof(lpfnGetKeyboardName));

                    if (fn_pInitKeyBoard == null)
                        return;
                    if (fn_pGetKeyboardName == null)
                        return;

                    fn_pInitKeyBoard(cst_kbdpath); //Load keymap.dll and initialize keyboards

                    StringBuilder KbdTypName;
                    KbdTypName = new StringBuilder(255);

                    fn_pGetKeyboardName(3, KbdTypName); //keyboard type

                    CopyCustomFileName = strCurDir + "\\test_copy.lin";
                    File.Copy(cst_kbdpath.ToString(), CopyCustomFileName, true);       //to make the custom keyboard temporarily                                           

                    // Same "name;dll" split as in the constructor. Example: "A;B" gives DLL "B"
                    // and type name "A".
                    int nIndex = KbdTypName.ToString().IndexOf(';');
                    if (nIndex > 0)   //code for typewriter.
                    {
                        CustKbdTypeDll = KbdTypName.ToString().Substring(nIndex + 1);
                        CustKbdTypeName = KbdTypName.ToString().Substring(0, nIndex);
                        ISMStruct.cstrKbdDllName = CustKbdTypeDll;
                        ISMStruct.cstrKbdTypName = CustKbdTypeName;
                        ISMStruct.cstrLangPath = "";
                    }
                    else             //code for other custom keyboards.
                    {
                        CustKbdTypeDll = "";
                        CustKbdTypeName = nIndex < 0 ? KbdTypName.ToString() : KbdTypName.ToString().Substring(0, nIndex);
                        ISMStruct.cstrKbdDllName = CustKbdTypeDll;
                        ISMStruct.cstrKbdTypName = CustKbdTypeName;
                        ISMStruct.cstrLangPath = CustKbdTypeDll;
                    }
                    RegistryUpdates.WriteToRegistry(@"Settings", "CUSTOM_KBD_NAME", cst_kbdpath.ToString());
                    // Saves the text after the last ';', or the whole name when there is none,
                    // because LastIndexOf then gives -1 and Substring starts at 0.
                    RegistryUpdates.WriteToRegistry(@"Settings", "KBDTYPDLL", KbdTypName.ToString().Substring(KbdTypName.ToString().LastIndexOf(";") + 1));
                    RegistryUpdates.WriteToRegistry(@"Settings", "KBDTYPNAME", cst_kbdpath.ToString());
                    // Only nKeyboard is saved through the settings record; the custom file details
                    // go to the separate Settings values above.
                    RegistryUpdates.WriteToRegistry(ref ISMStruct, "nKeyboard");

                    fn_pUIsmSetKbdDrvState(ref ISMStruct, 0);
                    if (bIs64BitOS)
                    {
                        fnSendCopyData();
                    }
                    else
                    {
                        // Unlike the other handlers, this path raises the floating keyboard click
                        // without checking whether it runs, so it also starts a floating keyboard
                        // that was not running.
                        FloatingKeyboard.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    }
                }
            }
            else
            {
                System.Windows.MessageBox.Show("Please select valid kdb file");
            }
        }

        private void RibbonBtnRegister_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reads the first line of url.dat as the address, checks it with RestClient, and
                // opens it through the shell only when the server answers; a missing file or a
                // failed check shows the error message.
                string strURL;
                string strCurDir = Directory.GetCurrentDirectory() + "\\url.dat";
                StreamReader strURLData = new StreamReader(strCurDir);
                strURL = strURLData.ReadLine();
                strURLData.Close();

                RestClient restClient = new RestClient();
                bool IsServerOn = restClient.CheckForServerStatus(strURL);

                if (IsServerOn == true)
                {
                    Process.Start(strURL);
                }
                else
                {
                    System.Windows.MessageBox.Show("Currently server is under construction", "ISM Basic", System.Windows.MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "ISM Basic", System.Windows.MessageBoxButton.OK);
            }
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            // OnStateChanged then hides the window to the tray.
            WindowState = WindowState.Minimized;
        }

        private void btnSaveTextFile_Click(object sender, RoutedEventArgs e)
        {
            // Saves the editor's plain text; WriteAllText replaces any existing file of that name.
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.InitialDirectory = @"c:\";
            saveFileDialog.Filter = "Text Files (.txt)|*.txt";
            saveFileDialog.RestoreDirectory = true;
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                TextRange textRange = new TextRange(
                    IsmLiteEditor.Document.ContentStart,
                    IsmLiteEditor.Document.ContentEnd
                );
                File.WriteAllText(saveFileDialog.FileName, textRange.Text);
            }
        }
        private void RibBtnAboutISM_Click(object sender, RoutedEventArgs e)
        {
            // Shown without blocking, so the main window stays usable while it is open.
            AboutBox1 aboutdialog = new AboutBox1();
            aboutdialog.Show();
        }
      

        private void RibbonBtnHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the help page with the shell's default program; a missing file is reported
                // in a message box.
                string strPath = Directory.GetCurrentDirectory() + "\\Docx\\ISM Basic.htm";
                Process.Start(strPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "ISM basic", MessageBoxButton.OK);
            }           
        }

     
      
    }// end ism liteMain
}// end Namespace
