#if UNITY_STANDALONE_OSX || UNITY_EDITOR
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Prime31;


public class TwitterMac
{
	#region Externs - Use a good, worthy cause or the dll gods will be angry

	[DllImport("SocialNetworkingPlugin", CharSet = CharSet.Ansi)]
	static extern void _twitterLogin( string requestToken );

	[DllImport("SocialNetworkingPlugin", CharSet = CharSet.Ansi)]
	static extern void _twitterPostImage( string status, string pathToImage, string header );

	[DllImport("SocialNetworkingPlugin", CharSet = CharSet.Ansi)]
	static extern void _twitterShowWebIntent( string text, string url );

	#endregion


	public static event Action<string> loginFailedEvent;
	public static event Action<string> loginSucceededEvent;
	public static event Action<Dictionary<string,object>> postImageSucceededEvent;
	public static event Action<string> postImageFailedEvent;
	public static event Action webIntentFinishedEvent;
	public static event Action webIntentCanceledEvent;
	

	#region Internal Methods - don't call

	static void loginFinished( string data )
	{
		Debug.Log( "received Twitter verifier. Trading for access token." );
		var parameters = data.parseQueryString();

		// stash the things
		Twitter.instance.accessToken = parameters["oauth_token"];

		// get the token secret
		var verifier = parameters["oauth_verifier"];

		Twitter.instance.acquireAccessToken( verifier, ( screenName ) =>
	    {
			loginSucceededEvent.fire( screenName );
		}, 
		( error ) =>
		{
			loginFailedEvent.fire( error );
		} );
	}


	static void loginFailed( string empty )
	{
		loginFailedEvent.fire( "Cancelled" );
	}


	static void postImageSucceeded( string result )
	{
		postImageSucceededEvent.fire( (Dictionary<string,object>)result.dictionaryFromJson() );
	}
	
	
	static void postImageFailed( string error )
	{
		postImageFailedEvent.fire( error );
	}
	
	
	static void webIntentFinished( string empty )
	{
		webIntentFinishedEvent.fire();
	}
	
	
	static void webIntentCanceled( string empty )
	{
		webIntentCanceledEvent.fire();
	}

	#endregion


	/// <summary>
	/// login to Twitter using the provided request token string. Make sure to do the two step Twitter auth process first (init) and
	/// make sure that the acquiredRequestToken == true prior to calling this
	/// </summary>
	public static void login()
	{
		if( !Twitter.instance.acquiredRequestToken )
		{
			loginFailedEvent.fire( "Attempted to login before receiving a request token" );
			return;
		}

		if( Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor )
			_twitterLogin( Twitter.instance.requestToken );

		Twitter.instance.acquiredRequestToken = false;
	}


	/// <summary>
	/// posts an image to the user's Twitter page using an OAuth header. You can get a header by calling Twitter.instance.generateOAuthHeaderForImageUpload.
	/// </summary>
	public static void postImage( string status, string pathToImage )
	{
		if( !Twitter.instance.isLoggedIn() )
		{
			Debug.LogError( "postImage called when there is no logged in user" );
			return;
		}

		if( Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor )
			_twitterPostImage( status, pathToImage, Twitter.instance.generateOAuthHeaderForImageUpload() );
	}


	public static void showWebIntent( string text, string url )
	{
		if( Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor )
			_twitterShowWebIntent( text, url );
	}

}
#endif
