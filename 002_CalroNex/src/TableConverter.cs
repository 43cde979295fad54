/*
 * Converts the text held in chosen columns of a SQL Server or MySQL table, picked by App.fType,
 * and writes the converted text back to the database. Convert drives the work: unless the
 * direction is "Forward+Reverse", AlterTable prepares the target columns under one of three
 * settings, and then the matching GetDataAndConvert method runs. That method reads each column's
 * distinct values, joins them with "$=$" into a single App.con.ConvertReq request, splits the
 * reply and issues one parameterized UPDATE per original/converted pair. All settings, the
 * connection string, progress counters and the background worker's cancellation flag live in
 * static App members that every method reads. Progress and status text reach the window through
 * Dispatcher.Invoke. Most failures are shown in a MessageBox and reported as a false return.
 */
using System;
using System.Collections;
using System.Windows.Threading;
using System.Data;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Windows;
using System.Text;

namespace CalroNex
{
    /// <summary>
    /// Holds one per-provider connection and command pair, plus a dictionary of
    /// original-to-converted values that persists for the life of the instance.
    /// </summary>
    class TableConverter
    {

        /// <summary>
        /// Copied from App.connectionInfo in the constructor; the data-conversion methods read the
        /// App value again instead of this field.
        /// </summary>
        private string connectionString;
        /// <summary>
        /// Only one of objCon and myConnection is created, chosen by App.fType; the other stays
        /// null, so each branch must touch only its own provider's objects.
        /// </summary>
        private SqlConnection objCon = null;
        /// <summary>
        /// Reassigned freely by the setting methods; ProcessSettingThree runs its final commands on
        /// whatever instance the column loop left here.
        /// </summary>
        private SqlCommand objCom1 = null;
        private MySqlConnection myConnection = null;
        private MySqlCommand myCommand1 = null;

        private DataSet ds = new DataSet();
        private ArrayList ConvertedResult = new ArrayList();
        private ArrayList OriginalValue = new ArrayList();
        private ArrayList ColValue = new ArrayList();
        /// <summary>
        /// Maps an original value to its converted text; a key that is already present keeps its
        /// first converted value, because later duplicates are skipped rather than overwritten.
        /// </summary>
        private Dictionary<string, string> Data = new Dictionary<string, string>();
        private bool success = true;
        /// <summary>
        /// Set to the source column currently being processed by GetDataAndConvert.
        /// </summary>
        private string columnName;

        /// <summary>
        /// Creates the provider connection that fits App.fType and installs a fresh shared
        /// Converter in App.con for the conversion methods. If cancellation is already pending it
        /// returns first, so both connections stay null and App.con is not replaced.
        /// </summary>
        public TableConverter()
        {
            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
            {
                return;
            }

            this.connectionString = App.connectionInfo.ConnectionString;

            if (App.fType == "mssql")
            {
                this.objCon = new SqlConnection(this.connectionString);
            }
            else if (App.fType == "mysql")
            {
                this.myConnection = new MySqlConnection(this.connectionString);
            }

            // GetDataAndConvert and GetDataAndConvertMySql call ConvertReq through App.con, so it
            // must be assigned before they run.
            App.con = new Converter();

        }

