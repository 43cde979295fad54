/*
 * Holds the details of a database column being converted and builds connection strings for the
 * supported database types. ColumnDetails keeps a column's name, size and data type, plus one list
 * of original values and one of converted values. ConnectionInfo stores the server, database and
 * credentials, and when ConnectionString is read it assembles the key/value text for whichever
 * type App.fType names at that moment.
 */
using System;
using System.Linq;
using System.Text;


namespace CalroNex.Utility
{
    class ColumnDetails
    {
        internal string Name = "";
        internal int Size;
        internal string Datatype = "";
        //to store original values
        internal System.Collections.ArrayList OldValue;
        //to store converted values
        internal System.Collections.ArrayList ConvertedValue;
        /// <summary>
        /// Both lists are created empty here, so callers can add values without null checks.
        /// </summary>
        public ColumnDetails()
        {
            OldValue = new System.Collections.ArrayList();
            ConvertedValue = new System.Collections.ArrayList();
        }
    }

    class ConnectionInfo
    {
        /// <summary>
        /// Copies App.fType once at construction; ConnectionString ignores this field and reads
        /// App.fType afresh each time.
        /// </summary>
        public string DatabaseType = App.fType;
        /// <summary>
        /// DatabaseTool is not used in any of the connection strings built here.
        /// </summary>
        public String DatabaseTool
        { get; set; }
        public String DataSource
        { get; set;  }
        public String Database
        {  get; set; }
        public String UserID
        {  get; set; }
        public String Password
        {  get; set; }

        /// <summary>
        /// Joins the pieces for the current App.fType, each ended by ';'. For mssql with DataSource
        /// srv, Database db, UserID u and Password p it gives Data Source=srv;Initial
        /// Catalog=db;User ID=u;Password=p;. The type match is exact and case-sensitive, and any
        /// other value yields an empty string.
        /// </summary>
        public String ConnectionString
        {
            get {
                StringBuilder ConnectionString = new StringBuilder();
                if (App.fType == "mssql")
                {
                    ConnectionString.Append("Data Source=" + this.DataSource + ";");
                    ConnectionString.Append("Initial Catalog=" + this.Database + ";");                  
                         ConnectionString.Append("User ID=" + UserID + ";");
                         ConnectionString.Append("Password=" + Password + ";");
                         
                }
                else if (App.fType == "mysql")
                {
                    ConnectionString.Append("Database=" + this.Database + ";");
                    ConnectionString.Append("Data Source=" + this.DataSource + ";");                  
                        ConnectionString.Append("User ID=" + UserID + ";");
                        ConnectionString.Append("Password=" + Password + ";");
                        
                   
                }
                else if (App.fType == "oracle")
                {
                  
                        // The Oracle form has no database name, since the data source alone picks
                        // the target, and it adds Persist Security Info=True.
                        ConnectionString.Append("User Id=" + UserID + ";");
                        ConnectionString.Append("Password=" + Password + ";");
                        ConnectionString.Append("Data Source=" + this.DataSource + ";" + "Persist Security Info=True;");
                   
                }
                else if (App.fType == "db2")
                {
                    // db2 uses the key names Server, UID and PWD instead of Data Source, User ID
                    // and Password.
                    ConnectionString.Append("Server=" + this.DataSource + ";");
                    ConnectionString.Append("Database=" + this.Database + ";");
                    ConnectionString.Append("UID=" + UserID + ";");
                    ConnectionString.Append("PWD=" + Password + ";");
                }
                return ConnectionString.ToString();
            }         
        }

        public ConnectionInfo()
        {
        }
    }
}
