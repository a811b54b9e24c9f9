/*
 * Holds two matching groups of string constants. The f-prefixed values are compact and have no
 * spaces, such as "SMTPServerReply". The d-prefixed values are readable labels with spaces, such
 * as "SMTP server reply".
 */
namespace Common
{
	public class Strings
	{
		public const string fID = "ID";
		public const string fEmail = "Email";
		public const string fDate = "Date";
		public const string fCode = "Code";
		public const string fResult = "Result";
		public const string fDescription = "Description";
		public const string fSMTPServer = "SMTPServer";
		public const string fSMTPServerReply = "SMTPServerReply";
		public const string fLog = "Log";

		/// <summary>
		/// These are const, so their values are compiled into every assembly that uses them;
		/// changing one means rebuilding those assemblies.
		/// </summary>
		public const string dID = "ID";
		public const string dEmail = "Email";
		public const string dSubscription = "Subscription";
		public const string dSubscriptionDate = "Subscription date";
		public const string dCheckTime = "Check time";
		public const string dStatusCode = "Status code";
		public const string dStatus = "Status";
		public const string dStatusDescription = "Status description";
		public const string dSMTPServer = "SMTP server";
		public const string dSMTPServerReply = "SMTP server reply";
		public const string dLog = "Log";
	}
}