        /// <summary>
        /// Returns true without touching the database when TransDirection is "Forward+Reverse".
        /// Otherwise it prepares the columns first and converts data second; a false return from
        /// either step stops it with false. Every fType other than "mssql" takes the MySQL data
        /// path.
        /// </summary>
        public bool Convert()
        {
            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
            {
                return false;
            }

            // AlterTable must finish before the data step, because the data step writes into the
            // columns or table that it sets up.
            if (App.conversionInfo.TransDirection != "Forward+Reverse")
            {
                if (this.AlterTable() == false)
                {
                    return false;
                }
                if (App.fType == "mssql")
                {
                    if (this.GetDataAndConvert() == false)
                    {
                        return false;
                    }
                }
                else
                {
                    if (this.GetDataAndConvertMySql() == false)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Sends the check to the provider; any fType other than "mssql" is handled as MySQL.
        /// </summary>
        public bool IsTableExists()
        {
            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
            {
                return false;
            }

            if (App.fType == "mssql")
            {
                return this.IsTableExistsMsSql();
            }
            else
            {
                return this.IsTableExistsMySql();
            }
        }

        /// <summary>
        /// Counts rows in sysobjects whose name equals NewTableName, using its own short-lived
        /// connection that the finally block closes. sysobjects lists objects of every kind, so a
        /// view or procedure with that name also yields true. Any exception, including a failed
        /// Open, returns false and so reads as "table absent".
        /// </summary>
        public bool IsTableExistsMsSql()
        {
            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
            {
                return false;
            }

            string query = "SELECT COUNT(*) FROM sysobjects WHERE  name = @name";
            SqlConnection connection = new SqlConnection(App.connectionInfo.ConnectionString);
            SqlCommand command = new SqlCommand(query);
            // The table name goes in as a parameter here, so quotes inside it do not alter the
            // query text.
            command.Parameters.AddWithValue("@name", App.conversionInfo.NewTableName);
            command.Connection = connection;

            try
            {
                connection.Open();
                // COUNT(*) comes back as an int, which lets the direct cast succeed.
                int result = (int)command.ExecuteScalar();

                if (result > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Makes no database call; it looks up the lowercased NewTableName in the cached
        /// TablesList. A match therefore needs TablesList to hold lowercase names that were filled
        /// in before this call.
        /// </summary>
        public bool IsTableExistsMySql()
        {
            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
            {
                return false;
            }

            if (App.conversionInfo.TablesList.Contains(App.conversionInfo.NewTableName.ToLower()) == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Drops NewTableName through the provider's field connection and returns the handler's
        /// result. An exception is shown and gives false, and an fType that matches neither
        /// provider also returns false.
        /// </summary>
        public bool DropTable()
        {
            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
            {
                return false;
            }

            bool success = false;

            if (App.fType == "mssql")
            {
                // The table name is joined into the statement text without brackets or quoting.
                SqlCommand drop = new SqlCommand("drop table " + App.conversionInfo.NewTableName);
                try
                {
                    drop.Connection = objCon;
                    success = DatabaseHandler.ExecuteNonQuery(drop);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "GIST Data Converter");
                    success = false;
                }

                return success;
            }
            else if (App.fType == "mysql")
            {
                MySqlCommand drop = new MySqlCommand("drop table " + App.conversionInfo.NewTableName, myConnection);
                try
                {
                    success = DatabaseHandler.ExecuteNonQueryMySQL(drop);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "GIST Data Converter");
                    success = false;
                }

                return success;
            }

            return success;
        }

        /// <summary>
        /// Makes NewTableName a full copy of TableName, columns and rows alike: SELECT INTO on SQL
        /// Server and CREATE TABLE AS SELECT on MySQL. It shows "Initializing..." first and returns
        /// the handler's result, or false after an exception has been shown.
        /// </summary>
        public bool CreateNewTable(bool boolCopyWholeTable)
        {
            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
            {
                return false;
            }

            App.status = "Initializing...";
            bool created = false;
            // Invoke runs the label change on the label's dispatcher thread and waits for it to
            // finish before the copy starts.
            App.ObjPageObjects.ObjProgress.lblProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                App.ObjPageObjects.ObjProgress.lblProgress.Content = "Initializing...";
            }));

            try
            {
                // SELECT INTO and CREATE TABLE AS SELECT both fail when NewTableName already
                // exists, so callers drop the table first when it is present.
                if (App.fType == "mssql")
                {
                    this.objCon.Open();
                    SqlCommand createNewStructure = new SqlCommand("select * into " + App.conversionInfo.NewTableName + " from " + App.conversionInfo.TableName);
                    created = DatabaseHandler.ExecuteNonQuery(createNewStructure);
                    this.objCon.Close();
                }
                else if (App.fType == "mysql")
                {
                    this.myConnection.Open();
                    MySqlCommand createNewStructure = new MySqlCommand("CREATE TABLE " + App.conversionInfo.NewTableName + " AS SELECT * FROM " + App.conversionInfo.TableName, this.myConnection);
                    created = DatabaseHandler.ExecuteNonQueryMySQL(createNewStructure);
                    this.myConnection.Close();
                }

                return created;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "GIST Data Converter");
                return false;
            }
        }

        /// <summary>
        /// Returns the column-definition fragment for one entry in an ALTER TABLE ... ADD list,
        /// with a trailing separator on every column except the last. With two columns, col 0 gives
        /// "[L_Name]  nvarchar(max) , " and col 1 gives "[L_Code] nchar(30)", so the joined list
        /// ends without a dangling comma.
        /// </summary>
        public string AddColumnsQuery(int col, string data_type)
        {
            string query = "";
            // The last index is ColumnsToConvertCount - 1, and only that index leaves out the
            // separator.
            if (col < App.conversionInfo.ColumnsToConvertCount - 1)
            {
                query += "[" + App.conversionInfo.ColumnsToConvertNew[col].Name + "] " + data_type + " , ";
            }
            else
            {
                query += "[" + App.conversionInfo.ColumnsToConvertNew[col].Name + "] " + data_type;
            }
            return query;
        }

        /// <summary>
        /// Returns one "[new] = [old]" assignment for an UPDATE ... SET list, which copies the
        /// source column into its new column. Every column except the last gets a trailing comma.
        /// For two columns the full text reads "[L_Name] = [Name],[L_Code] = [Code]".
        /// </summary>
        public string CopyColumnDataQuery(int col)
        {
            string query = "";
            if (col < App.conversionInfo.ColumnsToConvertCount - 1)
            {
                query += "[" + App.conversionInfo.ColumnsToConvertNew[col].Name + "] = [" + App.conversionInfo.ColumnsToConvert[col].Name + "],";
            }
            else
            {
                query += "[" + App.conversionInfo.ColumnsToConvertNew[col].Name + "] = [" + App.conversionInfo.ColumnsToConvert[col].Name + "]";
            }
            return query;
        }

        /// <summary>
        /// Adds one new column per converted column to the table named in the incoming commands and
        /// copies the source values into it. For each column it sets the new name, looks up the
        /// target's existing columns when the table exists, drops any column that already has the
        /// new name, and appends fragments to the ADD and SET commands. After the loop it runs the
        /// combined ALTER first and the UPDATE second. Only the result of the last command is
        /// returned.
        /// </summary>
        public bool ProcessSettingOne(string addColumnCmd, string copyCmd)
        {
            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
            {
                return false;
            }

            bool success = false;
            string dataType;
            string query3 = "";

            // A pending cancellation ends the loop early, and the commands built so far still run
            // after it.
            for (int i = 0; i < App.conversionInfo.ColumnsToConvertCount; i++)
            {
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                {
                    break;
                }
                // Works out the target type from the source column's datatype before the new name
                // is set; the two do not depend on each other.
                dataType = ModifyDatatype(i);
                List<string> strCol = new List<string>();
                // Option 2 prefixes "Unicode_", and any other option prefixes the locale plus "_".
                // With locale "L", the column "Name" becomes "L_Name".
                if (App.conversionInfo.conversionOption == 2)
                {
                    // Writes the new name into the shared ColumnsToConvertNew entry, which
                    // AddColumnsQuery, CopyColumnDataQuery and the data-conversion methods read
                    // later.
                    App.conversionInfo.ColumnsToConvertNew[i].Name = "Unicode_" + App.conversionInfo.ColumnsToConvert[i].Name;
                }
                else
                {
                    App.conversionInfo.ColumnsToConvertNew[i].Name = App.conversionInfo.locale + "_" + App.conversionInfo.ColumnsToConvert[i].Name;
                }
                //----------------------------checks if the column exists previously-------------------------
                if (App.conversionInfo.IsTableExists == true)
                {
                    try
                    {
                        // The column list is read from NewTableName, even though the ALTER prefix
                        // that AlterTable supplies names TableName.
                        if (App.fType == "mssql")
                        {
                            this.objCon.Open();
                            objCom1 = new SqlCommand();
                            objCom1.Connection = this.objCon;

                            objCom1.CommandType = CommandType.StoredProcedure;
                            objCom1.CommandText = "sp_columns";

                            objCom1.Parameters.Add("@table_name", SqlDbType.NVarChar, 255);
                            objCom1.Parameters["@table_name"].Value = App.conversionInfo.NewTableName;
                            objCom1.Parameters["@table_name"].Direction = ParameterDirection.Input;
                            // sp_columns returns one row per column of the named table.
                            SqlDataReader dr = objCom1.ExecuteReader();



                            while (dr.Read())
                            {
                                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                                {
                                    break;
                                }
                                // In the sp_columns result, index 3 is COLUMN_NAME.
                                strCol.Add(dr.GetString(3));
                            }
                            dr.Close();
                            this.objCon.Close();
                        }
                        else if (App.fType == "mysql")
                        {
                            this.myConnection.Open();
                            myCommand1 = new MySqlCommand("SHOW COLUMNS FROM " + App.conversionInfo.NewTableName, this.myConnection);
                            MySqlDataReader dr = myCommand1.ExecuteReader();
                            while (dr.Read())
                            {
                                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                                {
                                    break;
                                }
                                // In SHOW COLUMNS output, index 0 is Field, which is the column
                                // name.
                                strCol.Add(dr.GetString(0));
                            }

                            dr.Close();
                            this.myConnection.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed lookup is shown and the loop goes on, leaving strCol empty for
                        // this column.
                        MessageBox.Show(ex.Message, "GIST Data Converter");
                    }

                }

                //-------------------------------------------------------------------------------------------
                //--------------------------------begin drop previous version's new column-------------------

                if (strCol != null)
                {
                    // strCol is created fresh on every iteration. When the table did not exist the
                    // list is simply empty, and the drop loop below does nothing.
                    if (App.fType == "mssql")
                    {
                        try
                        {
                            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                            {
                                return false;
                            }

                            this.objCon.Open();
                            objCom1 = new SqlCommand();
                            objCom1.Connection = this.objCon;

                            foreach (string strColl in strCol)
                            {
                                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                                {
                                    break;
                                }

                                // The match uses ordinal, case-sensitive string equality, so a
                                // column that differs only in letter case is not dropped.
                                if (strColl == App.conversionInfo.ColumnsToConvertNew[i].Name)
                                {
                                    // Dropping a leftover column with the same name keeps the
                                    // later ADD from failing on a duplicate column name.
                                    string drop = "ALTER TABLE " + App.conversionInfo.NewTableName + " DROP COLUMN " + App.conversionInfo.ColumnsToConvertNew[i].Name;
                                    objCom1.CommandText = drop; success = DatabaseHandler.ExecuteNonQuery(objCom1);
                                }
                            }
                            this.objCon.Close();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, "GIST Data Converter");
                        }
                    }
                    else if (App.fType == "mysql")
                    {
                        try
                        {
                            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                            {
                                return false;
                            }

                            this.myConnection.Open();
                            myCommand1 = new MySqlCommand();
                            myCommand1.Connection = this.myConnection;

                            foreach (string strColl in strCol)
                            {
                                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                                {
                                    break;
                                }

                                if (strColl == App.conversionInfo.ColumnsToConvertNew[i].Name)
                                {
                                    string drop = "ALTER TABLE " + App.conversionInfo.NewTableName + " DROP COLUMN " + App.conversionInfo.ColumnsToConvertNew[i].Name;
                                    myCommand1.CommandText = drop;
                                    success = DatabaseHandler.ExecuteNonQueryMySQL(myCommand1);
                                }
                            }
                            this.myConnection.Close();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, "GIST Data Converter");
                        }
                    }
                }
                //--------------------------------end drop previous version's new column-------------------

                addColumnCmd = addColumnCmd + AddColumnsQuery(i, dataType);
                // Both commands grow by one fragment per column, so they cover exactly the columns
                // that the loop reached.
                copyCmd = copyCmd + CopyColumnDataQuery(i);
            }
            // The ALTER that adds columns has to run before the UPDATE, because the UPDATE's SET
            // list names those new columns.
            if (App.fType == "mssql")
            {
                try
                {
                    objCom1 = new SqlCommand(addColumnCmd + query3);
                    success = DatabaseHandler.ExecuteNonQuery(objCom1);

                    objCom1 = new SqlCommand(copyCmd);
                    success = DatabaseHandler.ExecuteNonQuery(objCom1);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "GIST Data Converter");
                }
            }
            else if (App.fType == "mysql")
            {
                try
                {
                    myCommand1 = new MySqlCommand(addColumnCmd + query3);
                    success = DatabaseHandler.ExecuteNonQueryMySQL(myCommand1);

                    myCommand1 = new MySqlCommand(copyCmd);
                    success = DatabaseHandler.ExecuteNonQueryMySQL(myCommand1);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "GIST Data Converter");
                }
            }
            // Each ExecuteNonQuery overwrites success, so an earlier failure is hidden when a
            // later command succeeds.
            return success;
        }

