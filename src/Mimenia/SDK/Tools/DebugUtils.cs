/*
 * Debug helpers that turn collections into plain values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK.Tools
{
	public static class DebugUtils
	{
		/// <summary>
		/// Joins the items of a List&lt;T&gt; with commas, for example 1, 2 gives "1,2". Any other
		/// object gives an empty string. Trim also strips commas at the ends of the first and last
		/// items' own text.
		/// </summary>
		public static string DumpObj<T> (object obj)
		{
			string str = string.Empty;

			if (obj is List<T> list)
			{
				foreach (T v in list)
				{
					str += v.ToString() + ",";
                }
				str = str.Trim(',');
			}

			return str;
		}

		/// <summary>
		/// Copies the items of an enumerable Unity object into a new list; returns null when the
		/// object is not enumerable.
		/// </summary>
		public static List<object> toList(UnityEngine.Object obj)
        {		

			if (obj is System.Collections.IEnumerable)
			{

				List<object> list = new List<object>();

				System.Collections.IEnumerator enumerator = (obj as System.Collections.IEnumerable).GetEnumerator();
				while (enumerator.MoveNext()) list.Add(enumerator.Current);

				return list;
			}
			return null;
		}
    }
}
