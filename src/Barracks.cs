/*
 * Loads three consumable counts from PlayerPrefs, initializes the IAP plugin and requests product
 * data. canPurchase becomes true only once the product-list callback has arrived. Purchase buys
 * one consumable; on success it raises each of the three counts by one and saves them back under
 * the same keys.
 */
using UnityEngine;
using System.Collections;

public class Barracks : MonoBehaviour {

	private bool canPurchase;
	private bool purchasing;
	
	
	private int _skyfireRemaining;
	private int _thunderRemaining;
	private int _sheepRemaining;

	void Start () {
		_skyfireRemaining = PlayerPrefs.GetInt("Skyfires", 0);
		_thunderRemaining = PlayerPrefs.GetInt("Thunderbusters", 0);
		_sheepRemaining = PlayerPrefs.GetInt("SheepBarrages", 0);

		// setup the IAP
		string androidKey = "YOUR_ANDROID_PUBLIC_KEY";
		IAP.init(androidKey);

		string[] iosInAppProducts = new string[]{ "com.ZenleRen.3HeavyBombs" };
		string[] windowsInAppProducts = new string[] { "3HeavyBombs" };

		// request the product information
		IAP.requestProductData( windowsInAppProducts, iosInAppProducts, productList =>
		{
			canPurchase = true;
			Prime31.Utils.logObject( productList );
		} );
	}
	
	// example for consumable
	private void Purchase()
	{
		// Refuses to buy until product data has loaded, and ignores calls while a purchase is
		// still pending, since purchasing is cleared only in the callback.
		if( !canPurchase || purchasing )
			return;

		purchasing = true;
		var productId = "com.ZenleRen.3HeavyBombs";
		
		IAP.purchaseConsumableProduct( productId, didSucceed =>
			{
				purchasing = false;
				Debug.Log( "purchasing product " + productId + " result: " + didSucceed );

				// On success each count rises by one, so a stored 2 becomes 3. All three keys are
				// rewritten together so they stay in step.
				if ( didSucceed ) 
				{
					StartCoroutine(PurchaseSuccessful());
					
                    // increment the consumable amount
                    _skyfireRemaining++;
                    _thunderRemaining++;
                    _sheepRemaining++;
                    
                    PlayerPrefs.SetInt( "Skyfires", _skyfireRemaining );
					PlayerPrefs.SetInt( "Thunderbusters", _thunderRemaining );
					PlayerPrefs.SetInt( "SheepBarrages", _sheepRemaining );
				}
			} );
	}
	
	IEnumerator PurchaseSuccessful () {
		yield return null;
		
	}
}