        /// <summary>
        /// Converts the columns in place within a fresh copy of the table. It drops NewTableName if
        /// it is recorded as existing, recreates it from TableName, and then changes each listed
        /// column's type to the one ModifyDatatype returns. The incoming addColumnCmd is replaced
        /// on every iteration, so its value is never used. Columns are named by
        /// ColumnsToConvertNew[i].Name, which this method reads but does not set.
        /// </summary>
        public bool ProcessSettingTwo(string addColumnCmd)
        {
            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
            {
                return false;
            }

            bool success = false;
            string dataType;
            try
            {
                // Attaches the field connection to the reused command. Opening and closing it here
                // means a connection failure is shown before the table is dropped.
                if (App.fType == "mssql")
                {
                    objCom1 = new SqlCommand();
                    this.objCon.Open();
                    objCom1.Connection = this.objCon;
                    this.objCon.Close();
                }
                else if (App.fType == "mysql")
                {
                    myCommand1 = new MySqlCommand();
                    this.myConnection.Open();
                    myCommand1.Connection = this.myConnection;
                    this.myConnection.Close();
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "GIST Data Converter");
            }

            // The results of DropTable and CreateNewTable are ignored, and the loop runs
            // regardless of whether they succeeded.
            if (App.conversionInfo.IsTableExists == true)
            {
                DropTable();
            }

            CreateNewTable(false);

            for (int i = 0; i < App.conversionInfo.ColumnsToConvertCount; i++)
            {
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                {
                    break;
                }

                if (App.fType == "mssql")
                {
                    // SQL Server changes a column's type with ALTER COLUMN and MySQL with MODIFY;
                    // in both cases the column keeps its name and data.
                    addColumnCmd = "ALTER TABLE " + App.conversionInfo.NewTableName + " ALTER COLUMN ";
                }
                else if (App.fType == "mysql")
                {
                    addColumnCmd = "ALTER TABLE " + App.conversionInfo.NewTableName + " MODIFY ";
                }
                dataType = ModifyDatatype(i);
                try
                {
                    if (App.fType == "mssql")
                    {
                        // SQL Server brackets the name, while the MySQL form below uses the bare
                        // name.
                        addColumnCmd = addColumnCmd + "[" + App.conversionInfo.ColumnsToConvertNew[i].Name + "] " + dataType;
                        this.objCon.Open();
                        objCom1.CommandText = addColumnCmd;
                        success = DatabaseHandler.ExecuteNonQuery(objCom1);
                    }
                    else if (App.fType == "mysql")
                    {
                        addColumnCmd = addColumnCmd + " " + App.conversionInfo.ColumnsToConvertNew[i].Name + " " + dataType;
                        this.myConnection.Open();
                        myCommand1.CommandText = addColumnCmd;
                        success = DatabaseHandler.ExecuteNonQueryMySQL(myCommand1);
                    }
                }
                catch (Exception ex)
                {

                    MessageBox.Show(ex.Message, "GIST Data Converter");
                }
            }
            // The field connection is closed once after all the type changes.
            if (App.fType == "mssql")
            {
                this.objCon.Close();
            }
            else if (App.fType == "mysql")
            {
                this.myConnection.Close();
            }
            // Returns the result of the last type change that ran, or false if no column was
            // processed.
            return success;
        }

