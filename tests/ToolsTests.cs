/*
 * Tests that drive the Tools menu through the running form: SQL queries against the SQLite and
 * MySQL providers, SQLite database creation, and the regular expression form. RunQuery stores
 * provider settings, opens a new document holding the query and runs it from the menu, returning
 * the status bar text. ResultTables then reads the table names from the DataSet bound to the
 * result grid. Together they show that the status bar reports only the last result set's row
 * count, while every result set appears as its own named table.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace QuickSharp.Tests
{
	public class ToolsTests : ProgramFixture
	{
		/// <summary>
		/// Settings are assigned before the menu click so the run uses this provider and connection
		/// string; the return value is the first status strip item's text, such as "2 rows".
		/// </summary>
		private string RunQuery(SqlProviderType provider, string connectionString, string query)
		{
			AppSettings.SqlProvider = provider;
			AppSettings.SqlConnectionString = connectionString;
			Menu("File", "New").PerformClick();
			Form.ActiveDocument.sciEditor.Text = query;
			Menu("Tools", "Run SQL Query").PerformClick();
			return Find<StatusStrip>(Form, "statusStrip").Items[0].Text;
		}

		private string[] ResultTables()
		{
			// The cast expects the grid to be bound to a DataSet; names are returned in table
			// order.
			DataSet results = (DataSet)Find<DataGrid>(Form, "dataGrid").DataSource;
			string[] names = new string[results.Tables.Count];
			for (int i = 0; i < names.Length; i++)
			{
				names[i] = results.Tables[i].TableName;
			}
			return names;
		}

		[Fact]
		public void SqlQueryOnSQLiteCountsTheLastResult()
		{
			// The create and insert statements produce no table; the two selects yield 3 and 2
			// rows, so the status shows the last count while both results are listed.
			string rows = RunQuery(SqlProviderType.SQLite, "Data Source=q.sqlite",
				"create table t(a int); insert into t values (1), (2), (3); select * from t; select a from t where a > 1;");
			Assert.Equal("2 rows", rows);
			Assert.Equal(new[] { "Query Result 1 (3 rows)", "Query Result 2 (2 rows)" }, ResultTables());
		}

		[Fact]
		public void SqlQueryOnMySql()
		{
			string connectionString = Environment.GetEnvironmentVariable("QUICKSHARP_MYSQL");
			// An unset variable fails the test rather than skipping it.
			Assert.False(string.IsNullOrEmpty(connectionString), "QUICKSHARP_MYSQL names the MariaDB test database");
			// The union gives 3 rows and the second select 1, hence "1 rows" in the status bar.
			string rows = RunQuery(SqlProviderType.MySql, connectionString, "select 1 as a union select 2 union select 3; select 'x' as b;");
			Assert.Equal("1 rows", rows);
			Assert.Equal(new[] { "Query Result 1 (3 rows)", "Query Result 2 (1 rows)" }, ResultTables());
		}

		[Fact]
		public void CreateSQLiteDatabase()
		{
			AppSettings.SqlProvider = SqlProviderType.SQLite;
			AppSettings.SqlConnectionString = "Data Source=new-db.sqlite;Version=3";
			Menu("Tools", "Create SQLite Database").PerformClick();
			Assert.True(File.Exists(Workspaced("new-db.sqlite")));
			Assert.Contains("new-db.sqlite", Listed);

			// With a MySql provider the direct call creates no file, even though the connection
			// string names a SQLite file.
			AppSettings.SqlProvider = SqlProviderType.MySql;
			AppSettings.SqlConnectionString = "Data Source=other.sqlite";
			QueryManager.CreateSQLiteDatabase();
			Assert.False(File.Exists(Workspaced("other.sqlite")));
		}

		[Fact]
		public void RegularExpressionMatchCopyAndHistory()
		{
			Menu("File", "New").PerformClick();
			Form.ActiveDocument.sciEditor.Text = "one\r\ntwo 22\nthree 333";
			RegExForm regExForm = new RegExForm(Form.ActiveDocument, new StringCollection());
			regExForm.Show();
			Find<ComboBox>(regExForm, "regexComboBox").Text = @"(?<n>\d+)";
			Find<Button>(regExForm, "matchButton").PerformClick();

			TreeNode result = Find<TreeView>(regExForm, "treeView").Nodes[0];
			// The two groups are group 0 and the named group n, shown as "01 (n)".
			Assert.Equal("2 matches (2 groups)", result.Text);
			Assert.Equal("Line 2: [22]", result.Nodes[0].Text);
			Assert.Equal("Line 3: [333]", result.Nodes[1].Text);
			Assert.Equal("01 (n): [333]", result.Nodes[1].Nodes[1].Text);

			Find<Button>(regExForm, "copyCodeButton").PerformClick();
			Assert.Equal("Regex re = new Regex(@\"(?<n>\\d+)\");\r\nMatchCollection mc = re.Matches(TARGET);\r\n" +
				"foreach (Match m in mc)\r\n{\r\n    string match0 = m.Groups[0].Value;\r\n    string matchn = m.Groups[1].Value;\r\n}\r\n",
				Clipboard.GetText());

			// The history is read before Dispose and handed to a new form, which shows the one
			// pattern the match click recorded.
			StringCollection history = regExForm.RegExHistory;
			regExForm.Dispose();
			Assert.Equal(new[] { @"(?<n>\d+)" }, new RegExForm(Form.ActiveDocument, history).RegExHistory.Cast<string>());
		}
	}
}
