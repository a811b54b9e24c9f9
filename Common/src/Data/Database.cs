/*
 * Keeps the settings of one database connection, turns them into an OLE DB connection string, and
 * reads database, table and column names through short-lived connections. InitConnectionString
 * must run before TestConnection, Open, Connect or any name query, because they all read cnstring.
 * SavedList stores a list in one file through BinarySerializer and rebuilds it on load. Databases
 * is that list for Database entries looked up by Name, and Table with Fields holds the columns
 * that GetTable reads.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;

namespace Common
{
	public enum DataProviderEnum { Access, Excel, DBASE, FoxPro, Text, MSSQL, Oracle, MYSQL, Other }

	public enum DatabaseStatusEnum { Closed, Open, Problem, NotExists, Destroyed, DatabaseIsOffline }

	/// <summary>
	/// A database connection of the user's: its provider, server or file, and login.
	/// </summary>
	[Serializable]
	public class Database
	{
		public string Name = string.Empty;
		/// <summary>
		/// Status is serialized with the rest, so an entry loaded from the list file comes back
		/// with whatever status it had when the list was saved.
		/// </summary>
		public DatabaseStatusEnum Status = DatabaseStatusEnum.Closed;
		public DataProviderEnum DataProvider = DataProviderEnum.Access;
		public string DataSource = string.Empty;
		public string DatabaseName = string.Empty;
		public string UserID = string.Empty;
		public string Password = string.Empty;
		/// <summary>
		/// Empty until InitConnectionString fills it; the Other provider leaves it as it was.
		/// </summary>
		public string cnstring = string.Empty;
		/// <summary>
		/// The live connection is never written to the list file, so a deserialized Database has cn
		/// null until Open runs again.
		/// </summary>
		[NonSerialized]
		public DbConnection cn;

		public string StatusName
		{
			get { return Status.ToString(); }
		}

		/// <summary>
		/// The file-based providers read DataSource as a path, and the server providers read it as
		/// a server name together with UserID and Password. For example, DataSource
		/// "C:\data\list.csv" gives folder "Data Source=C:\data".
		/// </summary>
		public void InitConnectionString()
		{
			string file = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + DataSource;
			// DBASE, FoxPro and Text connect to the folder that holds DataSource rather than to
			// the file itself.
			string folder = "Data Source=" + System.IO.Path.GetDirectoryName(DataSource);
			string login = string.Format("Data Source={0};User Id={1};Password={2}", DataSource, UserID, Password);
			switch (DataProvider)
			{
				case DataProviderEnum.Access: cnstring = file; break;
				// HDR=Yes makes the provider take the first sheet row as column names.
				case DataProviderEnum.Excel: cnstring = file + ";Extended Properties=\"Excel 8.0;HDR=Yes\""; break;
				case DataProviderEnum.DBASE: cnstring = "Provider=Microsoft.Jet.OLEDB.4.0;" + folder + ";Extended Properties=dBASE IV"; break;
				case DataProviderEnum.FoxPro: cnstring = "Provider=VFPOLEDB.1;" + folder; break;
				case DataProviderEnum.Text: cnstring = "Provider=Microsoft.Jet.OLEDB.4.0;" + folder + ";Extended Properties=\"text;HDR=Yes;FMT=Delimited\""; break;
				case DataProviderEnum.MSSQL: cnstring = "Provider=SQLOLEDB;" + login; break;
				case DataProviderEnum.Oracle: cnstring = "Provider=MSDAORA;" + login; break;
				case DataProviderEnum.MYSQL: cnstring = "Provider=MySQLProv;" + login; break;
			}
		}

		/// <summary>
		/// Tells the user why a connection fails.
		/// </summary>
		public bool TestConnection()
		{
			// Opens and disposes a separate connection, so cn and Status are left unchanged; the
			// user sees the provider's own error text.
			try
			{
				using (DbConnection test = new OleDbConnection(cnstring))
					test.Open();
				return true;
			}
			catch (Exception ex)
			{
				Dialogs.Warning("Can't connect to the database:\r\n" + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// On failure Status becomes Problem and the original exception reaches the caller
		/// unchanged.
		/// </summary>
		public void Open()
		{
			try
			{
				cn = new OleDbConnection(cnstring);
				cn.Open();
				Status = DatabaseStatusEnum.Open;
			}
			catch
			{
				Status = DatabaseStatusEnum.Problem;
				throw;
			}
		}

		public void Close()
		{
			// A Database that was never opened just has its Status set to Closed.
			if (cn != null) cn.Close();
			Status = DatabaseStatusEnum.Closed;
		}

		/// <summary>
		/// Each call opens a new connection that the caller owns and must dispose; it is
		/// independent of cn and Status.
		/// </summary>
		public DbConnection Connect()
		{
			DbConnection connection = new OleDbConnection(cnstring);
			connection.Open();
			return connection;
		}

		public string[] GetDatabaseNames()
		{
			return GetNames("SHOW DATABASES");
		}

		public string[] GetTableNames()
		{
			return GetNames("SHOW TABLES");
		}

		/// <summary>
		/// Collects the first column of every row as a string; a query with no rows gives an empty
		/// array.
		/// </summary>
		private string[] GetNames(string sql)
		{
			ArrayList names = new ArrayList();
			using (DbConnection connection = Connect())
			using (DbCommand command = connection.CreateCommand())
			{
				command.CommandText = sql;
				using (DbDataReader reader = command.ExecuteReader())
					while (reader.Read())
						names.Add(reader.GetString(0));
			}
			return (string[])names.ToArray(typeof(string));
		}

		public Table GetTable(string tableName)
		{
			Table table = new Table();
			table.Name = tableName;
			using (DbConnection connection = Connect())
			using (DbCommand command = connection.CreateCommand())
			{
				// WHERE 1=0 returns no rows, but the reader still reports the columns, so only the
				// column names are read.
				command.CommandText = "SELECT * FROM " + GetCmdTableName(tableName) + " WHERE 1=0";
				using (DbDataReader reader = command.ExecuteReader())
					for (int i = 0; i < reader.FieldCount; i++)
						table.Fields.Add(new Field(reader.GetName(i)));
			}
			return table;
		}

		public string GetCmdTableName(string name)
		{
			return GetCmdFieldName(name);
		}

		/// <summary>
		/// Each provider gets its own quote characters, and a quote inside the name is doubled. For
		/// example, "a]b" becomes "[a]]b]" for the bracket form and "a`b" becomes "`a``b`" for
		/// MYSQL.
		/// </summary>
		public string GetCmdFieldName(string name)
		{
			if (DataProvider == DataProviderEnum.MYSQL) return "`" + name.Replace("`", "``") + "`";
			if (DataProvider == DataProviderEnum.Oracle) return "\"" + name.Replace("\"", "\"\"") + "\"";
			return "[" + name.Replace("]", "]]") + "]";
		}
	}

	/// <summary>
	/// A list saved to one file with BinarySerializer; an unreadable file gives an empty list.
	/// </summary>
	[Serializable]
	public class SavedList : ArrayList
	{
		/// <summary>
		/// Deserialize sets this, so Serialize writes back to the file the list was read from.
		/// </summary>
		public string fileName;

		public void Serialize()
		{
			BinarySerializer.Serialize(fileName, this);
		}

		/// <summary>
		/// Any read or cast failure, such as a missing or corrupt file, is swallowed and the
		/// caller's empty list is used. Subclasses pass a new instance of their own type, so the
		/// cast back in their Deserialize holds.
		/// </summary>
		protected static SavedList Deserialize(string fileName, SavedList empty)
		{
			SavedList list = null;
			try
			{
				list = (SavedList)BinarySerializer.Deserialize(fileName);
			}
			catch {}
			if (list == null)
				list = empty;
			list.fileName = fileName;
			return list;
		}

		/// <summary>
		/// A linear scan for the first item whose NameOf equals name, compared case-sensitively; it
		/// returns -1 when nothing matches. Only subclasses that override NameOf give items real
		/// names.
		/// </summary>
		protected int IndexOf(string name)
		{
			for (int i = 0; i < Count; i++)
				if (NameOf(base[i]) == name)
					return i;
			return -1;
		}

		public bool Contains(string name)
		{
			return IndexOf(name) >= 0;
		}

		protected virtual string NameOf(object item)
		{
			return null;
		}
	}

	[Serializable]
	public class Databases : SavedList
	{
		public new Database this[int index]
		{
			get { return (Database)base[index]; }
			set { base[index] = value; }
		}

		public Database this[string name]
		{
			// Returns null for an unknown name; with duplicate names, the first entry wins.
			get { int i = IndexOf(name); return i < 0 ? null : this[i]; }
		}

		public static Databases Deserialize(string fileName)
		{
			return (Databases)SavedList.Deserialize(fileName, new Databases());
		}

		protected override string NameOf(object item)
		{
			return ((Database)item).Name;
		}
	}

	[Serializable]
	public class Field
	{
		public string Name;
		public bool Checked;

		public Field(string name)
		{
			Name = name;
		}
	}

	[Serializable]
	public class Fields : ArrayList
	{
		public new Field this[int index]
		{
			get { return (Field)base[index]; }
		}

		/// <summary>
		/// Returns the first field with exactly this name, or null when none has it.
		/// </summary>
		public Field this[string name]
		{
			get
			{
				foreach (Field field in this)
					if (field.Name == name)
						return field;
				return null;
			}
		}
	}

	[Serializable]
	public class Table
	{
		public string Name;
		public Fields Fields = new Fields();

		/// <summary>
		/// Gives the names in the column order that GetTable added them.
		/// </summary>
		public string[] AllFields
		{
			get
			{
				string[] names = new string[Fields.Count];
				for (int i = 0; i < Fields.Count; i++)
					names[i] = Fields[i].Name;
				return names;
			}
		}
	}
}
