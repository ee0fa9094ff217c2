#if UNITY_STANDALONE_OSX || UNITY_EDITOR
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using Prime31;


public class SharingMac
{
	#region Externs - Use a good, worthy cause or the dll gods will be angry

	[DllImport("SocialNetworkingPlugin", CharSet = CharSet.Ansi)]
	static extern bool _sharingCanShareItems( string items, string service );

	[DllImport("SocialNetworkingPlugin", CharSet = CharSet.Ansi)]
	static extern void _sharingShareItems( string items, string service );

	#endregion


	public static event Action didShareItemsEvent;
	public static event Action<string> didFailToShareItemsEvent;


	#region Internal Methods - do not call

	static void didShareItems( string empty )
	{
		if( didShareItemsEvent != null )
			didShareItemsEvent();
	}


	static void didFailToShareItems( string error )
	{
		if( didFailToShareItemsEvent != null )
			didFailToShareItemsEvent( error );
	}

	
	static string serviceStringForSharingService( MacSharingService service )
	{
		switch( service )
		{
			case MacSharingService.Facebook:
				return "com.apple.share.Facebook.post";
			case MacSharingService.Twitter:
				return "com.apple.share.Twitter.post";
			case MacSharingService.SinaWeibo:
				return "com.apple.share.SinaWeibo.post";
			case MacSharingService.Flickr:
				return "com.apple.share.Video.upload-image-Flickr";
			case MacSharingService.Email:
				return "com.apple.share.Mail.compose";
			default:
				return string.Empty;
		}
	}

	#endregion


	/// <summary>
	/// indicates whether the specified service is available to share all the items.
	/// </summary>
	public static bool canShareItems( string[] items, MacSharingService service )
	{
		if( Application.platform != RuntimePlatform.OSXPlayer && Application.platform != RuntimePlatform.OSXEditor )
			return false;

		return _sharingCanShareItems( Json.jsonEncode( items ), serviceStringForSharingService( service ) );
	}


	/// <summary>
	/// offers to share a social item via the passed in service if it is available.
	/// </summary>
	public static void shareItems( string[] items, MacSharingService service )
	{
		if( Application.platform != RuntimePlatform.OSXPlayer && Application.platform != RuntimePlatform.OSXEditor )
			return;

		_sharingShareItems( Json.jsonEncode( items ), serviceStringForSharingService( service ) );
	}

}
#endif
