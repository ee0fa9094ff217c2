/*
 * Twitter client that keeps OAuth credentials in an OAuthManager, stores the access token and
 * secret in PlayerPrefs, and signs REST calls to the API. init must run first because it creates
 * the _oauth that most members read. It reloads saved credentials and, when they are missing,
 * fetches a request token on a thread-pool thread. All background work hands its results to the
 * threading callback helper's queue, so handlers run on Unity's main thread; the helper is enabled
 * before work starts and disabled once its queue is empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using System.Threading;
using Prime31;


public class Twitter
{
	private static readonly string URL_BASE = "https://api.twitter.com/";
	private static readonly string URL_REQUEST_TOKEN = "https://api.twitter.com/oauth/request_token";
	private static readonly string URL_ACCESS_TOKEN = "https://api.twitter.com/oauth/access_token";
	private static readonly string URL_IMAGE_UPLOAD = "https://api.twitter.com/1.1/statuses/update_with_media.json";

	private static readonly string PREFS_KEY_TOKEN = "P31_TWITTER_ACCESS_TOKEN";
	private static readonly string PREFS_KEY_SECRET = "P31_TWITTER_SECRET";
	
	// OAuth credentials
	OAuthManager _oauth;
	
	// Credentials obtained by authenticating
	public bool acquiredRequestToken { get; set; }

	/// <summary>
	/// accessToken and requestToken read and write the same "token" slot, so setting either one
	/// changes the other.
	/// </summary>
	public string accessToken
	{
		get { return _oauth["token"]; }
		set { _oauth["token"] = value; }
	}
	
	public string requestToken
	{
		get { return _oauth["token"]; }
		set { _oauth["token"] = value; }
	}
	
	
	#region Singleton
	
	static Twitter _instance;
	/// <summary>
	/// Built lazily on first access, which also creates the threading callback helper that the
	/// background callbacks rely on.
	/// </summary>
	public static Twitter instance
	{
		get
		{
			if( _instance == null )
			{
				_instance = new Twitter();
				AbstractManager.createThreadingCallbackHelper();
			}
			
			return _instance;
		}
	}
	
	#endregion


	public bool init( string consumerKey, string consumerSecret, Action<bool> completionHandler )
	{
		_oauth = new OAuthManager();
		_oauth["consumer_key"] = consumerKey;
		_oauth["consumer_secret"] = consumerSecret;
		_oauth["token_secret"] = PlayerPrefs.GetString( PREFS_KEY_SECRET, string.Empty );
		accessToken = PlayerPrefs.GetString( PREFS_KEY_TOKEN, string.Empty );

		// True only when a saved token and a saved secret are both non-empty; in that case the
		// request-token fetch is skipped.
		var hasAccessToken = isLoggedIn();
		if( !hasAccessToken )
		{
			// start by getting the request token
			AbstractManager.getThreadingCallbackHelper().enabled = true;
			ThreadPool.QueueUserWorkItem( ( obj ) =>
			                             {
				// Any exception is discarded, so a failure shows up only through the token check
				// in the queued action below.
				try
				{
					_oauth.acquireRequestToken( URL_REQUEST_TOKEN, "POST" );
				}
				catch( Exception )
				{}

				AbstractManager.getThreadingCallbackHelper().addActionToQueue( () =>
          	    			{
								// did we get a token?
								if( accessToken != string.Empty )
								{
									acquiredRequestToken = true;
									if( completionHandler != null )
										completionHandler( true );
								}
								else
								{
									if( completionHandler != null )
										completionHandler( false );									
								}
			    			}
        		);				
			} );
		}
		
		return hasAccessToken;
	}
	

	public void acquireAccessToken( string verifier, Action<string> loginSuccededHandler, Action<string> loginFailedHandler )
	{
		AbstractManager.getThreadingCallbackHelper().enabled = true;
		ThreadPool.QueueUserWorkItem( ( obj ) =>
		{
			try
			{
				var response = _oauth.acquireAccessToken( URL_ACCESS_TOKEN, "POST", verifier );
				// The token and secret now in _oauth are saved to PlayerPrefs, so the next init
				// finds them and returns true.
				AbstractManager.getThreadingCallbackHelper().addActionToQueue( () =>
				{
					// success
					var responseParams = response.responseText.parseQueryString();
			
					PlayerPrefs.SetString( PREFS_KEY_TOKEN, _oauth["token"] );
					PlayerPrefs.SetString( PREFS_KEY_SECRET, _oauth["token_secret"] );
			
					if( loginSuccededHandler != null )
						loginSuccededHandler( responseParams["screen_name"] );

					AbstractManager.getThreadingCallbackHelper().disableIfEmpty();
				});
			}
			catch( Exception e )
			{
				// fail, on the main thread as well
				AbstractManager.getThreadingCallbackHelper().addActionToQueue( () =>
				{
					if( loginFailedHandler != null )
						loginFailedHandler( e.Message );

					AbstractManager.getThreadingCallbackHelper().disableIfEmpty();
				});
			}
		} );
	}
	

#region REST API Wrapper
	
	public bool isLoggedIn()
	{
		// Both the token and the token secret must be non-empty; a request token alone sets only
		// the token.
		return _oauth != null && _oauth["token_secret"] != string.Empty && _oauth["token"] != string.Empty;
	}
	
	
	public void logout()
	{
		PlayerPrefs.SetString( PREFS_KEY_TOKEN, string.Empty );
		PlayerPrefs.SetString( PREFS_KEY_SECRET, string.Empty );

		if( _oauth != null )
			_oauth["token"] = _oauth["token_secret"] = string.Empty;
	}


	public string generateOAuthHeaderForImageUpload()
	{
		if( _oauth != null )
			return _oauth.generateAuthzHeader( URL_IMAGE_UPLOAD, "POST" );
		return string.Empty;
	}
	
	
	public void performRequest( string path, string method, Action<string, object> completionHandler )
	{
		performRequest( path, method, null, completionHandler );
	}
	

	public void performRequest( string path, string method, Dictionary<string,string> parameters, Action<string, object> completionHandler )
	{
		if( !isLoggedIn() )
		{
			if( completionHandler != null )
				completionHandler( "No user is logged in. Cannot perform request.", null );
			return;
		}
		
		// Upper-casing lets "get" or "post" pass the check and match the method string used for
		// the signature.
		method = method.ToUpper();
		if( method != "POST" && method != "GET" )
		{
			if( completionHandler != null )
				completionHandler( "Invalid method. Only GET or POST is allowed.", null );
			return;			
		}
		
		// A leading slash is dropped so it is not doubled after URL_BASE, which already ends in
		// "/".
		if( path.StartsWith( "/" ) )
			path = path.Substring( 1 );
			
		var url = new StringBuilder( URL_BASE ).Append( path );
		
		// Parameters go into the query string even for POST, and the signature covers the full
		// URL. For example, path "1.1/statuses/update.json" with status=hi gives
		// "...update.json?status=hi", and a second pair is joined with "&".
		if( parameters != null && parameters.Count > 0 )
		{
			var hasQuery = path.Contains( "?" );
			foreach( var kv in parameters )
			{
				if( hasQuery == true )
					url.Append( "&" );
				else
					url.Append( "?" );

				url.AppendFormat( "{0}={1}", OAuthManager.urlEncode( kv.Key ), OAuthManager.urlEncode( kv.Value ) );
				hasQuery = true;
			}
		}

		var fullUrl = url.ToString();
		var oauthHeader = _oauth.generateAuthzHeader( fullUrl, method );
		
		// kick it off in a thread and wait for the completion handler
		var request = (HttpWebRequest)HttpWebRequest.Create( fullUrl );
		request.Method = method;
        request.PreAuthenticate = true;
		
		request.Headers.Add( "Authorization", oauthHeader );

		AbstractManager.getThreadingCallbackHelper().enabled = true;
		ThreadPool.QueueUserWorkItem( ( obj ) =>
  	    {
			string error = null;
			string result = null;

			try
			{
				// HttpWebRequest throws WebException on most error statuses, so errors usually
				// reach error through the catch block.
				using( var response = (HttpWebResponse)request.GetResponse() )
				{
					if( response.StatusCode == HttpStatusCode.OK )
					{
						using( var stream = new StreamReader( response.GetResponseStream() ) )
						{
							result = stream.ReadToEnd();
						}
					}
					else
					{
						error = response.StatusDescription;
					}
				}
			}
			catch( Exception e )
			{
				error = e.Message;
			}
			finally
			{
				// The finally block runs on both paths. JSON is decoded on the main thread only
				// when a body was read, so the handler gets a null json on failure.
				if( completionHandler != null )
				{
    	    			AbstractManager.getThreadingCallbackHelper().addActionToQueue( () =>
          	    			{
								object json = null;
								if( result != null )
									json = Json.jsonDecode( result );
                				completionHandler( error, json );
			    			}
			        	);
				}
				// When a handler was queued, the queue is non-empty and the helper stays enabled
				// until Update runs it.
				AbstractManager.getThreadingCallbackHelper().disableIfEmpty();
			}
		} );
	}
#endregion

}
