/*
 * Converts the text in selected columns of an Oracle table into a target encoding or script and
 * writes the results back into the database. Convert is the entry point. It records the server
 * version, lets AlterTable prepare the target columns under one of three settings, and then lets
 * GetDataAndConvert do the data pass. That pass reads the distinct values of each column, sends
 * them in one batch through the shared converter in App.con, and issues one parameterised UPDATE
 * per converted value. The setting methods share the field connection and command, and they rename
 * entries of App.conversionInfo.ColumnsToConvertNew that GetDataAndConvert later reads as update
 * targets, so preparation must run before the data pass. Status and progress go to the progress
 * page through its dispatcher, and cancellation is polled from its background worker throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Oracle.DataAccess.Client;
using Microsoft.Win32;
using MySql.Data.MySqlClient;

namespace CalroNex
{
    /// <summary>
    /// Holds one conversion run for the table described in App.conversionInfo. The constructor must
    /// run first, because it builds the shared connection and installs the converter that
    /// GetDataAndConvert calls.
    /// </summary>
    class OracleTableConverter
    {
        private DataSet ds = new DataSet();
        private string connectionString;
        /// <summary>
        /// Created unopened in the constructor and used by DropTable and the setting methods;
        /// ProcessSettingOne and ProcessSettingTwo open and close it around their own statements.
        /// </summary>
        private OracleConnection objCon;
        /// <summary>
        /// Reused between the steps of the setting methods. ProcessSettingThree runs its final ADD
        /// and UPDATE through the instance left by its last column pass.
        /// </summary>
        private OracleCommand objCom1;
        System.Collections.ArrayList ConvertedResult = new System.Collections.ArrayList();
        System.Collections.ArrayList OriginalValue = new System.Collections.ArrayList();
        System.Collections.ArrayList ColValue = new System.Collections.ArrayList();

        System.Collections.ArrayList[] unicode_data;
        System.Collections.ArrayList[] pkValues;
        System.Collections.ArrayList[] oldValues;

        private int rowCount;
        private string strUnicode;
        private int upperLimit;
        private int lowerLimit;
        private string columnName;

        private string sourceData = "";
        private bool success = true;
        private string constraintName = "";
        /// <summary>
        /// Maps each original text to its converted text. Nothing in this class clears it, so pairs
        /// gathered for earlier columns stay and are also applied to the updates of later columns.
        /// For a given original, only the first conversion seen is kept.
        /// </summary>
        Dictionary<string, string> Data = new Dictionary<string, string>();

        /// <summary>
        /// Reads the connection string once and replaces App.con with a new Converter, so
        /// SplitRequest calls in GetDataAndConvert go to the converter made for this instance.
        /// </summary>
        public OracleTableConverter()
        {
            connectionString = App.connectionInfo.ConnectionString;
            objCon = new OracleConnection(connectionString);
            App.con = new Converter();
        }

        /// <summary>
        /// Method retrieves DBMS Version
        /// </summary>
        public void GetOracleServerVersion()
        {
            // Uses its own connection instead of the shared field, so the version check leaves
            // objCon untouched.
            OracleConnection objCon = new OracleConnection(App.connectionInfo.ConnectionString);
            try
            {
                objCon.Open();
                string version = objCon.ServerVersion.ToString();
                if (version.StartsWith("9"))
                {
                    App.versionInfo = "Oracle 9i(" + (version + ")");
                }
                else if (version.StartsWith("10"))
                {
                    App.versionInfo = "Oracle 10g(" + (version + ")");
                }
                else if (version.StartsWith("11"))
                {
                    App.versionInfo = "Oracle 11g(" + (version + ")");
                }
                else
                {
                    App.versionInfo = "Oracle " + version;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // A failure to open or read is ignored and leaves App.versionInfo as it was; the
                // connection is closed either way.
                objCon.Close();
            }
        }

        #region Conversion Methods

        /// <summary>
        /// Returns false only when AlterTable or GetDataAndConvert reports failure. When the
        /// direction is Forward+Reverse, nothing after the version check runs and the result is
        /// true. The data pass also runs only when App.fType equals oracle exactly.
        /// </summary>
        public bool Convert()
        {
            GetOracleServerVersion();
            if (!(App.conversionInfo.TransDirection == "Forward+Reverse"))
            {
                string starttime = System.DateTime.Now.ToString();
                // Preparation comes first because, for settings 1 and 3, GetDataAndConvert writes
                // into the column names AlterTable stores in ColumnsToConvertNew.
                if (!AlterTable())
                {
                    return false;
                }
               
            
                if(App.fType == "oracle")
                {
                    // Reset so that the data pass starts its progress display from zero.
                    App.ProgressValue = 0;
                    if (!GetDataAndConvert())
                    {
                        return false;
                    }

                    string endtime = System.DateTime.Now.ToString();


                }

            }   
            return true;
        }

        public bool IsTableExists()
        {
            return IsTableExistsOracle();
        }

        /// <summary>
        /// The lookup upper-cases the new table name, so it matches only if TablesList holds names
        /// in upper case, the form Oracle uses for unquoted identifiers.
        /// </summary>
        public bool IsTableExistsOracle()
        {
            if (App.conversionInfo.TablesList.Contains(App.conversionInfo.NewTableName.ToUpper()))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Drops the new table through the shared connection. A database error is shown in a
        /// message box and reported as false; the setting methods that call it go on either way.
        /// </summary>
        public bool DropTable()
        {
            bool boolReturn = false;
            OracleCommand objCommand = new OracleCommand("drop table " + App.conversionInfo.NewTableName);
            try
            {
                objCommand.Connection = objCon;
                boolReturn = DatabaseHandler.ExecuteNonQueryOracle(objCommand);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "GIST Data Converter");
                boolReturn = false;
            }

            return boolReturn;
        }

        /// <summary>
        /// Copies the source table into the new table with CREATE TABLE ... AS SELECT *, which
        /// brings over both the column definitions and every row, so the copy starts out holding
        /// the original text. Any error is shown and yields false.
        /// </summary>
        public bool CreateNewTable(bool boolCopyWholeTable)
        {

            App.status = "Initializing...";
            // Invoke runs the change on the label's UI thread and waits for it, so the call is
            // valid from a worker thread.
            App.ObjPageObjects.ObjProgress.lblProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    App.ObjPageObjects.ObjProgress.lblProgress.Content = "Initializing...";
                })
                );

            string connectionString = App.connectionInfo.ConnectionString;

            OracleConnection connection = null;
            connection = new OracleConnection(connectionString);
            try
            {
                connection.Open();
                bool boolReturn = DatabaseHandler.ExecuteNonQueryOracle(new OracleCommand("CREATE TABLE " + App.conversionInfo.NewTableName + " AS SELECT * FROM " + App.conversionInfo.TableName));
                connection.Close();
                return boolReturn;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "GIST Data Converter");
                return false;
            }
        }

        /// <summary>
        /// Returns one column definition for the ADD list. Every column but the last ends with a
        /// comma, so appending the results for indexes 0 to ColumnsToConvertCount - 1 gives a
        /// comma-separated list. With two columns en_A and en_B of type nvarchar2(2000), the pieces
        /// are " en_A nvarchar2(2000) , " and " en_B nvarchar2(2000)". The name comes from
        /// ColumnsToConvertNew, so it must be set before the call.
        /// </summary>
        public string AddColumnsQuery(int col, string data_type)
        {
            string cmd = "";
            if (col < App.conversionInfo.ColumnsToConvertCount - 1)
                cmd = cmd + " " + App.conversionInfo.ColumnsToConvertNew[col].Name + " " + data_type + " , ";
            else
                cmd = cmd + " " + App.conversionInfo.ColumnsToConvertNew[col].Name + " " + data_type;
            return cmd;
        }

        /// <summary>
        /// Returns one assignment for the SET list of the copy UPDATE, setting the new column equal
        /// to the original column, with the same trailing-comma rule as AddColumnsQuery. Appended
        /// to UPDATE table SET, the pieces copy each original value into its new column for every
        /// row, since the statement has no WHERE clause.
        /// </summary>
        public string CopyColumnDataQuery(int col)
        {
            string cmd = "";
            if (col < App.conversionInfo.ColumnsToConvertCount - 1)
                cmd = cmd + " " + App.conversionInfo.ColumnsToConvertNew[col].Name + "  = " + App.conversionInfo.ColumnsToConvert[col].Name + " ,";
            else
                cmd = cmd + " " + App.conversionInfo.ColumnsToConvertNew[col].Name + " = " + App.conversionInfo.ColumnsToConvert[col].Name + " ";
            return cmd;

        }

        /// <summary>
        /// Adds one new column per selected column and copies the original values into it. The two
        /// arguments arrive from AlterTable already holding the ALTER TABLE ... ADD ( and UPDATE
        /// ... SET prefixes for the source table. This method appends the per-column pieces, runs
        /// the ADD and then the copy, and returns the result of the last statement run. A
        /// cancellation seen at the start returns false.
        /// </summary>
        public bool ProcessSettingOne(string addColumnCmd,string copyCmd)
        {
            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                return false;

            bool execution = false;
            string data_type = "";
            string pkCmd = "";

            

            // A cancellation breaks this loop, but the ADD and copy after it still run with the
            // pieces collected so far.
            for (int i = 0; i < App.conversionInfo.ColumnsToConvertCount; i++)
            {
                if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                    break;

                data_type = ModifyDatatype(i);
                List<string> columns = new List<string>();
                // The new name depends on the option. Option 2 gives Unicode_NAME, and any value
                // other than 2 or 3 gives locale_NAME, such as en_NAME for locale en. With option
                // 3 the name is kept and the method returns true at once, before any column is
                // added or copied.
                if (App.conversionInfo.conversionOption == 2)
                    App.conversionInfo.ColumnsToConvertNew[i].Name = "Unicode_" + App.conversionInfo.ColumnsToConvert[i].Name;
                else if (App.conversionInfo.conversionOption == 3)
                {
                    App.conversionInfo.ColumnsToConvertNew[i].Name = App.conversionInfo.ColumnsToConvert[i].Name;
                  return true;
                }
                else
                    App.conversionInfo.ColumnsToConvertNew[i].Name = App.conversionInfo.locale + "_" + App.conversionInfo.ColumnsToConvert[i].Name;
                // An existing column with the target name is dropped first, so the single ADD
                // statement does not fail on a duplicate name. Oracle stores unquoted table and
                // column names in upper case, so both names are upper-cased for the lookup.
                if (App.conversionInfo.IsTableExists)//check if the column from converted result already exists
                {
                    try
                    {
                        if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                            return false;
                        objCon.Open();
                        objCom1 = new OracleCommand();
                        objCom1.Connection = objCon;
                        objCom1.CommandType = CommandType.Text;
                        // The table name is passed as the bind variable :tableName rather than
                        // joined into the query text.
                        objCom1.CommandText = "SELECT  column_name from all_tab_columns where table_name = :tableName";
                        objCom1.Parameters.Add(new OracleParameter("tableName", App.conversionInfo.NewTableName.ToUpper()));

                        OracleDataReader obRreader = objCom1.ExecuteReader();
                        while (obRreader.Read())
                        {
                            // A cancellation stops the reader early, so the list of existing
                            // columns may be partial.
                            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                                break;
                            columns.Add(obRreader.GetString(0));
                        }
                        obRreader.Close();
                        objCon.Close();
                    }
                    catch (Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(ex.Message, "GIST Data Converter");
                    }
                }
                if (columns != null)
                {
                    try
                    {

                        if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                            return false;
                        objCon.Open();
                        objCom1 = new OracleCommand();
                        objCom1.Connection = objCon;
                        foreach (string col in columns)
                        {
                            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                                break;
                            // The comparison is exact and case-sensitive, and the loop does not
                            // stop at a match, so every listed column equal to the upper-cased new
                            // name is dropped.
                            if (col == App.conversionInfo.ColumnsToConvertNew[i].Name.ToUpper())
                            {
                                string dropCmd = "ALTER TABLE " + App.conversionInfo.NewTableName + " DROP COLUMN " + App.conversionInfo.ColumnsToConvertNew[i].Name;
                                objCom1.CommandText = dropCmd;
                                execution = DatabaseHandler.ExecuteNonQueryOracle(objCom1);
                            }
                        }
                        objCon.Close();
                    }
                    catch (Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(ex.Message, "GIST Data Converter");
                    }
                }
                // Pieces are appended even when the existence check failed, since its errors are
                // only shown.
                addColumnCmd = addColumnCmd + AddColumnsQuery(i, data_type);
                copyCmd = copyCmd + CopyColumnDataQuery(i);
            }
            try
            {
                // pkCmd stays empty, so the statement is the prefix, the column list and the
                // closing parenthesis, such as ALTER TABLE T ADD (  en_A nvarchar2(2000) ,  en_B
                // nvarchar2(2000) ). The copy runs after the ADD because it assigns to the new
                // columns.
                objCom1 = new OracleCommand(addColumnCmd + pkCmd + " )");
                execution = DatabaseHandler.ExecuteNonQueryOracle(objCom1);

                objCom1 = new OracleCommand(copyCmd);
                execution = DatabaseHandler.ExecuteNonQueryOracle(objCom1);

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "GIST Data Converter");
            }

            return execution;
        }

        /// <summary>
        /// Changes column types in a fresh copy instead of adding columns. Any existing new table
        /// is dropped, the source is copied into it, and each selected column is altered in place
        /// with ALTER TABLE ... MODIFY to the type from ModifyDatatype. The incoming argument is
        /// replaced on every pass, and the result is that of the last MODIFY, or false if none ran.
        /// </summary>
        public bool ProcessSettingTwo(string addColumnCmd)
        {
            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                return false;

            bool execution = false;
            string data_type = "";

            try
            {
                // Opening and closing objCon here tests whether it can connect; a failure is only
                // shown, and the method goes on.
                objCom1 = new OracleCommand();
                objCon.Open();
                objCom1.Connection = objCon;
                objCon.Close();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "GIST Data Converter");
            }
            // Dropping first frees the name for the CREATE TABLE ... AS SELECT that follows.
            if (App.conversionInfo.IsTableExists)
                DropTable();

            // The copy carries the original rows. In the data pass, setting 2 writes the converted
            // text back into the original column names of this copy.
            CreateNewTable(false);

            for (int i = 0; i < App.conversionInfo.ColumnsToConvertCount; i++)
            {
                if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                    break;
                addColumnCmd = "ALTER TABLE " + App.conversionInfo.NewTableName + " MODIFY ";
                data_type = ModifyDatatype(i);

                try
                {
                    // For example, a char column of size 10 gives ALTER TABLE T MODIFY  NAME
                    // nchar(30).
                    addColumnCmd = addColumnCmd + " " + App.conversionInfo.ColumnsToConvertNew[i].Name + " " + data_type;
                    objCom1.CommandText = addColumnCmd;
                    execution = DatabaseHandler.ExecuteNonQueryOracle(objCom1);

                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message, "GIST Data Converter");
                }
            }
            objCon.Close();
            return execution;
        }

        /// <summary>
        /// Works like ProcessSettingOne but on the new table. The incoming prefixes are replaced
        /// with ones that name NewTableName, and the new table is recreated from the source when
        /// boolCreateNewTable is set. Every new column is named locale_NAME whatever the conversion
        /// option. The method returns the result of the last statement run.
        /// </summary>
        public bool ProcessSettingThree(string addColumnCmd,string copyCmd)
        {
            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                return false;

            bool execution = false;

            addColumnCmd = "ALTER TABLE " + App.conversionInfo.NewTableName + " ADD ( ";
            copyCmd = "UPDATE " + App.conversionInfo.NewTableName + " SET ";

            string data_type = "";
            // When a new table is wanted, an existing one is dropped first, because CREATE TABLE
            // ... AS SELECT cannot reuse a taken name. Without boolCreateNewTable, the new table
            // is altered as it already stands.
            if (App.conversionInfo.IsTableExists && (App.conversionInfo.boolCreateNewTable))
            {
                DropTable();
                CreateNewTable(true);
            }
            else if (App.conversionInfo.boolCreateNewTable)
                CreateNewTable(true);

            for (int i = 0; i < App.conversionInfo.ColumnsToConvertCount; i++)
            {
                if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                    break;

                data_type = ModifyDatatype(i);
                List<string> columns = new List<string>();
                // The name is always the locale, an underscore and the original name, such as
                // en_NAME; conversionOption is not consulted here.
                App.conversionInfo.ColumnsToConvertNew[i].Name = App.conversionInfo.locale + "_" + App.conversionInfo.ColumnsToConvert[i].Name;
                if (App.conversionInfo.IsTableExists)//check if the column from converted result already exists
                {
                    try
                    {
                        if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                            return false;
                        objCon.Open();
                        objCom1 = new OracleCommand();
                        objCom1.Connection = objCon;
                        objCom1.CommandType = CommandType.Text;
                        objCom1.CommandText = "SELECT  column_name from all_tab_columns where table_name = :tableName";
                        objCom1.Parameters.Add(new OracleParameter("tableName", App.conversionInfo.NewTableName.ToUpper()));

                        OracleDataReader obRreader = objCom1.ExecuteReader();
                        while (obRreader.Read())
                        {
                            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                                break;
                            columns.Add(obRreader.GetString(0));
                        }
                        obRreader.Close();
                        objCon.Close();
                    }
                    catch (Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(ex.Message, "GIST Data Converter");
                    }
                }
                if (columns != null)
                {
                    objCom1 = new OracleCommand();
                    try
                    {

                        if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                            return false;
                        objCom1.Connection = objCon;
                        // Unlike ProcessSettingOne, the loop stops at the first match, so at most
                        // one column is dropped per selected column.
                        foreach (string col in columns)//check which column exists
                        {
                            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                                break;
                            if (col == App.conversionInfo.ColumnsToConvertNew[i].Name.ToUpper())
                            {
                                string dropCmd = "ALTER TABLE " + App.conversionInfo.NewTableName + " DROP COLUMN " + App.conversionInfo.ColumnsToConvertNew[i].Name;
                                objCom1.CommandText = dropCmd;
                                execution = DatabaseHandler.ExecuteNonQueryOracle(objCom1);
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(ex.Message, "GIST Data Converter");
                    }
                }
                addColumnCmd = addColumnCmd + AddColumnsQuery(i, data_type);
                copyCmd = copyCmd + CopyColumnDataQuery(i);

            }
            try
            {
                // Closes the ADD list, such as ALTER TABLE NEWT ADD (  en_A nvarchar2(2000) ). The
                // copy follows because it assigns to the columns just added.
                objCom1.CommandText = addColumnCmd + " )";
                execution = DatabaseHandler.ExecuteNonQueryOracle(objCom1);

                objCom1.CommandText = copyCmd;
                execution = DatabaseHandler.ExecuteNonQueryOracle(objCom1);

            }
            catch (Exception ex)
            {
                // On failure the shared connection is closed before the error is shown.
                objCon.Close();
                System.Windows.Forms.MessageBox.Show(ex.Message, "GIST Data Converter");
            }

            return execution;
        }

        /// <summary>
        /// Chooses the Unicode type for one selected column from its source type, compared in lower
        /// case. Every variable-length or text type listed becomes nvarchar2(2000). char and nchar
        /// stay fixed length at three times the size, so char(10) becomes nchar(30). Any other type
        /// returns null.
        /// </summary>
        public string ModifyDatatype(int col)
        {
            string data_type = null;
            switch (App.conversionInfo.ColumnsToConvert[col].Datatype.ToLower())
            {
                case "varchar":
                case "varchar2":
                case "nvarchar":
                case "nvarchar2":
                case "text":
                case "ntext":
                    data_type = "nvarchar2(2000)";
                    break;

                case "char":
                case "nchar":
                    int new_size = App.conversionInfo.ColumnsToConvert[col].Size * 3;
                    data_type = "nchar(" + new_size + ")";
                    break;
            }

            return data_type;
        }

        #endregion


        /// <summary>
        /// Builds ADD and UPDATE prefixes for the source table and hands them to the routine chosen
        /// by App.conversionInfo.setting; settings 2 and 3 replace them with their own. A setting
        /// other than 1, 2 or 3 runs nothing and returns false, which makes Convert return false.
        /// </summary>
        public bool AlterTable()
        {
            bool execution = false;
            string addColumnCmd = "";
            string copyCmd = "";
            addColumnCmd = "ALTER TABLE " + App.conversionInfo.TableName + " ADD ( ";
            copyCmd = "UPDATE " + App.conversionInfo.TableName + " SET ";
            if (App.conversionInfo.setting == 3)
            {
                execution = ProcessSettingThree(addColumnCmd,copyCmd);

            }
            else if (App.conversionInfo.setting == 2)
            {
                execution = ProcessSettingTwo(addColumnCmd);
            }
            else if (App.conversionInfo.setting == 1)
            {

                execution = ProcessSettingOne(addColumnCmd,copyCmd);

            }
            return execution;
        }

        /// <summary>
        /// Runs the data pass over the new table. For each selected column it reads the distinct
        /// original values and joins them with the $=$ separator into one request to
        /// App.con.SplitRequest. It then pairs original and converted pieces by position in Data
        /// and runs one UPDATE per pair that replaces the old text with the new text in the target
        /// column. It returns false only when the connections cannot be opened, or on a
        /// cancellation at the start or before a column's values are read. Failures inside a column
        /// are shown, and the pass moves on.
        /// </summary>
        public bool GetDataAndConvert() 
        {
            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                return false;

            App.ProgressValue = 0;
            // ProgressValue was just set to 0, so with a positive maximum the percentage is 0 and
            // the else branch shows Preparing to convert....
            if ((int)((((float)App.ProgressValue / (float)App.ProgressMax) * 100)) > 0)
            {
                App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate()
                    {

                        App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)((((float)App.ProgressValue / (float)App.ProgressMax) * 100));
                        App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = ((int)((((float)App.ProgressValue / (float)App.ProgressMax) * 100))).ToString() + " % Completed";
                        App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();

                    })
                    );
            }
            else
            {
                App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate()
                    {

                        App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)((((float)App.ProgressValue / (float)App.ProgressMax) * 100));
                        App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Preparing to convert...";
                        App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();

                    })
                    );
            }

            App.ResetProgressBar = true;
            string connectionString = App.connectionInfo.ConnectionString;
            string sqlCommand;
            string separator = "$=$";
            OracleConnection con = null;
            OracleConnection con1 = null;
            OracleCommand cmd = new OracleCommand();
            OracleCommand cmd1 = new OracleCommand();

            // con serves the count and the SELECT adapter, and con1 serves the UPDATE command, so
            // reads and updates do not share a connection.
            con = new OracleConnection(connectionString);
            con1 = new OracleConnection(connectionString);

            string sValue = "";
            string resultString = "";
            string[] originalPieces = null;
            string[] convertedPieces = null;
            string[] Sep = { separator };

            //Oracle Converted Table Name
            string newTableName = App.conversionInfo.NewTableName;

            try
            {
                con.Open();
                con1.Open();

            }
            catch (Exception)
            {
                //failed
                App.status = "Failed to generate";
                App.ObjPageObjects.ObjProgress.lblProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate()
                    {
                        App.ObjPageObjects.ObjProgress.lblProgress.Content = App.status;
                        App.ObjPageObjects.ObjProgress.lblProgress.UpdateLayout();
                    })
                    );
                return false;
            }


            cmd1.Connection = con; //source connection
            cmd.Connection = con1; //destination connection

            int recordCount = 0;
            // Counts rows of the new table, the same table the SELECTs and UPDATEs below use.
            string query = "Select COUNT(*) FROM " + App.conversionInfo.NewTableName;
            cmd1.CommandText = query;

            try
            {
                // ExecuteScalar returns the COUNT(*) as an object, so it is parsed through its
                // text.
                recordCount = recordCount + int.Parse(cmd1.ExecuteScalar().ToString());
            }
            catch (Exception ex)
            {
                // A failed count leaves recordCount at 0, and the conversion continues.
                System.Windows.Forms.MessageBox.Show("Following Error recieved from your MYSQL version: " + ex.Message);
            }


            // The maximum is doubled so that rows read plus updates performed together approach
            // 100 %. With 50 rows the maximum is 100. If the count query fails, recordCount stays 0.
            App.ProgressMax = recordCount * 2;
            App.noOfRecords = recordCount;
            App.IsSetMax = true;
            App.status = "Retrieving and Updating Records....";
            App.ObjPageObjects.ObjProgress.lblProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate()
                    {
                        App.ObjPageObjects.ObjProgress.lblProgress.Content = App.status;
                        App.ObjPageObjects.ObjProgress.lblProgress.UpdateLayout();
                    })
                    );
            int updateCount = 0;

            for (int n = 0; n < App.conversionInfo.ColumnsToConvertCount; n++)
            {
                if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                    break;

                string primaryKey = App.conversionInfo.ColumnsToConvert[n].Name;
                DataSet dataSet1 = new DataSet();
                string columnName = "";
                // Settings 1 and 3 write into the added column, such as en_NAME, while setting 2
                // writes back into the original column. Values are always read from the original
                // column.
                if (App.conversionInfo.setting != 2)
                    columnName = App.conversionInfo.ColumnsToConvertNew[n].Name;
                else
                    columnName = App.conversionInfo.ColumnsToConvert[n].Name;
                // GROUP BY on the single column returns each distinct value once, with one row for
                // NULL. Each text is therefore converted and updated once, however many rows share
                // it.
                query = "Select " + App.conversionInfo.ColumnsToConvert[n].Name + " FROM " + App.conversionInfo.NewTableName + " GROUP BY(" + App.conversionInfo.ColumnsToConvert[n].Name + ")";
                cmd1.CommandText = query;
                OracleDataAdapter adapter = new OracleDataAdapter(query, con);
                resultString = "";
                try
                {
                    if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                    {
                        con1.Close();
                        con.Close();
                        return false;
                    }
                    adapter.Fill(dataSet1);
                    foreach (DataRow row in dataSet1.Tables[0].Rows)
                    {

                        if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                            break;
                        sValue = row[0].ToString();

                        // NULL arrives as DBNull, whose text is empty, so it is skipped along with
                        // empty strings; a value made only of spaces is still added.
                        if (!string.IsNullOrEmpty(sValue))
                        {
                            if (sValue != "" || sValue.Trim().Length != 0)
                            {
                                // Each value is followed by the separator. Two values abc and def
                                // give abc$=$def$=$, which splits into three pieces, the last one
                                // empty.
                                resultString = resultString + sValue + "$=$";
                            }
                        }
                        // updateCount counts distinct values read here and successful updates
                        // below, both against ProgressMax. With one column of 50 rows and 20
                        // distinct values, it reaches 40 of 100, that is 40 %, before the final
                        // 100 % is set.
                        updateCount++;
                        // The percentage is truncated to an integer, and the bar is touched only
                        // once it reaches 1. With a maximum of 300, counts 1 and 2 give 0 and are
                        // skipped, and count 3 gives 1.
                        if ((int)((((float)updateCount / (float)App.ProgressMax) * 100)) > 0)
                        {
                            // Invoke runs the delegate synchronously, so it reads updateCount as
                            // it stands at this point.
                            App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                                delegate()
                                {

                                    App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)((((float)updateCount / (float)App.ProgressMax) * 100));
                                    App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = ((int)((((float)updateCount / (float)App.ProgressMax) * 100))).ToString() + " % Completed";
                                    App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();

                                })
                           );
                        }

                    }

                    originalPieces = resultString.Split(Sep, System.StringSplitOptions.None);
                 
                 
                    // Option 1 asks for conversion by locale with no font type; any other option
                    // passes the selected font type and script code.
                    if (App.conversionInfo.conversionOption == 1)
                    {
                        resultString = App.con.SplitRequest(resultString, "", App.conversionInfo.locale);
                    }
                    else
                    {
                        resultString = App.con.SplitRequest(resultString, App.conversionInfo.strFontType, App.conversionInfo.strScriptCode);

                    }
                    convertedPieces = resultString.Split(Sep, System.StringSplitOptions.None);

                    // Pieces are paired by position, so the converted string must contain exactly
                    // as many separators as the original. If it has fewer pieces,
                    // convertedPieces[sCounter] throws, and the outer catch ends work on this
                    // column with Error Code #1.
                    for (int sCounter = 0; sCounter < originalPieces.Length; sCounter++)
                    {
                        if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                            break;

                        // Only the first conversion of an original text is stored, so a text
                        // already in Data from an earlier column keeps its earlier result.
                        if (!Data.ContainsKey(originalPieces[sCounter]))
                        {
                            Data.Add(originalPieces[sCounter], convertedPieces[sCounter]);
                        }
                    }

                    

                    // Iterates over all of Data, so pairs collected for earlier columns are also
                    // tried against this column. They change only rows whose target column holds
                    // that old text.
                    foreach (var key in Data.Keys)
                    {
                        if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                            break;

                        string newValue = "";
                        string oldValue = "";
                        try
                        {
                            oldValue = key;
                            string tempValue;
                            Data.TryGetValue(key, out tempValue);
                            newValue = tempValue;
                            // Pairs with an empty side are skipped, which covers the empty piece
                            // after the final separator.
                            if (!string.IsNullOrEmpty(oldValue) && !string.IsNullOrEmpty(newValue))
                            {
                                //Update the replaced values in Row/Cell of the selected columns
                                sqlCommand = "update " + newTableName + " set " + columnName + " = :newValue where " + columnName + " = :oldValue";
                                try
                                {
                                    // BindByName makes :newValue and :oldValue bind by name
                                    // instead of ODP.NET's default positional binding. Parameters
                                    // are cleared first because the same command is reused for
                                    // every pair.
                                    cmd.CommandText = sqlCommand;
                                    cmd.BindByName = true;
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.Add(new OracleParameter("newValue", OracleDbType.NVarchar2, newValue, ParameterDirection.Input));
                                    cmd.Parameters.Add(new OracleParameter("oldValue", OracleDbType.NVarchar2, oldValue, ParameterDirection.Input));
                                    
                                    // Progress advances one step per statement that changed at
                                    // least one row, however many rows it changed. The
                                    // post-increment stores the count before the step: with
                                    // updateCount at 20, ProgressValue becomes 20 and updateCount
                                    // becomes 21.
                                    if (cmd.ExecuteNonQuery() > 0)
                                    {
                                        App.ProgressValue = updateCount++;
                                    }
                                    if ((int)((((float)App.ProgressValue / (float)App.ProgressMax) * 100)) > 0 && success)
                                    {
                                        App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                                        delegate()
                                        {

                                            App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)((((float)App.ProgressValue / (float)App.ProgressMax) * 100));
                                            App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = ((int)((((float)App.ProgressValue / (float)App.ProgressMax) * 100))).ToString() + " % Completed";
                                            App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();

                                        })
                                        );

                                    }

                                }
                                catch (Exception ex)
                                {
                                    System.Windows.Forms.MessageBox.Show("Error Code #3: Update failed \n" + ex.Message + "\n  oldVal= " + oldValue );
                                }

                            }

                        }

                        catch (Exception ex)
                        {
                            System.Windows.Forms.MessageBox.Show("Error Code #2: Conversion failed " + ex.Message);
                        }
                    }

                }
                catch (Exception ex)
                {
                    // This ends work on the current column only; the for loop then continues with
                    // the next column.
                    System.Windows.Forms.MessageBox.Show("Error Code #1: Outer Loop Transition  \n " + ex.Message);
                }

            }

            // Reached after the last column and also after a cancellation breaks out of the loops.
            // The page then shows completion at 100 % and hides the cancel button, and the method
            // returns true.
            con1.Close();
            con.Close();
            App.status = "Conversion complete";
            App.ObjPageObjects.ObjProgress.lblProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    App.ObjPageObjects.ObjProgress.lblProgress.Content = "Conversion complete";
                    App.ObjPageObjects.ObjProgress.progressBar1.Value = 100;
                    App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "100 % Completed";
                    App.ObjPageObjects.ObjProgress.btnCancel.Visibility = Visibility.Hidden;
                    App.ObjPageObjects.ObjProgress.lblProgress.UpdateLayout();
                    App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                })
                );
            return true;
        }
    }

}
