/*
 * Runs SQL text against the database chosen in AppSettings and shows the results in a DataGrid. It
 * can also create an empty SQLite database file from the configured connection string. DoSqlQuery
 * picks a connection and command type from AppSettings.SqlProvider, fills a DataSet through one
 * data adapter, renames the result tables, binds them to the grid and returns a row count. Both
 * methods report errors in message boxes rather than throwing them.
 */
using System;
using System.Windows.Forms;
using System.Data.SQLite;
using System.Data;
using System.IO;
using System.Data.Common;
using System.Text.RegularExpressions;

using System.Data.SqlClient;
using MySql.Data.MySqlClient;

namespace QuickSharp
{
    /// <summary>
    /// Query manager handles all SQL commands.
    /// </summary>
    public class QueryManager
    {
        /// <summary>
        /// Returns the row count of the last result table, 0 when the statements give no result set
        /// (the DataSet then has no tables), or -1 after an error has been shown. The grid is
        /// cleared first, so it stays empty on failure.
        /// </summary>
        public static long DoSqlQuery(String queryText, DataGrid gridView)
        {
            gridView.DataSource = null;
            DbConnection conn = null;
            DbCommand cmd = null;
            try
            {
                if (AppSettings.SqlProvider == SqlProviderType.MSSql)
                {
                    conn = new SqlConnection(AppSettings.SqlConnectionString);
                    cmd = new SqlCommand(queryText, conn as SqlConnection);
                }
                else if (AppSettings.SqlProvider == SqlProviderType.SQLite)
                {
                    conn = new SQLiteConnection(AppSettings.SqlConnectionString);
                    cmd = new SQLiteCommand(queryText, conn as SQLiteConnection);
                }
                else if (AppSettings.SqlProvider == SqlProviderType.MySql)
                {
                    conn = new MySqlConnection(AppSettings.SqlConnectionString);
                    cmd = new MySqlCommand(queryText, conn as MySqlConnection);
                }
                else
                {
                    // Reached for any provider value other than the three handled, and reported
                    // through the catch like other errors.
                    throw new Exception("Unknown SQL Provider");
                }
                conn.Open();

                DataSet ds = new DataSet("Query Results");
                // The adapter only needs a SelectCommand, set to whichever provider's command was
                // built above. Fill runs the statements in queryText and adds one table per result
                // set.
                DbDataAdapter adapter = new SQLiteDataAdapter();
                adapter.SelectCommand = cmd;
                adapter.Fill(ds);

                long rowsAffected = 0;
                if (ds.Tables.Count > 0)
                {
                    rowsAffected = ds.Tables[ds.Tables.Count - 1].Rows.Count;
                }

                for (int i = 0; i < ds.Tables.Count; i++)
                {
                    // Names such as "Query Result 2 (15 rows)" appear in the grid, and DataMember
                    // below uses the renamed first table.
                    ds.Tables[i].TableName = string.Format("Query Result {0} ({1} rows)", i + 1, ds.Tables[i].Rows.Count);
                }
                if (ds.Tables.Count > 0)
                {
                    gridView.DataSource = ds;
                    if (ds.Tables.Count == 1)
                    {
                        gridView.DataMember = ds.Tables[0].TableName;
                    }
                    else
                    {
                        // A single table is bound directly. With several, the grid's one row is the
                        // DataSet, and expanding it lists all result tables at once (Mono's grid
                        // does not take -1 for every row).
                        gridView.Expand(0);
                    }
                }
                return rowsAffected;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return -1;
            }
            finally
            {
                // The command is disposed before its connection, and disposing the connection also
                // closes it.
                if (cmd != null) cmd.Dispose();
                if (conn != null) conn.Dispose();
            }
        }

        /// <summary>
        /// Does nothing unless SQLite is the configured provider. Otherwise it creates an empty
        /// database file named by the connection string's Data Source value.
        /// </summary>
        public static void CreateSQLiteDatabase()
        {
            if(AppSettings.SqlProvider != SqlProviderType.SQLite)
            {
                return;
            }
            Regex r = new Regex(@";*\s*Data\s+Source\s*=\s*([\w\.\s-_]+);*");
            Match m = r.Match(AppSettings.SqlConnectionString);
            if (!m.Success)
            {
                MessageBox.Show("Unable to create database: Invalid connection string", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The file name is taken from group 1, the value that follows the Data Source key in
            // the connection string.
            string fileName = m.Groups[1].Value;
            // A relative name is resolved against the current directory, and an existing file is
            // never overwritten.
            if (File.Exists(fileName))
            {
                MessageBox.Show("Unable to create database: Database already exists", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            try
            {
                // CreateFile makes a zero-length file that SQLite opens as an empty database.
                SQLiteConnection.CreateFile(fileName);
            }
            catch (Exception e)
            {
                MessageBox.Show("Unable to create database: " + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
