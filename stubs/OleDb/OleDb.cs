// Stand-in for System.Data.OleDb, which Mono does not implement: the classes and members that
// the program calls, handing on to MariaDB through ODBC (unixodbc and Debian's odbc-mariadb
// driver). It is compiled into each project that uses OLE DB, where its types win over
// System.Data's own. Providers that need Windows drivers get a "not available here" error.
using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;

namespace System.Data.OleDb
{
	internal class OleDbConnection : DbConnection
	{
		public static string OdbcDriver = "MariaDB Unicode";
		internal OdbcConnection Inner;
		private string connectionString;

		public OleDbConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		/// <summary>
		/// Turns an OLE DB connection string for MySQL into the ODBC one of the MariaDB driver.
		/// </summary>
		public static string ToOdbc(string oleDb)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = oleDb;
			string provider = Get(builder, "Provider");
			if (provider.ToLower().IndexOf("mysql") < 0)
				throw new NotSupportedException(string.Format("The OLE DB provider '{0}' needs Windows drivers and is not available here.", provider));
			string odbc = string.Format("Driver={{{0}}};Server={1};UID={2};PWD={3}", OdbcDriver,
				Get(builder, "Data Source"), Get(builder, "User Id"), Get(builder, "Password"));
			string database = Get(builder, "Database");
			return database.Length > 0 ? odbc + ";Database=" + database : odbc;
		}

		private static string Get(DbConnectionStringBuilder builder, string key)
		{
			object value;
			return builder.TryGetValue(key, out value) ? Convert.ToString(value) : string.Empty;
		}

		public override string ConnectionString
		{
			get { return connectionString; }
			set { connectionString = value; Inner = new OdbcConnection(ToOdbc(value)); }
		}

		public override string Database { get { return Inner.Database; } }
		public override string DataSource { get { return Inner.DataSource; } }
		public override string ServerVersion { get { return Inner.ServerVersion; } }
		public override ConnectionState State { get { return Inner.State; } }
		public override void ChangeDatabase(string databaseName) { Inner.ChangeDatabase(databaseName); }
		public override void Open() { Inner.Open(); }
		public override void Close() { Inner.Close(); }

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			return Inner.BeginTransaction(isolationLevel);
		}

		protected override DbCommand CreateDbCommand()
		{
			return Inner.CreateCommand();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) Inner.Dispose();
			base.Dispose(disposing);
		}
	}

	internal class OleDbCommand : IDisposable
	{
		private OdbcCommand inner;

		public OleDbCommand(string commandText, OleDbConnection connection)
		{
			inner = new OdbcCommand(commandText, connection.Inner);
		}

		public OdbcParameterCollection Parameters { get { return inner.Parameters; } }
		public int ExecuteNonQuery() { return inner.ExecuteNonQuery(); }
		public void Dispose() { inner.Dispose(); }
	}
}
