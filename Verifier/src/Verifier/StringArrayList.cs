#region Using directives

using System;
using System.Collections;
using System.Windows.Forms;

#endregion

namespace Verifier
{
	/// <summary>
	/// StringArrayList
	/// </summary>

	#region Serializable Class StringArrayList

	[Serializable]
	public class StringArrayList : ArrayList
	{
		/// <summary>
		/// Hides the object indexer of ArrayList; the cast throws InvalidCastException if a
		/// non-string was stored through an ArrayList reference.
		/// </summary>
		public String this[int i]
		{
			get { return (string)base[i]; }
			set { base[i] = value; }
		}

		/// <summary>
		/// The same as AddRange but takes a class type as parameter.
		/// </summary>
		public void AddRange(StringArrayList list)
		{
			// Calls the string[] ToArray below, so any non-string element in list throws.
			if (list.Count > 0) base.AddRange(list.ToArray());
		}

		/// <summary>
		/// Returns a new StringArrayList that exactly the copy of this instance.
		/// </summary>
		public StringArrayList Clone()
		{
			StringArrayList _StringArrayList = new StringArrayList();

			foreach (String str in this)
			{
				_StringArrayList.Add(String.Copy(str));
			}

			return _StringArrayList;
		}

		/// <summary>
		/// Converts StringArrayList to string[] array.
		/// </summary>
		public String[] ToArray()
		{
			// Throws InvalidCastException if any element is not a string.
			return (String[])base.ToArray(typeof(String));
		}
	}

	#endregion
}
