// Stands in for Oracle.DataAccess.Client, the Oracle Data Provider for .NET (ODP.NET), which
// needs an installed Oracle client to reach an Oracle server. No Oracle client can be had here,
// so this holds only the members that CalroNex calls: commands and parameters are built as
// usual, and opening a connection (or running a command, which needs one) throws an exception
// saying that no Oracle client is present, so the callers' own error handling runs.
using System;
using System.Collections.Generic;
using System.Data;

namespace Oracle.DataAccess.Client
{
    public enum OracleDbType
    {
        NVarchar2
    }

    static class OracleClient
    {
        internal static Exception Missing()
        {
            return new InvalidOperationException("No Oracle client is present on this machine, so no Oracle database can be reached.");
        }
    }

    public sealed class OracleConnection
    {
        public OracleConnection() { }

        public OracleConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        public string ServerVersion
        {
            get { throw OracleClient.Missing(); }
        }

        public OracleCommand CreateCommand()
        {
            return new OracleCommand(null, this);
        }

        public void Open()
        {
            throw OracleClient.Missing();
        }

        public void Close()
        {
            // Open never succeeds without an Oracle client, so there is no session to end.
        }
    }

    public sealed class OracleCommand
    {
        readonly OracleParameterCollection parameters = new OracleParameterCollection();

        public OracleCommand() { }

        public OracleCommand(string commandText)
        {
            CommandText = commandText;
        }

        public OracleCommand(string commandText, OracleConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public OracleConnection Connection { get; set; }
        public string CommandText { get; set; }
        public CommandType CommandType { get; set; }
        public bool BindByName { get; set; }

        public OracleParameterCollection Parameters
        {
            get { return parameters; }
        }

        public OracleDataReader ExecuteReader()
        {
            throw OracleClient.Missing();
        }

        public int ExecuteNonQuery()
        {
            throw OracleClient.Missing();
        }

        public object ExecuteScalar()
        {
            throw OracleClient.Missing();
        }
    }

    public sealed class OracleParameter
    {
        readonly string parameterName;
        readonly object value;
        readonly OracleDbType oracleDbType;
        readonly ParameterDirection direction;

        public OracleParameter(string parameterName, object value)
        {
            this.parameterName = parameterName;
            this.value = value;
        }

        public OracleParameter(string parameterName, OracleDbType oracleDbType, object value, ParameterDirection direction)
        {
            this.parameterName = parameterName;
            this.oracleDbType = oracleDbType;
            this.value = value;
            this.direction = direction;
        }
    }

    public sealed class OracleParameterCollection : List<OracleParameter>
    {
        public OracleParameter Add(string parameterName, object value)
        {
            OracleParameter parameter = new OracleParameter(parameterName, value);
            Add(parameter);
            return parameter;
        }
    }

    /// <summary>
    /// A reader comes only from ExecuteReader, which cannot run without an Oracle client.
    /// </summary>
    public sealed class OracleDataReader
    {
        OracleDataReader() { }

        public bool Read()
        {
            throw OracleClient.Missing();
        }

        public string GetString(int i)
        {
            throw OracleClient.Missing();
        }

        public object GetValue(int i)
        {
            throw OracleClient.Missing();
        }

        public void Close()
        {
            throw OracleClient.Missing();
        }
    }

    public sealed class OracleDataAdapter
    {
        readonly string selectCommandText;
        readonly OracleConnection selectConnection;

        public OracleDataAdapter(string selectCommandText, OracleConnection selectConnection)
        {
            this.selectCommandText = selectCommandText;
            this.selectConnection = selectConnection;
        }

        /// <summary>
        /// Fill opens the connection itself, which fails without an Oracle client.
        /// </summary>
        public int Fill(DataSet dataSet)
        {
            selectConnection.Open();
            throw OracleClient.Missing();
        }
    }
}
