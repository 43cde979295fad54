/*
 * Connects to an MSSQL, MySQL or Oracle server and lets the user pick a database and table, a
 * language or script, and a font or transliteration direction, and then records those choices in
 * App.conversionInfo before moving on to column selection. A Connect click checks the inputs and
 * starts backgroundWorker1. The worker marshals LoadDB onto the dispatcher, where the engine's
 * loader fills the combos. Selecting index 0 in the database combo raises
 * cmbDatabase_SelectionChanged, which loads that database's tables. btnNext_Click uses the
 * converter that Page_Loaded created for App.fType, and getPrimaryKey fills
 * App.conversionInfo.PrimaryKeyColumns from the chosen table or the new one.
 */
using MySql.Data.MySqlClient;
using Oracle.DataAccess.Client;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;

namespace CalroNex
{
    public partial class SQLConversion : Page
    {
        /// <summary>
        /// Maps each font name of the currently selected source script to its second XML attribute
        /// value. LoadFonts rebuilds it on every language change, and btnNext_Click stores the
        /// mapped value as strFontType.
        /// </summary>
        SortedDictionary<string, string> fontScripts = new SortedDictionary<string, string>();
        /// <summary>
        /// Maps the display text in cmbLang to the code that btnNext_Click stores as the locale or
        /// script code. FileConversion.LoadCombo fills it for the current mode.
        /// </summary>
        SortedDictionary<string, string> scripts = new SortedDictionary<string, string>();
        /// <summary>
        /// Stays 0 while InitializeComponent runs and becomes 1 afterwards.
        /// radioDataConversion_Checked uses it to ignore a Checked event raised while the XAML is
        /// still being built.
        /// </summary>
        private int loaded;
        /// <summary>
        /// Static, so every instance shares it. It is only scratch output for TryGetValue and holds
        /// whatever the last lookup wrote, which is null when the key was not found.
        /// </summary>
        public static string strScriptName;
        /// <summary>
        /// Set by the engine loader inside LoadDB and read in backgroundWorker1_RunWorkerCompleted
        /// to decide how the controls are re-enabled.
        /// </summary>
        bool bProceed;
        public BackgroundWorker backgroundWorker1 = new BackgroundWorker();
        /// <summary>
        /// Page_Loaded creates only the converter that matches App.fType; the other two stay null.
        /// btnNext_Click calls the matching one, so it depends on Page_Loaded having run for the
        /// current engine.
        /// </summary>
        MSSQLTableConverter MSSQLTableConverter;
        MySQLTableConverter MySQLTableConverter;
        OracleTableConverter OracleTableConverter;

        public SQLConversion()
        {
            this.InitializeComponent();
            loaded = 1;
            // The handlers are subscribed once here and the same worker is reused for every
            // Connect click.
            backgroundWorker1.DoWork += new DoWorkEventHandler(backgroundWorker1_DoWork);
            backgroundWorker1.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker1_RunWorkerCompleted);
        }

