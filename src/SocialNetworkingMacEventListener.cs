using UnityEngine;
using System.Collections.Generic;
using Prime31;


public class SocialNetworkingMacEventListener : MonoBehaviour
{
#if UNITY_STANDALONE_OSX || UNITY_EDITOR
	void OnEnable()
	{
		// Listen to all events
		FacebookMac.loginSucceededEvent += facebookLoginEvent;
		FacebookMac.loginFailedEvent += facebookLoginFailedEvent;
		FacebookMac.dialogFinishedWithUrlEvent += dialogFinishedWithUrlEvent;
		FacebookMac.dialogFailedEvent += dialogFailedEvent;

		TwitterMac.loginSucceededEvent += twitterLoginEvent;
		TwitterMac.loginFailedEvent += twitterLoginFailedEvent;
		TwitterMac.postImageSucceededEvent += postImageSucceededEvent;
		TwitterMac.postImageFailedEvent += postImageFailedEvent;
		TwitterMac.webIntentFinishedEvent += webIntentFinishedEvent;
		TwitterMac.webIntentCanceledEvent += webIntentCanceledEvent;

		SharingMac.didShareItemsEvent += didShareItemsEvent;
		SharingMac.didFailToShareItemsEvent += didFailToShareItemsEvent;
	}
	

	void OnDisable()
	{
		// Remove all event handlers
		FacebookMac.loginSucceededEvent -= facebookLoginEvent;
		FacebookMac.loginFailedEvent -= facebookLoginFailedEvent;
		FacebookMac.dialogFinishedWithUrlEvent -= dialogFinishedWithUrlEvent;
		FacebookMac.dialogFailedEvent -= dialogFailedEvent;

		TwitterMac.loginSucceededEvent -= twitterLoginEvent;
		TwitterMac.loginFailedEvent -= twitterLoginFailedEvent;
		TwitterMac.postImageSucceededEvent -= postImageSucceededEvent;
		TwitterMac.postImageFailedEvent -= postImageFailedEvent;
		TwitterMac.webIntentFinishedEvent -= webIntentFinishedEvent;
		TwitterMac.webIntentCanceledEvent -= webIntentCanceledEvent;

		SharingMac.didShareItemsEvent -= didShareItemsEvent;
		SharingMac.didFailToShareItemsEvent -= didFailToShareItemsEvent;
	}


	#region Facebook

	void facebookLoginEvent( string accessToken )
	{
		Debug.Log( "facebookLoginEvent with access token received" );
	}


	void facebookLoginFailedEvent( string error )
	{
		Debug.Log( "facebookLoginFailedEvent: " + error );
	}


	void dialogFinishedWithUrlEvent( string url )
	{
		Debug.Log( "dialogFinishedWithUrlEvent: " + url );
	}


	void dialogFailedEvent( string reason )
	{
		Debug.Log( "dialogFailedEvent: " + reason );
	}

	#endregion


	#region Twitter

	void twitterLoginEvent( string username )
	{
		Debug.Log( "twitterLoginEvent: " + username );
	}
	

	void twitterLoginFailedEvent( string error )
	{
		Debug.Log( "twitterLoginFailedEvent: " + error );
	}


	void postImageSucceededEvent( Dictionary<string,object> result )
	{
		Debug.Log( "postImageSucceededEvent" );
		Utils.logObject( result );
	}
	
	
	void postImageFailedEvent( string error )
	{
		Debug.Log( "postImageFailedEvent: " + error );
	}
	
	
	void webIntentFinishedEvent()
	{
		Debug.Log( "webIntentFinishedEvent" );
	}


	void webIntentCanceledEvent()
	{
		Debug.Log( "webIntentCanceledEvent" );
	}

	#endregion


	#region Sharing

	void didShareItemsEvent()
	{
		Debug.Log( "didShareItemsEvent" );
	}


	void didFailToShareItemsEvent( string error )
	{
		Debug.Log( "didFailToShareItemsEvent: " + error );
	}

	#endregion
#endif
}
