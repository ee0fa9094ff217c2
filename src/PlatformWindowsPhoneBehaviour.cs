/*
 * Runs in-app purchase and restore for the Windows Phone store build, and holds the ad banner size
 * and ids used there. StartIAPurchase sends the request, and its callback only records the receipt
 * or error in fields. Update picks those up on a later frame and either reports success or shows a
 * failure box. Success, restore and failure all end in FinishPurchase on the upgrade behaviour.
 * EnableIAPEvents does its setup once, and in testing mode loads a fixed product listing into the
 * store.
 */
using System;
using UnityEngine;
using Prime31;

public class PlatformWindowsPhoneBehaviour : NorvitiaPlatformMonobehaviour
{
	// For testing only.
	public static bool IS_TESTING = false;

	public static float WP8_ADS_BANNER_WIDTH = 480f;
	public static float WP8_ADS_BANNER_HEIGHT = 80f;
	
	/// <summary>
	/// In testing mode a fixed test id is returned in place of the live one; the banner id below
	/// works the same way.
	/// </summary>
	public static string WP8_ADS_APPID
	{
		get
		{
			if(IS_TESTING)
				return "test_client";
			
			return "YOUR_WP8_ADS_APP_ID";
		}
	}
	
	public static string WP8_ADS_BANNERID
	{
		get
		{
			if(IS_TESTING)
				return "TextAd";

			return "YOUR_WP8_ADS_UNIT_ID";
		}
	}
	
	/// <summary>
	/// Set by the first EnableIAPEvents call, so later calls do nothing.
	/// </summary>
	private bool addedEvents = false;
	
	// 1. request purchase of an item
	// request purchase flag states
	private bool requestProductPurchaseEventFinished = false;
	private Exception requestProductPurchaseEventError;
	private string requestProductPurchaseEventReceipt = string.Empty;
	
	public override void StartIAPurchase ()
	{
		state = PurchaseState.Purchasing;
		
		// They are cleared together before each request so a result left over from an earlier
		// request can't be taken for this one.
		requestProductPurchaseEventFinished = false;
		requestProductPurchaseEventReceipt = string.Empty;
		requestProductPurchaseEventError = null;
		
		Prime31.WinPhoneStore.Store.requestProductPurchase( SceneMain.Instance.TheUpgradeBehaviour.GetPurchaseItem(), (receipt, error ) =>
		{
			requestProductPurchaseEventFinished = true;
			requestProductPurchaseEventReceipt = receipt;
			requestProductPurchaseEventError = error;
		} );
	}
	
	protected override void FinishPurchase()
	{
		SceneMain.Instance.TheUpgradeBehaviour.FinishThePurchase();
	}
	
	// restore a purchase (just check the license since we have no consumables)
	public override void RestorePurchases()
	{
		state = PurchaseState.Restoring;
		
		// Only a non-null, active license counts as restored. PurchaseSuccessful already calls
		// FinishPurchase, so FinishPurchase runs once on either branch.
		var license = Prime31.WinPhoneStore.Store.getProductLicense( SceneMain.Instance.TheUpgradeBehaviour.GetPurchaseItem() );
		if( license != null && license.isActive )
			PurchaseSuccessful(true);
		else
			FinishPurchase();
	}
	
	protected override void PurchaseSuccessful (bool restoring)
	{
		SceneMain.Instance.TheUpgradeBehaviour.PurchaseWasSuccessful(restoring);
		FinishPurchase();
	}

	public override void EnableIAPEvents ()
	{
		if(!addedEvents)
		{
			addedEvents = true;

			if (IS_TESTING)
			{
				// The listing has one durable and one consumable product.
				string xml = "<?xml version=\"1.0\"?>" +
					"<ProductListings>" +
					"<ProductListing Key=\"test1key\" Purchased=\"false\" Fulfilled=\"false\">" +
					"<Name>Test Durable Product</Name>" +
					"<Description>A sample product listing</Description>" +
					"<ProductId>premium</ProductId>" +
					"<ProductType>Durable</ProductType>" +
					"<FormattedPrice>$2.99</FormattedPrice>" +
					"<ImageUri></ImageUri>" +
					"<Keywords>test;product</Keywords>" +
					"<Tag>Additional text</Tag>" +
					"</ProductListing>" +
					"<ProductListing Key=\"test2key\" Purchased=\"false\" Fulfilled=\"false\">" +
					"<Name>Test Consumable Product</Name>" +
					"<Description>A sample product listing</Description>" +
					"<ProductId>test.consumable.1</ProductId>" +
					"<ProductType>Consumable</ProductType>" +
					"<FormattedPrice>$0.99</FormattedPrice>" +
					"<ImageUri></ImageUri>" +
					"<Keywords>test;product</Keywords>" +
					"<Tag>Additional text</Tag>" +
					"</ProductListing>" +
					"</ProductListings>";
				Prime31.WinPhoneStore.Store.loadTestingLicenseXml(xml);
			}
		}
	}

	public override void DisableIAPEvents ()
	{ }
	
	void Update()
	{
		// Flag is cleared before acting so each callback result is handled on one frame only.
		if( requestProductPurchaseEventFinished )
		{
			requestProductPurchaseEventFinished = false;
			// A receipt takes precedence over an error. If both are null, the flag is cleared and
			// nothing else happens, so the purchase state is left as it was.
			if( requestProductPurchaseEventReceipt != null )
			{
				Globals.Log("purchase completed with receipt: " + requestProductPurchaseEventReceipt);
				PurchaseSuccessful(false);
			}
			else if( requestProductPurchaseEventError != null )
			{
				Globals.Log("error purchasing product: " + requestProductPurchaseEventError);

				// The failure text is two looked-up strings joined by a newline, with a single OK
				// button.
				SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
					Globals.TextManager.GetText("PURCHASE FAILED", string.Empty) + "\n" + Globals.TextManager.GetText("CHECK INTERNET", string.Empty), Globals.TextManager.GetText("OK", string.Empty),
					string.Empty, string.Empty, null);

				FinishPurchase();
			}
		}
	}
}
