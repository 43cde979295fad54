/*
 * Lists the character-type columns of the table chosen for conversion, then records the user's
 * choice for later steps. On Page_Loaded, populateColumns reads column metadata from SQL Server,
 * MySQL or Oracle, depending on App.fType, and fills _ColumnCollection. It keeps only columns that
 * IsColumnNonConvertible accepts and, for SQL Server, also filters by name prefix. When Next is
 * pressed, ValidateAndAssign copies the selected list items into the ColumnsToConvert and
 * ColumnsToConvertNew arrays of App.conversionInfo, with grown sizes and possibly renamed target
 * columns. Navigation to the summary page happens only after that succeeds.
 */
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using MySql.Data.MySqlClient;
using MySql.Data;
using Oracle.DataAccess.Client;
using System;

namespace CalroNex
{
    /// <summary>
    /// Interaction logic for ColumnSelection.xaml
    /// </summary>
    public partial class ColumnSelection : Page
    {
        /// <summary>
        /// Filled by populateColumns and handed out through ColumnCollection. Each database branch
        /// clears it first, so reloading the page does not duplicate rows, but an unknown App.fType
        /// leaves the old rows in place.
        /// </summary>
        ObservableCollection<ColumnData> _ColumnCollection = new ObservableCollection<ColumnData>();
        ObservableCollection<ColumnData> _SelectedColumnCollection = new ObservableCollection<ColumnData>();

