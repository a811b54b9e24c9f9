/*
 * Reads recipients from a database table through OLE DB or from a text file, hands them to the
 * caller one at a time as a MemFields set, and writes each verification result back. The expected
 * order is Open, then MoveNext followed by Update for each record, then Close. In database mode,
 * rows are read over one connection and updates go over a second one. In text mode, each line of
 * the source file is read and each result is written to a good file or a bad file, plus a log
 * file. ClearResults stands apart and opens its own connection.
 */
using System;
using System.IO;
using System.Collections;
using System.Data;
using System.Data.OleDb;

using Common;

namespace Verifier {
/// <summary>
/// Summary description for RecipientsSource.
/// </summary>
public class RecipientsSource {
	public RecipientsSourceType Type;

	// RecipientsSource - Database
	public DBSource DBSource;
	/// <summary>
	/// Holds the current record. MoveNext sets this to null before reading, so after the end is
	/// reached Email can no longer be read.
	/// </summary>
	public MemFields Fields = new MemFields();

	private string emailField;
	private string cmdTableName, cmdEmailFieldName;
	private DynTable reader;
	private OleDbConnection cn, cnw;
	private OleDbCommand writeCommand;
	/// <summary>
	/// Counts Update calls and numbers the log entries. Only text-mode Open resets it.
	/// </summary>
	private int	processed = 0;

	// RecipientsSource - Text
	public TextSource TextSource;
	private StreamReader sr;
	private StreamWriter swGood;
	private StreamWriter swBad;
	private StreamWriter swLog;

	/// <summary>
	/// Gives a readable label for messages, or an empty string for any type other than Database or
	/// Text.
	/// </summary>
	public string Name {get {
		if (Type == RecipientsSourceType.Database) {
			return string.Format("Database source '{0}'", DBSource.Name);
		}
		else if (Type == RecipientsSourceType.Text) {
			return string.Format("Contact list '{0}'", TextSource.FileNameSource);
		}
		return string.Empty;
	}}


	/// <summary>
	/// Returns -1 after showing a warning when the count can't be obtained. For Text it is the
	/// file's line count, which includes lines without an address, since MoveNext still yields a
	/// record for those.
	/// </summary>
	public int GetCount() {
		int count = -1;
		try {
			if (Type == RecipientsSourceType.Database) {
				count = DBSource.Count;
			} else if (Type == RecipientsSourceType.Text) {
				if (File.Exists(TextSource.FileNameSource)) {
					count = TextFile.GetLinesCount(TextSource.FileNameSource);
				} else {
					Dialogs.Warning("File '" + TextSource.FileNameSource + "' doesn't exist.");
				}
			}
		} catch (Exception) {
			Dialogs.Warning("Can't open recipients source.\r\nPlease check if it exists.");
		}
		return count;
	}

	public string Email {
		get {
			if (Type == RecipientsSourceType.Database)
				return (string)Fields["Email"].Value;
			else if (Type == RecipientsSourceType.File)
				return (string)Fields["Email"].Value;
			else if (Type == RecipientsSourceType.Text)
				return (string)Fields["Email"].Value;
			else return null;
		}
	}