        /// <summary>
        /// Adds the new columns to NewTableName, whatever commands were passed in. The target table
        /// is created or rebuilt first when boolCreateNewTable is set, and existing same-named
        /// columns are dropped. New names always use the locale prefix, with no "Unicode_" choice.
        /// The combined ALTER and UPDATE then run on the command object left by the loop.
        /// </summary>
        public bool ProcessSettingThree(string addColumnCmd, string copyCmd)
        {
            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
            {
                return false;
            }

            bool success = false;
            string dataType;

            // These assignments replace both arguments, so TableName-based text from AlterTable is
            // not used here.
            addColumnCmd = "ALTER TABLE " + App.conversionInfo.NewTableName + " ADD ";
            copyCmd = "UPDATE " + App.conversionInfo.NewTableName + " SET ";

            // Table preparation follows this rule: with boolCreateNewTable set, an existing table
            // is dropped and copied again from the source and a missing one is created; with it
            // clear, the table is used as it is, or not created at all.
            if (App.conversionInfo.IsTableExists == true)
            {
                if (App.conversionInfo.boolCreateNewTable == true)
                {
                    DropTable();
                    CreateNewTable(true);
                }
            }
            else
            {
                if (App.conversionInfo.boolCreateNewTable == true)
                {
                    CreateNewTable(true);
                }
            }

            for (int i = 0; i < App.conversionInfo.ColumnsToConvertCount; i++)
            {
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                {
                    break;
                }

                dataType = ModifyDatatype(i);
                List<string> strCol = new List<string>();
                // The locale prefix matches the rule in ProcessSettingOne, so "Name" with locale
                // "L" again becomes "L_Name".
                App.conversionInfo.ColumnsToConvertNew[i].Name = App.conversionInfo.locale + "_" + App.conversionInfo.ColumnsToConvert[i].Name;

                //----------------------------------------------------
                //--------Begin Check column Exists-------
                if (App.conversionInfo.IsTableExists == true)
                {
                    if (App.fType == "mssql")
                    {
                        try
                        {
                            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                            {
                                return false;
                            }
                            this.objCon.Open();
                            objCom1 = new SqlCommand();
                            objCom1.Connection = this.objCon;
                            objCom1.CommandType = CommandType.StoredProcedure;
                            objCom1.CommandText = "sp_columns";
                            objCom1.Parameters.Add("@table_name", SqlDbType.NVarChar, 255);
                            objCom1.Parameters["@table_name"].Value = App.conversionInfo.NewTableName;
                            objCom1.Parameters["@table_name"].Direction = ParameterDirection.Input;
                            SqlDataReader dr = objCom1.ExecuteReader();

                            while (dr.Read())
                            {
                                // Unlike the MySQL branch, cancellation inside this read loop
                                // returns at once instead of only leaving the loop.
                                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                                {
                                    return false;
                                }

                                // As in ProcessSettingOne, index 3 of the sp_columns row is the
                                // column name.
                                strCol.Add(dr.GetString(3));
                            }
                            dr.Close();
                            this.objCon.Close();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, "GIST Data Converter");
                        }
                    }
                    else if (App.fType == "mysql")
                    {
                        try
                        {
                            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                            {
                                return false;
                            }

                            this.myConnection.Open();
                            myCommand1 = new MySqlCommand("SHOW COLUMNS FROM " + App.conversionInfo.NewTableName, this.myConnection);
                            MySqlDataReader dr = myCommand1.ExecuteReader();
                            while (dr.Read())
                            {
                                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                                {
                                    break;
                                }

                                // SHOW COLUMNS puts the column name in index 0.
                                strCol.Add(dr.GetString(0));
                            }

                            dr.Close();
                            this.myConnection.Close();

                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, "GIST Data Converter");
                        }
                    }
                }
                //--------End Check column Exists-------

