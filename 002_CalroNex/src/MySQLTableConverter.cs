/*
 * Converts the text columns of a MySQL table through the shared App.con converter and writes the
 * converted text back with parameterised UPDATE statements. Convert is the entry point: it records
 * the server version, then AlterTable runs one of three settings that prepare the target columns,
 * and GetDataAndConvertMySql then converts the data. Settings 1 and 3 add renamed columns and copy
 * the source values into them, and setting 2 recreates the table copy and changes its column types
 * in place. The names the settings write into ColumnsToConvertNew are read later by the data pass,
 * so AlterTable must run first. Table, column, locale and setting choices come from
 * App.conversionInfo, progress goes back to the progress page through App fields and
 * Dispatcher.Invoke, and most loops poll backgroundWorker1.CancellationPending to stop early.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Data.OleDb;
using System.Windows.Threading;

namespace CalroNex
{
    class MySQLTableConverter
    {
        String connectionString;
        DataSet ds = new DataSet();               // dataset which will contain all the rows retrieved
        MySqlConnection objCon;                   // connection object
        MySqlCommand objCom1;                     // command object
        ArrayList ConvertedResult = new ArrayList(); // arraylist containing the converted characters
        ArrayList[] unicode_data;                 //  2-dimensional arraylist to store the unicodes before coverting them into temporary character value
        ArrayList OriginalValue = new ArrayList(); // temporary arraylist to hold the old values
        ArrayList[] pkValues;						//  2-dimensional arraylist to store the i unicodes whose pk also needs updation
        ArrayList[] oldValues;						//  2-dimensional arraylist to store the non-converted values whose pk also needs updation
        ArrayList ColValue = new ArrayList();    // holds the values of a column
        int rowCount;                            // the number of rows to be converted
        string sourceData = "";                   // variable used for storing the column's content for converting
        string constraintName = "";               // variable used for storing the constraint name on the PK coloumn
        bool success = true;                      // flag to check weather the processing was succesfull 
        string strUnicode;                       // this variable used to store the unicode string for the range insertion in the non english conversion
        int upperLimit;                             // target conversion upper limit
        int lowerLimit;                             // target conversion lower limit
        String columnName;						// name of the column currently being updated or inserted 
        /// <summary>
        /// Maps each distinct source value to its converted text. As a field it keeps its entries
        /// across columns, so mappings from earlier columns are applied again when later columns
        /// are updated, and only the first result for a repeated value is kept.
        /// </summary>
        Dictionary<string, string> Data = new Dictionary<string, string>();
        //constructor
        public MySQLTableConverter()
        {
            // objCon is shared by DropTable and the ProcessSetting methods, which open and close
            // it themselves.
            connectionString = App.connectionInfo.ConnectionString;

            objCon = new MySqlConnection(connectionString);
            // Replaces the shared converter; GetDataAndConvertMySql later calls SplitRequest on
            // this instance to convert the batched values.
            App.con = new Converter();
        }
        /// <summary>
        /// Opens a throwaway connection only to read the server version string into
        /// App.versionInfo. A failure to connect is swallowed, which leaves App.versionInfo
        /// unchanged, and the finally block closes the connection either way.
        /// </summary>
        public void GetMySQLServerVersion()
        {
            MySqlConnection objCon1 = new MySqlConnection(App.connectionInfo.ConnectionString);
            try
            {
                objCon1.Open();
                App.versionInfo = objCon1.ServerVersion;
            }
            catch (Exception ex)
            {
            }
            finally
            {
                objCon1.Close();
            }
        }
        /// <summary>
        /// Returns false only when AlterTable or the data pass fails. When the direction is
        /// "Forward+Reverse", no table is changed and true is returned at once.
        /// </summary>
        public Boolean Convert()
        {
            GetMySQLServerVersion();
            if (App.conversionInfo.TransDirection != "Forward+Reverse")
            {
                // The table preparation must succeed before any data is read, because the data
                // pass updates the columns that AlterTable creates or renames.
                Boolean altered = AlterTable();
                if (altered == false) return false;
                // Only the "mysql" file type gets the data pass; for other types the structural
                // change alone counts as success.
                if (App.fType == "mysql")
                {
                    // Both times come from DateTime.Now.ToString, so the closing message shows
                    // wall-clock times in the local format rather than an elapsed duration.
                    string timeStart = System.DateTime.Now.ToString();
                    Boolean converted = GetDataAndConvertMySql();
                    if (converted == false) return false;
                    string timeEnd = System.DateTime.Now.ToString();
                    MessageBox.Show("Start time= " + timeStart + "  End time= " + timeEnd);
                }
            }
            return true;
        }






        // This function is called to get the total no of rows to be coverted in the respective table
        public int getCountRow()
        {
            // The maximum of CUST_PK_SELLAZA is taken as the row count, which holds only if that
            // column numbers rows from 1 without gaps.
            String SQLCmd = "SELECT MAX(CUST_PK_SELLAZA) FROM " + App.conversionInfo.NewTableName;
            String connectionString = App.connectionInfo.ConnectionString;
            int count = 0;
            MySqlConnection objCon = new MySqlConnection(connectionString);
            MySqlCommand cmd = new MySqlCommand(SQLCmd);
            cmd.Connection = objCon;
            try
            {
                objCon.Open();
                // If the table is empty, MAX returns NULL, whose string form is empty, so
                // int.Parse throws; the catch then leaves count at 0. Any other failure also
                // yields 0.
                count = int.Parse(cmd.ExecuteScalar().ToString());
            }
            catch (Exception ex)
            {
            }
            // The progress maximum is set to twice the row count, for example 500 rows give a
            // maximum of 1000. GetDataAndConvertMySql later overwrites it with its own total.
            App.ProgressMax = count * 2;
            return count;
        }





        // This function is called to check if a table already exists
        public Boolean IsTableExists()
        {
                return IsTableExistsMySql();
        }

        // This function is called to check if a table already exists, specific to mysql
        public Boolean IsTableExistsMySql()
        {
            // The lowercased NewTableName is looked up in TablesList, so a match is found only if
            // that list holds lowercase names.
            if (App.conversionInfo.TablesList.Contains(App.conversionInfo.NewTableName.ToLower())) return true;
            return false;
        }




        // this function is called to drop an already existing table
        public bool DropTable()
        {
            bool result=false;
            try
            {
                // Drops the target copy NewTableName, never the source table. Success is whatever
                // DatabaseHandler.ExecuteNonQueryMySQL reports.
                MySqlCommand dropCommand= new MySqlCommand("drop table "+App.conversionInfo.NewTableName);
                dropCommand.Connection = objCon;
                result = DatabaseHandler.ExecuteNonQueryMySQL(dropCommand);
                
            }
            catch (Exception ex)
            {
                // Any exception is shown in a message box and reported as false, so callers
                // continue without a thrown error.
                MessageBox.Show(ex.Message, "GIST Data Converter");
                result = false;
            }
            return result;
        }


        //!Mysql compaitible
        public bool CreateNewTable(bool boolCopyWholeTable)
        {

            App.status = "Initializing...";
            // The label belongs to the UI thread, so the text is set through its Dispatcher while
            // this method runs on the background worker.
            App.ObjPageObjects.ObjProgress.lblProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate()
                        {
                            App.ObjPageObjects.ObjProgress.lblProgress.Content = "Initializing...";
                        }
                        ));

            //make the connection to db
            String myConnectionString = App.connectionInfo.ConnectionString;
            MySqlConnection MySqlConnectionToOpen = null;

            MySqlConnectionToOpen = new MySqlConnection(myConnectionString);
            try
            {
                MySqlConnectionToOpen.Open();
                // CREATE TABLE ... AS SELECT * builds NewTableName from TableName with all of its
                // columns and rows in a single statement. The result from DatabaseHandler is
                // returned, and an exception shows a message and returns false.
                bool result = DatabaseHandler.ExecuteNonQueryMySQL(new MySqlCommand("CREATE TABLE " + App.conversionInfo.NewTableName + " AS SELECT * FROM " + App.conversionInfo.TableName));

                MySqlConnectionToOpen.Close();
                return result;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "GIST Data Converter");
                return false;
            }
        }
        // This function is called to generate an add column query for mysql and sqlserver
        public string AddColumnsQuery(int col,string data_type)
        {
            string cmdAppend = "";
            // Every clause except the one for the last column ends with " , ", so the loop in the
            // callers produces a valid list. For example, with two columns and type text, col 0
            // gives "[a] text , " and col 1 gives "[b] text", which joins to "ALTER TABLE T ADD
            // [a] text , [b] text".
            if (col < App.conversionInfo.ColumnsToConvertCount - 1)
            {
               cmdAppend += "[" + App.conversionInfo.ColumnsToConvertNew[col].Name + "] " + data_type + " , ";
            }
            else
            {
                cmdAppend += "[" + App.conversionInfo.ColumnsToConvertNew[col].Name + "] " + data_type;
            }
            return cmdAppend;
        }

        // This function is called to generate an copy data query for mysql and sqlserver

        public string CopyColumnDataQuery(int col)
        {
            String copyCmdAppend = "";
            // Pairs each new column with its source column for one UPDATE ... SET; only the last
            // pair has no trailing comma. For example, "[hi_Name] = [Name],[hi_City] = [City]".
            if (col < App.conversionInfo.ColumnsToConvertCount - 1)
            {
                copyCmdAppend += "["+App.conversionInfo.ColumnsToConvertNew[col].Name + "] = [" +App.conversionInfo.ColumnsToConvert[col].Name + "],";
            }
            else
            {
                copyCmdAppend += "["+App.conversionInfo.ColumnsToConvertNew[col].Name + "] = [" + App.conversionInfo.ColumnsToConvert[col].Name + "]";

            }
            return copyCmdAppend;
        }
        
        // This function is called to process setting by 1st method of conversion 
        public Boolean ProcessSettingOne(string addColumnCmd,string copyCmd)
        {
            // Setting 1 adds the target columns to the table named in the commands that AlterTable
            // passed in. It drops a clashing column from NewTableName first, and then copies the
            // source values into the new columns with one UPDATE.
            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
            { return false; }
           
            Boolean success = false;
            string dataType = "";
            string cmdAppend = "";
            for (int i = 0; i < App.conversionInfo.ColumnsToConvertCount; i++)
            {
                if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                { break; }

                // The type is computed before the option branch, so it is still computed for
                // option 3, where the column is skipped.
                dataType = ModifyDatatype(i);
                List<string> resultList = new List<string>();
                // The target column name depends on the conversion option. With source column
                // "Name" and locale "hi", option 2 gives "Unicode_Name", option 3 keeps "Name",
                // and any other option gives "hi_Name".
                if (App.conversionInfo.conversionOption == 2)
                {
                    App.conversionInfo.ColumnsToConvertNew[i].Name = "Unicode_" + App.conversionInfo.ColumnsToConvert[i].Name;
                }
                else
                {
                    // Option 3 reuses the source name of every column and returns true after the
                    // loop. No columns are added or copied.
                    if(App.conversionInfo.conversionOption == 3)
                    {
                        App.conversionInfo.ColumnsToConvertNew[i].Name =App.conversionInfo.ColumnsToConvert[i].Name;
                        continue;
                    }
                   
                    App.conversionInfo.ColumnsToConvertNew[i].Name =App.conversionInfo.locale+"_"+ App.conversionInfo.ColumnsToConvert[i].Name;
                }
                // When the target table already exists, its current column names are read so that
                // a column with the target name can be dropped before the ADD; otherwise the ADD
                // would try to create a duplicate column.
                if (App.conversionInfo.IsTableExists)
                {
                    try
                    {
                        if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                        { return false; }
                        objCon.Open();
                        // SHOW COLUMNS returns one row per column with the column name in field 0,
                        // which is all that is collected.
                        objCom1 = new MySqlCommand("SHOW COLUMNS FROM " + App.conversionInfo.NewTableName, objCon);

                        MySqlDataReader dr = objCom1.ExecuteReader();
                        while (dr.Read())
                        {
                            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                            { break; }
                            resultList.Add(dr.GetString(0));
                        }
                        dr.Close();
                        objCon.Close();

                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "GIST Data Converter");
                    }
                }
                if (resultList != null)
                {
                    try
                    {
                        if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                        { return false; }
                        objCon.Open();
                        objCom1 = new MySqlCommand();
                        objCom1.Connection = objCon;
                        foreach (String s in resultList)
                        {
                            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                            { break; }
                            // Every listed column equal to the target name is dropped. success is
                            // overwritten by each drop and later by the add and copy statements.
                            if (s == App.conversionInfo.ColumnsToConvertNew[i].Name)
                            {
                                String dropCmd = "ALTER TABLE " + App.conversionInfo.NewTableName + " DROP COLUMN " + App.conversionInfo.ColumnsToConvertNew[i].Name;
                                objCom1.CommandText = dropCmd;
                                success = DatabaseHandler.ExecuteNonQueryMySQL(objCom1);
                            }
                        }
                        objCon.Close();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "GIST Data Converter");
                    }

                }
                
                // The add and copy clauses grow by one entry per column that is not skipped, so
                // both statements cover all converted columns at once.
                addColumnCmd += AddColumnsQuery(i,dataType);
                copyCmd += CopyColumnDataQuery(i);

            }
            // Option 3 renames nothing and adds no columns, so it reports success without running
            // the built statements.
            if (App.conversionInfo.conversionOption == 3)
            {
                return true;
            }

            try
            {
                // The ADD runs before the copy UPDATE because the UPDATE writes into the columns
                // it creates. The returned flag comes from the copy alone, since the second call
                // overwrites success.
                objCom1 = new MySqlCommand(addColumnCmd + cmdAppend);
                success = DatabaseHandler.ExecuteNonQueryMySQL(objCom1);
                objCom1 = new MySqlCommand(copyCmd);
                success = DatabaseHandler.ExecuteNonQueryMySQL(objCom1);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "GIST Data Converter");
            }
            return success;
        }
        // This function is called to process setting by 2nd method of conversion.
        public Boolean ProcessSettingTwo(string addColumnCmd)
        {
            // Setting 2 converts the columns in place. It recreates the table copy from the source
            // and then changes each target column's type with ALTER TABLE ... MODIFY. The
            // addColumnCmd argument is replaced inside the loop.
            Boolean success = false;
            string dataType = "";

            try
            {
                // The command is only bound to objCon here; the connection is opened and closed
                // again straight away.
                objCom1 = new MySqlCommand();
                objCon.Open();
                objCom1.Connection = objCon;
                objCon.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "GIST Data Converter");
            }

            // Any existing copy is dropped first, so the CREATE TABLE ... AS SELECT that follows
            // does not fail on an existing name.
            if (App.conversionInfo.IsTableExists == true)
            {
                DropTable();
            }
            // The result of the copy is not checked; a failed copy shows up through the MODIFY
            // statements that follow.
            CreateNewTable(false);
            for (int i = 0; i < App.conversionInfo.ColumnsToConvertCount; i++)
            {
                if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                { break; }
                // Each column gets its own ALTER statement. For example, a char(10) column "Name"
                // becomes "ALTER TABLE T MODIFY  Name nchar(30)". The name comes from
                // ColumnsToConvertNew, which this method does not set.
                addColumnCmd = "ALTER TABLE " + App.conversionInfo.NewTableName + " MODIFY ";
                dataType = ModifyDatatype(i);
                string sqlCmdText = "";
               
                try
                {
                    addColumnCmd += " " + App.conversionInfo.ColumnsToConvertNew[i].Name + " " + dataType;
                    sqlCmdText += addColumnCmd;

                    objCom1.CommandText = sqlCmdText;
                    // A failed MODIFY stops the loop, so success is false if any column failed.
                    success = DatabaseHandler.ExecuteNonQueryMySQL(objCom1);
                    if (!success)
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "GIST Data Converter");
                }
               
            }
            objCon.Close();
            return success;
        }

        // This function is called to process setting by 3rd method of conversion
        public Boolean ProcessSettingThree(string addColumnCmd,string copyCmd)
        {
            // Setting 3 works on the table copy NewTableName. It optionally recreates the copy,
            // adds a locale-prefixed column for each source column, and copies the source values
            // into those columns with one UPDATE.
            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
            { return false; }
            Boolean success = false;

            // The commands passed in by AlterTable, which name TableName, are replaced here so
            // that both statements target NewTableName.
            addColumnCmd = "ALTER TABLE " + App.conversionInfo.NewTableName + " ADD ";
            copyCmd = "UPDATE " + App.conversionInfo.NewTableName + " SET ";
            string dataType = "";
            // When boolCreateNewTable is set, an existing copy is dropped and taken again from the
            // source. When it is not set, the existing copy is reused as it is.
            if (App.conversionInfo.IsTableExists == true && App.conversionInfo.boolCreateNewTable == true)
            {
                DropTable();
                CreateNewTable(true);
            }
            else if (App.conversionInfo.boolCreateNewTable == true)
            {
                CreateNewTable(true);
            }

           
            // A cancellation here ends the loop but still runs the add and copy statements for the
            // columns already gathered.
            for (int i = 0; i < App.conversionInfo.ColumnsToConvertCount; i++)
            {
                if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                { break; }
                //datatype modification
                dataType = ModifyDatatype(i);
                //first time add

                List<string> resultList = new List<string>();
               
                    // Setting 3 always prefixes the locale, for example "hi" and "Name" give
                    // "hi_Name", whatever the conversion option is.
                    App.conversionInfo.ColumnsToConvertNew[i].Name = App.conversionInfo.locale + "_" + App.conversionInfo.ColumnsToConvert[i].Name;
   #region drop column query
                if (App.conversionInfo.IsTableExists == true)
                {
                    try
                    {
                        if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                        { return false; }
                        objCon.Open();
                        // Reads the current column names of the copy so that an existing target
                        // column can be found and dropped before it is added again.
                        objCom1 = new MySqlCommand("SHOW COLUMNS FROM " + App.conversionInfo.NewTableName, objCon);

                        MySqlDataReader dr = objCom1.ExecuteReader();
                        while (dr.Read())
                        {
                            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                            { break; }
                            resultList.Add(dr.GetString(0));
                        }
                        dr.Close();
                        objCon.Close();

                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "GIST Data Converter");
                    }
                }
                if (resultList != null)
                {
                    objCom1 = new MySqlCommand();
                    try
                    {
                       
                        if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                        { return false; }
                        objCom1.Connection = objCon;
                        foreach (String s in resultList)
                        {
                            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                            { break; }
                            // Only the first column that matches is dropped, and the break then
                            // leaves the scan.
                            if (s == App.conversionInfo.ColumnsToConvertNew[i].Name)
                            {
                                String dropCmd = "ALTER TABLE " + App.conversionInfo.NewTableName + " DROP COLUMN " + App.conversionInfo.ColumnsToConvertNew[i].Name;
                                objCom1.CommandText = dropCmd;
                                success = DatabaseHandler.ExecuteNonQueryMySQL(objCom1);
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "GIST Data Converter");
                    }

                }
                #endregion drop column query for mysql
                // This builds the same comma-separated ADD list and SET list as setting 1, here
                // against NewTableName.
                addColumnCmd += AddColumnsQuery(i,dataType);
                copyCmd += CopyColumnDataQuery(i);
                
            }
            try
            {


                // objCom1 is the command created in the loop's last pass, so both statements run
                // through it. The add must come before the copy, and the returned flag reflects
                // only the copy.
                objCom1.CommandText = addColumnCmd;
                success = DatabaseHandler.ExecuteNonQueryMySQL(objCom1);

                objCom1.CommandText = copyCmd;
                success = DatabaseHandler.ExecuteNonQueryMySQL(objCom1);


            }
            catch (Exception ex)
            {
                objCon.Close();
                MessageBox.Show(ex.Message, "GIST Data Converter");
            }
            return success;
        }
        // This function is called to modify the datatype
        public string ModifyDatatype(int col)
        {
            // Maps the stored source type to the type used for the target column. All string types
            // become text. char and nchar become nchar with three times the declared size, for
            // example char(20) becomes nchar(60). Any other type returns null, which the callers
            // concatenate as an empty type.
            string dataType = null;
            string sqlDataType = App.conversionInfo.ColumnsToConvert[col].Datatype;
            switch (sqlDataType)
            {
                case "varchar":
                case "nvarchar":
                case "text":
                case "ntext":
                    dataType = "text";
                    break;

                case "char":
                case "nchar":

                    int size = App.conversionInfo.ColumnsToConvert[col].Size * 3;

                    dataType = "nchar(" + size + ")";
                    break;
                
            }
            return dataType;
        }


        // This function is called to alter table according to setting selected

        public bool AlterTable()
        {
            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
            { return false; }
            bool success = false;
            string addColumnCmd = "";
            string copyCmd = "";
            // The commands start against TableName; setting 3 replaces them with NewTableName, and
            // setting 2 ignores them.
            addColumnCmd = "ALTER TABLE " + App.conversionInfo.TableName + " ADD ";
            copyCmd = "UPDATE " + App.conversionInfo.TableName + " SET ";
            // Only settings 1, 2 and 3 are handled; any other value leaves success false, so
            // Convert stops before the data pass.
            if (App.conversionInfo.setting == 3)
            {
                success = ProcessSettingThree(addColumnCmd, copyCmd);
            }
            else if (App.conversionInfo.setting == 2)
            {
                success = ProcessSettingTwo(addColumnCmd);
            }
            else if (App.conversionInfo.setting == 1)
            {
                success = ProcessSettingOne(addColumnCmd, copyCmd);
            }
            return success;
        }

        // This function is called to get equivalent sql type of 'data_type' which is a String sql type
        private SqlDbType GetSQLDbType(String dataType)
        {
            // Translates a type name into SqlDbType. numeric maps to Int, and any name not listed
            // falls back to Variant.
            switch (dataType)
            {
                case "varchar":
                    return SqlDbType.VarChar;
                case "nvarchar":
                    return SqlDbType.NVarChar;
                case "numeric":
                    return SqlDbType.Int;
                case "char":
                    return SqlDbType.Char;
            }
            return SqlDbType.Variant;
        }


        // This function is called to retrieve records from the database and update accordingly
       
        public bool GetDataAndConvertMySql()
        {
            // ProgressValue starts at 0, so the percentage is 0 and the else branch shows
            // "Preparing to convert..." until the real maximum is known.
            App.ProgressValue = 0;
            if ((int)((float)App.ProgressValue / (float)App.ProgressMax * 100) > 0)
            {
                App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(delegate()
                {
                    App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)((float)App.ProgressValue / (float)App.ProgressMax * 100);
                    App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = ((int)(((float)App.ProgressValue / (float)App.ProgressMax) * 100)).ToString() + " % Completed";
                    App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                }));
            }
            else
            {
                App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(delegate()
                {
                    App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)((float)App.ProgressValue / (float)App.ProgressMax * 100);
                    App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Preparing to convert...";
                    App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                }));
            }
            // Signals to the progress page that the bar is being restarted for this pass.
            App.ResetProgressBar = true;
            string myConnectionString = App.connectionInfo.ConnectionString;

            string query;
            MySqlConnection MySqlConnectionToOpen = null;
            MySqlConnection MySqlConnectionToExecute = null;
            // Reads and updates go through separate commands, each bound to its own connection:
            // selectCommand uses MySqlConnectionToOpen and updateCommand uses
            // MySqlConnectionToExecute.
            MySqlCommand updateCommand = new MySqlCommand();         // used to update the query to be entered into the new column
            MySqlCommand selectCommand = new MySqlCommand();         // used to fetch records from database to be updated
            // initialize connection object
            MySqlConnectionToOpen = new MySqlConnection(myConnectionString);
            MySqlConnectionToExecute = new MySqlConnection(myConnectionString);
            string concatString = "";
            string concatResultString = ""; 
            string[] split;
            string[] resultSplit;   
            // Values are joined and split on "$=$" so that a whole column can be sent to the
            // converter in one call. The converted text must keep the same separators.
            string[] delimiter = { "$=$" };
            string TableName = App.conversionInfo.NewTableName;
            try
            {
                // If either connection fails to open, the status label shows "Failed to generate"
                // and the method returns false before any data is touched.
                MySqlConnectionToOpen.Open();                    
                MySqlConnectionToExecute.Open();

            }
            catch (Exception ex)
            {
                App.status = "Failed to generate";
                App.ObjPageObjects.ObjProgress.lblProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate()
                        {
                            App.ObjPageObjects.ObjProgress.lblProgress.Content = App.status;
                            App.ObjPageObjects.ObjProgress.lblProgress.UpdateLayout();
                        }
                        ));
                
                return false;
            }      
            selectCommand.Connection = MySqlConnectionToOpen;
            updateCommand.Connection = MySqlConnectionToExecute;

            //get the total no of records for progress bar
            
            int total = 0;
            
            // This first loop only sizes the progress bar. It sums the non-null value counts of
            // every column, so, for example, two columns with 40 and 60 filled rows give a maximum
            // of 100.
            for (int i = 0; i < App.conversionInfo.ColumnsToConvertCount; i++)
            {
                if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                { break; }
                String currentColumnUpdated = App.conversionInfo.ColumnsToConvert[i].Name;
                string retrieveString = "Select " + "COUNT("+currentColumnUpdated+")" + " FROM " + App.conversionInfo.NewTableName+" where "+currentColumnUpdated+" IS NOT NULL";
                selectCommand.CommandText = retrieveString;
                try
                {
                       
                    // A failed count is reported and contributes nothing to the total, so the
                    // bar's maximum can be smaller than the work done.
                    total += int.Parse(selectCommand.ExecuteScalar().ToString());
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Following Error recieved from your MYSQL version: "+ex.Message);
                }
            }
            App.ProgressMax = total;
            App.noOfRecords = total;
            App.IsSetMax = true;

            App.status = "Retrieving and Updating Records....";
            App.ObjPageObjects.ObjProgress.lblProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate()
                        {
                            App.ObjPageObjects.ObjProgress.lblProgress.Content = App.status;
                            App.ObjPageObjects.ObjProgress.lblProgress.UpdateLayout();
                        }
                        ));
            int updateCount = 0;
            // The main loop converts one column per pass: it fetches the column's distinct values,
            // converts them all in one request, and then updates every row that holds each value.
            for (int i = 0; i < App.conversionInfo.ColumnsToConvertCount; i++)
            {
                if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                { break; }
                string currentColToRetrieve = App.conversionInfo.ColumnsToConvert[i].Name;
                String currentColumnUpdated;
                DataSet _singleColumnData = new DataSet();
               // Setting 2 changed the source columns in place inside the copy, so it updates the
               // source name. The other settings update the new column, which the copy UPDATE
               // filled with the source values beforehand.
               if (App.conversionInfo.setting != 2)
                    currentColumnUpdated=App.conversionInfo.ColumnsToConvertNew[i].Name;
               else
                    currentColumnUpdated=App.conversionInfo.ColumnsToConvert[i].Name;


                // GROUP BY returns one row per distinct value, so each value is converted once
                // however many rows hold it. The values are read from the source column of
                // NewTableName.
                string retrieveString = "Select " + App.conversionInfo.ColumnsToConvert[i].Name + " FROM " + App.conversionInfo.NewTableName + " GROUP BY(" + App.conversionInfo.ColumnsToConvert[i].Name + ")";
                selectCommand.CommandText = retrieveString;
                MySqlDataAdapter dataAdapter1 = new MySqlDataAdapter(retrieveString, MySqlConnectionToOpen);
                concatString = "";

                try{
                        if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                        { return false; }
                        // A failure in the fetch, the split or the conversion jumps to Error Code
                        // #1 and skips the rest of this column only.
                        dataAdapter1.Fill(_singleColumnData);
                        foreach (DataRow row in _singleColumnData.Tables[0].Rows)
                            {
                                if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                                { break; }
                                // A NULL value's string form is empty and fails the IsNullOrEmpty
                                // test, so NULLs are never sent for conversion, although they
                                // still count toward progress.
                                String col = row[0].ToString();
                                if (!String.IsNullOrEmpty(col))
                                {
                                    // After the IsNullOrEmpty test this condition always holds, so
                                    // values made only of spaces are also added to the batch.
                                    if (col != "" || col.Trim().Length != 0)
                                    {
                                    concatString += col + "$=$";
                                    }
                                }


                                // updateCount counts distinct values, not rows. For example, with
                                // 5 non-null rows over 3 distinct values, it reaches 3 of a
                                // maximum of 5, so the bar shows 60.
                                updateCount++;
                                if ((int)((float)updateCount / (float)App.ProgressMax * 100) > 0)
                            {
                                App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                new Action(delegate()
                                {
                                    App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)((float)updateCount / (float)App.ProgressMax * 100);
                                    App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = ((int)(((float)updateCount / (float)App.ProgressMax) * 100)).ToString() + " % Completed";
                                    App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                                }));
                            }
                            }
                                // The trailing separator leaves an empty last element. For
                                // example, "ab$=$cd$=$" splits into "ab", "cd" and "". The update
                                // step skips that empty key.
                                split = concatString.Split(delimiter, StringSplitOptions.None);
                            // Option 1 converts by locale with no font type; every other option
                            // passes the font type and the script code instead.
                            if (App.conversionInfo.conversionOption == 1)
                                concatResultString = App.con.SplitRequest(concatString, "", App.conversionInfo.locale);
                            else
                                concatResultString = App.con.SplitRequest(concatString, App.conversionInfo.strFontType, App.conversionInfo.strScriptCode);
                            // resultSplit is indexed in step with split, so the converter must
                            // return one part per input part and in the same order. A shorter
                            // result throws, and Error Code #1 then skips the column.
                            resultSplit = concatResultString.Split(delimiter, StringSplitOptions.None);
                            for (int j = 0; j < split.Length; j++)
                            {
                                if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                                { break; }
                                // A value already in Data keeps its first conversion; a repeated
                                // key does not add a new entry or overwrite the old one.
                                if (!Data.ContainsKey(split[j]))
                                {
                                    Data.Add(split[j], resultSplit[j]);
                                }
                            }
                            // All mappings collected so far are applied, including those from
                            // earlier columns, because Data is never cleared.
                            foreach (string key in Data.Keys)
                            {
                                if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending)
                                { break; }
                                string _key = "";
                                string _val = "";
                                try
                                {
                                    _key = key;
                                    Data.TryGetValue(key, out _val);
                                    // Empty keys, such as the trailing split element, and empty
                                    // conversions are skipped, so a row is never set to an empty
                                    // string.
                                    if (_key != "" && _val != "")
                                    {
                                        // The column is matched against the original text and
                                        // overwritten with the converted text. Parameters carry
                                        // both values, so quotes in the data do not break the
                                        // statement.
                                        query = "update " + TableName + " set " + currentColumnUpdated + " = @val where " + currentColumnUpdated + " = @key";
                                        try
                                        {
                                            updateCommand.CommandText = query;
                                            // The parameters are cleared because the same command
                                            // object is reused for every key.
                                            updateCommand.Parameters.Clear();
                                            updateCommand.Parameters.AddWithValue("@val", _val);
                                            updateCommand.Parameters.AddWithValue("@key", _key);
                                            int records = updateCommand.ExecuteNonQuery();

                                            // records is the number of rows changed by this value.
                                            // Adding it to updateCount gives a rough position, for
                                            // example 3 distinct values with 4 rows changed give
                                            // 7, so the bar can run ahead of the maximum.
                                            App.ProgressValue = (updateCount + records);                                                                                       
                                            if ((int)((float)App.ProgressValue / (float)App.ProgressMax * 100) > 0)
                                            {
                                                App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                new Action(delegate()
                                                {
                                                    App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)((float)App.ProgressValue / (float)App.ProgressMax * 100);
                                                    App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = ((int)(((float)App.ProgressValue / (float)App.ProgressMax) * 100)).ToString() + " % Completed";
                                                    App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                                                }));
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failed update is reported, and the loop goes on
                                            // with the next key.
                                            MessageBox.Show("Error Code #3: Update failed \n" + ex.Message);
                                        }                                            
                                    }
                                    
                                }
                                catch (Exception ex)
                                {
                                   MessageBox.Show("Error Code #2: Conversion failed "+ex.Message);
                                }
                            }                            
                }
                catch (Exception ex)
                {
                    // A column-level failure is reported, and the loop goes on with the next
                    // column.
                    MessageBox.Show("Error Code #1: Outer Loop Transition  \n " + ex.Message);
                }
            }
            // Both connections are closed only here, after every column. Besides a failed open,
            // false is returned only when cancellation is seen just before a column's fetch, so
            // caught errors and later cancellations still end in true.
            MySqlConnectionToExecute.Close();
            MySqlConnectionToOpen.Close();
            App.status = "Conversion complete";
            App.ObjPageObjects.ObjProgress.lblProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate()
                        {
                            App.ObjPageObjects.ObjProgress.lblProgress.Content = "Conversion complete";
                            App.ObjPageObjects.ObjProgress.progressBar1.Value = 100;
                            App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "100 % Completed";
                            
                            // The Cancel button is hidden once the pass ends, because nothing is
                            // left to cancel.
                            App.ObjPageObjects.ObjProgress.btnCancel.Visibility = Visibility.Hidden;

                            App.ObjPageObjects.ObjProgress.lblProgress.UpdateLayout();
                            App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                        }
                        ));
            


            return true;

        }
    }
}
