/*
 * Describes which database table holds the addresses and which of its columns take each run field,
 * and reads that table. DBSource joins a Database, a Table and FieldMappings, and builds its SQL
 * with the names that the Database gives for commands. It counts rows, opens a DynTable ordered by
 * the mapped email column, and tallies rows by the mapped result-code column. DynTable counts its
 * rows once at Open, then fetches pages of a stored SELECT with LIMIT and OFFSET. DBSources is the
 * named list of sources, and TableViewInfo lists columns for display.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;

namespace Common
{
	[Serializable]
	public class FieldMapping
	{
		public string Name;
		/// <summary>
		/// Empty means the field is not mapped to any column.
		/// </summary>
		public string TableField = string.Empty;
		public bool IsRequired;

		public FieldMapping(string name, bool isRequired)
		{
			Name = name;
			IsRequired = isRequired;
		}
	}

	/// <summary>
	/// The fields that a run reads and writes, each mapped onto a column of the table.
	/// </summary>
	[Serializable]
	public class FieldMappings : ArrayList
	{
		public FieldMappings()
		{
			// Email is the only required field, and it is always first.
			Add(new FieldMapping(Strings.fEmail, true));
			foreach (string name in new string[] { Strings.fDate, Strings.fCode, Strings.fResult, Strings.fDescription,
				Strings.fSMTPServer, Strings.fSMTPServerReply, Strings.fLog })
				Add(new FieldMapping(name, false));
		}

		public new FieldMapping this[int index]
		{
			get { return (FieldMapping)base[index]; }
		}

		public FieldMapping this[string name]
		{
			get
			{
				foreach (FieldMapping mapping in this)
					if (mapping.Name == name)
						return mapping;
				return null;
			}
		}

		/// <summary>
		/// Returns the first match; an empty argument therefore gives the first unmapped field.
		/// </summary>
		public FieldMapping GetByTableField(string tableField)
		{
			foreach (FieldMapping mapping in this)
				if (mapping.TableField == tableField)
					return mapping;
			return null;
		}

		/// <summary>
		/// Unmaps every field but keeps the list and its IsRequired flags.
		/// </summary>
		public void ClearValue()
		{
			foreach (FieldMapping mapping in this)
				mapping.TableField = string.Empty;
		}
	}

	/// <summary>
	/// A table of a database whose mapped columns hold the addresses and their results.
	/// </summary>
	[Serializable]
	public class DBSource
	{
		public string Name = string.Empty;
		public Database Database;
		public Table Table;
		public FieldMappings FieldMappings = new FieldMappings();
		public string SqlText = string.Empty;
		/// <summary>
		/// Addresses by result code, counted by GetDBStatistics; unverified ones count as 0.
		/// </summary>
		[NonSerialized]
		public int[] statescnt;
		/// <summary>
		/// The last count from Refresh; it is serialized with the source.
		/// </summary>
		private int count;

		public DBSource Clone()
		{
			return (DBSource)BinaryClone(this);
		}

		/// <summary>
		/// A deep copy through BinaryFormatter, so everything reachable must be serializable;
		/// statescnt is not serialized and is null in the copy.
		/// </summary>
		internal static object BinaryClone(object obj)
		{
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			formatter.Serialize(stream, obj);
			stream.Position = 0;
			return formatter.Deserialize(stream);
		}

		private string CmdTable
		{
			get { return Database.GetCmdTableName(Table.Name); }
		}

		public void CreateSqlText()
		{
			ArrayList fields = new ArrayList();
			foreach (Field field in Table.Fields)
				if (field.Checked)
					fields.Add(Database.GetCmdFieldName(field.Name));
			// Checked fields only, or "*" when none are checked; checking Email and Code, for
			// example, gives "SELECT email, code FROM table" in the database's command names.
			SqlText = string.Format("SELECT {0} FROM {1}", fields.Count > 0 ? string.Join(", ", (string[])fields.ToArray(typeof(string))) : "*", CmdTable);
		}

		public void Refresh()
		{
			using (DbConnection cn = Database.Connect())
				count = Convert.ToInt32(Scalar(cn, "SELECT COUNT(*) FROM " + CmdTable));
		}

		/// <summary>
		/// Each get opens a connection and counts again.
		/// </summary>
		public int Count
		{
			get { Refresh(); return count; }
		}

		public DynTable GetTable()
		{
			DynTable table = new DynTable();
			// The table closes this new connection in Close, so the caller must call Close.
			table.OwnsConnection = true;
			table.Open(Database.Connect(), CmdTable, "*", "", Database.GetCmdFieldName(FieldMappings[Strings.fEmail].TableField));
			return table;
		}

		public void GetDBStatistics()
		{
			// One slot per result code: 14 with the results SendingResults defines.
			statescnt = new int[StaticCommon.SendingResults.Count];
			string code = FieldMappings[Strings.fCode].TableField;
			using (DbConnection cn = Database.Connect())
			{
				// With no code column nothing has been recorded as verified, so every row counts
				// as New.
				if (code.Length == 0)
				{
					statescnt[0] = Convert.ToInt32(Scalar(cn, "SELECT COUNT(*) FROM " + CmdTable));
					return;
				}
				using (DbCommand command = cn.CreateCommand())
				{
					string field = Database.GetCmdFieldName(code);
					command.CommandText = string.Format("SELECT {0}, COUNT(*) FROM {1} GROUP BY {0}", field, CmdTable);
					using (DbDataReader reader = command.ExecuteReader())
						while (reader.Read())
						{
							// NULL codes count as 0; groups NULL:3, 0:2 and 1:7, for example, give
							// statescnt[0] = 5 and statescnt[1] = 7.
							int result = reader.IsDBNull(0) ? 0 : Convert.ToInt32(reader.GetValue(0));
							// Codes outside the results, such as 99 or a negative engine code, are
							// dropped.
							if (result >= 0 && result < statescnt.Length)
								statescnt[result] += Convert.ToInt32(reader.GetValue(1));
						}
				}
			}
		}

		internal static object Scalar(DbConnection cn, string sql)
		{
			using (DbCommand command = cn.CreateCommand())
			{
				command.CommandText = sql;
				return command.ExecuteScalar();
			}
		}
	}

	[Serializable]
	public class DBSources : SavedList
	{
		public new DBSource this[int index]
		{
			get { return (DBSource)base[index]; }
			set { base[index] = value; }
		}

		public DBSource this[string name]
		{
			// null when IndexOf gives a negative index.
			get { int i = IndexOf(name); return i < 0 ? null : this[i]; }
		}

		public static DBSources Deserialize(string fileName)
		{
			return (DBSources)SavedList.Deserialize(fileName, new DBSources());
		}

		/// <summary>
		/// Gives the base list the name of a DBSource.
		/// </summary>
		protected override string NameOf(object item)
		{
			return ((DBSource)item).Name;
		}
	}

	/// <summary>
	/// A cursor over a table, read a page at a time in the order of one column.
	/// </summary>
	public class DynTable
	{
		public enum STATE { CLOSED, OPEN }

		public STATE State = STATE.CLOSED;
		public bool OwnsConnection;
		/// <summary>
		/// Fixed at Open; rows added later are not counted.
		/// </summary>
		public int Count;
		private int position;
		private DbConnection cn;
		private string select;

		public void Open(DbConnection cn, string cmdTableName, string fields, string where, string orderBy)
		{
			this.cn = cn;
			string filter = where.Length > 0 ? " WHERE " + where : string.Empty;
			select = string.Format("SELECT {0} FROM {1}{2} ORDER BY {3}", fields, cmdTableName, filter, orderBy);
			// Counted with the same filter, so Count matches the SELECT's rows at that moment.
			Count = Convert.ToInt32(DBSource.Scalar(cn, "SELECT COUNT(*) FROM " + cmdTableName + filter));
			position = 0;
			State = STATE.OPEN;
		}

		/// <summary>
		/// position can equal Count, and that is EOF.
		/// </summary>
		public bool EOF { get { return position >= Count; } }
		public bool BOF { get { return position <= 0; } }

		public DataRow Current
		{
			// Reads the one row at the current position; at EOF the table is empty and Rows[0]
			// throws, so check EOF first.
			get { return GetDataTable(position, 1).Rows[0]; }
		}

		public void MoveNext() { Move(position + 1); }
		public void MovePrevious() { Move(position - 1); }

		public void Move(int position)
		{
			// Clamped to the range 0 to Count: Move(-3) gives 0, and Move(Count + 5) gives Count.
			this.position = Math.Max(0, Math.Min(position, Count));
		}

		public DataTable GetDataTable(int start, int count)
		{
			DataTable table = new DataTable();
			using (DbCommand command = cn.CreateCommand())
			{
				// GetDataTable(200, 100), for example, appends "LIMIT 100 OFFSET 200"; negative
				// values become 0, and the database's SQL must accept LIMIT and OFFSET.
				command.CommandText = string.Format("{0} LIMIT {1} OFFSET {2}", select, Math.Max(count, 0), Math.Max(start, 0));
				using (DbDataReader reader = command.ExecuteReader())
					table.Load(reader);
			}
			return table;
		}

		public void Close()
		{
			State = STATE.CLOSED;
			// A connection the table does not own stays open for its owner.
			if (OwnsConnection) cn.Close();
		}
	}

	public class ColumnViewInfo
	{
		public string Name;
		public string Caption;
		public bool Visible;

		public ColumnViewInfo(string name, bool visible)
		{
			// Caption starts out as the name.
			Name = Caption = name;
			Visible = visible;
		}
	}

	public class TableViewInfo : ArrayList
	{
		public new ColumnViewInfo this[int index]
		{
			get { return (ColumnViewInfo)base[index]; }
		}

		public TableViewInfo GetVisibleColumns()
		{
			// A new list that holds the same column objects, so a caption change shows in both
			// lists.
			TableViewInfo visible = new TableViewInfo();
			foreach (ColumnViewInfo column in this)
				if (column.Visible)
					visible.Add(column);
			return visible;
		}
	}
}
