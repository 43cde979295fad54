/*
 * Routes each conversion button on the home page to one of two shared page objects in
 * App.ObjPageObjects: a file conversion page or a SQL conversion page. Each handler shows that
 * page in the main window's navigation frame, stores the chosen source type as a string in
 * App.fType, and calls the page's OnLoad last. The file handlers also set App.noOfRecords to zero,
 * while the SQL handlers leave it unchanged. The Word, Excel and PowerPoint handlers first show a
 * one-time version warning and check the registry for the application's ProgID before they
 * navigate.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace CalroNex
{
    /// <summary>
    /// Interaction logic for Home.xaml
    /// </summary>
    public partial class Home : Page
    {
        public Home()
        {
            InitializeComponent();
        }      
        
        private void btnWord_Click(object sender, RoutedEventArgs e)
        {
            // MainWindow.startCounter is static and shared by the Word, Excel and PowerPoint
            // handlers. The warning therefore appears only on the first click of any of the three
            // in a session, when the counter is 0, not once per button.
            if (MainWindow.startCounter == 0)
            {
                MessageBox.Show(App.mn, "This tool only works with MS Office versions 2013 and above. Lower versions might not generate the correct output. This message will not be shown the next time.", "Warning",MessageBoxButton.OK,MessageBoxImage.Warning);
            }
            // The counter goes up whether or not the application is found, so a failed check still
            // stops the warning from showing next time.
            MainWindow.startCounter++;
            // Opening the ProgID key under HKEY_CLASSES_ROOT returns null when the key is not
            // registered. When a key is returned, the using block disposes its handle.
            using (RegistryKey ProgramIDCheck = Registry.ClassesRoot.OpenSubKey("Word.Application"))
            {
                if (ProgramIDCheck == null)
                {
                    MessageBox.Show(App.mn, "Microsoft Word is not installed. Please install Microsoft Word to use this tool for conversion of word documents.", "Error",MessageBoxButton.OK,MessageBoxImage.Error);
                }
                else
                {
                    // The same page instance from App.ObjPageObjects is shown on every visit, so
                    // values left on it by an earlier visit persist unless OnLoad resets them.
                    App.mn.frmNavigation.Content = App.ObjPageObjects.ObjFileConversion;
                    // The string "word" is what tells this path apart from the other file types
                    // that share the page.
                    App.fType = "word";
                    App.noOfRecords = 0;
                    // OnLoad is called after fType and noOfRecords are assigned, so it sees the
                    // values for this selection.
                    App.ObjPageObjects.ObjFileConversion.OnLoad();
                }
                System.Threading.Thread.Sleep(100);
            }
        }

        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow.startCounter == 0)
            {
                MessageBox.Show(App.mn, "This tool only works with MS Office versions 2013 and above. Lower versions might not generate the correct output. This message will not be shown the next time.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            MainWindow.startCounter++;
            // This is the same registry test as in the Word handler, using the Excel ProgID.
            using (RegistryKey ProgramIDCheck = Registry.ClassesRoot.OpenSubKey("Excel.Application"))
            {
                if (ProgramIDCheck == null)
                {
                    MessageBox.Show(App.mn, "Microsoft Excel is not installed. Please install Microsoft Excel to use this tool for conversion of excelsheets.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                else
                {
                    App.mn.frmNavigation.Content = App.ObjPageObjects.ObjFileConversion;
                    App.fType = "excel";
                    App.noOfRecords = 0;
                    App.ObjPageObjects.ObjFileConversion.OnLoad();
                }
            }
        }

        private void btnPpt_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow.startCounter == 0)
            {
                MessageBox.Show(App.mn, "This tool only works with MS Office versions 2013 and above. Lower versions might not generate the correct output. This message will not be shown the next time.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            MainWindow.startCounter++;
            // This is the same registry test again, using the PowerPoint ProgID.
            using (RegistryKey ProgramIDCheck = Registry.ClassesRoot.OpenSubKey("PowerPoint.Application"))
            {
                if (ProgramIDCheck == null)
                {
                    MessageBox.Show(App.mn, "Microsoft PowerPoint is not installed. Please install Microsoft PowerPoint to use this tool for conversion of PowerPoint slides.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                else
                {
                    App.mn.frmNavigation.Content = App.ObjPageObjects.ObjFileConversion;
                    App.fType = "ppt";
                    App.noOfRecords = 0;
                    App.ObjPageObjects.ObjFileConversion.OnLoad();
                }
            }
        }

        /// <summary>
        /// Types with no installed-application dependency, such as text, skip both the version
        /// warning and the registry check and navigate directly.
        /// </summary>
        private void btnText_Click(object sender, RoutedEventArgs e)
        {
            App.mn.frmNavigation.Content = App.ObjPageObjects.ObjFileConversion;
            App.fType = "text";
            App.noOfRecords = 0;
            App.ObjPageObjects.ObjFileConversion.OnLoad();
        }        

        private void btnMsSql_Click(object sender, RoutedEventArgs e)
        {
            // SQL source types use the separate SQL conversion page and do not reset
            // App.noOfRecords.
            App.mn.frmNavigation.Content = App.ObjPageObjects.ObjSQLConversion;
            App.fType = "mssql";
            App.ObjPageObjects.ObjSQLConversion.OnLoad();
        }

        private void btnHTML_Click(object sender, RoutedEventArgs e)
        {
            App.mn.frmNavigation.Content = App.ObjPageObjects.ObjFileConversion;
            App.fType = "html";
            App.noOfRecords = 0;
            App.ObjPageObjects.ObjFileConversion.OnLoad();
        }

        private void btnCSV_Click(object sender, RoutedEventArgs e)
        {
            App.mn.frmNavigation.Content = App.ObjPageObjects.ObjFileConversion;
            App.fType = "csv";
            App.noOfRecords = 0;
            // For CSV, the data conversion option is disabled and transliteration is preselected
            // on the shared file page before OnLoad runs, so data conversion cannot be chosen for
            // this type.
            App.ObjPageObjects.ObjFileConversion.radioDataConversion.IsEnabled = false;
            App.ObjPageObjects.ObjFileConversion.radioTransliteration.IsChecked = true;
            App.ObjPageObjects.ObjFileConversion.OnLoad();
        }

        private void btnMySql_Click(object sender, RoutedEventArgs e)
        {
            App.mn.frmNavigation.Content = App.ObjPageObjects.ObjSQLConversion;
            App.fType = "mysql";
            App.ObjPageObjects.ObjSQLConversion.OnLoad();
        }

        private void btnOracle_Click(object sender, RoutedEventArgs e)
        {
            App.mn.frmNavigation.Content = App.ObjPageObjects.ObjSQLConversion;
            App.fType = "oracle";
            App.ObjPageObjects.ObjSQLConversion.OnLoad();
        }

        private void btnDB2_Click(object sender, RoutedEventArgs e)
        {
            App.mn.frmNavigation.Content = App.ObjPageObjects.ObjSQLConversion;
            App.fType = "db2";
            App.ObjPageObjects.ObjSQLConversion.OnLoad();
        }

        private void btnOds_Click_1(object sender, RoutedEventArgs e)
        {
            App.mn.frmNavigation.Content = App.ObjPageObjects.ObjFileConversion;
            App.fType = "ods";
            App.noOfRecords = 0;
            App.ObjPageObjects.ObjFileConversion.OnLoad();
        }

        private void btnOdt_Click_1(object sender, RoutedEventArgs e)
        {
            App.mn.frmNavigation.Content = App.ObjPageObjects.ObjFileConversion;
            App.fType = "odt";
            App.noOfRecords = 0;
            App.ObjPageObjects.ObjFileConversion.OnLoad();
        }

        private void btnXML_Click(object sender, RoutedEventArgs e)
        {
            App.mn.frmNavigation.Content = App.ObjPageObjects.ObjFileConversion;
            // The XML button sets the type string to "xliff", not "xml".
            App.fType = "xliff";
            App.noOfRecords = 0;
            App.ObjPageObjects.ObjFileConversion.OnLoad();
        }

        private void btnSRT_Click(object sender, RoutedEventArgs e)
        {
            App.mn.frmNavigation.Content = App.ObjPageObjects.ObjFileConversion;
            // This follows the same sequence as the other file types; only the type string
            // differs.
            App.fType = "srt";
            App.noOfRecords = 0;
            App.ObjPageObjects.ObjFileConversion.OnLoad();
        }
        
        
    }
}
