/*
 * Looks up a title's long name in a Jet OLE DB database file kept under the Windows system drivers
 * folder, on behalf of a NAnt task. The connection string is built once in the constructor. Each
 * lookup opens its own connection, runs one scalar query, logs through the owning task and closes
 * the connection in a finally block.
 */
using NAnt.Core;
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;

namespace Brarito.NAnt.StuDiscs.Tasks
{
    public class ClientDatabase
    {
        public const string DEFAULT_CONNECTION_STRING_FORMAT = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source={0};User Id=; Password=";
        public const string DATABASE_NAME = "r27ded100d.sys";

        private string _connectionString;
        private Task _task;

        /// <summary>
        /// Resolves to the system directory's drivers subfolder joined with DATABASE_NAME.
        /// </summary>
        private static string DatabaseName
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), string.Format(@"drivers\{0}", DATABASE_NAME));
            }
        }

        public ClientDatabase(Task task)
        {
            _connectionString = string.Format(DEFAULT_CONNECTION_STRING_FORMAT, DatabaseName);
            _task = task;
        }

        /// <summary>
        /// Closes only a connection that exists and is open, so it can run in finally even when
        /// execution failed.
        /// </summary>
        private void CloseConnection(OleDbCommand command)
        {
            if (command.Connection != null && command.Connection.State == ConnectionState.Open)
            {
                command.Connection.Close();
            }
        }
        
        /// <summary>
        /// When it returns, the result is never null: "N/A" covers both a missing or NULL value and
        /// any exception from the query. Exceptions are logged at Warning level and not rethrown,
        /// but a failure in Open is outside the try and does propagate.
        /// </summary>
        public string GetTitleName(long titleId)
        {          
            OleDbCommand cmd = new OleDbCommand("SELECT Long_title_name FROM Title WHERE TITLEID = " + titleId, new OleDbConnection(_connectionString));
            cmd.Connection.Open();

            string titleName = null;
            try
            {
                titleName = (string)cmd.ExecuteScalar() ?? "N/A";
                _task.Log(Level.Warning, "Title Found: " + titleName);
            }
            catch (Exception e)
            {
                _task.Log(Level.Warning, e.ToString());
                titleName = "N/A";
            }
            finally
            {
                CloseConnection(cmd);
            }

            return titleName;
        }
    }
}