        /// <summary>
        /// The worker was started from the UI thread, so this handler runs there and may touch the
        /// controls directly. bProceed is already final at this point, because LoadDB's Invoke is
        /// synchronous and returns only after the loader has finished.
        /// </summary>
        void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On success the table combo is left as it is: the loader has already enabled it for
            // Oracle, and for the other engines LoadTables or LoadMySqlTables enables it when the
            // database selection changes.
            if (bProceed)
            {
                btnNext.IsEnabled = true;
                cmbDatabase.IsEnabled = true;
                if (App.fType == "oracle")
                {
                    lblDBDetails.Content = "Select Table";
                }
                else
                {
                    lblDBDetails.Content = "Select Database and Table";
                }
            }
            else
            {
                // After a failure every control is re-enabled so the user can correct the server
                // or credentials and connect again.
                btnNext.IsEnabled = true;
                cmbDatabase.IsEnabled = true;
                cmbTable.IsEnabled = true;
                lblDBDetails.Content = "";
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // && binds tighter than ||, so this check fires when no table is chosen on any engine,
            // or when no database is chosen on an engine other than Oracle.
            if (App.fType != "oracle" && cmbDatabase.SelectedIndex < 0 || cmbTable.SelectedIndex < 0)
            {
                MessageBox.Show("Please connect to Database Engine and then select database and table.", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            else if (App.fType == "oracle" && cmbTable.SelectedIndex < 0)
            {
                MessageBox.Show("Please connect to Database Engine and then select table.", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Navigation to the column selection page happens before the remaining fields are
            // filled in below, so that page's own code must not depend on the values set after
            // this line.
            App.conversionInfo.TableName = cmbTable.SelectedValue.ToString();
            App.mn.frmNavigation.Content = App.ObjPageObjects.ObjColumnSelection;
            if (App.conversionInfo.conversionOption == 1)
            {
                App.conversionInfo.TransDirection = cmbFontOrDirection.SelectedValue.ToString();
                // In transliteration mode the locale is whatever the selected language maps to in
                // scripts, and it is null when the text has no entry.
                scripts.TryGetValue(cmbLang.SelectedValue.ToString(), out strScriptName);
                App.conversionInfo.locale = strScriptName;
            }
            else if (App.conversionInfo.conversionOption == 3)
            {
                scripts.TryGetValue(cmbLang.SelectedValue.ToString(), out strScriptName);
                App.conversionInfo.locale = strScriptName;
            }
            else
            {
                // In data conversion mode the script code and the font value both go through the
                // shared strScriptName. The second TryGetValue overwrites the first result, so the
                // script code has to be copied out before it runs.
                scripts.TryGetValue(cmbLang.SelectedValue.ToString(), out strScriptName);
                App.conversionInfo.strScriptCode = strScriptName;
                fontScripts.TryGetValue(cmbFontOrDirection.SelectedValue.ToString(), out strScriptName);
                App.conversionInfo.strFontType = strScriptName;
            }


            // Works out the target table from the setting. For example, with table Orders, setting
            // 3 gives Unicode_Orders. Tables whose names begin with Unicode_ are hidden from the
            // MSSQL and MySQL table lists.
            if (App.conversionInfo.setting == 3)//if create new table
            {
                App.conversionInfo.NewTableName = "Unicode_" + App.conversionInfo.TableName;
            }
            else if (App.conversionInfo.setting == 2)//if create column
            {
                if (App.conversionInfo.conversionOption == 2)
                    App.conversionInfo.NewTableName = "Unicode_" + App.conversionInfo.TableName;
                else
                {
                    if (App.conversionInfo.TransDirection == "Forward")
                    {
                        // A forward transliteration adds a column to a table named after the
                        // selected language item. For example, with an item shown as Lang and
                        // table Orders, the name is Lang_Orders.
                        App.conversionInfo.NewTableName = cmbLang.SelectedItem.ToString() + "_" + App.conversionInfo.TableName;
                    }
                    else
                    {
                        App.conversionInfo.NewTableName = "Rev_" + App.conversionInfo.TableName;
                    }
                }
            }
            else if (App.conversionInfo.setting == 1)//if overwrite 
            {
                // When overwriting, the target is the source table itself, which exists by
                // definition, so no query is made.
                App.conversionInfo.NewTableName = App.conversionInfo.TableName;
                App.conversionInfo.IsTableExists = true;
                if (App.fType == "mssql")
                {
                    MessageBox.Show("Following data types are available for translation:\n\n1. varchar\n2. nvarchar\n3. text\n4. ntext\n5. char", "Allowed Data Types", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else if (App.fType == "mysql")
                {
                    MessageBox.Show("Following data types are available for translation:\n\n1. varchar\n2. char\n3. text\n", "Allowed Data Types", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else if (App.fType == "oracle")
                {
                    MessageBox.Show("Following data types are available for translation:\n\n1. varchar\n2. varchar2\n3. char\n4. nchar\n5. nvarchar2", "Allowed Data Types", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            // For settings 2 and 3 the engine's converter decides IsTableExists. That converter
            // field is null unless Page_Loaded created it for the same App.fType.
            if (App.conversionInfo.setting == 3 || App.conversionInfo.setting == 2)
            {
                if (App.fType == "mssql")
                {
                    MessageBox.Show("Following data types are available for translation:\n\n1. varchar\n2. nvarchar\n3. text\n4. ntext\n5. char", "Allowed Data Types", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    App.conversionInfo.IsTableExists = MSSQLTableConverter.IsTableExists();
                }
                else if (App.fType == "mysql")
                {
                    MessageBox.Show("Following data types are available for translation:\n\n1. varchar\n2. char\n3. text\n", "Allowed Data Types", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    App.conversionInfo.IsTableExists = MySQLTableConverter.IsTableExistsMySql();
                }
                else if (App.fType == "oracle")
                {
                    MessageBox.Show("Following data types are available for translation:\n\n1. varchar\n2. varchar2\n3. char\n4. nchar\n5. nvarchar2", "Allowed Data Types", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    App.conversionInfo.IsTableExists = OracleTableConverter.IsTableExistsOracle();
                }
            }
            // An existing target for setting 3 lets the user choose: Yes adds a column to the
            // existing table, and No creates the table again with boolDropTable set.
            if (App.conversionInfo.setting == 3 && App.conversionInfo.IsTableExists)
            {
                if (MessageBox.Show("The Table: " + App.conversionInfo.NewTableName + " already exists. Click Yes to add column to Existing Table. \nClick No to create new table.", "Confirmation", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    App.conversionInfo.boolCreateNewTable = false;
                    return;
                }
                else
                {
                    App.conversionInfo.boolCreateNewTable = true;
                    App.conversionInfo.boolDropTable = true;
                    return;
                }
            }
            else
            {
                // Every other case asks for creation without dropping, including the overwrite
                // setting and settings whose target was not found.
                App.conversionInfo.boolCreateNewTable = true;
                App.conversionInfo.boolDropTable = false;
            }
        }

        private void radioTransliteration_Checked(object sender, RoutedEventArgs e)
        {
            lblLang.Content = "Language/Locale:";
            lblFontOrDirection.Content = "Direction:";
            // Option 1 is transliteration; btnNext_Click reads this value to pick which fields to
            // fill.
            App.conversionInfo.conversionOption = 1;
            LoadCombo();
        }

        private void radioDataConversion_Checked(object sender, RoutedEventArgs e)
        {
            // Guards against the Checked event that fires during InitializeComponent when the XAML
            // marks this button checked, because loaded is still 0 then.
            if (loaded == 1)
            {
                lblLang.Content = "Source Language:";
                lblFontOrDirection.Content = "Source Font:";
                // Option 2 is data conversion. LoadCombo refills the language list for this mode,
                // and cmbLang_SelectionChanged then loads the fonts.
                App.conversionInfo.conversionOption = 2;
                LoadCombo();
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Creates only the converter for the current engine. Any exception while constructing
            // it is reported as a missing client, and the user is sent back to the home page.
            try
            {
                if (App.fType == "mssql")
                {
                    MSSQLTableConverter = new MSSQLTableConverter();
                }
                else if (App.fType == "mysql")
                {
                    MySQLTableConverter = new MySQLTableConverter();
                }
                else if (App.fType == "oracle")
                {
                    OracleTableConverter = new OracleTableConverter();
                }
            }
            catch (Exception)
            {
                MessageBox.Show(App.fType.ToUpper() + " Client/Server is not installed on this system. Please install it to use this tool on " + App.fType.ToUpper() + " database.", "GIST Data Converter");
                App.mn.frmNavigation.Content = App.ObjPageObjects.ObjHome;
            }
        }

        /// <summary>
        /// Loads the engine logo from the assembly's resources through a relative pack URI. An
        /// App.fType that matches none of the branches leaves the previous image in place.
        /// </summary>
        public void SetFileImage()
        {
            if (App.fType == "mssql")
            {
                BitmapImage MAbitmap = new BitmapImage(new Uri("/CalroNex;component/Images/MicrosoftSQLServerLogo.png", System.
                    UriKind.Relative));
                image1.Source = MAbitmap;
            }
            else if (App.fType == "mysql")
            {
                BitmapImage MAbitmap = new BitmapImage(new Uri("/CalroNex;component/Images/wordpress_mysql_backup.png", System.
                    UriKind.Relative));
                image1.Source = MAbitmap;
            }
            else if (App.fType == "oracle")
            {
                BitmapImage MAbitmap = new BitmapImage(new Uri("/CalroNex;component/Images/oracle_icon.png", System.
                    UriKind.Relative));
                image1.Source = MAbitmap;
            }
            else if (App.fType == "db2")
            {
                BitmapImage MAbitmap = new BitmapImage(new Uri("/CalroNex;component/Images/db2.png", System.
                    UriKind.Relative));
                image1.Source = MAbitmap;
            }
        }

        /// <summary>
        /// Resets the page for the current engine. Oracle lists tables by owner with no database
        /// level, so its database combo and label are disabled.
        /// </summary>
        public void OnLoad()
        {
            SetFileImage();
            lblDBDetails.Content = "";
            if (App.fType == "oracle")
            {
                cmbDatabase.IsEnabled = false;
                lblDB.IsEnabled = false;
            }
            else
            {
                cmbDatabase.IsEnabled = true;
                lblDB.IsEnabled = true;
            }
            LoadCombo();
            // The database and table lists are cleared after LoadCombo, so a new connection is
            // needed before btnNext_Click can pass its selection check.
            cmbDatabase.Items.Clear();
            cmbTable.Items.Clear();
        }

        /// <summary>
        /// Fills cmbLang and scripts for the current mode: the scripts of the font list for data
        /// conversion (LoadFonts adds their fonts on selection), or the locales and the directions
        /// for transliteration.
        /// </summary>
        public void LoadCombo()
        {
            FileConversion.LoadCombo(scripts, cmbLang, cmbFontOrDirection, false);
        }

        public void LoadFonts()
        {
            // Runs only in data conversion mode and only when a language exists, because
            // cmbLang.SelectedValue is read right away.
            if (cmbLang.Items.Count > 0 && App.conversionInfo.conversionOption == 2)
            {
                if (App.conversionInfo.conversionOption == 2)
                {
                    if (cmbLang.Items.Count > 0)
                    {
                        scripts.TryGetValue(cmbLang.SelectedValue.ToString(), out strScriptName);
                    }
                    // The script code is stored at once so that it stays current even if the user
                    // never presses Next after changing the language.
                    App.conversionInfo.strScriptCode = strScriptName;
                    fontScripts.Clear();


                    // App.xmlData holds an outer XML document whose GetFontXMLResult element
                    // carries the font list as text. That text is parsed again as a second
                    // document.
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.LoadXml(App.xmlData);
                    XmlNodeList nodelist = xmldoc.GetElementsByTagName("GetFontXMLResult");
                    XmlDocument rssDoc = new XmlDocument();
                    rssDoc.LoadXml(nodelist.Item(0).InnerText);


                    XmlNodeList scriptNodeList = rssDoc.GetElementsByTagName("font");
                    int fontCount = scriptNodeList.Count;
                    int count = 0;
                    // Keeps a font only when the first attribute of its parent element equals the
                    // selected language. The font's first attribute becomes the key and its second
                    // the value. Two matching fonts with the same first attribute make Add throw
                    // ArgumentException.
                    foreach (XmlNode x in scriptNodeList)
                    {
                        if (x.ParentNode.Attributes[0].Value == cmbLang.SelectedValue.ToString())
                        {
                            if (count < fontCount)
                            {
                                XmlAttributeCollection fontAttributes = x.Attributes;
                                fontScripts.Add(fontAttributes[0].Value, fontAttributes[1].Value);
                                count++;
                            }
                        }
                    }

                    // The font combo is rebuilt in the dictionary's sorted key order, so index 0
                    // below picks the first font in that order rather than the first in the XML.
                    cmbFontOrDirection.Items.Clear();
                    foreach (String s in fontScripts.Keys)
                    {
                        cmbFontOrDirection.Items.Add(s);
                    }
                }
                cmbFontOrDirection.SelectedIndex = 0;
            }
        }

        private void cmbLang_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // In transliteration mode the second combo holds directions from LoadCombo, so it must
            // not be replaced by fonts.
            if (App.conversionInfo.conversionOption == 2)
            {
                LoadFonts();
            }
        }

        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            LoadDB();
        }

        private void LoadDB()
        {
            // The whole load is run through the dispatcher synchronously, so the loaders run on
            // the UI thread and the nested Invoke calls inside them run inline. bProceed is
            // therefore set before DoWork returns.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
               delegate()
               {
                   btnNext.IsEnabled = false;
                   lblDBDetails.Content = "Loading Databases...";
                   cmbDatabase.IsEnabled = false;
                   cmbTable.IsEnabled = false;
                   if (App.fType == "mssql")
                   {
                       bProceed = LoadDatabases();
                   }
                   else if (App.fType == "mysql")
                   {
                       bProceed = LoadMySQLDB();
                   }
                   else if (App.fType == "oracle")
                   {
                       bProceed = LoadOracleDB();
                   }
               }));
        }

        /// <summary>
        /// Lists the server's schemas from information_schema.SCHEMATA. Returns false when none are
        /// found or the connection fails, and the finally block closes the connection on every
        /// path.
        /// </summary>
        public bool LoadMySQLDB()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
              delegate()
              {
                  cmbDatabase.Items.Clear();
              }));
            // TablesList is emptied once per connect. For MySQL it is filled per selected database
            // by LoadMySqlTables.
            App.conversionInfo.TablesList.Clear();
            MySqlConnection myConn = new MySqlConnection(App.connectionInfo.ConnectionString);
            MySqlCommand cmd = new MySqlCommand("select SCHEMA_NAME from information_schema.SCHEMATA");
            cmd.Connection = myConn;
            cmd.CommandType = CommandType.Text;
            try
            {
                myConn.Open();
                MySqlDataReader myReader = cmd.ExecuteReader();


                while (myReader.Read())
                {
                    // Invoke is synchronous, so the delegate reads the current row before Read
                    // moves to the next one.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate()
                    {
                        cmbDatabase.Items.Add(myReader.GetString(0));
                    }));
                }

                if (cmbDatabase.Items.Count > 0)
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate()
                    {
                        // Selecting the first schema raises cmbDatabase_SelectionChanged, which
                        // stores the database name and loads its tables.
                        cmbDatabase.SelectedIndex = 0;
                    }));
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                MessageBox.Show("A network related or instance specific error occured while establishing a connection to MySQL server. Followinfg can be the possiblities of error: \n\n 1. Either Username Or Password is Incorrect \n 2. Server was not found or was not accessible \n 3. Verify that the instance name is correct \n 4. MySQL server is not configured to allow remote connection \n", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            finally
            {
                myConn.Close();
            }
        }

        /// <summary>
        /// Oracle has no database step, so this loads the login user's tables straight into the
        /// table combo and TablesList. Names beginning with Unicode_ are not filtered out here.
        /// </summary>
        public bool LoadOracleDB()
        {
            cmbDatabase.IsEnabled = false;
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
              delegate()
              {
                  cmbTable.Items.Clear();
              }));
            cmbTable.IsEnabled = true;
            App.conversionInfo.TablesList.Clear();

            string strConnString = App.connectionInfo.ConnectionString;

            OracleConnection myConn = new OracleConnection();
            myConn.ConnectionString = strConnString;
            OracleCommand cmd = myConn.CreateCommand();
            // Only tables owned by the login user are listed. Oracle stores the owner in upper
            // case, so the user ID as entered after trimming is upper-cased for the match.
            cmd.CommandText = "SELECT owner, table_name FROM all_tables where owner=:owner";
            cmd.Parameters.Add(new OracleParameter("owner", App.connectionInfo.UserID.ToUpper()));
            try
            {
                myConn.Open();
                OracleDataReader myReader = cmd.ExecuteReader();

                while (myReader.Read())
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate()
                    {
                        // Column 1 is table_name, because column 0 is the owner.
                        cmbTable.Items.Add(myReader.GetString(1));
                        App.conversionInfo.TablesList.Add(myReader.GetString(1));
                    }));
                }

                if (cmbTable.Items.Count > 0)
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate()
                    {
                        cmbTable.SelectedIndex = 0;
                    }));
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                // Shows the provider's message and stack trace and reports failure. The finally
                // block still closes the connection.
                MessageBox.Show(ex.Message + "\n Strack Trace:: " + ex.StackTrace.ToString());
                return false;
            }
            finally
            {
                myConn.Close();
            }
            return true;
        }

