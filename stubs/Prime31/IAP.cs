// Stand-in for the Prime31 in-app billing plug-in, written from the game's calls. No store is
// reached: product data comes back as one product per id asked for, and a purchase is answered
// unpaid (false) unless a test's own call has made the stand-in pay.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IAPProduct
{
	public string productId;

	public override string ToString() => "product " + productId;
}

public static class IAP
{
	static bool pays;

	public static void init(string androidPublicKey) { }

	public static void requestProductData(string[] productIdentifiers, string[] iosProductIdentifiers, Action<List<IAPProduct>> completionHandler)
	{
		var products = new List<IAPProduct>();
		foreach (string id in iosProductIdentifiers) products.Add(new IAPProduct { productId = id });
		completionHandler(products);
	}

	public static void purchaseConsumableProduct(string productId, Action<bool> completionHandler) => completionHandler(pays);

	/// <summary>For tests only: makes every later purchase succeed, or fail again.</summary>
	public static void PayForTests(bool paid) => pays = paid;
}

namespace Prime31
{
	public static class Utils
	{
		public static void logObject(object obj)
		{
			if (obj is System.Collections.IEnumerable items && !(obj is string))
				foreach (object item in items) Debug.Log(item);
			else
				Debug.Log(obj);
		}
	}
}
