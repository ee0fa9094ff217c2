#if UNITY_STANDALONE_OSX || UNITY_EDITOR
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Prime31;


public class FacebookMac
{
	#region Externs - Use a good, worthy cause or the dll gods will be angry

	[DllImport("SocialNetworkingPlugin", CharSet = CharSet.Ansi)]
	static extern void _facebookInit( string appId );

	[DllImport("SocialNetworkingPlugin", CharSet = CharSet.Ansi)]
	static extern void _facebookLogin( string permissions, bool forceRelogin );

	[DllImport("SocialNetworkingPlugin", CharSet = CharSet.Ansi)]
	static extern string _facebookGetAccessToken();

	[DllImport("SocialNetworkingPlugin", CharSet = CharSet.Ansi)]
	static extern void _facebookShowDialog( string dialog, string redirectUrl, string parameters );

	#endregion


	public static event Action<string> loginSucceededEvent;
	public static event Action<string> loginFailedEvent;
	public static event Action<string> dialogFinishedWithUrlEvent;
	public static event Action<string> dialogFailedEvent;


	#region Internal Methods - don't call

	static void didReceiveAccessToken( string token )
	{
		Facebook.instance.accessToken = token;

		if( loginSucceededEvent != null )
			loginSucceededEvent( token );
	}


	static void didFailWithError( string error )
	{
		if( loginFailedEvent != null )
			loginFailedEvent( error );
	}


	static void dialogFinishedWithUrl( string url )
	{
		if( dialogFinishedWithUrlEvent != null )
			dialogFinishedWithUrlEvent( url );
	}


	static void dialogFailed( string reason )
	{
		if( dialogFailedEvent != null )
			dialogFailedEvent( reason );
	}

	#endregion


	/// <summary>
	/// inits the Facebook SDK. appId should be the AppId from developers.facebook.com
	/// </summary>
	/// <param name="appId">App identifier.</param>
	public static void init( string appId )
	{
		if( Application.platform != RuntimePlatform.OSXPlayer && Application.platform != RuntimePlatform.OSXEditor )
			return;

		_facebookInit( appId );

		// check for and stash an access token if we have one
		var token = _facebookGetAccessToken();
		if( token != null && token.Length > 0 )
			Facebook.instance.accessToken = token;
	}


	/// <summary>
	/// posts an asynchronous command to login with the  specified permissions. A relogin will be initiated if the specified permissions are not currently
	/// available to the user.
	/// </summary>
	public static void facebookLogin( string[] permissions )
	{
		if( Application.platform != RuntimePlatform.OSXPlayer && Application.platform != RuntimePlatform.OSXEditor )
			return;

		facebookLogin( permissions, false );
	}


	/// <summary>
	/// posts an asynchronous command to login with the  specified permissions. If forceRelogin is true the user will be forced to go through the normal 
	/// Facebook authentication process even if they already have an access key and the proper permissions.
	/// </summary>
	/// <param name="permissions">Permissions.</param>
	/// <param name="forceRelogin">If set to <c>true</c> force relogin.</param>
	public static void facebookLogin( string[] permissions, bool forceRelogin )
	{
		if( permissions == null )
			permissions = new string[0];

		if( Application.platform != RuntimePlatform.OSXPlayer && Application.platform != RuntimePlatform.OSXEditor )
			return;

		_facebookLogin( string.Join( ",", permissions ), forceRelogin );
	}


	public static string getAccessToken()
	{
		if( Application.platform != RuntimePlatform.OSXPlayer && Application.platform != RuntimePlatform.OSXEditor )
			return string.Empty;

		return _facebookGetAccessToken();
	}


	/// <summary>
	/// Pops up a modal dialog that allows the user to send a message or perform an action.
	/// </summary>
	/// <param name="dialog">The name of the dialog. See the <a href="https://developers.facebook.com/docs/reference/dialogs/">dialog reference</a> for a
	/// list of supported dialogs.</param>
	/// <param name="redirectUrl">After the dialog completes, the user is redirected to this URL which will signal completion of the dialog via the dialogFinishedWithUrlEvent. If no
	/// redirectUrl is given, your nonexistent site redirects the user to "http://your_site". You can still get a response from the dialog without specifying one if you
	/// encode the response in a special way. See the <a href="https://developers.facebook.com/docs/reference/dialogs/#return_result">Return Result documentation</a> for more information.</param>
	/// <param name="parameters">List of dialog specific parameters to pass along with the dialog specification.</param>
	public static void showDialog( string dialog, string redirectUrl, System.Collections.Generic.Dictionary<string,string> parameters )
	{
		if( parameters == null )
			parameters = new System.Collections.Generic.Dictionary<string, string>( 1 );

		parameters.Add( "access_token", Facebook.instance.accessToken );

		if( Application.platform != RuntimePlatform.OSXPlayer && Application.platform != RuntimePlatform.OSXEditor )
			return;

		_facebookShowDialog( dialog, redirectUrl, parameters.toJson() );
	}

}
#endif
