/*
 * Converts the columns listed in conversionInfo.ColumnsToConvert by sending their values through
 * App.con and writing the results into new or retyped columns of the target table. Convert first
 * runs AlterTable, which picks one of three setups by conversionInfo.setting. Each setup may
 * recreate the target from TableName, calls AddPKColumn to number the rows with the temporary
 * identity key CUST_PK_SELLAZA, and adds or alters the destination columns. Convert then walks
 * that key range in batches, with getData reading and converting values in one request and AddData
 * writing them back row by row. Finally DropPKColumn removes the key. The batch fields, the shared
 * connection objCon and constraintName carry state between these calls, so they must run on one
 * instance in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Threading;

namespace CalroNex
{
/// <summary>
/// Each instance holds one conversion run: the batch buffers below are rebuilt by every getData
/// call and read by the AddData call that follows it.
/// </summary>
class MSSQLTableConverter
{
    private DataSet ds = new DataSet();
    private string connectionString;
    /// <summary>
    /// Shared connection for the schema steps in AddPKColumn, DropPKColumn, DropTable and the
    /// ProcessSetting methods; the row count, table check, version query and batch reads open their
    /// own connections instead.
    /// </summary>
    private SqlConnection objCon;
    /// <summary>
    /// Command reused and replaced by several methods; whichever method last assigned it decides
    /// its connection and text, so no caller should expect it to keep earlier state.
    /// </summary>
    private SqlCommand objCom1;
    private ArrayList ConvertedResult = new ArrayList();
    /// <summary>
    /// Per column, the converted value of each row in the current batch, indexed by row offset from
    /// the batch start; blank sources hold an empty string.
    /// </summary>
    private ArrayList[] unicode_data;
    private ArrayList[] pkValues;
    /// <summary>
    /// Per column, the source value of each row in the current batch as read by getData, used to
    /// decide which cells were sent for conversion and which map to an empty result.
    /// </summary>
    private ArrayList[] oldValues;
    private ArrayList OriginalValue = new ArrayList();
    private ArrayList ColValue = new ArrayList();
    /// <summary>
    /// Rows returned by the current batch's SELECT; the local of the same name in Convert hides
    /// this field.
    /// </summary>
    private int rowCount;
    private string strUnicode;
    string sourceData = "";
    /// <summary>
    /// Starts true and is only set to false, by Convert and AddData on this instance; AddData ANDs
    /// each row result into it, so one failed row keeps later batches reporting failure too.
    /// </summary>
    bool success = true;
    /// <summary>
    /// Inclusive key range of the batch being processed, set by Convert before getData and AddData;
    /// AddData reads lowerLimit directly rather than its parameter.
    /// </summary>
    private int upperLimit;
    private int lowerLimit;
    private string columnName;

    /// <summary>
    /// Name of the random primary key constraint created by AddPKColumn; DropPKColumn needs it, so
    /// both must run on the same instance.
    /// </summary>
    private string constraintName = "";

    /// <summary>
    /// Cleared and refilled by each getData call with the batch's non-blank source values, each
    /// followed by the separator below.
    /// </summary>
    StringBuilder batchText = new StringBuilder();
    /// <summary>
    /// Separator placed after every sent value and used to split the converted reply back into
    /// pieces.
    /// </summary>
    string[] splitter = new string[] { "$=$" };

    /// <summary>
    /// Builds objCon from the current App connection settings and replaces App.con with a new
    /// Converter, which getData calls for every batch.
    /// </summary>
    public MSSQLTableConverter()
        {
        connectionString = App.connectionInfo.ConnectionString;
        objCon = new SqlConnection(connectionString);
        App.con = new Converter();
    }
    /// <summary>
    /// Reads the server's version string and keeps its major number, e.g. "10.50.1600" gives 10 and
    /// "SQL Server 2008"; an unlisted major such as 15 gives "SQL Server 15". Any failure,
    /// including a failed connect or parse, leaves App.versionInfo unchanged, and the finally still
    /// closes the connection.
    /// </summary>
    public void GetSQLServerVersion()
        {
        SqlConnection conn = new SqlConnection(App.connectionInfo.ConnectionString);
        try
            {
            conn.Open();
            String versionInfo = conn.ServerVersion;
            int major = int.Parse(versionInfo.Split('.')[0]);
            switch (major)
                {
                case 8:
                    App.versionInfo = "SQL Server 2000";
                    break;
                case 9:
                    App.versionInfo = "SQL Server 2005";
                    break;
                case 10:
                    App.versionInfo = "SQL Server 2008";
                    break;
                default:
                    App.versionInfo = "SQL Server " + major.ToString();
                    break;
                }
            }
        catch (Exception ex)
            {
            return;
            }
        finally
            {
            conn.Close();
            }

        
        }
    /// <summary>
    /// Returns false when cancelled on entry or when the schema setup or a batch fails. With
    /// TransDirection "Forward+Reverse" no work is done and true is returned; for any other
    /// direction AlterTable runs, but the data batches run only when App.fType is "mssql".
    /// </summary>
    public bool Convert()
        {
        if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
            {
            return false;
            }
        GetSQLServerVersion();
        if (App.conversionInfo.TransDirection != "Forward+Reverse")
            {
            if (!AlterTable())
                {
                success = false;
                return success;
                }
            if (App.fType == "mssql")
                {
                App.ProgressValue = 0;
                string dtbgn = DateTime.Now.ToString();
                // The flag is set only for the getPrimaryKey call and cleared right after, so
                // later code sees it false again.
                App.conversionInfo.GetPKFromNewTable = true;
                App.ObjPageObjects.ObjSQLConversion.getPrimaryKey();
                App.conversionInfo.GetPKFromNewTable = false;

                // Rows per batch. Example: 450000 rows gives loopMax 2 + 1 = 3, with key ranges
                // 1–200000, 200001–400000 and 400001–450000; 0 rows gives no batches, though the
                // key column is still dropped.
                int rowSize = 200000;
                int rowCount = getCountRow();
                if (rowCount < 0)
                    {
                    success = false;
                    return success;
                    }
                App.noOfRecords = rowCount;
                // Each row advances ProgressValue twice, once when getData reads it and once when
                // AddData writes it, hence the doubled maximum.
                App.ProgressMax = rowCount*2;
                int loopMax = 0;

                loopMax = rowCount / rowSize;
                if ((rowCount % rowSize) > 0)
                    {
                    loopMax += 1;
                    }
                for (int loopCnt = 0; loopCnt < loopMax; loopCnt++)
                    {
                    // A cancellation here leaves the loop and still reaches DropPKColumn below.
                    if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                        {
                        break;
                        }
                    // Keys start at 1, so batch loopCnt begins at rowSize * loopCnt + 1 and ends
                    // at the next multiple of rowSize; only the last batch ends at rowCount
                    // instead.
                    lowerLimit = (rowSize * loopCnt) + 1;
                    if (loopCnt != (loopMax - 1))
                        {
                        upperLimit = lowerLimit + rowSize - 1;
                        }
                    else
                        {
                        upperLimit = rowCount;
                        }
                    // getData must fill the batch buffers before AddData writes them; either
                    // failing returns at once without dropping the temporary key.
                    if (!(getData(upperLimit, lowerLimit)))
                        {
                        success = false;
                        return success;
                        }
                    if (!(AddData(upperLimit, lowerLimit)))
                        {
                        success = false;
                        return success;
                        }
                    }
                
                
                
                    // The temporary key is removed only after every batch has been written. A
                    // failure or break before this point leaves CUST_PK_SELLAZA and its constraint
                    // on the table.
                    if (!(DropPKColumn()))
                        {
                            success = false;
                            return success;
                        }
                    string dtend = DateTime.Now.ToString();


                    // The status is set even when a cancellation break ended the loop early.
                    App.status = "Conversion Complete.";
                }
            }
        return true;
    }

    public int getCountRow()
    {
        // MAX of the identity key stands in for the row count, because the keys are numbered 1..n
        // just after AddPKColumn. On an empty table MAX is NULL and 0 is returned, so Convert runs
        // no batches. A failed query, e.g. with no CUST_PK_SELLAZA column, returns -1.
        string sql = "SELECT MAX(CUST_PK_SELLAZA) FROM " + QuoteIdentifier(App.conversionInfo.NewTableName);
        string connectionString = App.connectionInfo.ConnectionString;
        int final = 0;
        SqlConnection conn = new SqlConnection(connectionString);
        SqlCommand cmd = new SqlCommand(sql);
        cmd.Connection = conn;
        try
            {
                conn.Open();
                object max = cmd.ExecuteScalar();
                if (max != DBNull.Value)
                {
                    final = int.Parse(max.ToString());
                }
            }
            catch (Exception ex)
            {
                return -1;
            }
        // Also sets ProgressMax, which Convert then sets again to the same doubled value.
        App.ProgressMax = final * 2;
        return final;
    }

    public bool IsTableExists()
        {
        return IsTableExistsMsSql();
        }
    /// <summary>
    /// Counts rows in sysobjects with the target's name, so any object of that name, not only a
    /// table, counts as existing. A null name is sent as an empty string, and any error returns
    /// false.
    /// </summary>
    public bool IsTableExistsMsSql()
    {
        String Existing = "";

        String MyQuery = "SELECT COUNT(*) FROM sysobjects WHERE  name = @name";
        SqlConnection MyConn = new SqlConnection(App.connectionInfo.ConnectionString);
        SqlCommand MyCmd = new SqlCommand(MyQuery);
        MyCmd.Parameters.AddWithValue("@name", App.conversionInfo.NewTableName ?? "");
        MyCmd.Connection = MyConn;
        try
        {
            MyConn.Open();
            Existing = (int)MyCmd.ExecuteScalar()>0 ? "1" : "0";
            if (Existing == "1")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        catch (Exception ex)
        {

            return false;
        }
        finally
        {
            MyConn.Close();
        }
    }
    /// <summary>
    /// Prepares the target for batching: moves any existing identity column aside, adds
    /// CUST_PK_SELLAZA as a new identity and makes it the primary key. Returns false when
    /// cancelled, on any exception, or when the add or constraint step fails; steps that ran before
    /// a failure stay applied.
    /// </summary>
    public bool AddPKColumn()
        {
        if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
            {
            return false;
            }
        try
            {
            objCom1 = new SqlCommand();
            objCom1.Connection = objCon;
            objCom1.CommandType = CommandType.Text;
            string identityCol = "";
            objCon.Open();
            // Looks the identity column up by table name only, without a schema, and keeps the
            // last name read.
            objCom1.CommandText = "Select name from sys.identity_columns where object_name(object_id) = @table_name";
            objCom1.Parameters.AddWithValue("@table_name", App.conversionInfo.NewTableName ?? "");
            SqlDataReader dr = objCom1.ExecuteReader();
            while(dr.Read())
                {
                if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                    {
                    break;
                    }
                identityCol = dr.GetString(0);
                }
            objCon.Close();
            // Cleared because objCom1 is reused for the ALTER and UPDATE texts below, which take
            // no parameters.
            objCom1.Parameters.Clear();
            bool success = false;
            if (!string.IsNullOrEmpty(identityCol))
                {
                // The copy is a plain int column, so the copied values lose the identity property;
                // e.g. identity column Id is kept as CopyOfId.
                objCom1.CommandText = "Alter Table " + QuoteIdentifier(App.conversionInfo.NewTableName) + " Add " + QuoteIdentifier("CopyOf" + identityCol) + " int";
                success = DatabaseHandler.ExecuteNonQuery(objCom1);
                objCom1.CommandText = "Update " + QuoteIdentifier(App.conversionInfo.NewTableName) + " set " + QuoteIdentifier("CopyOf" + identityCol) + " =" + QuoteIdentifier(identityCol);
                success = success && DatabaseHandler.ExecuteNonQuery(objCom1);
                // The identity column is dropped only once its values are in the copy column.
                if (!success)
                    {
                    return false;
                    }
                objCom1.CommandText = "Alter Table  " + QuoteIdentifier(App.conversionInfo.NewTableName) + "  Drop column " + QuoteIdentifier(identityCol);
                success = false;
                success =DatabaseHandler.ExecuteNonQuery(objCom1);
                }
            // A table may hold only one IDENTITY column, so any existing one is copied into
            // "CopyOf" plus its name and dropped above before CUST_PK_SELLAZA is added. Adding an
            // IDENTITY column numbers the existing rows 1..n, and every batch range and per-row
            // UPDATE in this class depends on those keys.
            objCom1.CommandText = "ALTER TABLE " + QuoteIdentifier(App.conversionInfo.NewTableName) + " ADD CUST_PK_SELLAZA INT IDENTITY";
            success = false;
            success = DatabaseHandler.ExecuteNonQuery(objCom1);
            if (success)
                {
                // A random suffix gives the constraint a per-run name, kept in constraintName for
                // DropPKColumn; the name holds only letters, underscores and non-negative digits,
                // so it goes into the SQL without brackets.
                Random rand = new Random();
                constraintName = "CUST_PK_" + rand.Next().ToString();
                objCom1.CommandText = "ALTER TABLE " + QuoteIdentifier(App.conversionInfo.NewTableName) + " ADD CONSTRAINT " + constraintName + " PRIMARY KEY(CUST_PK_SELLAZA)";
                success = DatabaseHandler.ExecuteNonQuery(objCom1);
                }
            return success;
            }
        catch(Exception ex)
            {
            return false;
            }
        }
    /// <summary>
    /// Drops the constraint first because SQL Server will not drop a column that a primary key
    /// uses; the column drop runs only if that succeeds. Relies on constraintName from AddPKColumn
    /// on this instance and returns false on any failure.
    /// </summary>
    public bool DropPKColumn()
        {
            try
            {
                bool success = false;
                objCom1 = new SqlCommand();
                objCom1.Connection = objCon;
                objCom1.CommandType = CommandType.Text;
                objCom1.CommandText = "ALTER TABLE " + QuoteIdentifier(App.conversionInfo.NewTableName) + " DROP CONSTRAINT " + constraintName;
                success = DatabaseHandler.ExecuteNonQuery(objCom1);
                if (success)
                    {


                    objCom1.CommandText = "Alter Table  " + QuoteIdentifier(App.conversionInfo.NewTableName) + "  Drop column CUST_PK_SELLAZA";
                    success = DatabaseHandler.ExecuteNonQuery(objCom1);
                    }
                return success;
                }
            catch(Exception ex)
                {
                return false;
                }
        }

    /// <summary>
    /// Drops the target table; an exception is shown in a message box and returns false.
    /// </summary>
    public Boolean DropTable()
    {
        Boolean success = false;
        SqlCommand command = new SqlCommand("drop table " + QuoteIdentifier(App.conversionInfo.NewTableName));
        try
        {
            command.Connection = objCon;
            success = DatabaseHandler.ExecuteNonQuery(command);

        }
        catch (Exception e)
        {
            MessageBox.Show(e.Message, "GIST Data Converter");
            success = false;
        }
        return success;
    }
    /// <summary>
    /// Copies every column and row of TableName into a new NewTableName with SELECT INTO, which
    /// fails if that table already exists, so the ProcessSetting methods drop it first when
    /// IsTableExists is set. The label is set through its Dispatcher because WPF controls may only
    /// be touched from the thread that owns them.
    /// </summary>
    public Boolean CreateNewTable(Boolean boolCopyWholeTable)
    {
        App.status = "Initializing...";
        App.ObjPageObjects.ObjProgress.lblProgress.Dispatcher.Invoke(DispatcherPriority.Normal,
( System.Action)(() =>
{
App.ObjPageObjects.ObjProgress.lblProgress.Content = "Initializing...";
}));
    string connectionString = App.connectionInfo.ConnectionString;
    SqlConnection conn = null;
    conn = new SqlConnection(connectionString);
    try
    {
        bool success;
        conn.Open();
        SqlCommand command = new SqlCommand("select * into " + QuoteIdentifier(App.conversionInfo.NewTableName) + " from " + QuoteIdentifier(App.conversionInfo.TableName));
        success= DatabaseHandler.ExecuteNonQuery(command);
        conn.Close();
        return success;
    }
    catch (Exception e)
    {
        MessageBox.Show(e.Message, "GIST Data Converter");
        return false;
    }
    }




    /// <summary>
    /// Returns one column definition for an ALTER TABLE ... ADD list, ending in a separating comma
    /// unless col is the last column. Example with three columns: col 0 and col 1 give "[new] type
    /// , " fragments and col 2 closes the list, so appending all three to the prefix forms one
    /// statement.
    /// </summary>
    public string AddColumnsQuery(int col, string data_type)
        {
        string sql = "";
        if (col < (App.conversionInfo.ColumnsToConvertCount - 1))
            {
            sql += QuoteIdentifier(App.conversionInfo.ColumnsToConvertNew[col].Name) + " " + data_type + " , ";
            }
        else
            {
            sql += QuoteIdentifier(App.conversionInfo.ColumnsToConvertNew[col].Name) + " " + data_type;
            }
        return sql;
        }
    /// <summary>
    /// Returns one "[new] = [source]" assignment for an UPDATE ... SET list, comma-terminated
    /// except for the last column, so the joined statement copies each source value into its new
    /// column in the same row.
    /// </summary>
    public string CopyColumnDataQuery(int col)
        {
        string sql = "";
        if (col < (App.conversionInfo.ColumnsToConvertCount - 1))
            {
                sql += QuoteIdentifier(App.conversionInfo.ColumnsToConvertNew[col].Name) + " = " + QuoteIdentifier(App.conversionInfo.ColumnsToConvert[col].Name) + ",";
            }
        else
            {
                sql += QuoteIdentifier(App.conversionInfo.ColumnsToConvertNew[col].Name) + " = " + QuoteIdentifier(App.conversionInfo.ColumnsToConvert[col].Name);
            }
        return sql;
        }

    /// <summary>
    /// Adds a renamed copy of each chosen column and copies the source values into it, after giving
    /// the table its temporary key. The ADD and UPDATE prefixes come from AlterTable, built on
    /// conversionInfo.TableName, while the existence check and drops use NewTableName. The value
    /// returned is that of the final UPDATE.
    /// </summary>
    public bool ProcessSettingOne(string addColumnCmd, string copyCmd)
        {
        if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
            {
            return false;
            }
        bool success = false;
        string data_type = "";
        string dropColumn = "";
        // Adds CUST_PK_SELLAZA before any column changes; the key numbers the rows for Convert's
        // batches.
        AddPKColumn();



        for (int col = 0; col < App.conversionInfo.ColumnsToConvertCount; col++)
            {
            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                {
                break;
                }
            data_type = ModifyDatatype(col);
            List<String> columns = new List<string>();

            // Option 2 prefixes "Unicode_", and option 3 keeps the source name of every column and
            // returns true after the loop, before any ALTER or UPDATE runs. Any other option
            // prefixes the locale.
            if (App.conversionInfo.conversionOption == 2)
                {
                App.conversionInfo.ColumnsToConvertNew[col].Name = "Unicode_" + App.conversionInfo.ColumnsToConvert[col].Name;
                }
            else if (App.conversionInfo.conversionOption == 3)
                {
                App.conversionInfo.ColumnsToConvertNew[col].Name = App.conversionInfo.ColumnsToConvert[col].Name;
                continue;
                }
            else
                {
                App.conversionInfo.ColumnsToConvertNew[col].Name = App.conversionInfo.locale + "_" + App.conversionInfo.ColumnsToConvert[col].Name;
                }

            // sp_columns is queried only when conversionInfo.IsTableExists is set; otherwise
            // columns stays empty and nothing is dropped for this column.
            if (App.conversionInfo.IsTableExists)
                {
                try
                    {
                    if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                        {
                        return false;
                        }
                    objCon.Open();
                    objCom1 = new SqlCommand();
                    objCom1.Connection = objCon;
                    objCom1.CommandType = CommandType.StoredProcedure;
                    // sp_columns returns one row per column of the table, with the column name in
                    // its fourth field, which GetString(3) reads.
                    objCom1.CommandText = "sp_columns";
                    objCom1.Parameters.Add("@table_name", SqlDbType.NVarChar, 255);
                    objCom1.Parameters["@table_name"].Value = App.conversionInfo.NewTableName;
                    objCom1.Parameters["@table_name"].Direction = ParameterDirection.Input;
                    SqlDataReader dr = objCom1.ExecuteReader();
                    while (dr.Read())
                        {
                        if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                            {
                            break;
                            }
                        columns.Add(dr.GetString(3));
                        }
                    dr.Close();
                    objCon.Close();
                    }
                catch (Exception ex)
                    {
                    MessageBox.Show(ex.Message, "GIST Data Converter");
                    }

                }


            if (columns != null)
                {
                try
                    {
                    objCon.Open();
                    objCom1 = new SqlCommand();
                    objCom1.Connection = objCon;
                    foreach (String column in columns)
                        {
                        if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                            {
                            break;
                            }
                        // A column already carrying the new name is dropped, so the ADD below does
                        // not fail on a duplicate name; its earlier contents are lost.
                        if (column == App.conversionInfo.ColumnsToConvertNew[col].Name)
                            {
                            string alterTableQuery = "ALTER TABLE " + QuoteIdentifier(App.conversionInfo.NewTableName) + " DROP COLUMN " + QuoteIdentifier(App.conversionInfo.ColumnsToConvertNew[col].Name);
                            objCom1.CommandText = alterTableQuery;
                            success = DatabaseHandler.ExecuteNonQuery(objCom1);
                            }
                        }
                    objCon.Close();
                    }
                catch (Exception ex)
                    {
                    MessageBox.Show(ex.Message, "GIST Data Converter");
                    }
                }

            // Each fragment extends the single ADD and UPDATE statements that run after the loop.
            addColumnCmd += AddColumnsQuery(col, data_type);
            copyCmd += CopyColumnDataQuery(col);

            }
        if (App.conversionInfo.conversionOption == 3)
            {
            return true;
            }
        try
            {
            // The columns must exist before the UPDATE can fill them, hence the order; the ADD
            // result is overwritten by the UPDATE result.
            objCom1 = new SqlCommand(addColumnCmd + dropColumn);
            success = DatabaseHandler.ExecuteNonQuery(objCom1);
            objCom1 = new SqlCommand(copyCmd);
            success = DatabaseHandler.ExecuteNonQuery(objCom1);
            }
        catch (Exception ex)
            {
            MessageBox.Show(ex.Message, "GIST Data Converter");
            }

        return success;
        }

    /// <summary>
    /// Retypes columns of a fresh copy instead of adding new ones: the target is dropped if it
    /// exists, recreated from TableName, given the temporary key, and then each ColumnsToConvertNew
    /// column is changed in place with ALTER COLUMN. Stops at the first failing ALTER and returns
    /// its result; with no columns it returns false.
    /// </summary>
    public bool ProcessSettingTwo(string addColumnCmd)
    {
        bool success = false;
       
        string data_type = "";
        try
        {
            // objCom1 is attached to objCon here and reused for every ALTER COLUMN in the loop
            // below.
            objCom1 = new SqlCommand();
            objCon.Open();
            objCom1.Connection = objCon;
            objCon.Close();
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, "GIST Data Converter");
        }

            if (App.conversionInfo.IsTableExists)
                {
                DropTable();
                }
            CreateNewTable(false);
        

        AddPKColumn();

        for (int col = 0; col < App.conversionInfo.ColumnsToConvertCount; col++)
        {
            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                {
                break;
                }
            addColumnCmd = "ALTER TABLE " + QuoteIdentifier(App.conversionInfo.NewTableName) + " ALTER COLUMN ";
                data_type = ModifyDatatype(col);
                try
                    {
                    // Example: a varchar source gives "ALTER TABLE [t] ALTER COLUMN [c]" followed
                    // by nvarchar(max), converting the existing values of that column in place.
                    addColumnCmd += QuoteIdentifier(App.conversionInfo.ColumnsToConvertNew[col].Name) + " " + data_type;
                    objCom1.CommandText = addColumnCmd;
                    success =DatabaseHandler.ExecuteNonQuery(objCom1);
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

    /// <summary>
    /// Like ProcessSettingOne, but always names new columns as locale plus underscore plus the
    /// source name, and rebuilds both statement prefixes on NewTableName. When boolCreateNewTable
    /// is set, the target is first recreated from TableName, dropping any existing copy.
    /// </summary>
    public bool ProcessSettingThree(string addColumnCmd, string copyCmd)
        {
        if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
            {
            return false;
            }
        bool success = false;
        
        addColumnCmd = "ALTER TABLE " + QuoteIdentifier(App.conversionInfo.NewTableName) + " ADD ";
        copyCmd = "UPDATE " + QuoteIdentifier(App.conversionInfo.NewTableName) + " SET ";
        string data_type = "";

        if (App.conversionInfo.IsTableExists && App.conversionInfo.boolCreateNewTable)
            {
            DropTable();
            CreateNewTable(true);
            }
        else if (App.conversionInfo.boolCreateNewTable)
            {
            CreateNewTable(true);
            }

        AddPKColumn();

        for (int col = 0; col < App.conversionInfo.ColumnsToConvertCount; col++)
            {
            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                {
                break;
                }
            data_type = ModifyDatatype(col);
            
            List<String> columns = new List<string>();

            // Example: locale "xx" and source column Name give xx_Name.
            App.conversionInfo.ColumnsToConvertNew[col].Name = App.conversionInfo.locale + "_" + App.conversionInfo.ColumnsToConvert[col].Name;
            if (App.conversionInfo.IsTableExists)
                {
                try
                    {
                    objCon.Open();
                    objCom1 = new SqlCommand();
                    objCom1.Connection = objCon;
                    objCom1.CommandType = CommandType.StoredProcedure;
                    objCom1.CommandText = "sp_columns";
                    objCom1.Parameters.Add("@table_name", SqlDbType.NVarChar, 255);
                    objCom1.Parameters["@table_name"].Value = App.conversionInfo.NewTableName;
                    objCom1.Parameters["@table_name"].Direction = ParameterDirection.Input;
                    SqlDataReader dr = objCom1.ExecuteReader();
                    while (dr.Read())
                        {
                        if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                            {
                            break;
                            }
                        columns.Add(dr.GetString(3));
                        }
                    dr.Close();
                    objCon.Close();
                    }
                catch (Exception ex)
                    {
                    MessageBox.Show(ex.Message, "GIST Data Converter");
                    }

                }


            if (columns != null)
                {
                objCom1 = new SqlCommand();
                try
                    {
                    if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                        {
                        return false;
                        }
                    objCom1.Connection = objCon;
                    foreach (String column in columns)
                        {
                        if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                            {
                            break;
                            }
                        // Only the first column matching the new name is dropped, then the scan
                        // stops.
                        if (column == App.conversionInfo.ColumnsToConvertNew[col].Name)
                            {
                            string alterTableQuery = "ALTER TABLE " + QuoteIdentifier(App.conversionInfo.NewTableName) + " DROP COLUMN " + QuoteIdentifier(App.conversionInfo.ColumnsToConvertNew[col].Name);
                            objCom1.CommandText = alterTableQuery;
                            success = DatabaseHandler.ExecuteNonQuery(objCom1);
                            break;
                            }
                        }
                    }
                catch (Exception ex)
                    {
                    MessageBox.Show(ex.Message, "GIST Data Converter");
                    }
                }
            addColumnCmd += AddColumnsQuery(col, data_type);
            copyCmd += CopyColumnDataQuery(col);
            }
        try
            {
            // Uses the command left by the last loop pass, which is attached to objCon; as in
            // setting one, the UPDATE result replaces the ADD result.
            objCom1.CommandText = addColumnCmd;
            success = DatabaseHandler.ExecuteNonQuery(objCom1);
            objCom1.CommandText = copyCmd;
            success = DatabaseHandler.ExecuteNonQuery(objCom1);
            }
        catch (Exception ex)
            {
            objCon.Close();
            MessageBox.Show(ex.Message, "GIST Data Converter");
            }
        return success;
        }

    /// <summary>
    /// Chooses the destination type from the source type: varchar, nvarchar, text and ntext become
    /// nvarchar(max); char and nchar become nchar of three times the size, e.g. Size 10 gives
    /// nchar(30). Any other source type yields null.
    /// </summary>
    public String ModifyDatatype(int col)
    {
        String data_type = null;
        switch (App.conversionInfo.ColumnsToConvert[col].Datatype)
        {
            case "varchar":
            case "nvarchar":
            case "text":
            case "ntext":
                data_type = " nvarchar(max)";
                break;
            case "char":
            case "nchar":
                int size = App.conversionInfo.ColumnsToConvert[col].Size * 3;
                data_type = "nchar(" + size + ")";
                break;
            default:
                break;

        }
        return data_type;
    }

    /// <summary>
    /// Runs the setup chosen by conversionInfo.setting (1, 2 or 3) and returns its result; any
    /// other value returns false. The prefixes built here name TableName; settings two and three
    /// replace them with their own.
    /// </summary>
    public bool AlterTable()
        {

        bool success = false;
        string addColumnCmd = "";
        string copyCmd = "";


        addColumnCmd = "ALTER TABLE " + QuoteIdentifier(App.conversionInfo.TableName) + " ADD ";
        copyCmd = "UPDATE " + QuoteIdentifier(App.conversionInfo.TableName) + " SET ";
        if (App.conversionInfo.setting == 3)
            {
            success = ProcessSettingThree(addColumnCmd, copyCmd);
            }

        if(App.conversionInfo.setting == 2)
            {
            success = ProcessSettingTwo(addColumnCmd);
            }
        if (App.conversionInfo.setting == 1)
            {
            success = ProcessSettingOne(addColumnCmd, copyCmd);
            }

        return success;
        }


    /// <summary>
    /// Reads one key range of the target table, sends every non-blank value to App.con in a single
    /// request and spreads the reply back over unicode_data by row and column. Returns false on
    /// cancellation at entry or on any exception, which it shows in a message box; the buffers are
    /// recreated per call, so they hold only this batch.
    /// </summary>
    private bool getData(int DSupperLimit, int DSlowerLimit)
        {
        if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
            {
            return false;
            }
        // The percentage is ProgressValue over ProgressMax, truncated; e.g. 150000 of 900000 gives
        // 16. While it is still 0 the label reads "Preparing to convert..." instead.
        if ((int)(((float)App.ProgressValue / (float)App.ProgressMax) * 100) > 0)
             App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal,
                          ( System.Action)(() =>
                          {
                              App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)(((float)App.ProgressValue / (float)App.ProgressMax)*100);
                              App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = ((int)(((float)App.ProgressValue / (float)App.ProgressMax) * 100)).ToString() + " % Completed";
                              App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                          }));
        else
         App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal,
                            ( System.Action)(() =>
                            {
                                App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)(((float)App.ProgressValue / (float)App.ProgressMax) * 100);
                                App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Preparing to convert...";
                                App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                            }));

        App.ResetProgressBar = true;
        // The arrays are sized by ColumnsToConvertCount, so column i of the SELECT, unicode_data
        // and oldValues line up.
        unicode_data = new ArrayList[App.conversionInfo.ColumnsToConvertCount];
        pkValues = new ArrayList[App.conversionInfo.PrimaryKeyColumns.Count];
        oldValues = new ArrayList[App.conversionInfo.ColumnsToConvertCount];
        batchText.Clear();
        String sql = "select ";
        for (int i = 0; i < App.conversionInfo.ColumnsToConvertCount; i++)
        {
            if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
            {
                break;
            }
            unicode_data[i] = new ArrayList();
            oldValues[i] = new ArrayList();
            if (i == 0)
            {
                sql += "  " + QuoteIdentifier(App.conversionInfo.ColumnsToConvert[i].Name) + "  ";
            }
            else
            {
                sql += ",  " + QuoteIdentifier(App.conversionInfo.ColumnsToConvert[i].Name) + "  ";
            }
        }
        sql += " from " + QuoteIdentifier(App.conversionInfo.NewTableName);
            // The range is inclusive on both ends and ordered by key, so row r of the result is
            // key DSlowerLimit + r, the pairing AddData relies on.
            sql+= " where CUST_PK_SELLAZA >= "+DSlowerLimit+" AND CUST_PK_SELLAZA <= "+DSupperLimit+" order by CUST_PK_SELLAZA";
        try
        {
            String connStr = App.connectionInfo.ConnectionString;
            SqlConnection conn = new SqlConnection(connStr);
            SqlDataAdapter adapter = new SqlDataAdapter(sql, conn);
            DataSet dataSet = new DataSet();
            adapter.SelectCommand.CommandTimeout = 0; //No Time Out Set
            adapter.Fill(dataSet);
            rowCount = dataSet.Tables[0].Rows.Count;
           
            App.status = ("Retrieving and updating Records....");
            App.ObjPageObjects.ObjProgress.lblProgress.Dispatcher.Invoke(DispatcherPriority.Normal,
              ( System.Action)(() =>
                 {
                     App.ObjPageObjects.ObjProgress.lblProgress.Content = App.status;
                     App.ObjPageObjects.ObjProgress.lblProgress.UpdateLayout();
                 }));

            for (int row = 0; row < rowCount; row++)
            {
                if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                {
                    break;
                }
                // Blocks on _busy before each row, so the read loop waits while that handle is
                // unsignaled.
                App.ObjPageObjects.ObjProgress._busy.WaitOne();
                int start = 0;
                int columnCount = App.conversionInfo.ColumnsToConvertCount;
                int firstColumn = start;
                for (int col = firstColumn; col < columnCount; col++)
                {
                    if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                    {
                        break;
                    }
                    // ToString turns a database NULL into an empty string, so NULLs are treated
                    // like blanks and never sent.
                    sourceData = dataSet.Tables[0].Rows[row][col].ToString();
                    oldValues[col - firstColumn].Add(sourceData);
                   
                    if (sourceData.Trim().Length != 0)
                    {
                        // Only non-blank cells are sent, each followed by "$=$". A row with one
                        // blank of two columns therefore adds one piece, not two.
                        batchText.Append(sourceData + "$=$");
                    }
                    if (App.ProgressValue % 1 == 0)
                    {
                        if ((int)(((float)App.ProgressValue / (float)App.ProgressMax) * 100) > 0)
                        {
                            App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal,
                            ( System.Action)(() =>
                            {
                                App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)(((float)App.ProgressValue / (float)App.ProgressMax) * 100);
                                App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = ((int)(((float)App.ProgressValue / (float)App.ProgressMax) * 100)).ToString() + " % Completed";
                                App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                            }));
                        }
                    }
                }
                App.ProgressValue++;
            }

            // Example: rows ("a","") and ("b","c") send "a$=$b$=$c$=$"; if the reply keeps that
            // shape it splits into four pieces, the last empty, and the loop below hands out the
            // first three in order.
            strUnicode = App.con.SplitRequest(batchText.ToString(), "","");
                List<string> unicodeArr = new List<string>(strUnicode.Split(splitter, StringSplitOptions.None)); ;
                int x = 0;
                for (int i = 0; i < rowCount; i++)
                {
                    if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                    {
                        break;
                    }
                int start = 0;
                int columnCount = App.conversionInfo.ColumnsToConvertCount;
                int firstColumn = start;
                // Walks cells in the same row and column order as the send loop and skips blanks,
                // so piece x belongs to the x-th non-blank cell; a reply with too few pieces
                // throws and the batch fails.
                for (int j = firstColumn; j < columnCount; j++)
                {
                    string oldValue = oldValues[j - firstColumn][i].ToString();
                    if (oldValue.Trim().Length == 0)
                    {
                        unicode_data[j - firstColumn].Add("");
                    }
                    else
                    {
                        unicode_data[j - firstColumn].Add(unicodeArr[x]);
                        x = x + 1;
                    }
                }
                }
            
        }
        catch (Exception e)
        {
            MessageBox.Show(e.Message);
            return false;
        }
        return true;
        }

    private Boolean AddData(int DSupperLimit, int DSlowerLimit)
    {
        if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
        {
            return false;
        }
        try
        {
            for (int i = 0; i <= DSupperLimit - DSlowerLimit; i++)
            {
                if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                {
                    break;
                }
                // Waits on _busy like getData, so the write loop can also be held between rows.
                App.ObjPageObjects.ObjProgress._busy.WaitOne();
                string updateQuery = "update " + QuoteIdentifier(App.conversionInfo.NewTableName) + " set ";
                // A new command per row keeps each row's @p parameters from piling up on one
                // command.
                SqlCommand cmd = new SqlCommand();
                for (int col = 0; col < App.conversionInfo.ColumnsToConvertCount; col++)
                {
                    if (App.ObjPageObjects.ObjProgress.backgroundWorker1.CancellationPending == true)
                    {
                        break;
                    }
                    if (col == 0)
                    {
                        updateQuery += "  " + QuoteIdentifier(App.conversionInfo.ColumnsToConvertNew[col].Name) + "   = @p" + col;
                    }
                    else
                    {
                        updateQuery += " ,   " + QuoteIdentifier(App.conversionInfo.ColumnsToConvertNew[col].Name) + "   = @p" + col;
                    }
                    cmd.Parameters.AddWithValue("@p" + col, unicode_data[col][i].ToString());
                }
                // The key uses the field lowerLimit, which Convert sets to the batch start before
                // calling. Row i of this batch therefore updates key lowerLimit + i, and
                // unicode_data[col][i] must come from the same batch's getData, which reads the
                // rows in key order.
                updateQuery += " where CUST_PK_SELLAZA = " + (i + lowerLimit);
                cmd.CommandText = updateQuery;
                // A failed row leaves the batch failed, whatever the later rows return.
                success = DatabaseHandler.ExecuteNonQuery(cmd) && success;
               
                // Second progress step for this row; getData gave the first.
                App.ProgressValue++;
                if (App.ProgressValue % 1 == 0)
                {
                    if ((int)(((float)App.ProgressValue / (float)App.ProgressMax) * 100) > 0)
                    {
                        { App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal,
                         ( System.Action)(() =>
                         {
                             App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)(((float)App.ProgressValue / (float)App.ProgressMax) * 100);
                             App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = ((int)(((float)App.ProgressValue / (float)App.ProgressMax) * 100)).ToString() + " % Completed";
                             App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                         }
                     ));
                        }
                    }
                }
                   

            }

            return success;


        }
        catch (Exception e)
        {
            MessageBox.Show(e.Message + "***" + e.StackTrace);
            return false;
        }
        finally
        {
            // This finally runs after every batch, so once any progress exists the bar is shown
            // full; the next getData call redraws it from ProgressValue.
            if ((int)(((float)App.ProgressValue / (float)App.ProgressMax) * 100) > 0)
            {
                {
                    App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(DispatcherPriority.Normal,
                    ( System.Action)(() =>
                    {
                        App.ObjPageObjects.ObjProgress.progressBar1.Value = 100;
                        App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "100 % Completed";
                        App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                    }
                ));
                }
            }

        }
    }


    /// <summary>
    /// Wraps a name in brackets and doubles any closing bracket, e.g. a]b becomes [a]]b]; null
    /// becomes [].
    /// </summary>
    private static string QuoteIdentifier(string name)
    {
        return "[" + (name ?? "").Replace("]", "]]") + "]";
    }

    /// <summary>
    /// Maps a source type name to a SqlDbType: numeric maps to Int, and any name not listed maps to
    /// Variant.
    /// </summary>
    private SqlDbType GetSQLDbType(string dataType)
    {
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