	public void ClearResults() {
		if (this.Type == RecipientsSourceType.Database) {
			try {
				bool first = true;

				string tableName = DBSource.Database.GetCmdTableName(DBSource.Table.Name);
				System.Text.StringBuilder sbFields = new System.Text.StringBuilder("UPDATE " + tableName + " SET ");
				
				for (int i = 0; i < DBSource.FieldMappings.Count; i++) {
					// This is a substring test, not an equality test. "Email" is found at index 5
					// and skipped, "Result" is not found and is cleared, and an empty name matches
					// at index 0 and is skipped.
					if ("Date-Email".IndexOf(DBSource.FieldMappings[i].Name) == -1 &&
						DBSource.FieldMappings[i].TableField.Length > 0) {
						if (first) { 
							first = false;
						} 
						else {
							sbFields.Append(", "); //separate fields
						}
						string fieldName = this.DBSource.Database.GetCmdFieldName(DBSource.FieldMappings[i].TableField);
						sbFields.Append(fieldName + " = null"); 
					}
				}
				// The statement has no WHERE clause, so it nulls these columns in every row. If no
				// mapping qualifies, the text ends at "SET " and the resulting error goes to
				// ExMgr.Error.
				string cmdStr = sbFields.ToString();

				// Uses its own short-lived connection, so this works without Open having been
				// called.
				OleDbConnection cn = new OleDbConnection(this.DBSource.Database.cnstring);
				OleDbCommand cmd = new OleDbCommand(cmdStr, cn);
				try {
					cn.Open();
					cmd.ExecuteNonQuery();
				}
				finally {
					cmd.Dispose();

					cn.Close();
					cn.Dispose();
				}
			}
			catch (Exception ex) {
				ExMgr.Error(ex);
			}
		}
		else if (this.Type == RecipientsSourceType.Text) {
			try {
				// Only the good and bad files are removed; the log file is kept.
				File.Delete(TextSource.FileNameGood);
				File.Delete(TextSource.FileNameBad);
			}
			catch(Exception ex) {
				ExMgr.Error(ex);
			}
		}	
	}

