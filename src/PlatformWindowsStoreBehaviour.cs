/*
 * Runs in-app purchase and restore for the Windows Store build, and holds that build's ad banner
 * size and ids. Purchases are requested without a callback. Completion arrives through the store's
 * license-changed event, whose handler only raises a flag that Update turns into
 * PurchaseSuccessful on the next frame. EnableIAPEvents, once per instance, registers a
 * privacy-policy settings command, a snap-change handler and the license listener. Snap changes
 * also pass through a flag, so SceneMain.ResizedWindow runs from Update.
 */
using UnityEngine;
using Prime31;

public class PlatformWindowsStoreBehaviour : NorvitiaPlatformMonobehaviour
{
	// For testing only.
	public static bool IS_TESTING = false;
	
	public static float METRO_ADS_BANNER_WIDTH = 728f;
	public static float METRO_ADS_BANNER_HEIGHT = 90f;
	
	public static string METRO_ADS_APPID
	{
		get
		{
			if(IS_TESTING)
				return "YOUR_METRO_ADS_TEST_APP_ID";
			
			return "YOUR_METRO_ADS_APP_ID";
		}
	}
	
	public static string METRO_ADS_BANNERID
	{
		get
		{
			if(IS_TESTING)
				return "YOUR_METRO_ADS_TEST_UNIT_ID";
			
			return "YOUR_METRO_ADS_UNIT_ID";
		}
	}
	
	private bool addedEvents = false;

	/// <summary>
	/// Both flags are set by store or window event handlers and cleared by Update once handled.
	/// </summary>
	private bool licenseChangedEventFinished = false;
	private bool snapChangesEventFinished = false;

	public override void StartIAPurchase ()
	{
		state = PurchaseState.Purchasing;

		MetroStore.Store.requestProductPurchase( SceneMain.Instance.TheUpgradeBehaviour.GetPurchaseItem() );
	}

	protected override void FinishPurchase()
	{
		SceneMain.Instance.TheUpgradeBehaviour.FinishThePurchase();
	}

	// restore a purchase (just check the license since we have no consumables)
	public override void RestorePurchases()
	{
		// Only a non-null, active license counts as restored. PurchaseSuccessful already ends with
		// FinishPurchase, so it runs once either way.
		state = PurchaseState.Restoring;
		
		var license = MetroStore.Store.getProductLicense( SceneMain.Instance.TheUpgradeBehaviour.GetPurchaseItem() );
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
			
			MetroEssentials.SettingsPane.registerSettingsCommand (Globals.TextManager.GetText("privacy policy", string.Empty), privacyPolicyEvent);
			MetroEssentials.Snap.registerForSnapChanges( snapChangesEvent );

			// Setting Idle here means a license change that arrives before any purchase or restore
			// is ignored by Update.
			state = PurchaseState.Idle;
			MetroStore.Store.licenseChangedEvent += licenseChangedEvent;
			
			// Testing mode loads licenses from a local xml file and logs the listing it returns.
			if (IS_TESTING)
				MetroStore.Store.loadTestingLicenseXmlFile( "MetroLicense.xml", listingInfo =>
				{
					Debug.Log("loading up listing. printing results");
					
					Debug.Log ("price: " + listingInfo.formattedPrice);
					Debug.Log ("description: " + listingInfo.description);
					
					Debug.Log("dumping productListings: ");
					foreach( var pl in listingInfo.productListings )
						Debug.Log(pl.Key + ": " + pl.Value);
				});
		}
	}

	public override void DisableIAPEvents ()
	{ }
	
	void Update()
	{
		if( licenseChangedEventFinished )
		{
			licenseChangedEventFinished = false;
			// A purchase is reported only while state is not Idle, for example Purchasing after
			// StartIAPurchase.
			if( state != PurchaseState.Idle ) PurchaseSuccessful(false);
		}
		
		if( snapChangesEventFinished )
		{
			snapChangesEventFinished = false;
			// The resize is skipped when there is no SceneMain instance.
			if( SceneMain.Instance != null )
			{
				SceneMain.Instance.ResizedWindow();
			}
		}
	}
	
	public void licenseChangedEvent()
	{
		Debug.Log ("License changed event fired");
		licenseChangedEventFinished = true;
	}

	public void privacyPolicyEvent()
	{
		Application.OpenURL("http://www.gamestudio.example/privacypolicy.php");
	}
	
	public void snapChangesEvent( bool wasSnapped )
	{
		Debug.Log ("snapChangesEvent = " + wasSnapped );
		snapChangesEventFinished = true;
	}
}