                if (strCol != null)
                {
                    // A fresh command is created for each column even when strCol is empty. The
                    // last one created is the object that runs the final ALTER and UPDATE.
                    if (App.fType == "mssql")
                    {
                        objCom1 = new SqlCommand();
                        try
                        {
                            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                            {
                                return false;
                            }

                            objCom1.Connection = this.objCon;

                            foreach (string strColl in strCol)
                            {
                                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                                {
                                    break;
                                }

                                if (strColl == App.conversionInfo.ColumnsToConvertNew[i].Name)
                                {
                                    string drop = "ALTER TABLE " + App.conversionInfo.NewTableName + " DROP COLUMN " + App.conversionInfo.ColumnsToConvertNew[i].Name;
                                    objCom1.CommandText = drop;
                                    success = DatabaseHandler.ExecuteNonQuery(objCom1);
                                    // Column names in a table are unique, so the search stops
                                    // after the first match.
                                    break;
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, "GIST Data Converter");
                        }
                    }
                    if (App.fType == "mysql")
                    {
                        myCommand1 = new MySqlCommand();
                        try
                        {
                            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                            {
                                return false;
                            }

                            myCommand1.Connection = this.myConnection;

                            foreach (string strColl in strCol)
                            {
                                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                                {
                                    break;
                                }

                                if (strColl == App.conversionInfo.ColumnsToConvertNew[i].Name)
                                {
                                    string drop = "ALTER TABLE " + App.conversionInfo.NewTableName + " DROP COLUMN " + App.conversionInfo.ColumnsToConvertNew[i].Name;
                                    myCommand1.CommandText = drop;
                                    success = DatabaseHandler.ExecuteNonQueryMySQL(myCommand1);
                                    break;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                addColumnCmd = addColumnCmd + AddColumnsQuery(i, dataType);
                copyCmd = copyCmd + CopyColumnDataQuery(i);
            }

            // The final commands reuse the command from the last iteration, which already carries
            // the provider's field connection.
            if (App.fType == "mssql")
            {

                try
                {
                    objCom1.CommandText = addColumnCmd;
                    success = DatabaseHandler.ExecuteNonQuery(objCom1);
                    objCom1.CommandText = copyCmd;
                    success = DatabaseHandler.ExecuteNonQuery(objCom1);
                }
                catch (Exception ex)
                {
                    // After a failure the connection is closed before the message, so the next
                    // method can open it again.
                    this.objCon.Close();
                    MessageBox.Show(ex.Message, "GIST Data Converter");
                }
            }
            else if (App.fType == "mysql")
            {
                try
                {
                    myCommand1.CommandText = addColumnCmd;
                    success = DatabaseHandler.ExecuteNonQueryMySQL(myCommand1);

                    myCommand1.CommandText = copyCmd;
                    success = DatabaseHandler.ExecuteNonQueryMySQL(myCommand1);
                }
                catch (Exception ex)
                {
                    this.myConnection.Close();
                    MessageBox.Show(ex.Message, "GIST Data Converter");
                }
            }
            // As in ProcessSettingOne, only the result of the final UPDATE, or of the last
            // executed command, is returned.
            return success;
        }

        /// <summary>
        /// Maps a source column's datatype to the type used for its converted copy. Variable-length
        /// text types become " nvarchar(max)", with a leading space, and fixed char and nchar
        /// become nchar of three times the source size: a char(10) column gives "nchar(30)". Any
        /// other type returns null, which concatenates as empty text in the command builders. The
        /// match is exact and case-sensitive.
        /// </summary>
        public string ModifyDatatype(int col)
        {
            string dataType = null;
            string sourceType = App.conversionInfo.ColumnsToConvert[col].Datatype;
            switch (sourceType)
            {
                case "varchar":
                case "nvarchar":
                case "text":
                case "ntext":
                    dataType = " nvarchar(max)";
                    break;

                case "char":
                case "nchar":
                    // Size is taken from the column metadata, so a source size of 0 produces
                    // "nchar(0)".
                    int size = App.conversionInfo.ColumnsToConvert[col].Size * 3;
                    dataType = "nchar(" + size + ")";
                    break;
            }
            return dataType;
        }

        /// <summary>
        /// Seeds an ADD prefix and an UPDATE SET prefix that both name TableName, then hands them
        /// to the handler for the configured setting. Setting 3 rebuilds both prefixes, setting 2
        /// uses neither, and setting 1 uses both as given. A setting other than 1, 2 or 3 returns
        /// false, which makes Convert stop before any data is converted.
        /// </summary>
        public bool AlterTable()
        {
            bool success = false;
            string query;
            string copyCmd;
            query = "ALTER TABLE " + App.conversionInfo.TableName + " ADD ";
            copyCmd = "UPDATE " + App.conversionInfo.TableName + " SET ";
            if (App.conversionInfo.setting == 3)
            {
                success = ProcessSettingThree(query, copyCmd);
            }
            else if (App.conversionInfo.setting == 2)
            {
                success = ProcessSettingTwo(query);
            }
            else if (App.conversionInfo.setting == 1)
            {
                success = ProcessSettingOne(query, copyCmd);
            }
            return success;
        }

        /// <summary>
        /// Builds, but does not run, a literal UPDATE statement that sets one column where another
        /// column matches a value. Single quotes are doubled, and "&gt;~&lt;" is replaced by two
        /// quote characters inside the literals. "]" is doubled inside the bracketed column names,
        /// but the table name is used exactly as it stands. The value "O'Neil" becomes 'O''Neil'.
        /// </summary>
        public string UpdateData(string columnToSet, string valueToSet, string columnToCheck, string valueToCheck)
        {
            string query;
            string table = App.conversionInfo.NewTableName;

            valueToCheck = valueToCheck.Replace("'", "''").Replace(">~<", "''");
            valueToSet = valueToSet.Replace("'", "''").Replace(">~<", "''");
            columnToSet = columnToSet.Replace("]", "]]");
            columnToCheck = columnToCheck.Replace("]", "]]");

            // "Forward" puts the N prefix for a Unicode literal on the new value; any other
            // direction puts it on the value being matched.
            if (App.conversionInfo.TransDirection == "Forward")
            {
                query = "update " + table + " set [" + columnToSet + "] =  " + "N'" + valueToSet + "'" + " where [" + columnToCheck + "] = " + "'" + valueToCheck + "'";
            }
            else
            {
                query = "update " + table + " set [" + columnToSet + "] =  " + "'" + valueToSet + "'" + " where [" + columnToCheck + "] = " + "N'" + valueToCheck + "'";
            }
            return query;
        }

        /// <summary>
        /// Converts SQL Server data in NewTableName. The first pass counts the distinct values in
        /// every column to set ProgressMax. The second pass, per column, reads the distinct values,
        /// converts them all in one ConvertReq call, pairs each original with its result by
        /// position, and updates every row holding that original. It returns false only for
        /// cancellation before the work starts or a failed connection open; update errors are shown
        /// and skipped, and the method still returns true.
        /// </summary>
        public bool GetDataAndConvert()
        {
            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
            {
                return false;
            }

            App.ProgressValue = 0;
            // ProgressValue has just been set to 0, so whenever ProgressMax is positive the ratio
            // is 0 and the "Preparing to convert..." branch is taken.
            if (((int)((float)(App.ProgressValue) / (float)(App.ProgressMax) * 100)) > 0)
            {
                App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    App.ObjPageObjects.ObjProgress.progressBar1.Value = ((int)((float)(App.ProgressValue) / (float)(App.ProgressMax) * 100));
                    App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = ("" + ((int)((float)(App.ProgressValue) / (float)(App.ProgressMax) * 100)) + " % Completed");
                    App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                }));
            }
            else
            {
                App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    App.ObjPageObjects.ObjProgress.progressBar1.Value = ((int)((float)(App.ProgressValue) / (float)(App.ProgressMax) * 100));
                    App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = ("Preparing to convert...");
                    App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                }));
            }
            // Sets the shared flag that signals elsewhere that the progress bar is starting from
            // the beginning.
            App.ResetProgressBar = true;

            string connectionString = App.connectionInfo.ConnectionString;
            string query = null;
            // Reads and updates run on separate connections. con_1 serves the count queries and
            // the per-column adapter and is reopened for each column, while con_2 stays open for
            // every UPDATE until the end.
            SqlConnection con_1 = null, con_2 = null;
            SqlCommand com_1 = new SqlCommand(), com_2 = new SqlCommand();

            con_1 = new SqlConnection(connectionString);
            con_2 = new SqlConnection(connectionString);

            StringBuilder resultText = new StringBuilder();
            string output = "";
            String[] splitResult = null;
            String[] splitOriginal = null;
            // Values are joined with this marker for the single ConvertReq call and the reply is
            // split on it again. Pairing by index therefore needs the converter to keep the marker
            // and the order of the pieces unchanged.
            String[] delimiters = { "$=$" };
            string table = App.conversionInfo.NewTableName;

            try
            {
                con_1.Open();
                con_2.Open();
            }
            catch (Exception e)
            {
                App.status = "Failed to generate";
                App.ObjPageObjects.ObjProgress.lblProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    App.ObjPageObjects.ObjProgress.lblProgress.Content = (App.status);
                    App.ObjPageObjects.ObjProgress.lblProgress.UpdateLayout();
                }));
                return false;
            }
            // The names cross over: com_1 runs updates on con_2, and com_2 runs reads on con_1.
            com_1.Connection = con_2;
            com_2.Connection = con_1;
            int value = 0;

            for (int i = 0; i < App.conversionInfo.ColumnsToConvertCount; i++)
            {
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                {
                    break;
                }

                columnName = App.conversionInfo.ColumnsToConvert[i].Name;
                // COUNT(DISTINCT) leaves out NULLs, and the sum across columns becomes
                // ProgressMax, one step per value to update. Two columns with 40 and 60 distinct
                // values give ProgressMax = 100.
                String countQuery = "Select  Count (DISTINCT [" + App.conversionInfo.ColumnsToConvert[i].Name + " ]) from [" + App.conversionInfo.NewTableName + "]";

                com_2.CommandText = countQuery;
                try
                {
                    // When the count fails for a column, the error is shown and that column adds
                    // nothing to the total.
                    value = value + (int.Parse(com_2.ExecuteScalar().ToString()));

                }
                catch (Exception ex)
                {
                    MessageBox.Show("Following error recieved from your MS SQL version: " + ex.Message);
                }
            }
            // con_1 is closed here because each column's adapter reopens it below, and opening a
            // connection that is already open throws.
            con_1.Close();

            App.ProgressMax = value;

            App.IsSetMax = true;
            App.status = "Retrieving and Updating Records....";
            App.ObjPageObjects.ObjProgress.lblProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
            {
                App.ObjPageObjects.ObjProgress.lblProgress.Content = (App.status);
                App.ObjPageObjects.ObjProgress.lblProgress.UpdateLayout();
            }));
            int countIncrement = 0;

            for (int i = 0; i < App.conversionInfo.ColumnsToConvertCount; i++)
            {
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                {
                    break;
                }

                columnName = App.conversionInfo.ColumnsToConvert[i].Name;
                DataSet ds = new DataSet();

                string col_name = "";

                // Setting 2 converts the original column in place; settings 1 and 3 write into the
                // prefixed new column.
                if (App.conversionInfo.setting != 2)
                {
                    col_name = App.conversionInfo.ColumnsToConvertNew[i].Name;
                }
                else
                {
                    col_name = App.conversionInfo.ColumnsToConvert[i].Name;
                }

                // DISTINCT returns each value once, so the converter sees and the update loop
                // writes each value a single time, whatever number of rows hold it.
                query = "Select DISTINCT [" + App.conversionInfo.ColumnsToConvert[i].Name + "] from [" + App.conversionInfo.NewTableName + "]";
                com_2.CommandText = query;
                // The adapter uses con_1 and Fill loads every distinct value into memory before
                // any update is issued.
                SqlDataAdapter sda = new SqlDataAdapter(query, con_1);

                try
                {
                    if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                    {
                        return false;
                    }

                    con_1.Open();
                    sda.Fill(ds);

                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                        {
                            break;
                        }

                        String singleOriginal = dr[0].ToString();
                        // A NULL cell becomes "" through DBNull.ToString, so it is skipped along
                        // with empty strings. Values made only of whitespace still get through.
                        if (!string.IsNullOrEmpty(singleOriginal))
                        {
                            if (singleOriginal != "" || singleOriginal.Trim().Length != 0)
                            {
                                resultText.Append((singleOriginal));
                                resultText.Append("$=$");
                            }
                        }
                    }

                    // Because every value ends with "$=$", the split yields one extra empty piece
                    // at the end: "a$=$b$=$" gives ["a","b",""]. That empty key is later skipped
                    // by the empty-value check.
                    splitOriginal = resultText.ToString().Split(delimiters, System.StringSplitOptions.None);

                    // Option 1 converts by locale with no font type; any other option passes the
                    // font type and script code instead.
                    if (App.conversionInfo.conversionOption == 1)
                    {
                        output = App.con.ConvertReq(resultText.ToString(), "", App.conversionInfo.locale);
                    }
                    else
                    {
                        output = App.con.ConvertReq(resultText.ToString(), App.conversionInfo.strFontType, App.conversionInfo.strScriptCode);
                    }

                    splitResult = output.Split(delimiters, System.StringSplitOptions.None);

                    for (int s1 = 0; s1 < splitOriginal.Length; s1++)
                    {
                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                        {
                            break;
                        }

                        // If the reply splits into fewer pieces than the request, indexing
                        // splitResult throws. The outer catch then shows error #1 and the
                        // remaining updates for that column are skipped.
                        if (!Data.ContainsKey(splitOriginal[s1]))
                        {
                            Data.Add(splitOriginal[s1], splitResult[s1]);
                        }
                    }

                    // Updates are driven by every entry in Data, not only the pairs added for this
                    // column.
                    foreach (String key in Data.Keys)
                    {
                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                        {
                            break;
                        }

                        string oldValue = "";
                        string newValue = "";
                        string updateQuery = "";
                        try
                        {
                            oldValue = key;
                            // The key comes from this same enumeration, so TryGetValue always
                            // finds it here.
                            Data.TryGetValue(key, out newValue);

                            //if there is anything to write, write it
                            if (oldValue != "" && newValue != "")
                            {
                                // Values travel as parameters. The WHERE compares against
                                // col_name, the column being written, and in settings 1 and 3 the
                                // copy UPDATE has already filled that column with the source
                                // values, so the originals can match.
                                updateQuery = "update " + table + " set [" + col_name + "] = @newValue where [" + col_name + "] = @oldValue";
                                try
                                {
                                    com_1.CommandText = updateQuery;
                                    // com_1 is reused for every update, so its parameters must be
                                    // cleared; otherwise adding @newValue a second time would
                                    // duplicate the name and the command would fail.
                                    com_1.Parameters.Clear();
                                    com_1.Parameters.AddWithValue("@newValue", newValue);
                                    com_1.Parameters.AddWithValue("@oldValue", oldValue);
                                    com_1.ExecuteNonQuery();
                                    // Progress advances only on a successful update. With
                                    // ProgressMax = 100, the 25th update sets the bar to 25 %.
                                    App.ProgressValue = ++countIncrement;

                                    // The UI is updated only once the whole-number percentage is
                                    // above 0. Invoke waits for the dispatcher thread, so each
                                    // update blocks briefly on the UI.
                                    if (((int)((float)(App.ProgressValue) / (float)(App.ProgressMax) * 100)) > 0)
                                    {
                                        App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                        {
                                            App.ObjPageObjects.ObjProgress.progressBar1.Value = ((int)((float)(App.ProgressValue) / (float)(App.ProgressMax) * 100));
                                            App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = ("" + ((int)((float)(App.ProgressValue) / (float)(App.ProgressMax) * 100)) + " % Completed");
                                            App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                                        }));
                                    }

                                }
                                catch (Exception em)
                                {
                                    // A failed update is reported and the loop moves on to the
                                    // next value.
                                    MessageBox.Show("Error Code #3: Update failed \n" + em.Message);
                                }

                            }
                        }
                        catch (Exception e1)
                        {
                            MessageBox.Show("Error Code #2: Transliteration failed " + e1.Message);
                        }
                    }
                    // Closing con_1 lets the next column's adapter open it again without an error.
                    con_1.Close();
                }
                catch (Exception e)
                {
                    MessageBox.Show("Error Code #1: Outer Loop Transition  \n " + e.Message);
                    con_1.Close();
                }
            }
            con_2.Close();
            App.status = "Conversion complete";
            // ProgressValue is set to the full total, so the final bar reads 100 % however many
            // updates actually ran.
            App.ProgressValue = value;
            App.ObjPageObjects.ObjProgress.lblProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
            {
                App.ObjPageObjects.ObjProgress.lblProgress.Content = ("Conversion complete");
                App.ObjPageObjects.ObjProgress.progressBar1.Value = ((int)((float)(App.ProgressValue) / (float)(App.ProgressMax) * 100));
                App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = ("" + ((int)((float)(App.ProgressValue) / (float)(App.ProgressMax) * 100)) + " % Completed");
                // The cancel button is hidden after the run, both when it finishes and when the
                // loops stop on cancellation.
                App.ObjPageObjects.ObjProgress.btnCancel.Visibility = Visibility.Hidden;
                App.ObjPageObjects.ObjProgress.lblProgress.UpdateLayout();
                App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
            }));
            return true;
        }

        /// <summary>
        /// The MySQL version of GetDataAndConvert follows the same two passes, but with unbracketed
        /// identifiers, GROUP BY instead of DISTINCT and no shared dictionary. Originals and
        /// results are paired directly by index, and each column is updated only when the reply has
        /// at least as many pieces as the request.
        /// </summary>
        public bool GetDataAndConvertMySql()
        {
            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
            {
                return false;
            }

            //clear the total number rows that has been affected.
            int value = 0;
            string columnName = "";
            App.ProgressValue = 0;
            if (((int)((float)(App.ProgressValue) / (float)(App.ProgressMax) * 100)) > 0)
            {
                App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    App.ObjPageObjects.ObjProgress.progressBar1.Value = ((int)((float)(App.ProgressValue) / (float)(App.ProgressMax) * 100));
                    App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = ("" + ((int)((float)(App.ProgressValue) / (float)(App.ProgressMax) * 100)) + " % Completed");
                    App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                }));
            }
            else
            {
                App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    App.ObjPageObjects.ObjProgress.progressBar1.Value = ((int)((float)(App.ProgressValue) / (float)(App.ProgressMax) * 100));
                    App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = ("Preparing to convert...");
                    App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                }));
            }
            App.ResetProgressBar = true;

            string connectionString = App.connectionInfo.ConnectionString;
            string query = null;
            // As in the SQL Server version, con_1 serves reads and is reopened for each column,
            // and con_2 carries every update.
            MySqlConnection con_1 = null, con_2 = null;
            MySqlCommand com_1 = new MySqlCommand(), com_2 = new MySqlCommand();

            con_1 = new MySqlConnection(connectionString);
            con_2 = new MySqlConnection(connectionString);


            string resultText = "";
            string output = "";
            String[] splitResult = null;
            String[] splitOriginal = null;
            String[] delimiters = { "$=$" };
            string table = App.conversionInfo.NewTableName;
            try
            {
                con_1.Open();
                con_2.Open();
            }
            catch (Exception e)
            {
                App.status = "Failed to generate";
                App.ObjPageObjects.ObjProgress.lblProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    App.ObjPageObjects.ObjProgress.lblProgress.Content = (App.status);
                    App.ObjPageObjects.ObjProgress.lblProgress.UpdateLayout();
                }));
                return false;
            }
            com_1.Connection = con_2;
            com_2.Connection = con_1;
            //clear the total number rows that has been affected.
            value = 0;

            for (int i = 0; i < App.conversionInfo.ColumnsToConvertCount; i++)
            {
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                {
                    break;
                }

                columnName = App.conversionInfo.ColumnsToConvert[i].Name;

                // MYSQL Script
                String countQuery = "Select COUNT(" + App.conversionInfo.ColumnsToConvert[i].Name + ") FROM " + App.conversionInfo.NewTableName + " GROUP BY(" + App.conversionInfo.ColumnsToConvert[i].Name + ")";


                com_2.CommandText = countQuery;
                try
                {
                    value = value + (int.Parse(com_2.ExecuteScalar().ToString()));

                }
                catch (Exception ex)
                {
                    MessageBox.Show("Following Error recieved from your MYSQL version: " + ex.Message);
                }
            }

            // Closed so that each column's adapter can open con_1 again.
            con_1.Close();

            App.ProgressMax = value;

            App.IsSetMax = true;
            App.status = "Retriving and Updating Records....";
            App.ObjPageObjects.ObjProgress.lblProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
            {
                App.ObjPageObjects.ObjProgress.lblProgress.Content = (App.status);
                App.ObjPageObjects.ObjProgress.lblProgress.UpdateLayout();
            }));

            int countIncrement = 0;

            for (int i = 0; i < App.conversionInfo.ColumnsToConvertCount; i++)
            {
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                {
                    break;
                }

                columnName = App.conversionInfo.ColumnsToConvert[i].Name;
                DataSet ds = new DataSet();

                string col_name = "";
                // The target column is chosen as in the SQL Server version: the original name for
                // setting 2 and the new prefixed name otherwise.
                if (App.conversionInfo.setting != 2)
                {
                    col_name = App.conversionInfo.ColumnsToConvertNew[i].Name;
                }
                else
                {
                    col_name = App.conversionInfo.ColumnsToConvert[i].Name;
                }

                // Grouping on the column returns one row per distinct value, which matches the
                // SELECT DISTINCT of the SQL Server path.
                query = "Select " + App.conversionInfo.ColumnsToConvert[i].Name + " FROM " + App.conversionInfo.NewTableName + " GROUP BY(" + App.conversionInfo.ColumnsToConvert[i].Name + ")";
                com_2.CommandText = query;
                MySqlDataAdapter sda = new MySqlDataAdapter(query, con_1);
                // The request text starts empty for each column, so each ConvertReq call carries
                // only that column's values.
                resultText = "";
                try
                {
                    if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                    {
                        return false;
                    }

                    con_1.Open();
                    sda.Fill(ds);

                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                        {
                            break;
                        }

                        String singleOriginal = dr[0].ToString();
                        if (!string.IsNullOrEmpty(singleOriginal))
                        {
                            if (singleOriginal != "" || singleOriginal.Trim().Length != 0)
                            {
                                // String concatenation in a loop copies the growing text on each
                                // pass, so the cost rises with the number of distinct values.
                                resultText = resultText + singleOriginal + "$=$";
                            }
                        }
                    }

                    splitOriginal = resultText.Split(delimiters, System.StringSplitOptions.None);
                    if (App.conversionInfo.conversionOption == 1)
                    {
                        output = App.con.ConvertReq(resultText, "", App.conversionInfo.locale);
                    }
                    else
                    {
                        output = App.con.ConvertReq(resultText, App.conversionInfo.strFontType, App.conversionInfo.strScriptCode);
                    }
                    splitResult = output.Split(delimiters, System.StringSplitOptions.None);
                    // When the reply has fewer pieces than the request, the whole column is
                    // skipped without a message and its progress steps are not counted.
                    if (splitResult.Length >= splitOriginal.Length)
                    {
                        for (int s1 = 0; s1 < splitOriginal.Length; s1++)
                        {
                            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending == true)
                            {
                                break;
                            }

                            string oldValue = "";
                            string newValue = "";
                            string updateQuery = "";
                            try
                            {
                                // Each original is paired with the piece at the same index in the
                                // reply, with no dictionary involved, so repeated originals in a
                                // column are each updated in turn.
                                oldValue = splitOriginal[s1];
                                newValue = splitResult[s1];

                                //if there is anything to write, write it
                                if (oldValue != "" && newValue != "")
                                {
                                    // MySQL identifiers go in bare, while the values are bound as
                                    // parameters.
                                    updateQuery = "update " + table + " set " + col_name + " = @newValue where " + col_name + " = @oldValue";
                                    try
                                    {
                                        com_1.CommandText = updateQuery;
                                        // The reused command's parameters are cleared so that each
                                        // update binds exactly one @newValue and one @oldValue.
                                        com_1.Parameters.Clear();
                                        com_1.Parameters.AddWithValue("@newValue", newValue);
                                        com_1.Parameters.AddWithValue("@oldValue", oldValue);
                                        com_1.ExecuteNonQuery();
                                        App.ProgressValue = ++countIncrement;

                                        if (((int)((float)(App.ProgressValue) / (float)(App.ProgressMax) * 100)) > 0)
                                        {
                                            App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                            {
                                                App.ObjPageObjects.ObjProgress.progressBar1.Value = ((int)((float)(App.ProgressValue) / (float)(App.ProgressMax) * 100));
                                                App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = ("" + ((int)((float)(App.ProgressValue) / (float)(App.ProgressMax) * 100)) + " % Completed");
                                                App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                                            }));
                                        }
                                    }
                                    catch (Exception em)
                                    {
                                        MessageBox.Show("Error Code #3: Update failed \n" + em.Message);
                                    }
                                }
                            }
                            catch (Exception e1)
                            {
                                MessageBox.Show("Error Code #2: Transliteration failed " + e1.Message);
                            }
                        }
                    }
                    con_1.Close();
                }
                catch (Exception e)
                {
                    MessageBox.Show("Error Code #1: Outer Loop Transition  \n " + e.Message);
                    con_1.Close();
                }
            }
            con_2.Close();
            App.status = "Conversion complete";
            // As in the SQL Server path, the bar is forced to the total computed in the first
            // pass.
            App.ProgressValue = value;
            App.ObjPageObjects.ObjProgress.lblProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
            {
                App.ObjPageObjects.ObjProgress.lblProgress.Content = ("Conversion complete");
                App.ObjPageObjects.ObjProgress.progressBar1.Value = ((int)((float)(App.ProgressValue) / (float)(App.ProgressMax) * 100));
                App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = ("" + ((int)((float)(App.ProgressValue) / (float)(App.ProgressMax) * 100)) + " % Completed");
                App.ObjPageObjects.ObjProgress.btnCancel.Visibility = Visibility.Hidden;
                App.ObjPageObjects.ObjProgress.lblProgress.UpdateLayout();
                App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
            }));

            // Returns true once the loops end, including when updates failed or cancellation
            // stopped them early.
            return true;

        }

        /// <summary>
        /// Same as the four-argument UpdateData, except that one column is both set and matched, so
        /// the statement replaces oldValue with newValue in that column. Quotes and "&gt;~&lt;" are
        /// handled as before, and the direction chooses which literal gets the N prefix.
        /// </summary>
        public string UpdateData(string columnName, string oldValue, string newValue)
        {
            string query;
            string table = App.conversionInfo.NewTableName;
            oldValue = oldValue.Replace("'", "''").Replace(">~<", "''");
            newValue = newValue.Replace("'", "''").Replace(">~<", "''");
            columnName = columnName.Replace("]", "]]");

            if (App.conversionInfo.TransDirection == "Forward")
            {
                query = "update " + table + " set [" + columnName + "] =  " + "N'" + newValue + "'" + " where [" + columnName + "] = " + "'" + oldValue + "'";
            }
            else
            {
                query = "update " + table + " set [" + columnName + "] =  " + "'" + newValue + "'" + " where [" + columnName + "] = " + "N'" + oldValue + "'";
            }
            return query;
        }

        /*
         * No usage seen
         * */
        private SqlDbType GetSQLDbType(string dataType)
        {
            // Maps a type name to its SqlDbType; "numeric" gives Int, and any name that is not
            // listed gives Variant.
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
                default:
                    return SqlDbType.Variant;
            }
        }
    }
}