        public ColumnSelection()
        {
            InitializeComponent();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Moves on only when ValidateAndAssign returns true: at least one column was selected,
            // or the direction is "Forward+Reverse", which skips the check.
            if (ValidateAndAssign() == true)
            {
                App.mn.frmNavigation.Content = App.ObjPageObjects.ObjSummary;
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            App.mn.frmNavigation.Content = App.ObjPageObjects.ObjSQLConversion;
            // OnLoad runs after the page is shown again, each time the user comes back.
            App.ObjPageObjects.ObjSQLConversion.OnLoad();
            

        }

        /// <summary>
        /// Returns false when the type exactly matches one of the names listed for the current
        /// App.fType, and true otherwise, including for any other fType. Callers keep a column only
        /// when this returns false. For example, with "mysql", "varchar" gives false and the column
        /// is kept, while "int" gives true and it is dropped. Equals is case-sensitive, so
        /// "VARCHAR" would also be dropped.
        /// </summary>
        private bool IsColumnNonConvertible(string columnDataType)
        {
            if (App.fType=="mssql")
            {
                string[] typesNames = { "varchar", "nvarchar", "text", "ntext", "char" };
                for (int i = 0; i < typesNames.Length; i++)
                {
                    if (columnDataType.Equals(typesNames[i]))
                    {
                        return false;
                    }
                }
            }
            else if (App.fType == "mysql")
            {
                string[] typesNames = { "varchar", "text", "char" };
                for (int i = 0; i < typesNames.Length; i++)
                {
                    if (columnDataType.Equals(typesNames[i]))
                    {
                        return false;
                    }
                }
            }
            else if (App.fType == "oracle")
            {
                // Compared against a lowercased type, because the Oracle caller calls ToLower
                // before passing the value in.
                string[] typesNames = { "varchar", "varchar2", "char", "nchar", "nvarchar2" };
                for (int i = 0; i < typesNames.Length; i++)
                {
                    if (columnDataType.Equals(typesNames[i]))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Runs one metadata query for the current App.fType and adds the accepted columns. Any
        /// exception shows an "Error #31" message box, and _ColumnCollection keeps whatever rows
        /// were added before the failure.
        /// </summary>
        private void populateColumns()
        {
            string connectionString = App.connectionInfo.ConnectionString;
            try
            {
                if (App.fType == "mssql")
                {
                    _ColumnCollection.Clear();
                    SqlConnection conn = new SqlConnection(connectionString);
                    // sp_columns returns one row per column of the named table. The reader below
                    // takes column 3 (COLUMN_NAME), column 5 (TYPE_NAME) and column 6 (PRECISION)
                    // by position.
                    SqlCommand cmd = new SqlCommand
                    {
                        Connection = conn,
                        CommandType = System.Data.CommandType.StoredProcedure,
                        CommandText = "sp_columns",
                        Parameters = { { "@table_name", System.Data.SqlDbType.NVarChar, 255 } }
                    };

                    cmd.Parameters["@table_name"].Value = App.conversionInfo.TableName;
                    cmd.Parameters["@table_name"].Direction = System.Data.ParameterDirection.Input;

                    conn.Open();
                    SqlDataReader dr = cmd.ExecuteReader();
                    string colName, colDataType, colSize;

                    if (dr.HasRows)
                    {
                        // For conversionOption 1 with TransDirection "Forward+Reverse", no rows
                        // are read and the list stays empty.
                        if (App.conversionInfo.conversionOption == 1) //Conversion
                        {
                            if (App.conversionInfo.TransDirection != "Forward+Reverse")
                            {
                                int i = 0;
                                while (dr.Read())
                                {
                                    colName = dr.GetString(3);
                                    colDataType = dr.GetString(5);
                                    colSize = dr.GetValue(6).ToString();
                                    // Columns whose names start with any of these six prefixes are
                                    // never offered as sources.
                                    if (!colName.StartsWith("Hindi_") && !colName.StartsWith("Marathi_") && !colName.StartsWith("Bengali_") && !colName.StartsWith("Malyalam_") && !colName.StartsWith("Gujarati_") && !colName.StartsWith("Punjabi_"))
                                    {
                                        if (!IsColumnNonConvertible(colDataType))
                                        {
                                            _ColumnCollection.Add(new ColumnData { Name = colName, DataType = colDataType, Size = colSize });
                                        }
                                    }
                                    i++;
                                }
                            }
                        }
                        else //FW Transliteration & Translation
                        {
                            int i = 0;
                            while (dr.Read())
                            {
                                colName = dr.GetString(3);
                                colDataType = dr.GetString(5);
                                colSize = dr.GetValue(6).ToString();

                                // For the other options, only the "Unicode_" prefix excludes a
                                // column.
                                if (!colName.StartsWith("Unicode_"))
                                {
                                    if (!IsColumnNonConvertible(colDataType))
                                    {
                                        _ColumnCollection.Add(new ColumnData { Name = colName, DataType = colDataType, Size = colSize });
                                    }
                                }
                                i++;
                            }
                        }
                    }
                    dr.Close();
                    conn.Close();
                }
                else if (App.fType == "mysql")
                {
                    _ColumnCollection.Clear();
                    MySqlConnection conn = new MySqlConnection(connectionString);
                    conn.Open();

                    // Doubling each backtick keeps a name that contains one inside a single quoted
                    // identifier. Columns are read from App.connectionInfo.Database, not from
                    // whatever database the connection defaults to.
                    MySqlCommand cmd = new MySqlCommand("SHOW COLUMNS FROM `" + App.connectionInfo.Database.Replace("`", "``") + "`.`" + App.conversionInfo.TableName.Replace("`", "``") + "`", conn);
                    MySqlDataReader reader = cmd.ExecuteReader();

                    string colName;
                    string[] strColValues, splitter = { "(" };
                    string colDataType, colSize;

                    while (reader.Read())
                    {
                        colName = reader.GetString(0);
                        // The Type field carries the size in parentheses. For example,
                        // "varchar(50)" splits into "varchar" and "50)", and removing ")" leaves a
                        // size of "50". A type such as "text" has no "(", so its size is null.
                        strColValues = reader.GetString(1).Split(splitter, StringSplitOptions.None);
                        colDataType = strColValues[0].ToString();
                        colSize = strColValues.Length > 1 ? strColValues[1].ToString().Replace(")", "") : null;
                        if (!IsColumnNonConvertible(colDataType))
                        {
                            _ColumnCollection.Add(new ColumnData { Name = colName, DataType = colDataType, Size = colSize });
                        }
                    }
                    reader.Close();
                    conn.Close();
                }
                else if (App.fType == "oracle")
                {
                    _ColumnCollection.Clear();
                    OracleConnection conn = new OracleConnection(connectionString);
                    conn.Open();

                    // The table name is bound as a parameter and matched exactly. Rows come from
                    // every schema in all_tab_columns that has a table of that name.
                    OracleCommand colCmd = new OracleCommand("select column_name, DATA_TYPE, DATA_LENGTH from all_tab_columns where table_name = :tableName", conn);
                    colCmd.Parameters.Add("tableName", App.conversionInfo.TableName);
                    OracleDataReader dr = colCmd.ExecuteReader();

                    string colName, colDataType, colSize;
                    while (dr.Read())
                    {
                        colName = dr.GetString(0);
                        colDataType = dr.GetString(1);
                        colSize = dr.GetValue(2).ToString();
                        // Only the comparison uses the lowercased type. DataType keeps the text as
                        // returned, for example "VARCHAR2".
                        if (!IsColumnNonConvertible(colDataType.ToLower()))
                        {
                            _ColumnCollection.Add(new ColumnData { Name = colName, DataType = colDataType, Size = colSize });
                        }
                    }
                    dr.Close();
                    conn.Close();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error #31", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Returns the same collection instance, so items that populateColumns adds later show up
        /// through it as well.
        /// </summary>
        public ObservableCollection<ColumnData> ColumnCollection
        {
            get
            {
                return _ColumnCollection;
            }
        }

        public ObservableCollection<ColumnData> SelectedColumnCollection
        {
            get
            {
                return _SelectedColumnCollection;
            }
        }
        /// <summary>
        /// Metadata is read again every time the page loads.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            populateColumns();
        }

        /// <summary>
        /// Walks lstColumns.SelectedItems in selection order and writes item k into slot k of both
        /// conversion arrays, then stores the count. When TransDirection is "Forward+Reverse",
        /// nothing is written and the method returns true.
        /// </summary>
        public bool ValidateAndAssign()
        {
            bool isValid = true;
            int k = 0;

            if (App.conversionInfo.TransDirection != "Forward+Reverse")
            {
                String colName, colDataType;
                int colSize;
                foreach(ColumnData obj in lstColumns.SelectedItems)
                {
                    colName = obj.Name;
                    colDataType = obj.DataType;
                    // A null size, as MySQL gives for "text", converts to 0 and therefore grows to
                    // 10 below. Text that is not a number throws FormatException, which this
                    // method does not catch.
                    colSize = Convert.ToInt32(obj.Size);

                    // Slot k must already exist in both arrays; this code assigns their fields and
                    // never creates the arrays.
                    App.conversionInfo.ColumnsToConvert[k].Name = colName;
                    App.conversionInfo.ColumnsToConvert[k].Datatype = colDataType;

                    // Setting 2 (a separate table for each language) keeps the source name. Any
                    // other setting names the new column as the source name plus "_" plus
                    // App.conversionInfo.locale.
                    if (App.conversionInfo.setting != 2)
                    {
                        App.conversionInfo.ColumnsToConvertNew[k].Name = colName + "_" + App.conversionInfo.locale;
                    }
                    else
                    {
                        App.conversionInfo.ColumnsToConvertNew[k].Name = colName;
                    }
                    
                    //Increasing data size during data conversion as bytes will increase depending on the language
                    App.conversionInfo.ColumnsToConvertNew[k].Datatype = colDataType;
                    // The size grows by 10 and is capped at 4000. For example, 50 becomes 60, and
                    // both 3995 and 4000 become 4000, as does a text or max-length column whose
                    // precision is int.MaxValue (the test adds nothing, so it cannot overflow).
                    // The source column and the new column both get the grown size.
                    if (colSize > 4000 - 10)
                    { // for MSSQL column size of nvarchar, char, nchar cannot be more than 4000
                        colSize = 4000;
                    }
                    else
                    {
                        colSize = colSize + 10;
                    }
                    App.conversionInfo.ColumnsToConvert[k].Size = colSize;
                    App.conversionInfo.ColumnsToConvertNew[k].Size = colSize;
                    k++;
                }

                // When nothing is selected, ColumnsToConvertCount keeps its previous value and the
                // user is asked to select columns.
                if (k > 0)
                {
                    App.conversionInfo.ColumnsToConvertCount = k;
                }
                else
                {
                    MessageBox.Show("Select columns for conversion.", "Error #30", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    isValid = false;
                }
            }
            return isValid;
        }
    }

    /// <summary>
    /// One row of the column list. Size is text because each database reports it in its own form,
    /// and ValidateAndAssign converts it to a number.
    /// </summary>
    public class ColumnData
    {
        public string Name { get; set; }
        public string DataType { get; set; }
        public string Size { get; set; }
    }
}
