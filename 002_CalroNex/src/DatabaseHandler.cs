/*
 * Runs a prepared command against SQL Server, MySQL or Oracle, each through its own static method
 * following the same pattern. A new connection is built from App.connectionInfo.ConnectionString,
 * attached to the caller's command, opened for one ExecuteNonQuery and closed in finally. Each
 * method reports the outcome as a bool instead of throwing.
 */
using System;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;
using Oracle.DataAccess.Client;


namespace CalroNex
{
    class DatabaseHandler
    {
        public DatabaseHandler() { }

        /// <summary>
        /// Returns false when the command affects zero rows or anything throws. SqlClient returns
        /// -1 for statements that report no row count, and that counts as success here.
        /// </summary>
        public static bool ExecuteNonQuery(SqlCommand objCom)
        {
            string ConnectionString = App.connectionInfo.ConnectionString;
            SqlConnection Connection = null;
            bool returnBool = true;

            try
            {
                Connection = new SqlConnection(ConnectionString);
                objCom.Connection = Connection;
                Connection.Open();


                if (objCom.ExecuteNonQuery() == 0)
                    returnBool = false;
            }
            catch (Exception)
            {
                // The exception is dropped; the caller sees only false.
                returnBool = false;
            }
            finally
            {
                if (Connection != null)
                    Connection.Close();
            }
            return returnBool;
        }

        /// <summary>
        /// Same contract as the SQL Server method: false on zero affected rows or any exception,
        /// with the connection closed in finally.
        /// </summary>
        public static bool ExecuteNonQueryMySQL(MySqlCommand objCmd)
        {
            string ConnectionString = App.connectionInfo.ConnectionString;
            MySqlConnection Connection = null;
            bool returnBool = true;

            try
            {
                Connection = new MySqlConnection(ConnectionString);
                objCmd.Connection = Connection;
                Connection.Open();


                if (objCmd.ExecuteNonQuery() == 0)
                    returnBool = false;
            }
            catch (Exception)
            {
                returnBool = false;
            }
            finally
            {
                if (Connection != null)
                    Connection.Close();
            }
            return returnBool;
        }

        /// <summary>
        /// Like the other two, except that an exception also sets App.status to "Conversion
        /// Failed"; a zero-row result returns false without touching the status.
        /// </summary>
        public static bool ExecuteNonQueryOracle(OracleCommand objCom)
        {
            string ConnectionString = App.connectionInfo.ConnectionString;
            OracleConnection Connection = null;
            bool returnBool = true;

            try
            {
                Connection = new OracleConnection(ConnectionString);
                objCom.Connection = Connection;
                Connection.Open();

                if (objCom.ExecuteNonQuery() == 0)
                    returnBool = false;
            }
            catch (Exception)
            {
                App.status = "Conversion Failed";
                returnBool = false;
            }
            finally
            {
                if (Connection != null)
                    Connection.Close();
            }
            return returnBool;
        }
    }
}
