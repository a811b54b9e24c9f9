/*
 * Holds the list of domain rules, each pairing a domain with an action, and persists the list as a
 * binary file at fileName. Add, RemoveAt and Clear rewrite the file at once, but the indexer
 * setters don't, so callers that replace an entry must call Serialize themselves. Deserialize
 * returns an empty list on any read failure and sets fileName to the path it was given.
 */
#region Using directives

using System;
using System.Collections;
using System.Windows.Forms;

#endregion

namespace Verifier
{
	/// <summary>
	/// This class describes the list of DomainRule objects serialized to a binary file.
	/// </summary>
	[Serializable]
	public class DomainRules : ArrayList
	{
		public string fileName;

		public new DomainRule this[int index]
		{
			get { return (DomainRule)base[index]; }
			set { base[index] = value; }
		}

		/// <summary>
		/// Linear search on exact, case-sensitive equality; get returns the first match or null,
		/// and set replaces every matching entry.
		/// </summary>
		public DomainRule this[string domain]
		{
			get 
			{ 
				for (int i=0; i<Count; i++)
					if (this[i].Domain == domain)
						return this[i];
				
				return null;
			}
			set
			{
				for (int i=0; i<Count; i++)
					if (this[i].Domain == domain)
						this[i] = value;
			}
		}

		public DomainRules Clone()
		{
			DomainRules domainRules = new DomainRules();

			for (int i=0; i<Count; i++)
				((ArrayList)domainRules).Add(this[i].Clone());

			return domainRules;
		}

		public override void Clear()
		{
			base.Clear();
			Serialize();
		}

		public override void RemoveAt(int index)
		{
			base.RemoveAt(index);
			Serialize();
		}

		public void Add(DomainRule domainRule)
		{
			base.Add(domainRule);
			Serialize();
		}

		public DomainRules()
		{
		}

		public void Serialize()
		{
			Common.BinarySerializer.Serialize(fileName, this);
		}

		static public DomainRules Deserialize(string fileName)
		{
			DomainRules domainRules = null;
			try
			{
				domainRules = (DomainRules)Common.BinarySerializer.Deserialize(fileName);
			}
			catch{}

			if (domainRules == null)
				domainRules = new DomainRules();

			domainRules.fileName = fileName;
			
			return domainRules;
		}
	}

	/// <summary>
	/// This class describes a rule that applies an action to a domain.
	/// </summary>
	[Serializable]
	public class DomainRule
	{
		#region Data Members

		public static string[] ActionNames =
			{
				"None",
				"Mark as Bad",
				"Mark as Good"
			};

		public DomainAction Action;

		/// <summary>
		/// Indexes ActionNames by the enum's numeric value, so the order of the array must follow
		/// DomainAction.
		/// </summary>
		public string ActionName
		{
			get { return ActionNames[(int)Action]; }
		}

		public string Domain = string.Empty;

		#endregion

		#region Public Methods

		public DomainRule(string Domain, DomainAction Action)
		{
			this.Domain = Domain;
			this.Action = Action;
		}

		public DomainRule()
		{
		}

		/// <summary>
		/// Returns a new DomainRule that exactly the copy of this instance.
		/// </summary>
		public DomainRule Clone()
		{
			DomainRule domainRule = new DomainRule();

			domainRule.Domain = String.Copy(Domain);
			domainRule.Action = Action;

			return domainRule;
		}

		#endregion
	}
}
