/*
 * Each instance's Start appends its inspector-assigned goods to the shared static list and skips
 * any already there, so loading the component again adds no repeats.
 */
using UnityEngine;

namespace Mimenia.SDK.IAP
{
	public class BankBundles : MonoBehaviour
	{
		[SerializeField, Header("Bank bundles")]
		private System.Collections.Generic.List<virtualGood> savedList = new System.Collections.Generic.List<virtualGood>();
		
		public static System.Collections.Generic.List<virtualGood> list = new System.Collections.Generic.List<virtualGood>();

		public void Start()
		{
			list.AddRange(savedList.FindAll((virtualGood g) => !list.Contains(g)));
		}
	}
}
