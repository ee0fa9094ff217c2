/*
 * Mac App Store backend that maps the base class's platform hooks onto the Prime31 FacebookMac
 * plugin. Logins and FQL queries go through the plugin, and results come back through plugin
 * events that OnEnable subscribes to and OnDisable removes. A successful login is forwarded to
 * EventLoginSuccessfull, which starts the friend fetch. Session validity is always reported as
 * false, so every Connect ends in DoInit and DoLogin. Twitter and sharing events are only logged.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Prime31;


public class FacebookBehaviourMacAppStore : FacebookBehaviour
{
	private int loginFailedCount = 0;
	
	/// <summary>
	/// Only DoGetAccessToken reads this flag; Login calls DoInit directly every time.
	/// </summary>
	private Boolean hasRunInit = false;
	
	public FacebookBehaviourMacAppStore()
	{
	}
	
	public override bool DoIsSessionValid()
    {
		return false;
    }
    
    public override string DoGetAccessToken()
    {
		if (!hasRunInit) 
    	{
    		this.DoInit();
    	}
    	
    	return FacebookMac.getAccessToken();
    }

    public override void DoInit()
    {
		FacebookMac.init("YOUR_FACEBOOK_APP_ID");

		hasRunInit = true;
    }
    
    public override void DoLogin()
    {
		FacebookMac.facebookLogin(null);
    }

    public override void DoLogout()
    {
    }
    
	/// <summary>
	/// Sends the query as the q parameter of a GET to the graph fql endpoint; the plugin then calls
	/// completionHandler, which is one of the base class's FQL handlers.
	/// </summary>
	public override void DoFqlRequest(String query, Action<String, object> completionHandler)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["q"] = query;
		
		Facebook.instance.graphRequest("fql", Prime31.HTTPVerb.GET, dict, completionHandler);
	}

    public override void DoInviteFriends()
    {
		Dictionary<string, string> dict = new Dictionary<string, string>();
		// The invite text comes from the text table, with each # replaced by the game name.
		dict.Add(
			"message", 
			Globals.TextManager.GetText("check out game", string.Empty).Replace(
				"#",
				Globals.GAMENAME
			)
		);	

		dict.Add("title", Globals.GAMENAME);
		
		FacebookMac.showDialog("apprequests", "http://www.games.example/puzzlegame/", dict);

    }
    

	void OnEnable()
	{
		// Listen to all the events so we can write out when things happen in the console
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


	// Facebook
	void facebookLoginEvent( string accessToken )
	{
		// Only Startup sets the flag, so each Startup lets through one login event, and only while
		// the main scene is loaded.
		if (this.userRequestedLogin) 
		{
			this.userRequestedLogin = false;
			
			if (Application.loadedLevelName == Globals.SCENE_MAIN && SceneMain.Instance != null)
			{
				FacebookBehaviour.Instance.EventLoginSuccessfull();
			}
		}
	}

	void facebookLoginFailedEvent( string error )
	{
		UnityEngine.Debug.Log( "facebookLoginFailedEvent: " + error );
		
		// The counter only grows. The first failure is just logged; the second and every later one
		// clear the stored server id and report a LOGIN error.
		loginFailedCount++;
			
		if (loginFailedCount >= 2)
		{
			FacebookBehaviour.Instance.ClearFacebookOnDevice();
			
			FacebookBehaviour.Instance.EventFacebookError(
				FacebookBehaviour.FACEBOOK_ERROR_TYPE.LOGIN, 
				error.ToString()
			);
		}
	}

	void dialogFinishedWithUrlEvent( string url )
	{
		// A returned URL with a request parameter means invitations were sent, so the player sees
		// a confirmation popup.
		if (url.Contains("request="))
		{
			SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.TextManager.GetText("request sent", string.Empty), "info", false, false);
		}
	}

	void dialogFailedEvent( string reason )
	{
		UnityEngine.Debug.Log( "dialogFailedEvent: " + reason );
	}


	// Twitter
	void twitterLoginEvent( string username )
	{
		UnityEngine.Debug.Log( "twitterLoginEvent: " + username );
	}


	void twitterLoginFailedEvent( string error )
	{
		UnityEngine.Debug.Log( "twitterLoginFailedEvent: " + error );
	}


	void postImageSucceededEvent( Dictionary<string,object> result )
	{
		UnityEngine.Debug.Log( "postImageSucceededEvent" );
		Utils.logObject( result );
	}

	void postImageFailedEvent( string error )
	{
		UnityEngine.Debug.Log( "postImageFailedEvent: " + error );
	}

	
	void webIntentFinishedEvent()
	{
		UnityEngine.Debug.Log( "webIntentFinishedEvent" );
	}


	void webIntentCanceledEvent()
	{
		UnityEngine.Debug.Log( "webIntentCanceledEvent" );
	}


	// Sharing
	void didShareItemsEvent()
	{
		UnityEngine.Debug.Log("didShareItemsEvent");
	}


	void didFailToShareItemsEvent( string error )
	{
		UnityEngine.Debug.Log("didFailToShareItemsEvent: " + error);
	}


	
}
