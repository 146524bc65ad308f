// Stand-in for Oracle's client (Oracle.DataAccess.Client) and its server: only the members that src/ calls,
// each handed on to Npgsql and the local PostgreSQL that stubs/oracle/start.sh starts. Every row comes from
// the database.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Npgsql;

namespace Oracle.DataAccess.Client
{
    public class OracleConnection
    {
        private readonly string mcConnectionstring;
        internal NpgsqlConnection moConnection;

        public OracleConnection()
        {
        }

        public OracleConnection(string tcConnectionstring)
        {
            mcConnectionstring = tcConnectionstring;
        }

        public ConnectionState State
        {
            get { return moConnection == null ? ConnectionState.Closed : moConnection.State; }
        }

        public void Open()
        {
            // Data Source takes Oracle's easy-connect form host:port/service.
            var loOracle = new DbConnectionStringBuilder { ConnectionString = mcConnectionstring };
            Match loSource = Regex.Match(Convert.ToString(loOracle["Data Source"]), @"^([^:/]+)(?::(\d+))?(?:/(.+))?$");
            var loBuilder = new NpgsqlConnectionStringBuilder
            {
                Host = loSource.Groups[1].Value,
                Database = loSource.Groups[3].Value,
                Username = Convert.ToString(loOracle["User ID"]),
                Password = Convert.ToString(loOracle["Password"])
            };
            if (loSource.Groups[2].Success)
            {
                loBuilder.Port = int.Parse(loSource.Groups[2].Value);
            }
            moConnection = new NpgsqlConnection(loBuilder.ConnectionString);
            OracleException.Run(() => { moConnection.Open(); return 0; });
        }

        public void Close()
        {
            moConnection?.Close();
        }
    }

    public class OracleParameter
    {
        internal readonly string mcName;
        internal readonly object moValue;

        public OracleParameter(string tcName, object toValue)
        {
            mcName = tcName;
            moValue = toValue;
        }
    }

    public class OracleParameterCollection
    {
        internal readonly List<OracleParameter> moItems = new List<OracleParameter>();

        public OracleParameter Add(OracleParameter toParameter)
        {
            moItems.Add(toParameter);
            return toParameter;
        }

        public OracleParameter Add(string tcName, object toValue)
        {
            return Add(new OracleParameter(tcName, toValue));
        }
    }

    public class OracleCommand
    {
        internal readonly string mcText;
        internal readonly OracleConnection moConnection;

        public OracleCommand(string tcText, OracleConnection toConnection)
        {
            mcText = tcText;
            moConnection = toConnection;
        }

        /// <summary>
        /// BindByName is stored but never read; Fill binds every parameter by name, whereas
        /// Oracle's client binds by position unless BindByName is true.
        /// </summary>
        public bool BindByName { get; set; }

        public OracleParameterCollection Parameters { get; } = new OracleParameterCollection();
    }

    public class OracleDataAdapter
    {
        public OracleDataAdapter()
        {
        }

        public OracleDataAdapter(string tcText, OracleConnection toConnection) : this(new OracleCommand(tcText, toConnection))
        {
        }

        public OracleDataAdapter(OracleCommand toCommand)
        {
            SelectCommand = toCommand;
        }

        public OracleCommand SelectCommand { get; set; }

        public int Fill(DataTable toTable)
        {
            // The bare word SYSDATE, which PostgreSQL can't define, is read as CURRENT_DATE; the :name
            // placeholders go to Npgsql as they are, bound by name.
            string lcText = Regex.Replace(SelectCommand.mcText, @"\bSYSDATE\b", "CURRENT_DATE", RegexOptions.IgnoreCase);
            var loCommand = new NpgsqlCommand(lcText, SelectCommand.moConnection.moConnection);
            foreach (OracleParameter loParameter in SelectCommand.Parameters.moItems)
            {
                loCommand.Parameters.AddWithValue(loParameter.mcName, loParameter.moValue);
            }
            int lnRows = OracleException.Run(() => new NpgsqlDataAdapter(loCommand).Fill(toTable));
            // Oracle names unquoted columns in upper case.
            foreach (DataColumn loColumn in toTable.Columns)
            {
                // This stub upper-cases every column name, quoted aliases included, whereas Oracle
                // returns a quoted alias in the case it was written.
                loColumn.ColumnName = loColumn.ColumnName.ToUpperInvariant();
            }
            return lnRows;
        }
    }

    public class OracleException : DbException
    {
        private OracleException(string tcMessage, int tnNumber) : base(tcMessage)
        {
            Number = tnNumber;
        }

        public int Number { get; }

        // A refused login (PostgreSQL 28P01 or 28000) is Oracle's error 1017; other errors keep the
        // provider's message.
        internal static T Run<T>(Func<T> toCall)
        {
            try
            {
                return toCall();
            }
            catch (NpgsqlException ex)
            {
                string lcState = (ex as PostgresException)?.SqlState;
                // In this stub, any error other than a refused login gets Number 0, whereas
                // Oracle's client reports the server's own error number.
                throw new OracleException(ex.Message, lcState == "28P01" || lcState == "28000" ? 1017 : 0);
            }
        }
    }
}
