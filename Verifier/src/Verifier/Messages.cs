/*
 * Holds user-visible texts: column names, status words, a total prefix and file-dialog filters.
 */
namespace Verifier
{
	public class Messages
	{
		public const string Email = @"Email";
		public const string Date = @"Date";
		public const string Code = @"Code";
		public const string Result = @"Result";
		public const string SMTPServerReply = @"SMTPServerReply";
		public const string Description = @"Description";
		public const string SMTPServer = @"SMTPServer";
		public const string Log = @"Log";
		public const string OK = @"OK";
		public const string Bad = @"Marked as Bad";
		/// <summary>
		/// Ends with a space so a count can be appended directly; for example, "Total: " + 42 gives
		/// "Total: 42".
		/// </summary>
		public const string Total = @"Total: ";
		public const string TextFilesFilter = @"Text files (*.txt)|*.txt";
		/// <summary>
		/// Entries are description|pattern pairs, and several patterns in one entry are separated
		/// by semicolons; with the dialog's default FilterIndex of 1, the first pair is selected.
		/// </summary>
		public const string ImportFilesFilter = @"All files (*.*)|*.*|Text files (*.txt, *.csv, *.lst)|*.txt;*.lst;*.csv|HTML Document (*.html,*.htm)|*.htm;*.html|Microsoft Excel|*.xls|Microsoft Word|*.doc|Access Database|*.mdb|DBase|*.dbf";
	}
}
