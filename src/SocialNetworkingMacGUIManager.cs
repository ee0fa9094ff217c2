using UnityEngine;
using Prime31;


public class SocialNetworkingMacGUIManager : MonoBehaviourGUI
{
#if UNITY_STANDALONE_OSX || UNITY_EDITOR
	void OnGUI()
	{
		beginColumn();

		if( GUILayout.Button( "Init Facebook" ) )
			FacebookMac.init( "FACEBOOK_APP_ID" );
		
		if( GUILayout.Button( "Login to Facebook (requires init)" ) )
		{
			string[] permissions = new string[] { "email", "publish_stream" };
			FacebookMac.facebookLogin( permissions );
		}

		if( GUILayout.Button( "Get Access Token (requires login)" ) )
		{
			Debug.Log( "access token: " + FacebookMac.getAccessToken() );
		}

		if( GUILayout.Button( "Get Friends Graph Request (requires login)" ) )
		{
			Facebook.instance.getFriends( ( error, obj ) =>
		    {
				if( error != null )
					Debug.LogError( error );
				else if( obj != null )
					Utils.logObject( obj );
			});
		}
		
		if( GUILayout.Button( "Show a Dialog (requires login)" ) )
		{
			var dict = new System.Collections.Generic.Dictionary<string,string>();
			dict.Add( "link", "http://sample-site.example" );
			dict.Add( "name", "link name goes here" );
			dict.Add( "picture", "http://sample-site.example/assets/images/logo.png" );
			dict.Add( "caption", "the caption for the image is here" );

			FacebookMac.showDialog( "stream.publish", "http://sample-site.example", dict );
		}

		if( GUILayout.Button( "Share on Facebook (no login required)" ) )
		{
			SharingMac.shareItems( new string[] { "Hey all. check out this link!", "http://sample-site.example/unity" }, MacSharingService.Facebook );
		}

		if( GUILayout.Button( "Share via Email" ) )
		{
			SharingMac.shareItems( new string[] { "Hey all. check out this link!", "http://sample-site.example/unity" }, MacSharingService.Email );
		}


		endColumn( true );

		if( GUILayout.Button( "Init Twitter" ) )
		{
			System.Action<bool> completionHandler = ( retrievedAccessToken ) =>
			{
				Debug.Log( "did retrieve Twitter access token: " + retrievedAccessToken );
			};
			
			// be sure to replace with your own key and secret!
			var isLoggedIn = Twitter.instance.init( "TWITTER_CONSUMER_KEY", "TWITTER_CONSUMER_SECRET", completionHandler );
			Debug.Log( "is logged into Twitter: " + isLoggedIn );
		}
		
		if( GUILayout.Button( "Login to Twitter (requires init)" ) )
		{
			TwitterMac.login();
		}
		
		if( GUILayout.Button( "Post using Twitter API (requires login)" ) )
		{
			var parameters = new System.Collections.Generic.Dictionary<string,string>();
			parameters.Add( "status", "i am the tweet text!" );
			Twitter.instance.performRequest( "1.1/statuses/update.json", "POST", parameters, ( error, obj ) =>
		    {
				if( error != null )
					Debug.LogError( error );
				else
					Utils.logObject( obj );
			});
		} 
		
		if( GUILayout.Button( "Get Home Timeline (requires login)" ) )
		{
			Twitter.instance.performRequest( "1.1/statuses/home_timeline.json", "GET", ( error, obj ) =>
		    {
				if( error != null )
					Debug.LogError( error );
				else
					Utils.logObject( obj );
 			});
		} 

		if( GUILayout.Button( "Upload Image to Twitter (requires login)" ) )
		{
			TwitterMac.postImage( "hi. i should have an image with me.", "/Users/sampleuser/Desktop/image.png" );
		}

		if( GUILayout.Button( "Share on Twitter (no login required)" ) )
		{
			SharingMac.shareItems( new string[] { "Hey all. check out this link!", "http://sample-site.example/unity" }, MacSharingService.Twitter );
		}

		if( GUILayout.Button( "Show Twitter Intent (no login required)" ) )
		{
			TwitterMac.showWebIntent( "I am the text for the tweet", "http://duckduckgo.com" );
		}

		endColumn();
	}
#endif

}