        /// <summary>
        /// Uses the sp_databases procedure, whose first column is the database name, to fill the
        /// database combo for MSSQL.
        /// </summary>
        public bool LoadDatabases()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
              delegate()
              {
                  cmbDatabase.Items.Clear();
              }));
            SqlConnection MyConnection = new SqlConnection(App.connectionInfo.ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = MyConnection;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "sp_databases";
            try
            {
                MyConnection.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate()
                    {
                        cmbDatabase.Items.Add(reader.GetString(0));
                    }));
                }

                if (cmbDatabase.Items.Count > 0)
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate()
                    {
                        // As with MySQL, selecting the first database triggers the table load
                        // through cmbDatabase_SelectionChanged.
                        cmbDatabase.SelectedIndex = 0;
                    }));
                }
                else
                {
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                MessageBox.Show("A network related or instance specific error occured while establishing a connection to sql server.Following can be the possiblities of error \n 1. Either Username Or Password is Incorrect \n 2. Server was not found or was not accessible \n 3. Verify that the instance name is correct \n 4. Sql server is not configured to allow remote connection \n", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            finally
            {
                MyConnection.Close();
            }
        }

        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            // All three fields must be non-empty before any connection is tried. A password made
            // only of spaces passes this check and is stored untrimmed, while the user name and
            // server are trimmed.
            if (txtServerName.Text == null || txtServerName.Text == "")
            {
                MessageBox.Show("Please enter Server Name.", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (txtUsername.Text == null || txtUsername.Text == "")
            {
                MessageBox.Show("Please enter Username.", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (passwordBox1.Password == null || passwordBox1.Password == "")
            {
                MessageBox.Show("Please enter Password.", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // A click while the previous load is still running is ignored, as RunWorkerAsync
            // would throw InvalidOperationException.
            if (backgroundWorker1.IsBusy)
            {
                return;
            }
            App.connectionInfo.UserID = txtUsername.Text.Trim();
            App.connectionInfo.Password = passwordBox1.Password;
            App.connectionInfo.DataSource = txtServerName.Text.Trim();
            backgroundWorker1.RunWorkerAsync();
        }

        private void cmbDatabase_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the combo in a loader raises this event with no items, and this guard skips
            // that case. Oracle has no branch because its tables are already loaded.
            if (cmbDatabase.Items.Count > 0)
            {
                App.connectionInfo.Database = cmbDatabase.SelectedValue.ToString();
                if (App.fType == "mssql")
                {
                    LoadTables();
                }
                else if (App.fType == "mysql")
                {
                    LoadMySqlTables();
                }
            }
        }

        /// <summary>
        /// Lists the selected schema's tables through a bound parameter. Any error is swallowed and
        /// returns false, and the caller ignores the return value.
        /// </summary>
        private bool LoadMySqlTables()
        {
            cmbTable.IsEnabled = true;
            cmbTable.Items.Clear();
            MySqlConnection myConn = new MySqlConnection(App.connectionInfo.ConnectionString);
            MySqlCommand cmd = new MySqlCommand("select TABLE_NAME from information_schema.TABLES where TABLE_SCHEMA = @schema");
            cmd.Parameters.AddWithValue("@schema", cmbDatabase.SelectedItem.ToString());
            cmd.Connection = myConn;
            cmd.CommandType = CommandType.Text;
            try
            {
                myConn.Open();
                MySqlDataReader myReader = cmd.ExecuteReader();

                while (myReader.Read())
                {
                    String strName = myReader.GetString(0);
                    // TablesList receives every name, including generated Unicode_ tables, while
                    // the combo hides those. The prefix test is case-sensitive.
                    App.conversionInfo.TablesList.Add(strName);
                    if (!strName.StartsWith("Unicode_"))
                    {
                        cmbTable.Items.Add(strName);
                    }
                }
                if (cmbTable.Items.Count == 0)
                {
                    MessageBox.Show("Selected database does not have any tables", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Information);
                    return false;
                }
                // Selecting the first table is what lets btnNext_Click pass its selection check
                // without further input.
                cmbTable.SelectedIndex = 0;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                myConn.Close();
            }
            return true;
        }

        /// <summary>
        /// sp_tables without arguments returns qualifier, owner, name and type in columns 0 to 3.
        /// Only rows of type TABLE are kept, which drops views and system tables. The name is taken
        /// without its owner.
        /// </summary>
        private bool LoadTables()
        {
            cmbTable.IsEnabled = true;
            cmbTable.Items.Clear();
            SqlConnection MyConnection = new SqlConnection(App.connectionInfo.ConnectionString);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = MyConnection;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "sp_tables";
            try
            {
                MyConnection.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    if (reader.GetString(3).Equals("TABLE"))
                    {
                        String strName = reader.GetString(2);
                        if (!strName.StartsWith("Unicode_"))
                        {
                            cmbTable.Items.Add(strName);
                        }
                    }
                }
                if (cmbTable.Items.Count == 0)
                {
                    MessageBox.Show("Selected database does not have any tables", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Information);
                    return false;
                }
                cmbTable.SelectedIndex = 0;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                MyConnection.Close();
            }
            return true;
        }

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            // The settings dialog is modal, so this page waits until it closes.
            ConversionSettings objConversionSettings = new ConversionSettings();
            objConversionSettings.ShowDialog();
        }

        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the home page and clears App.fType, so the next engine choice starts
            // fresh. The file conversion page's radios are reset to data conversion.
            App.mn.frmNavigation.Content = App.ObjPageObjects.ObjHome;
            App.fType = "";
            App.ObjPageObjects.ObjFileConversion.radioDataConversion.IsEnabled = true;
            App.ObjPageObjects.ObjFileConversion.radioDataConversion.IsChecked = true;
            App.ObjPageObjects.ObjFileConversion.radioTransliteration.IsChecked = false;
        }

        /// <summary>
        /// Fills PrimaryKeyColumns for the new table when GetPKFromNewTable is set, or for the
        /// selected table otherwise. Engines other than MSSQL and MySQL leave the list untouched.
        /// </summary>
        internal bool getPrimaryKey()
        {
            if (App.fType == "mssql")
            {
                // The list is cleared first, so repeated calls do not pile up columns from earlier
                // tables.
                App.conversionInfo.PrimaryKeyColumns.Clear();
                SqlConnection MyConnection = new SqlConnection(App.connectionInfo.ConnectionString);
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "sp_pkeys";
                cmd.Connection = MyConnection;
                cmd.Parameters.Add("@table_name", SqlDbType.NVarChar, 255);
                if (App.conversionInfo.GetPKFromNewTable)
                {
                    cmd.Parameters["@table_name"].Value = App.conversionInfo.NewTableName;
                }
                else
                {
                    cmd.Parameters["@table_name"].Value = cmbTable.SelectedValue.ToString();
                }
                cmd.Parameters["@table_name"].Direction = ParameterDirection.Input;
                try
                {
                    MyConnection.Open();
                    SqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // Column 3 of sp_pkeys is the key column name. A composite key yields one
                        // row per column.
                        App.conversionInfo.PrimaryKeyColumns.Add(reader.GetString(3));
                    }
                    cmd = null;
                    MyConnection.Close();
                    // Only a source table with no key leads to AddPKColumn. An empty result for
                    // the new table is accepted without a message.
                    if (App.conversionInfo.PrimaryKeyColumns.Count == 0 && !App.conversionInfo.GetPKFromNewTable)
                    {
                        MessageBox.Show("The selected table doesn't have a primary key. Primary key column will be added to table.", "Primary Key not found", MessageBoxButton.OK);
                        App.conversionInfo.AddPKColumn = true;
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            else if (App.fType == "mysql")
            {
                App.conversionInfo.PrimaryKeyColumns.Clear();
                MySqlConnection MyConnection = new MySqlConnection(App.connectionInfo.ConnectionString);
                MySqlCommand cmd = new MySqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "SHOW KEYS FROM ";
                if (App.conversionInfo.GetPKFromNewTable)
                {
                    // Backticks inside the name are doubled so it stays one quoted identifier. For
                    // example, a`b becomes `a``b`.
                    cmd.CommandText += "`" + App.conversionInfo.NewTableName.Replace("`", "``") + "`";
                }
                else
                {
                    cmd.CommandText += "`" + cmbTable.SelectedValue.ToString().Replace("`", "``") + "`";
                }
                cmd.CommandText += " WHERE Key_name = 'PRIMARY'";
                cmd.Connection = MyConnection;               
                try
                {
                    MyConnection.Open();
                    MySqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // SHOW KEYS returns Column_name at index 4 (index 3 is Seq_in_index).
                        App.conversionInfo.PrimaryKeyColumns.Add(reader.GetString(4));
                    }
                    cmd = null;
                    MyConnection.Close();
                    if (App.conversionInfo.PrimaryKeyColumns.Count == 0 && !App.conversionInfo.GetPKFromNewTable)
                    {
                        MessageBox.Show("The selected table doesn't have a primary key. Primary key column will be added to table.", "Primary Key not found", MessageBoxButton.OK);
                        App.conversionInfo.AddPKColumn = true;
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            // The result is true on every path, including after an error, so callers learn the
            // outcome only from PrimaryKeyColumns and AddPKColumn.
            return true;
        }
    }
}
