/*
 * Keeps a set of domain names in a Hashtable, with each lookup, add and remove done under a lock
 * on the instance.
 */
using System.Collections;

namespace Verifier
{

	public class BlockedDomainsClass
	{
		private Hashtable items = new Hashtable();

		public bool IsBlocked(string domain)
		{
			lock(this)
				return items.ContainsKey(domain);
		}

		public void Add(string domain)
		{
			lock(this)
				items.Add(domain, true);
		}

		public void Remove(string domain)
		{
			lock(this)
				items.Remove(domain);
		}
	}
}
