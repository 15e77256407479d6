/*
 * Hands the inspector's bundle list to BankBundles on Awake; Buy forwards a bundle's tag to
 * AMListener as a purchase and logs an error on null.
 */
using System.Collections.Generic;
using Mimenia.SDK.IAP;
using UnityEngine;

public class Bank : MonoBehaviour
{
	[SerializeField]
	private List<virtualGood> list = new List<virtualGood>();

	private void Awake()
	{
		BankBundles.list = this.list;
	}

	public static void Buy(virtualGood bundle)
	{
		if (bundle == null)
		{
			Debug.LogError("Bundle do not exists");
			return;
		}
		string tag = bundle.tag;
		Debug.Log("purchase GOOGLE " + tag);
		AMListener.instance.purchase(tag);
	}
}