	/// <summary>
	/// Returns false after reporting any failure. Resources created before the failure stay
	/// assigned.
	/// </summary>
	public bool Open() {
		try {
			if (this.Type == RecipientsSourceType.Database) {
				// database source initialization		
				emailField = DBSource.FieldMappings["Email"].TableField;
				//
				this.cmdTableName = DBSource.Database.GetCmdTableName(this.DBSource.Table.Name);
				this.cmdEmailFieldName = DBSource.Database.GetCmdFieldName(this.emailField);
				//
				cn = new OleDbConnection(DBSource.Database.cnstring);
				reader = new DynTable();
				cn.Open();
				
				// Reads all columns, with the command form of the email field passed last.
				this.reader.Open(cn, this.cmdTableName, "*", "", this.cmdEmailFieldName);

				// open connection to update result
				this.cnw = new OleDbConnection(DBSource.Database.cnstring);
				this.cnw.Open();

			} 
			else if (Type == RecipientsSourceType.Text) {
				// text source initialization
				processed = 0;

				sr = new StreamReader(TextSource.FileNameSource);
				swGood = new StreamWriter(TextSource.FileNameGood);
				swBad = new StreamWriter(TextSource.FileNameBad);
				swLog = new StreamWriter(TextSource.FileNameLog);

				// The header is written once; each Update then appends an entry.
				swLog.WriteLine("Email\tSmtpServer\tResult\r\n");
			}
		} 
		catch (Exception ex) {
			ExMgr.Alert(ex);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns false at the end of the source and true when Fields holds a new record. For File, it
	/// returns true while leaving Fields null.
	/// </summary>
	public bool MoveNext() {
		Fields = null;
		if (Type == RecipientsSourceType.Database) {
			if (reader.EOF) {
				return false;
			}

			// The row is copied before the reader advances, so Fields holds the record just read.
			Fields = GetFields(reader.Current, this.DBSource.FieldMappings);
			reader.MoveNext();
			return true;
		}
		else if (Type == RecipientsSourceType.File) {
			return true;
		}
		else if (Type == RecipientsSourceType.Text) {
			string line = sr.ReadLine();
			if (line == null)
				return false;		// eof

			ArrayList emails = EmailTools.FindEmails(line);

			Fields = new MemFields();		
			// Only the first entry returned by FindEmails is kept. A line with none gets the
			// literal "Bad" as its email.
			if (emails.Count > 0)
				Fields.Add(new MemField("Email", (string)emails[0]));
			else
				Fields.Add(new MemField("Email", "Bad"));
			return true;
		}
		return false;
	}

	/// <summary>
	/// Errors are reported, not rethrown.
	/// </summary>
	public void Close() {
		try {
			if (Type == RecipientsSourceType.Database) {
				reader.Close();
				cn.Close();
				cnw.Close();
			} else if (Type == RecipientsSourceType.File) {
				reader.Close();
				cnw.Close();
			} else if (Type == RecipientsSourceType.Text) {
				// close text source 
				if (sr != null)		sr.Close();
				if (swGood != null)	swGood.Close();
				if (swBad != null)	swBad.Close();
				if (swLog != null)	swLog.Close();
			}
		} 
		catch (Exception ex) {
			ExMgr.Alert(ex);
		}

	}

	/// <summary>
	/// In database mode, builds a parameterized UPDATE for every row whose email column equals
	/// fields' Email. For example, mappings Email→Mail and Result→Res with both present in fields
	/// give "UPDATE t SET Mail = ?, Res = ? WHERE Mail = ?", with names formatted by
	/// GetCmdFieldName.
	/// </summary>
	public void Update(MemFields fields) {
		try {
			this.processed ++;
			string email = (string)fields["Email"].Value;

			if (Type == RecipientsSourceType.Database) {
				string txtFields = "";
				ArrayList values = new ArrayList();
				for (int i = 0; i < DBSource.FieldMappings.Count; i ++) {
					string fieldName = DBSource.FieldMappings[i].Name;
					string tableFieldName = DBSource.FieldMappings[i].TableField;
					if (tableFieldName.Length != 0) {
						MemField mem = fields[fieldName];
						// Mappings with no matching entry in fields are left out of the SET list.
						if (mem != null) {
							if (txtFields.Length > 0)
								txtFields += ", ";
							txtFields += DBSource.Database.GetCmdFieldName(tableFieldName) + " = ?";
							values.Add(mem.Value);
						}
					}
				}

				string str = string.Format("UPDATE {0} SET {1} WHERE {2} = ? ", this.cmdTableName, 
					txtFields, this.cmdEmailFieldName);
				this.writeCommand = new OleDbCommand(str, cnw);
				foreach (object value in values) {
					// OLE DB parameters are positional, so the values must be added in the same
					// order as the "?" marks in txtFields. Null becomes DBNull.
					this.writeCommand.Parameters.AddWithValue("?", value == null ? DBNull.Value : value);
				}
				// The key parameter comes last, matching the WHERE placeholder.
				this.writeCommand.Parameters.AddWithValue("?", email == null ? (object)DBNull.Value : email);
				try {
					this.writeCommand.ExecuteNonQuery();
				} catch (Exception ex) {
					ExMgr.Alert(ex);
				} finally {
					this.writeCommand.Dispose();
				}

			} else if (Type == RecipientsSourceType.Text) {
				// A Code of 1 goes to the good file and any other value to the bad file. Code must
				// be an int, and SMTPServer, Result and Log must be present.
				if ((int)fields["Code"].Value == 1) {
					swGood.WriteLine(email);
				} else {
					swBad.WriteLine(email);
				}
				swLog.WriteLine(string.Format("{0}. {1}\t{2}\t{3}", 
					processed, email, fields["SMTPServer"].Value, fields["Result"].Value));
				swLog.WriteLine();
				swLog.WriteLine(fields["Log"].Value);
			}
		} catch (Exception ex) {
			ExMgr.Alert(ex);
		}
	}

	/// <summary>
	/// Copies each mapped column of the row into MemFields under the mapping's name. A failing
	/// mapping, such as one naming a missing column, is reported and skipped, so the rest of the
	/// record still loads.
	/// </summary>
	private MemFields GetFields(DataRow fields, FieldMappings maps) {
		MemFields mFields = new MemFields();
		for (int i = 0; i < maps.Count; i ++) {
			try {
				if (maps[i].TableField.Length != 0) {
					object o = fields[maps[i].TableField];
					if (o != null) {
						mFields.Add(maps[i].Name, o);
					}
				}
			} catch (Exception ex ) {
				ExMgr.Alert(ex);
			}
		}
		return mFields;
	}
}
}
