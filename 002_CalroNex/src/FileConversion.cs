/*
 * Runs a batch conversion of a whole folder tree on a BackgroundWorker, after the user picks
 * source and destination folders, a mode, and a language with a font or direction.
 * App.conversionInfo.conversionOption holds the mode: 2 for data conversion, 1 for
 * transliteration, 3 for translation. The worker first counts matching files recursively to fill
 * App.conversionInfo.totalFiles, then swaps the main frame to the progress page. browseAndConvert
 * then walks the tree, creating a suffixed output folder per input folder and handing each file to
 * the converter chosen by App.fType and its extension. Afterwards empty folders under the result
 * are deleted. State is shared through App's static fields and the outputDInfo field, which moves
 * down into each created subfolder and back up to its parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Resources;
using System.IO;
using System.Threading;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Windows.Threading;
using System.Xml;
using WF = System.Windows.Forms;
using Newtonsoft.Json;


namespace CalroNex
{
    /// <summary>
    ///  To select fonts,Language selection,Encoding covnersion,browsing and copying files to proper folders.
    /// </summary>
    public partial class FileConversion : Page
    {
        /// <summary>
        /// Maps each font name (the first attribute of a font element) to its second attribute, for
        /// the script selected in cmbLang. LoadFonts refills it, and btnConvert_Click looks up the
        /// chosen font here to set App.conversionInfo.strFontType.
        /// </summary>
        SortedDictionary<String, String> fontScripts = new SortedDictionary<String, String>();
        /// <summary>
        /// Maps each entry shown in cmbLang to the value sent for it. In mode 2 that is a script
        /// name mapped to its script code; in modes 1 and 3 each locale maps to itself. LoadCombo
        /// rebuilds it on every mode change.
        /// </summary>
        SortedDictionary<String, String> scripts = new SortedDictionary<String, String>();
        /// <summary>
        /// Set to 1 only after InitializeComponent returns. Until then radioDataConversion_Checked
        /// ignores its event, so a Checked event raised while the page is still being built does
        /// not touch unfinished controls.
        /// </summary>
        int loaded;
        /// <summary>
        /// Receives the script code of the selected language in LoadFonts, which then copies it
        /// into App.conversionInfo.strScriptCode. A missing key leaves it null.
        /// </summary>
        public static string strScriptName;
        /// <summary>
        /// One dialog instance serves both browse buttons; each handler resets its root to the
        /// desktop before showing it.
        /// </summary>
        WF.FolderBrowserDialog folderDialog = new WF.FolderBrowserDialog();
        /// <summary>
        /// Set by the source browse button. It is reset to the text box value when the chosen
        /// folder is rejected, and btnConvert_Click turns it into inputDInfo.
        /// </summary>
        private String inputFolderPath = "";
        private String outputFolderPath = "";
        /// <summary>
        /// Per-file paths, overwritten for every file by convertFiles and by the copy loop in
        /// browseAndConvert.
        /// </summary>
        private String inputFilePath = "";
        private String outputFilePath = "";
        private int fcnt = 1;
        /// <summary>
        /// Root of the source tree, captured when Convert is clicked and passed to countFiles and
        /// browseAndConvert.
        /// </summary>
        DirectoryInfo inputDInfo;
        /// <summary>
        /// Current output folder. It starts as the chosen destination, browseAndConvert moves it
        /// into each subfolder it creates and back to the parent when that folder is done. After a
        /// full walk it points at the destination again, which DoWork relies on to build
        /// processDir.
        /// </summary>
        DirectoryInfo outputDInfo;
        DirectoryInfo processDInfo;
        string strFileExtension = "";
        /// <summary>
        /// Full path of the top-level result folder, rebuilt in DoWork with the same naming as
        /// browseAndConvert's first level, then pruned of empty subfolders.
        /// </summary>
        public string processDir = "";
        /// <summary>
        /// Running number shown as "Processing file n out of m". ShowCurrentStatus raises it and
        /// RunWorkerCompleted resets it to 0.
        /// </summary>
        int current_file_cnt = 0;
        public BackgroundWorker backgroundWorker1 = new BackgroundWorker();

        /// <summary>
        /// Manual-reset event that starts unsignalled. DoWork signals it when a run begins,
        /// PauseWorker resets it and ResumeWorker signals it again.
        /// </summary>
        public readonly ManualResetEvent _busy = new ManualResetEvent(false);
        /// <summary>
        /// countFiles appends the full path of every file it counts.
        /// </summary>
        List<String> Filenames = new List<string>();

        /// <summary>
        /// Constructor for fileconversion.cs
        /// </summary>
        public FileConversion()
        {
            InitializeComponent();
            // Marks construction as finished; see the loaded field.
            loaded = 1;
            // The handlers are wired once here, and the same worker is reused for every run.
            // Enabling cancellation is what lets the CancellationPending checks in
            // browseAndConvert and convertFiles see a cancel request.
            backgroundWorker1.DoWork +=new DoWorkEventHandler(backgroundWorker1_DoWork);
            backgroundWorker1.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker1_RunWorkerCompleted);
            backgroundWorker1.ProgressChanged +=new ProgressChangedEventHandler(backgroundWorker1_ProgressChanged);
            backgroundWorker1.WorkerReportsProgress = true;
            backgroundWorker1.WorkerSupportsCancellation = true;
        }

        /// <summary>
        /// Performs background conversion of files.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            // Clears the converted-file counter and the status text left by a previous run.
            // RunWorkerCompleted later compares App.status with "Conversion Complete.".
            App.conversionInfo.filesConverted = 0;
            App.status = "";
            _busy.Set();                
            // The whole tree is counted before any conversion so totalFiles is known when the
            // first "n out of m" label is shown.
            countFiles(inputDInfo);
            // Zero matching files means nothing is converted: the else branch reports it and the
            // worker ends without showing the progress page.
            if (App.conversionInfo.totalFiles != 0)
            {
                // DoWork runs on a worker thread, so every change to WPF controls is marshalled
                // through the owning Dispatcher with a synchronous Invoke. The main window's close
                // button stays disabled until RunWorkerCompleted.
                App.mn.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    App.mn.frmNavigation.Content = App.ObjPageObjects.ObjProgress;
                    App.mn.btnClose.IsEnabled = false;
                }));

                App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    // The progress page's Home button stays disabled for the whole run and is
                    // enabled again in RunWorkerCompleted.
                    App.ObjPageObjects.ObjProgress.btnHome.IsEnabled = false;
                }));

                // Creates the result folder under the destination and converts and copies files
                // into it, recursing through subfolders.
                browseAndConvert(inputDInfo);

                // Repeats the folder name browseAndConvert gave the top level. For example, source
                // C:\Docs, destination D:\Out, locale "hi_in" and direction "Forward" give
                // D:\Out\Docs_HI_IN_Forward in mode 1. In mode 2 they give
                // D:\Out\Docs_DataConversion, and in mode 3 D:\Out\Docs_HI_IN.
                if (App.conversionInfo.conversionOption == 2)
                {
                    processDir = outputDInfo.FullName + "\\" + inputDInfo.Name + "_DataConversion";
                }
                else if (App.conversionInfo.conversionOption == 1)
                {
                    processDir = outputDInfo.FullName + "\\" + inputDInfo.Name + "_" + App.conversionInfo.locale.ToUpper() + "_" + App.conversionInfo.TransDirection;
                    // App.lang_service is assigned only in transliteration mode; the other modes
                    // leave it as it was.
                    App.lang_service = "Gist-Transliteration";
                }
                else if (App.conversionInfo.conversionOption == 3)
                {
                    processDir = outputDInfo.FullName + "\\" + inputDInfo.Name + "_" + App.conversionInfo.locale.ToUpper();
                }
                processDInfo = new DirectoryInfo(processDir);
                // Deletes empty folders below the result folder, such as those made for subfolders
                // that held no matching files.
                processDirectory(processDir);
            }
            else
            {
                    // The message is shown on this page's dispatcher, and both folder boxes are
                    // cleared so the user must pick again. The early return skips the resets
                    // below, but totalFiles is already 0 here. RunWorkerCompleted still runs
                    // afterwards.
                    Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        MessageBox.Show(App.mn, "Source Folder Does Not Contain Files of Selected Filetype. Please Select Another folder. [Error #33]", "Error", MessageBoxButton.OK, MessageBoxImage.Error); ;
                        txtDestFolder.Text = "";
                        txtSourceFolder.Text = "";
                    }));
                    return;
            }

            // Clears the per-run settings so the next run starts from zero. strFontType is read
            // again from the combo box in btnConvert_Click.
            App.conversionInfo.strFontType = "";
            App.conversionInfo.totalFiles = 0;
            App.conversionInfo.filesConverted = 0;
            App.conversionInfo.filesNotConverted = 0;
        }

        /// <summary>
        /// After backgroundworker completion, unsets progress bar, changes home button label to close button
        /// and displays summary.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // RunWorkerCompleted is raised on the thread that started the worker, here the UI
            // thread, so the main window is touched directly. The progress page's controls still
            // go through Invoke.
            App.mn.btnClose.IsEnabled = true;
            App.conversionInfo.totalFiles = 0;
            // Resets the running number so the next run starts counting at 1.
            current_file_cnt = 0;
            App.ObjPageObjects.ObjProgress.lblProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {                
                // The Cancel button is hidden once the run is over, whether it finished, was
                // cancelled, or ended early.
                App.ObjPageObjects.ObjProgress.btnCancel.Visibility = Visibility.Hidden;
                App.ObjPageObjects.ObjProgress.btnHome.IsEnabled = true;
            }));
            App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                // The bar is filled only when App.status is exactly "Conversion Complete.". Any
                // other text, including the empty string DoWork starts with, drops the bar back to
                // 0.
                if (App.status != "Conversion Complete.")
                {
                    App.ObjPageObjects.ObjProgress.progressBar1.Value = 0;
                }
                else
                {
                    App.ObjPageObjects.ObjProgress.progressBar1.Value = 100;
                }
                App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "";
                App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                // The final label shows App.status as it stands when the worker ends.
                App.ObjPageObjects.ObjProgress.lblProgress.Content = App.status;
                App.ObjPageObjects.ObjProgress.lblProgress.UpdateLayout();
            }));
                
        }

        /// <summary>
        /// Progress change handler; takes no action.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// Updates labels and options when data conversion option is selected
        /// </summary>
        private void radioDataConversion_Checked(object sender, RoutedEventArgs e)
        {
            // Skipped while InitializeComponent is still running; see the loaded field.
            if (loaded == 1)
            {
                lblLang.Content = "Source Language:";
                lblFontOrDirection.Visibility = Visibility.Visible;
                lblFontOrDirection.Content = "Source Font:";
                btnConvert.Content = "Convert";
                // The mode must be stored before LoadCombo runs, because LoadCombo chooses what to
                // list from App.conversionInfo.conversionOption.
                App.conversionInfo.conversionOption = 2;
                LoadCombo();
            }
        }

        /// <summary>
        /// Updates labels and options when transliteration option is selected
        /// </summary>
        private void radioTransliteration_Checked(object sender, RoutedEventArgs e)
        {
            lblLang.Content = "Language/Locale:";
            lblFontOrDirection.Visibility = Visibility.Visible;
            lblFontOrDirection.Content = "Direction:";
            btnConvert.Content = "Transliterate";
            // Mode 1 makes LoadCombo list the supported locales and fill the second combo box with
            // the two directions.
            App.conversionInfo.conversionOption = 1;
            LoadCombo();
        }

        /// <summary>
        /// Fills cmbLang and scripts for the current mode: the scripts of the font list for data
        /// conversion (their fonts come from LoadFonts on selection), the locales for
        /// transliteration and translation. Transliteration also gets its directions.
        /// </summary>
        public void LoadCombo()
        {
            // Uses this page's own lists and controls; withTranslation is true so mode 3 lists
            // translation locales.
            LoadCombo(scripts, cmbLang, cmbFontOrDirection, true);
        }

        /// <summary>
        /// The body of both pages' LoadCombo; translation locales are listed only where
        /// withTranslation is set (the file page).
        /// </summary>
        internal static void LoadCombo(SortedDictionary<String, String> scripts, ComboBox cmbLang, ComboBox cmbFontOrDirection, bool withTranslation)
        {
            // All three are cleared first so entries from the previous mode never remain, even
            // when the current mode adds nothing.
            scripts.Clear();
            cmbLang.Items.Clear();
            cmbFontOrDirection.Items.Clear();
            if (App.conversionInfo.conversionOption == 2)
            {
                XmlDocument xdoc = new XmlDocument();
                // App.xmlData is a wrapper document whose first GetFontXMLResult element carries
                // the font list as text, so that text is parsed again as a second document. If the
                // element is missing, Item(0) returns null and reading its InnerText throws.
                xdoc.LoadXml(App.xmlData);
                XmlNodeList nl = xdoc.GetElementsByTagName("GetFontXMLResult");
                XmlDocument xdoc2 = new XmlDocument();
                xdoc2.LoadXml(nl.Item(0).InnerText);

                // Each font's parent is its script. As with the fonts, attribute order matters:
                // the first is the name LoadFonts compares with the selected language, the
                // second the script code stored in strScriptCode.
                foreach (XmlNode nodFonts in xdoc2.GetElementsByTagName("font"))
                {
                    XmlNode pnod = nodFonts.ParentNode;
                    // Assigning through the indexer lets several fonts of one script collapse to
                    // one entry instead of throwing on the duplicate key. The last font's parent
                    // decides the stored code.
                    scripts[pnod.Attributes[0].Value] = pnod.Attributes[1].Value;
                }
            }
            else if (App.conversionInfo.conversionOption == 1)
            {
                // A caret-separated list such as "hi_in^mr_in"; each locale is shown as it is sent.
                foreach (String locale in App.supported_locales.Split(new char[] { '^' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    scripts[locale] = locale;
                }
                // Converter and the output folder name compare the direction with "Forward";
                // anything else is sent as reverse.
                cmbFontOrDirection.Items.Add("Forward");
                cmbFontOrDirection.Items.Add("Reverse");
                cmbFontOrDirection.SelectedIndex = 0;
            }
            else if (withTranslation && App.conversionInfo.conversionOption == 3)
            {
                // The service's JSON reply is read as an array of the locales sent as tLocale.
                foreach (String locale in JsonConvert.DeserializeObject<List<String>>(App.supported_translation_locales))
                {
                    scripts[locale] = locale;
                }
            }
            // SortedDictionary enumerates its keys in sorted order, so cmbLang lists languages
            // sorted, not in document order.
            foreach (String key in scripts.Keys)
            {
                cmbLang.Items.Add(key);
            }
            // Selecting the first entry triggers a selection change that, in mode 2, loads that
            // script's fonts.
            cmbLang.SelectedIndex = 0;
        }


        /// <summary>
        /// For populating fonts for selected Script
        /// </summary>
        public void LoadFonts()
        {
            // Runs only in data-conversion mode and only when cmbLang has entries. This also
            // covers a selection-changed call made while the list is empty, when SelectedValue
            // could not be read.
            if (cmbLang.Items.Count > 0 && App.conversionInfo.conversionOption == 2)
            {
                if (App.conversionInfo.conversionOption == 2)
                {
                    if (cmbLang.Items.Count > 0)
                    {
                        // TryGetValue sets strScriptName to null when the selected text is not a
                        // key.
                        scripts.TryGetValue(cmbLang.SelectedValue.ToString(), out strScriptName);
                    }

                    App.conversionInfo.strScriptCode = strScriptName;


                    fontScripts.Clear();
                    XmlDocument xdoc = new XmlDocument();

                    xdoc.LoadXml(App.xmlData);
                    
                    XmlNodeList nl = xdoc.GetElementsByTagName("GetFontXMLResult");
                    XmlDocument xdoc2 = new XmlDocument();
                    // Same two-step parse as in LoadCombo: the wrapper document first, then the
                    // font list held in its text.
                    xdoc2.LoadXml(nl.Item(0).InnerText);

                    XmlNodeList nlFonts = xdoc2.GetElementsByTagName("font");
                    int rows = nlFonts.Count;
                    int counter = 0;
                    foreach (XmlNode nodFonts in nlFonts)
                    {
                        XmlNode pnod = nodFonts.ParentNode;

                        XmlAttributeCollection attribcol = nodFonts.Attributes;
                        // Only fonts whose parent's first attribute equals the selected language
                        // are kept. Each font's first attribute becomes the name listed, and its
                        // second the value later stored in strFontType.
                        if (counter < rows && pnod.Attributes[0].Value == cmbLang.SelectedValue.ToString())
                        {
                            // Add throws ArgumentException if the same font name appears twice
                            // under the selected script.
                            fontScripts.Add(attribcol[0].Value, attribcol[1].Value);
                            counter++;
                        }
                    }

                    cmbFontOrDirection.Items.Clear();
                    // A blank first entry makes the default selection empty. btnConvert_Click
                    // rejects an empty font outside mode 3, so the user has to pick one.
                    cmbFontOrDirection.Items.Add("");
                    foreach (String key in fontScripts.Keys)
                    {
                        cmbFontOrDirection.Items.Add(key);
                    }
                }
             // Selects the blank entry added above.
             cmbFontOrDirection.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Loads the fonts of the selected language for data conversion and remembers the selected language.
        /// </summary>
        private void cmbLang_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // In modes 1 and 3 the second combo box keeps what LoadCombo put there; only mode 2
            // reloads it per language.
            if (App.conversionInfo.conversionOption == 2)//Data Conversion
            {
                LoadFonts();
            }
            // Casting a null SelectedItem to string gives null, so an emptied list leaves
            // App.lang_mn null rather than throwing.
            App.lang_mn = (string)((ComboBox)sender).SelectedItem;
        }

        /// <summary>
        /// Lets the user select the input folder and checks that its files can be opened.
        /// </summary>
        private void btnBrowseSource_Click(object sender, RoutedEventArgs e)
        {
            // Despite its name, this flag is set when any file in the chosen folder cannot be
            // opened for exclusive read-write access.
            bool InputFileIsEmpty = false;
            folderDialog.RootFolder = Environment.SpecialFolder.Desktop;
            WF.DialogResult result = folderDialog.ShowDialog();
            if (result == WF.DialogResult.OK)
            {
                inputFolderPath = folderDialog.SelectedPath;

                // Only files directly in the chosen folder are checked; EnumerateFiles without a
                // search option does not enter subfolders.
                foreach (String file in System.IO.Directory.EnumerateFiles(inputFolderPath))
                {
                    try
                    {
                        // Opening with FileShare.None and closing at once tests that no other
                        // process holds the file and that it can be written; FileMode.Open does
                        // not change its contents.
                        System.IO.File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
                    }
                    catch (System.IO.IOException)
                    {
                        InputFileIsEmpty = true;
                        // A message box is shown for every failing file, so three locked files
                        // give three messages.
                        MessageBox.Show(App.mn, "One or more files in the input folder are in use. Error #99", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    catch (System.UnauthorizedAccessException)
                    {
                        InputFileIsEmpty = true;
                        MessageBox.Show(App.mn, "You only have \"Read-Only\" access to one or more files in the input folder. Please contact your system administrator for more information. Error #98", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                }
                // The folder box is updated only when every file passed the check.
                if (!InputFileIsEmpty)
                {

                    Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        txtSourceFolder.Text = inputFolderPath;
                    }));
                }
                else
                {
                    // The rejected folder is dropped; the conversion keeps the folder shown.
                    inputFolderPath = txtSourceFolder.Text;
                }

                // Paths longer than 248 characters clear the box and show a warning.
                // btnConvert_Click then refuses to start, because the box is empty.
                if (inputFolderPath.Length > 248)
                {
                    Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        txtSourceFolder.Text = "";
                    }));
                    MessageBox.Show(App.mn, "File path too long. Please select another folder. Error #32", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }
        }

        /// <summary>
        /// Lets the user select the output folder and checks that it can be accessed.
        /// </summary>
        private void btnBrowseDest_Click(object sender, RoutedEventArgs e)
        {

            // The destination dialog shares the same dialog object as the source button.
            folderDialog.RootFolder = Environment.SpecialFolder.Desktop;
            WF.DialogResult result = folderDialog.ShowDialog();
            if (result == WF.DialogResult.OK)
            {
                outputFolderPath = folderDialog.SelectedPath;

                //Check to see if there are permissions to access the target folder
                try
                {
                    // Reading the folder's access control list serves only as a probe. The result
                    // is discarded, and an UnauthorizedAccessException is what rejects the folder.
                    DirectorySecurity objDirSecurity = Directory.GetAccessControl(outputFolderPath);
                }
                catch (UnauthorizedAccessException)
                {
                    MessageBox.Show(App.mn, "You don't have permission to access the output folder. Please select a different folder or contact your administrator. Error #93", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    // Falls back to the folder already shown, and returns before the box or the
                    // length check is touched.
                    outputFolderPath = txtDestFolder.Text;
                    return;
                } 

                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    txtDestFolder.Text = outputFolderPath;
                }));
                // Same 248-character limit as for the source folder.
                if (outputFolderPath.Length > 248)
                {
                    Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        txtDestFolder.Text = "";
                    }));
                    MessageBox.Show(App.mn, "File path too long. Please select another folder. Error #32", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Resets _busy and so closes the pause gate.
        /// </summary>
        public void PauseWorker()
        {
            _busy.Reset();
        }

        /// <summary>
        /// Signals _busy again; DoWork also signals it at the start of every run, so a run always
        /// starts unpaused.
        /// </summary>
        public void ResumeWorker()
        {
            _busy.Set();     
    }

        /// <summary>
        /// Deletes every empty folder below startLocation; startLocation itself is never in the
        /// list and so is never removed.
        /// </summary>
        private void processDirectory(string startLocation)
        {
            try
            {
                 // A folder can only appear after its parent, because it is found by listing that
                 // parent. Walking the array from the end therefore handles children before
                 // parents. Example: empty A and A\B come back as [A, A\B]; A\B is deleted first,
                 // which leaves A empty, so A is deleted on the next step.
                 string[] dirs = Directory.GetDirectories(startLocation, "*.*", SearchOption.AllDirectories);
                 for (int counter = dirs.Count(); counter >= 1; counter--)
                 {
                    if (Directory.GetFiles(dirs[counter - 1]).Length == 0 &&
                        Directory.GetDirectories(dirs[counter - 1]).Length == 0)
                    {
                        // With recursive set to false, only a folder that is already empty can be
                        // deleted.
                        Directory.Delete(dirs[counter - 1], false);
                    }
                 }
            }
            catch (Exception E)
            {

            }
         }

        /// <summary>
        /// Marshal.ReleaseComObject decrements the runtime-callable wrapper's reference count.
        /// Setting obj to null clears only this parameter, not the caller's variable, and any
        /// exception from the release is swallowed.
        /// </summary>
        internal void releaseComObject(object obj)
        {
            try
            {
                if (obj != null)
                {
                    Marshal.ReleaseComObject(obj);
                    obj = null;
                }
            }
            catch (Exception ex)
            {
                obj = null;

            }
        }

        /*
         * HasConnection - check if Internet connection is available
         */
        public static bool HasConnection()
        {
            try
            {
                System.Net.Dns.GetHostEntry("www.google.com");
                return true;

            }
            catch
            {
                // Exception - connection not available
                return false;
            }
        }

        /// <summary>
        /// Same probe against a caller-supplied host name; an empty or unknown name simply yields
        /// false.
        /// </summary>
        public bool HasConnection(string s)
        {
            try
            {
                System.Net.Dns.GetHostEntry(s);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Converts one source folder and, recursively, all its subfolders. Each level creates its
        /// own output folder inside the current outputDInfo and returns outputDInfo to the parent
        /// when done.
        /// </summary>
        private void browseAndConvert(DirectoryInfo inputDInfo)
        {
            DirectoryInfo outputDInfoTemp = null;
            try
            {
                // Remembers the output folder this call started in, for the subfolder skip below
                // and for restoring outputDInfo on failure.
                outputDInfoTemp = outputDInfo;
                if (App.conversionInfo.conversionOption == 2)//Data Conversion
                {
                    // CreateSubdirectory succeeds when the folder already exists, so a repeated
                    // run writes into the same result folder. Every level adds the suffix again:
                    // in mode 2, source Docs with subfolder Sub gives
                    // Docs_DataConversion\Sub_DataConversion.
                    outputDInfo = outputDInfo.CreateSubdirectory(inputDInfo.Name + "_DataConversion");
                }
                else if (App.conversionInfo.conversionOption == 1)//Transliteration
                {
                    outputDInfo = outputDInfo.CreateSubdirectory(inputDInfo.Name + "_" + App.conversionInfo.locale.ToUpper() + "_" + App.conversionInfo.TransDirection);
                }
                else if (App.conversionInfo.conversionOption == 3)//Translation
                {
                    outputDInfo = outputDInfo.CreateSubdirectory(inputDInfo.Name + "_" + App.conversionInfo.locale.ToUpper());
                }

                FileInfo[] fi;

                // A subfolder that cannot be listed for lack of rights makes hasDirectories report
                // none, so this folder's files are still handled.
                if (this.hasDirectories(inputDInfo))
                {
                    foreach (DirectoryInfo subDir in inputDInfo.GetDirectories())
                    {
                        // Skips a subfolder that is the output folder this call started in, so a
                        // destination placed directly inside the source is not walked and
                        // converted again.
                        if (subDir.FullName != outputDInfoTemp.FullName)
                        {
                            browseAndConvert(subDir);
                        }
                        // Cancellation is checked after each subfolder. The files of this folder
                        // then reach convertFiles, whose first loop check stops at once.
                        if (backgroundWorker1.CancellationPending)
                        {
                            break;                            
                        }
                    }
                }



                // Every file of the folder is passed on; convertFiles itself decides by App.fType
                // and extension which ones to convert.
                fi = inputDInfo.GetFiles();
                if (fi.Length > 0)
                {
                    convertFiles(fi);

                    // On cancel, steps back up and returns before any originals are copied into the
                    // output folder.
                    if (backgroundWorker1.CancellationPending)
                    {
                        outputDInfo = outputDInfo.Parent;
                        return;
                    }

                    string[] strWord = null;
                    string[] strExcel2007 = null;
                    string[] strExcel97 = null;
                    string[] strPPt2007 = null;
                    string[] strPPt97 = null;
                    string[] strWord2007 = null;
                    string[] strWord97 = null;
                    string[] strPdf = null;
                    string[] strXml = null;
                    string[] strFiles = null;

                    // Builds, for the current App.fType, the list of original files in this folder
                    // to be copied into the output folder.
                    if (App.fType == "text")
                    {
                        strWord = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                                   where files.ToLower().EndsWith(".txt")
                                   select files).ToArray();
                        strFiles = new String[strWord.Length];
                        strWord.CopyTo(strFiles, 0);

                    }
                    else if (App.fType == "odt")
                    {
                        strWord = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                                   where files.ToLower().EndsWith(".odt")
                                   select files).ToArray();
                        strFiles = new String[strWord.Length];
                        strWord.CopyTo(strFiles, 0);
                    }
                    else if (App.fType == "ods")
                    {
                        strWord = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                                   where files.ToLower().EndsWith(".ods")
                                   select files).ToArray();
                        strFiles = new String[strWord.Length];
                        strWord.CopyTo(strFiles, 0);
                    }
                    else if (App.fType == "excel")
                    {
                        // The suffixes do not overlap: ".xls" does not match "x.xlsx", ".htm" does
                        // not match ".html", ".doc" does not match ".docx". No file is listed
                        // twice. The path is lowercased before EndsWith, as convertFiles
                        // lowercases the extension before matching.
                        strExcel2007 = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                                        where files.ToLower().EndsWith(".xlsx")
                                        select files).ToArray();
                        strExcel97 = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                                      where files.ToLower().EndsWith(".xls")
                                      select files).ToArray();
                        strFiles = new String[strExcel2007.Length + strExcel97.Length];
                        strExcel2007.CopyTo(strFiles, 0);
                        strExcel97.CopyTo(strFiles, strExcel2007.Length);
                    }
                    else if (App.fType == "ppt")
                    {
                        strPPt2007 = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                                      where files.ToLower().EndsWith(".pptx")
                                      select files).ToArray();
                        strPPt97 = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                                    where files.ToLower().EndsWith(".ppt")
                                    select files).ToArray();
                        strFiles = new String[strPPt2007.Length + strPPt97.Length];
                        strPPt2007.CopyTo(strFiles, 0);
                        strPPt97.CopyTo(strFiles, strPPt2007.Length);
                    }
                    else if (App.fType == "word")
                    {
                        strWord2007 = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                                       where files.ToLower().EndsWith(".docx")
                                       select files).ToArray();
                        strWord97 = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                                     where files.ToLower().EndsWith(".doc")
                                     select files).ToArray();
                        // For "word" the four lists are joined in the order docx, doc, pdf, rtf;
                        // the offsets add up to the total length, so no slot is left empty.
                        string[] strRtf = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                                           where files.ToLower().EndsWith(".rtf")
                                           select files).ToArray();
                        strPdf = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                                  where files.ToLower().EndsWith(".pdf")
                                  select files).ToArray();
                        strFiles = new String[strWord2007.Length + strWord97.Length + strRtf.Length + strPdf.Length];
                        strWord2007.CopyTo(strFiles, 0);
                        strWord97.CopyTo(strFiles, strWord2007.Length);
                        strPdf.CopyTo(strFiles, strWord2007.Length + strWord97.Length);
                        strRtf.CopyTo(strFiles, strPdf.Length + strWord97.Length + strWord2007.Length);
                    }
                    else if (App.fType == "html")
                    {
                        strWord = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                                   where files.ToLower().EndsWith(".html")
                                   select files).ToArray();
                        string[] stHTMLOldForm = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                                                  where files.ToLower().EndsWith(".htm")
                                                  select files).ToArray();
                        strFiles = new String[strWord.Length + stHTMLOldForm.Length];
                        strWord.CopyTo(strFiles, 0);
                        stHTMLOldForm.CopyTo(strFiles, strWord.Length);
                    }
                    else if (App.fType == "csv")
                    {
                        strWord = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                                   where files.ToLower().EndsWith(".csv")
                                   select files).ToArray();
                        strFiles = new String[strWord.Length];
                        strWord.CopyTo(strFiles, 0);
                    }
                    else if (App.fType == "srt")
                    {
                        strWord = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                                   where files.ToLower().EndsWith(".srt")
                                   select files).ToArray();
                        strFiles = new String[strWord.Length];
                        strWord.CopyTo(strFiles, 0);
                    }                   
                    else if (App.fType == "xliff")
                    {
                        strXml = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                                  where files.ToLower().EndsWith(".xml")
                                  select files).ToArray();
                        strFiles = new String[strXml.Length];
                        strXml.CopyTo(strFiles, 0);
                    }

                    
                    
                    // The null filter guards against empty slots. If App.fType matches no branch,
                    // strFiles stays null, the query throws ArgumentNullException, and the catch
                    // below handles it.
                    var listedFiles = (from c in strFiles where c != null select c).ToArray();

                    foreach (string file in listedFiles)
                    {
                        inputFilePath = file;
                        // The copy keeps the source file name and is placed in the output folder
                        // of the current level.
                        outputFilePath = outputDInfo.FullName + "\\" + Path.GetFileName(file);
                        // A file already present under that name is kept. The overwrite flag only
                        // matters if a file appears between the check and the copy.
                        if (!File.Exists(outputFilePath))
                        {
                            File.Copy(inputFilePath, outputFilePath, true);
                        }
                    }
                }
                // Steps back up so the caller's next subfolder is created beside this one and not
                // inside it.
                outputDInfo = outputDInfo.Parent;
            }
            catch (Exception E)
            {
                // A converter or copy that fails ends this folder: steps back up as above and
                // reports it (on the worker thread, so without an owner window).
                outputDInfo = outputDInfoTemp;
                MessageBox.Show(E.Message + " Error #4", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Reports whether a folder has at least one subfolder. Denied access shows a message and
        /// counts as having none; any other exception is passed to the caller.
        /// </summary>
        private bool hasDirectories(DirectoryInfo dInfo)
        {
            bool hasDir = false;
            try
            {
                if (dInfo.GetDirectories().Length == 0)
                {
                    return false;
                }
                hasDir = true;
            }
            catch (UnauthorizedAccessException E)
            {
                hasDir = false;
                MessageBox.Show(E.Message + " Error #3", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return hasDir;
        }
        /// <summary>
        /// Counts, depth-first, every file the current App.fType would convert, adding to
        /// App.conversionInfo.totalFiles and Filenames. Unlike browseAndConvert it does not skip
        /// the output folder when that lies inside the source.
        /// </summary>
        private void countFiles(DirectoryInfo inputDInfo)
        {
            // Subfolders are counted before the files of this folder; only the total matters, so
            // the order has no effect on it.
            if (this.hasDirectories(inputDInfo))
            {
                foreach (DirectoryInfo subDir in inputDInfo.GetDirectories())
                {
                    countFiles(subDir);
                }
            }

            string[] strWord = null;
            string[] strExcel2007 = null;
            string[] strExcel97 = null;
            string[] strPPt2007 = null;
            string[] strPPt97 = null;
            string[] strWord2007 = null;
            string[] strWord97 = null;
            string[] strPdf = null;
            string[] strXml = null;
            string[] strFiles = null;

            if (App.fType == "text")
            {
                strWord = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                           where files.ToLower().EndsWith(".txt")
                           select files).ToArray();
                strFiles = new String[strWord.Length];
                strWord.CopyTo(strFiles, 0);
            }
            else if (App.fType == "odt")
            {
                strWord = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                           where files.ToLower().EndsWith(".odt")
                           select files).ToArray();
                strFiles = new String[strWord.Length];
                strWord.CopyTo(strFiles, 0);
            }
            else if (App.fType == "ods")
            {
                strWord = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                           where files.ToLower().EndsWith(".ods")
                           select files).ToArray();
                strFiles = new String[strWord.Length];
                strWord.CopyTo(strFiles, 0);
            }
            else if (App.fType == "excel")
            {
                strExcel2007 = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                                where files.ToLower().EndsWith(".xlsx")
                                select files).ToArray();
                strExcel97 = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                              where files.ToLower().EndsWith(".xls")
                              select files).ToArray();

                strFiles = new String[strExcel2007.Length + strExcel97.Length];
                strExcel2007.CopyTo(strFiles, 0);
                strExcel97.CopyTo(strFiles, strExcel2007.Length);

            }
            else if (App.fType == "ppt")
            {
                strPPt2007 = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                              where files.ToLower().EndsWith(".pptx")
                              select files).ToArray();
                strPPt97 = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                            where files.ToLower().EndsWith(".ppt")
                            select files).ToArray();

                strFiles = new String[strPPt2007.Length + strPPt97.Length];
                strPPt2007.CopyTo(strFiles, 0);
                strPPt97.CopyTo(strFiles, strPPt2007.Length);
            }
            else if (App.fType == "word")
            {
                strWord2007 = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                               where files.ToLower().EndsWith(".docx")
                               select files).ToArray();
                strWord97 = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                             where files.ToLower().EndsWith(".doc")
                             select files).ToArray();
                string[] strRtf = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                                   where files.ToLower().EndsWith(".rtf")
                                   select files).ToArray();
                strPdf = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                          where files.ToLower().EndsWith(".pdf")
                          select files).ToArray();
                // Same four-way join as in browseAndConvert: docx, doc, pdf, then rtf.
                strFiles = new String[strWord2007.Length + strWord97.Length + strRtf.Length + strPdf.Length];
                strWord2007.CopyTo(strFiles, 0);
                strWord97.CopyTo(strFiles, strWord2007.Length);
                strPdf.CopyTo(strFiles, strWord2007.Length + strWord97.Length);
                strRtf.CopyTo(strFiles, strWord2007.Length + strWord97.Length + strPdf.Length);
            }
            else if (App.fType == "html")
            {
                strWord = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                           where files.ToLower().EndsWith(".html")
                           select files).ToArray();
                string[] stHTMLOldForm = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                                          where files.ToLower().EndsWith(".htm")
                                          select files).ToArray();
                strFiles = new String[strWord.Length + stHTMLOldForm.Length];
                strWord.CopyTo(strFiles, 0);
                stHTMLOldForm.CopyTo(strFiles, strWord.Length);
            }
            else if (App.fType == "csv")
            {
                strWord = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                           where files.ToLower().EndsWith(".csv")
                           select files).ToArray();
                strFiles = new String[strWord.Length];
                strWord.CopyTo(strFiles, 0);
            }
            else if (App.fType == "srt")
            {
                strWord = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                           where files.ToLower().EndsWith(".srt")
                           select files).ToArray();
                strFiles = new String[strWord.Length];
                strWord.CopyTo(strFiles, 0);
            }
            else if (App.fType == "xliff")
            {
                strXml = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                          where files.ToLower().EndsWith(".xml")
                          select files).ToArray();
                string[] strXlf = (from files in Directory.GetFiles(inputDInfo.FullName.ToString())
                                   where files.ToLower().EndsWith(".xlf")
                                   select files).ToArray();

                // XLIFF counts both .xml and .xlf files, the same two extensions convertFiles
                // accepts for that type.
                strFiles = strXml.Concat(strXlf).ToArray();

            }
            var listedFiles = (from c in strFiles where c != null select c).ToArray();

            foreach (string file in listedFiles)
            {

                // Names starting with "$" or "~" are not counted, the same rule convertFiles uses
                // to skip them, so the total matches the files handed to a converter.
                if (!Path.GetFileName(file).StartsWith("$") && !Path.GetFileName(file).StartsWith("~"))
                {
                    App.conversionInfo.totalFiles++;
                    Filenames.Add(file);
                }
            }
        }

        /// <summary>
        /// Converts each file of one folder whose extension fits App.fType, writing to a file of
        /// the same name in the current outputDInfo folder. Files that fit no branch are passed
        /// over without being counted or converted.
        /// </summary>
        private void convertFiles(FileInfo[] files)
        {
            try
            {
                foreach (FileInfo f in files)
                {
                    // This page's worker is checked before each file, so a cancel request stops
                    // the folder between files, never in the middle of one.
                    if (backgroundWorker1.CancellationPending)
                    {
                        break;
                    }

                    inputFilePath = f.FullName;
                    outputFilePath = outputDInfo.FullName + "\\" + f.Name;
                    string strFname = f.Name;
                    // App.OutputDir is refreshed for every file, so it always names the output
                    // folder of the file being converted.
                    App.OutputDir = outputDInfo.FullName;
                    strFileExtension = Path.GetExtension(inputFilePath);

                    // Names starting with "$" or "~" are skipped without any output, matching what
                    // countFiles leaves out of the total.
                    if (!f.Name.StartsWith("$") && !f.Name.StartsWith("~"))
                    {
                        // Lowercasing lets ".DOCX" or ".Txt" match the lowercase extensions in the
                        // branches below.
                        strFileExtension = strFileExtension.ToLower();
                        String startDate = DateTime.Now.ToString("hh:mm:ss:fff");
                        if (App.fType == "text" && strFileExtension == ".txt")
                        {
                            App.versionInfo = "NA";
                            // The status line advances before the converter is created, so a
                            // cancellation seen right after still leaves that file counted on
                            // screen.
                            ShowCurrentStatus();
                            TextConvert objText = new TextConvert();
                            // This check reads the Progress page's worker, while the loop head
                            // reads this page's worker. Returning here leaves the method at once,
                            // so the rest of the folder is not converted.
                            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                            {
                                return;
                            }
                            objText.convertFile(inputFilePath, outputFilePath);
                            fcnt = fcnt + 1;
                        }
                        else if (App.fType == "odt" && strFileExtension == ".odt")
                        {
                            App.versionInfo = "NA";
                            ShowCurrentStatus();
                            OpenOfficeFileConvert objOdt = new OpenOfficeFileConvert();
                            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                            {
                                return;
                            }
                            objOdt.parse(inputFilePath, outputFilePath);
                            fcnt = fcnt + 1;
                        }
                        else if (App.fType == "ods" && strFileExtension == ".ods")
                        {
                            App.versionInfo = "NA";
                            ShowCurrentStatus();
                            OpenOfficeFileConvert objEncode = new OpenOfficeFileConvert();
                            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                            {
                                return;
                            }
                            objEncode.parse(inputFilePath, outputFilePath);
                            fcnt = fcnt + 1;

                        }
                        else if ((App.fType == "ppt" && strFileExtension == ".ppt") || (App.fType == "ppt" && strFileExtension == ".pptx"))
                        {
                            // The version label given to the progress display depends only on the
                            // extension: .ppt gives the 97-2003 label, and everything else in this
                            // branch (.pptx) gives the 2007-2013 label.
                            if (strFileExtension == ".ppt")
                            {
                                App.versionInfo = "PowerPoint 97-2003";
                            }
                            else
                            {
                                App.versionInfo = "PowerPoint 2007-2013";
                            }
                            ShowCurrentStatus();
                            PptxFileConverter objPpt = new PptxFileConverter();
                            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                            {
                                return;
                            }
                            objPpt.ConvertFile(inputFilePath, outputFilePath);
                            fcnt = fcnt + 1;
                        }
                        else if ((App.fType == "excel" && strFileExtension == ".xls") || (App.fType == "excel" && strFileExtension == ".xlsx"))
                        {
                            // Same extension-based labelling for spreadsheets: .xls gives the
                            // 97-2003 label and .xlsx the 2007-2013 label.
                            if (strFileExtension == ".xls")
                            {
                                App.versionInfo = "Excel 97-2003";
                            }
                            else
                            {
                                App.versionInfo = "Excel 2007-2013";
                            }
                            ShowCurrentStatus();
                            ExcelConvert objCnv = new ExcelConvert();
                            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                            {
                                return;
                            }
                            objCnv.convertFile(inputFilePath, outputFilePath);
                            fcnt = fcnt + 1;
                        }
                        else if ((App.fType == "word" && strFileExtension == ".doc") ||
                            (App.fType == "word" && strFileExtension == ".rtf") ||
                            (App.fType == "word" && strFileExtension == ".docx") ||
                            (App.fType == "word" && strFileExtension == ".pdf"))
                        {
                            // Word inputs are labelled by extension: .doc is 97-2003, .docx and
                            // .pdf both get "Word 2007-2013", and .rtf gets "RTF".
                            if (strFileExtension == ".doc")
                            {
                                App.versionInfo = "Word 97-2003";
                            }
                            else if (strFileExtension == ".docx")
                            {
                                App.versionInfo = "Word 2007-2013";
                            }
                            else if (strFileExtension == ".pdf")
                            {
                                App.versionInfo = "Word 2007-2013";
                            }
                            else
                            {
                                App.versionInfo = "RTF";
                            }
                            ShowCurrentStatus();
                            WordConvert objWrd = new WordConvert();
                            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                            {
                                return;
                            }
                            objWrd.convertFile(inputFilePath, outputFilePath);
                            fcnt = fcnt + 1;
                        }
                        else if ((App.fType == "html" && strFileExtension == ".html") || (App.fType == "html" && strFileExtension == ".htm"))
                        {
                            App.versionInfo = "NA";
                            ShowCurrentStatus();
                            HTMLCon objEncode = new HTMLCon();
                            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                            {
                                return;
                            }
                            objEncode.convertFile(inputFilePath, outputFilePath);
                            fcnt = fcnt + 1;
                        }
                        else if (App.fType == "csv" && strFileExtension == ".csv")
                        {
                            App.versionInfo = "NA";
                            ShowCurrentStatus();
                            CSVConvert objEncode = new CSVConvert();
                            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                            {
                                return;
                            }
                            objEncode.convertFile(inputFilePath, outputFilePath);
                            fcnt = fcnt + 1;
                        }
                        else if (App.fType == "srt" && strFileExtension == ".srt")
                        {
                            App.versionInfo = "NA";
                            ShowCurrentStatus();
                            SrtConvert objEncode = new SrtConvert();
                            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                            {
                                return;
                            }
                            objEncode.convertFile(inputFilePath, outputFilePath);
                            fcnt = fcnt + 1;
                        }

                        
                        else if ((App.fType == "xliff" && strFileExtension == ".xml") || (App.fType == "xliff" && strFileExtension == ".xlf"))
                        {
                            App.versionInfo = "NA";
                            ShowCurrentStatus();
                            XliffConvert objEncode = new XliffConvert();
                            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                            {
                                return;
                            }
                            objEncode.convertFile(inputFilePath, outputFilePath);
                            fcnt = fcnt + 1;
                        }
                        String endDate = DateTime.Now.ToString("hh:mm:ss:fff");
                    }
                }

            }
            catch (System.Net.WebException)
            {
                MessageBox.Show("Error in operation.  Error #4", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Shows "Processing file n out of m" on the progress page; with totalFiles 10, the third
        /// call shows "Processing file 3 out of 10". Once App.status is exactly "Conversion
        /// cancelled", neither the counter nor the label changes.
        /// </summary>
        private void ShowCurrentStatus()
        {

            if (App.status != "Conversion cancelled")
            {
                current_file_cnt = current_file_cnt + 1;
                App.ObjPageObjects.ObjProgress.lblProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    App.ObjPageObjects.ObjProgress.lblProgress.Content = "Processing file " + current_file_cnt + " out of " + App.conversionInfo.totalFiles;
                }));
            }
        }   


        /// <summary>
        /// Handles the page's Loaded event.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

        }


        /// <summary>
        /// Fills the combo boxes for the current mode, shows the icon for App.fType, and creates a
        /// new Progress page owned by App.mn. That page replaces any earlier one in
        /// App.ObjPageObjects and is the one DoWork and convertFiles update.
        /// </summary>
        public void OnLoad()
        {
            LoadCombo();
            SetFileImage();

            App.ObjPageObjects.ObjProgress = new Progress(App.mn);
        }


        /// <summary>
        /// Loads the icon for App.fType from the assembly's embedded resources with a relative pack
        /// URI. An fType outside these branches leaves the previous image in place.
        /// </summary>
        public void SetFileImage()
        {
            BitmapImage imgBmp;
            if (App.fType == "text")
            {
                imgBmp = new BitmapImage(new Uri("/CalroNex;component/Images/Notepad-icon.png", UriKind.Relative));
                image1.Source = imgBmp;
            }
            else if (App.fType == "excel")
            {
                imgBmp = new BitmapImage(new Uri("/CalroNex;component/Images/Excel-icon.png", UriKind.Relative));
                image1.Source = imgBmp;
            }

            else if (App.fType == "word")
            {
                imgBmp = new BitmapImage(new Uri("/CalroNex;component/Images/Word-icon.png", UriKind.Relative));
                image1.Source = imgBmp;
            }
            else if (App.fType == "ppt")
            {
                imgBmp = new BitmapImage(new Uri("/CalroNex;component/Images/PowerPoint-icon.png", UriKind.Relative));
                image1.Source = imgBmp;
            }
            else if (App.fType == "csv")
            {
                imgBmp = new BitmapImage(new Uri("/CalroNex;component/Images/Office-excel-csv-icon.png", UriKind.Relative));
                image1.Source = imgBmp;
            }

            else if (App.fType == "html")
            {
                imgBmp = new BitmapImage(new Uri("/CalroNex;component/Images/HTML-icon.png", UriKind.Relative));
                image1.Source = imgBmp;
            }

            else if (App.fType == "odt")
            {
                imgBmp = new BitmapImage(new Uri("/CalroNex;component/Images/odt_icon.png", UriKind.Relative));
                image1.Source = imgBmp;
            }
            else if (App.fType == "ods")
            {
                imgBmp = new BitmapImage(new Uri("/CalroNex;component/Images/ods_icon.png", UriKind.Relative));
                image1.Source = imgBmp;
            }
            else if (App.fType == "xliff")
            {
                imgBmp = new BitmapImage(new Uri("/CalroNex;component/Images/XLIFF.png", UriKind.Relative));
                image1.Source = imgBmp;
            }

            else if (App.fType == "srt")
            {
                imgBmp = new BitmapImage(new Uri("/CalroNex;component/Images/SRT.png", UriKind.Relative));
                image1.Source = imgBmp;
            }
        }

        /// <summary>
        /// Checks the inputs in order, focusing the first missing one: source box, destination box,
        /// identical folders, font or direction, then language. It then copies the selections into
        /// App.conversionInfo and starts the worker.
        /// </summary>
        private void btnConvert_Click(object sender, RoutedEventArgs e)
        {
            if(txtSourceFolder.Text == "")
            {
                MessageBox.Show(App.mn, "Please select input folder. [Error #34]", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Information);
                btnBrowseSource.Focus();
                return;
            }
            else if (txtDestFolder.Text == "")
            {
                MessageBox.Show(App.mn, "Please select output folder. [Error #35]", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Information);
                txtDestFolder.Focus();
                return;
            }
            else if (txtSourceFolder.Text == txtDestFolder.Text)
            {
                MessageBox.Show(App.mn, "Source and destination folder cannot be same.[Error #36]", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Information);
                txtDestFolder.Focus();
                return;
            }

            // Translation hides the second combo box, so only modes 1 and 2 need it. In mode 1 it
            // always holds "Forward" or "Reverse" after LoadCombo.
            if (cmbFontOrDirection.Text == string.Empty && App.conversionInfo.conversionOption != 3)
            {
                MessageBox.Show(App.mn, "Please select Source Font.", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Information);
                cmbFontOrDirection.Focus();
                return;
            }
            else if (cmbLang.Text == string.Empty)
            {
                MessageBox.Show(App.mn, "Please select Language.", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Information);
                cmbLang.Focus();
                return;
            }


            // Built from the stored paths rather than the text boxes.
            inputDInfo = new DirectoryInfo(inputFolderPath);
            outputDInfo = new DirectoryInfo(outputFolderPath);
            if (App.conversionInfo.conversionOption == 1)//Transliteration
            {
                // A language missing from scripts makes TryGetValue store null in the target
                // field.
                scripts.TryGetValue(cmbLang.SelectedValue.ToString(), out App.conversionInfo.locale);
                App.conversionInfo.TransDirection = cmbFontOrDirection.SelectedValue.ToString();
            }
            else if (App.conversionInfo.conversionOption == 2)//Data Conversion
            {
                scripts.TryGetValue(cmbLang.SelectedValue.ToString(), out App.conversionInfo.strScriptCode);
                // The blank first font entry is never a key, but the check above has already
                // required a non-empty choice.
                fontScripts.TryGetValue(cmbFontOrDirection.SelectedValue.ToString(), out App.conversionInfo.strFontType);
            }
            else if (App.conversionInfo.conversionOption == 3)//Translation
            {
                scripts.TryGetValue(cmbLang.SelectedValue.ToString(), out App.conversionInfo.locale);
            }
            // A click while a run is active does nothing, so only one conversion runs at a time on
            // this worker.
            if (!backgroundWorker1.IsBusy)
                backgroundWorker1.RunWorkerAsync();
        }

        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the home page and clears App.fType. The shared page instance is then
            // reset to data-conversion mode; checking its radio button runs the Checked handler,
            // which reloads the lists when the button was not already checked.
            App.mn.frmNavigation.Content = App.ObjPageObjects.ObjHome;
            App.fType = "";
            App.ObjPageObjects.ObjFileConversion.radioDataConversion.IsEnabled  = true ;
            App.ObjPageObjects.ObjFileConversion.radioDataConversion.IsChecked  = true;

            App.ObjPageObjects.ObjFileConversion.radioTransliteration.IsChecked = false;
            App.ObjPageObjects.ObjFileConversion.radioTranslation.IsChecked = false;
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // Opens the guide PDF from the program's startup folder with the shell's default
                // viewer. Any failure, such as a missing file or no associated program, shows one
                // generic message.
                Process.Start(WF.Application.StartupPath + @"\GIST Data Converter-User Guide.pdf");
            }
            catch (Exception)
            {
                MessageBox.Show("File does not exist");
            }
        }

        /// <summary>
        /// Updates labels and options when translation option is selected
        /// </summary>
        private void radioTranslation_Checked(object sender, RoutedEventArgs e)
        {
            lblLang.Content = "Language/Locale:";
            // The second label is hidden because translation needs no font or direction, and
            // btnConvert_Click skips that check in mode 3.
            lblFontOrDirection.Visibility = Visibility.Hidden;
            btnConvert.Content = "Translate";
            // Mode 3 makes LoadCombo fill cmbLang from the translation locale list and leave the
            // second combo box empty.
            App.conversionInfo.conversionOption = 3;
            LoadCombo();
        }
    
    #region contribution

        private void radioContribution_Checked(object sender, RoutedEventArgs e)
        {
            // Selecting this option only navigates the main frame to the login page; the
            // conversion mode stays unchanged.
            App.mn.frmNavigation.Content = App.ObjPageObjects.objlogin;
        }
        #endregion
    }
}
