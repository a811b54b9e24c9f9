/*
 * Holds the verifier's SMTP and verification options and moves them to and from a two-section INI
 * file. Load parses every key=value line into a table keyed by section and key, then takes each
 * option from it or keeps the default. Save writes the whole file again in the same layout, to the
 * FileName that Load set.
 */
using System;
using System.Collections;
using System.IO;
using Engine.SMTP;

namespace Verifier
{
	/// <summary>
	/// The program's settings, kept in an INI file; a missing file gives the defaults.
	/// </summary>
	public class Settings
	{
		/// <summary>
		/// Set by Load even when the file is missing, so a later Save creates it.
		/// </summary>
		public string FileName;
		public SMTPSettings SMTPSettings = new SMTPSettings();
		public bool DontCheckGoodEmailsWithin = false;
		public int DontCheckGoodEmailsWithinDays = 30;
		public bool DontCheckBadEmailsWithin = false;
		public int DontCheckBadEmailsWithinDays = 30;
		public bool SkipJustBlocked = true;
		public bool DisableVisibility = false;

		public static Settings Load(string fileName)
		{
			Settings settings = new Settings();
			settings.FileName = fileName;
			if (!File.Exists(fileName))
				return settings;
			Hashtable values = new Hashtable();
			string section = string.Empty;
			// Keys are stored as "section.key", as in "SMTP.Timeout"; a key repeated later in the
			// file overrides the earlier one.
			foreach (string line in File.ReadAllLines(fileName))
			{
				string text = line.Trim();
				// Lines with no '=' or with '=' in first place are ignored, so blank lines and
				// other text pass harmlessly. The value is split at the first '=' only, so a value
				// may itself contain '='.
				if (text.StartsWith("["))
					section = text.Trim('[', ']');
				else if (text.IndexOf('=') > 0)
					values[section + "." + text.Substring(0, text.IndexOf('=')).Trim()] = text.Substring(text.IndexOf('=') + 1).Trim();
			}
			SMTPSettings smtp = settings.SMTPSettings;
			smtp.MailFROM = Get(values, "SMTP.MailFROM", smtp.MailFROM);
			smtp.DomainForHELO = Get(values, "SMTP.DomainForHELO", smtp.DomainForHELO);
			// A value that does not parse throws out of Load. bool.Parse ignores case, so "True"
			// and "true" both work.
			smtp.ThreadsCount = int.Parse(Get(values, "SMTP.ThreadsCount", smtp.ThreadsCount));
			smtp.Timeout = int.Parse(Get(values, "SMTP.Timeout", smtp.Timeout));
			smtp.DnsFromTcpIp = bool.Parse(Get(values, "SMTP.DnsFromTcpIp", smtp.DnsFromTcpIp));
			smtp.PrimaryDNS = Get(values, "SMTP.PrimaryDNS", smtp.PrimaryDNS);
			smtp.SecondaryDNS = Get(values, "SMTP.SecondaryDNS", smtp.SecondaryDNS);
			smtp.CheckConnection = bool.Parse(Get(values, "SMTP.CheckConnection", smtp.CheckConnection));
			settings.DontCheckGoodEmailsWithin = bool.Parse(Get(values, "Verification.DontCheckGoodEmailsWithin", settings.DontCheckGoodEmailsWithin));
			settings.DontCheckGoodEmailsWithinDays = int.Parse(Get(values, "Verification.DontCheckGoodEmailsWithinDays", settings.DontCheckGoodEmailsWithinDays));
			settings.DontCheckBadEmailsWithin = bool.Parse(Get(values, "Verification.DontCheckBadEmailsWithin", settings.DontCheckBadEmailsWithin));
			settings.DontCheckBadEmailsWithinDays = int.Parse(Get(values, "Verification.DontCheckBadEmailsWithinDays", settings.DontCheckBadEmailsWithinDays));
			settings.SkipJustBlocked = bool.Parse(Get(values, "Verification.SkipJustBlocked", settings.SkipJustBlocked));
			settings.DisableVisibility = bool.Parse(Get(values, "Verification.DisableVisibility", settings.DisableVisibility));
			return settings;
		}

		/// <summary>
		/// Returns the stored text, or the default's ToString, so absent keys parse back to the
		/// same value.
		/// </summary>
		private static string Get(Hashtable values, string key, object defaultValue)
		{
			return values.ContainsKey(key) ? (string)values[key] : defaultValue.ToString();
		}

		/// <summary>
		/// Writes the file in full each time, replacing any lines that were there. Booleans are
		/// written as True or False, which Load reads back.
		/// </summary>
		public void Save()
		{
			SMTPSettings smtp = SMTPSettings;
			string[] lines = {
				"[SMTP]",
				"MailFROM=" + smtp.MailFROM,
				"DomainForHELO=" + smtp.DomainForHELO,
				"ThreadsCount=" + smtp.ThreadsCount,
				"Timeout=" + smtp.Timeout,
				"DnsFromTcpIp=" + smtp.DnsFromTcpIp,
				"PrimaryDNS=" + smtp.PrimaryDNS,
				"SecondaryDNS=" + smtp.SecondaryDNS,
				"CheckConnection=" + smtp.CheckConnection,
				"[Verification]",
				"DontCheckGoodEmailsWithin=" + DontCheckGoodEmailsWithin,
				"DontCheckGoodEmailsWithinDays=" + DontCheckGoodEmailsWithinDays,
				"DontCheckBadEmailsWithin=" + DontCheckBadEmailsWithin,
				"DontCheckBadEmailsWithinDays=" + DontCheckBadEmailsWithinDays,
				"SkipJustBlocked=" + SkipJustBlocked,
				"DisableVisibility=" + DisableVisibility };
			File.WriteAllLines(FileName, lines);
		}
	}
}
