// Stand-in for the Jet OLE DB provider, which runs on Windows only: opens the connection string's
// Data Source, which must already exist, as a SQLite file through Microsoft.Data.Sqlite.
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection : SqliteConnection
    {
        /// <summary>
        /// Keeps only Data Source; OLE DB also requires Provider.
        /// </summary>
        public OleDbConnection(string connectionString)
            : base(new SqliteConnectionStringBuilder
            {
                DataSource = (string)new DbConnectionStringBuilder { ConnectionString = connectionString }["Data Source"],
                Mode = SqliteOpenMode.ReadWrite
            }.ToString())
        {
        }
    }

    public class OleDbCommand : SqliteCommand
    {
        public OleDbCommand(string commandText, OleDbConnection connection)
            : base(commandText, connection)
        {
        }
    }
}
