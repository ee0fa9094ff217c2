using System;
using System.Collections.Generic;
#if UNITY_MINVERSION_5
#else
#endif

using UnityEngine;

public class FriendsBehaviour : NorvitiaPanel {
	
	public const float ITEM_HEIGHT = 60.0f;
	public const float LIST_OFFSET = 6.0f;
	
	public GameObject GoLogin;
	public GameObject GoFriends;
	public GameObject GoIgnoreClicks;
	public Transform TransformListParent;
	public tk2dUIScrollableArea ScrollableArea;
	public BoxCollider ColliderScrollableArea;
	public tk2dTextMesh LabelMessage;
	public Transform TransformSpriteWaiting;
	public bool RotatingWaiting = false;
	public int WaitingCounter = 0;
	public bool isLoggingIn = false;
	public tk2dUIScrollbar Scrollbar;
	public FriendItem ItemInviteFriend = null;
	
	public List<FriendItem> ListFriendItems = new List<FriendItem>();
	
	public static Color ITEM_UNSELECTED_1 = new Color(1, 1, 1, 0.1f);
	public static Color ITEM_UNSELECTED_2 = new Color(1, 1, 1, 0);
	public static Color ITEM_INVITEFRIEND = new Color(0.4156863f, 0.2235294f, 0.5568628f);
	
	public override Transform GetPanelTransform() {
		return SceneMain.Instance.TransformPanelRightFriends;
	}
	
	public override PANEL_TYPE GetPanelType() {
		return PANEL_TYPE.RIGHT;
	}
	
	public override void OnShow() {
		CreateScreen();
		if (FacebookBehaviour.Instance.friends != null && FacebookBehaviour.Instance.IsFacebookEnabledOnDevice() && !string.IsNullOrEmpty(FacebookBehaviour.Instance.DoGetAccessToken())) 
			FacebookBehaviour.Instance.Startup();
		else if (FacebookBehaviour.Instance.IsFacebookEnabledOnDevice() && !string.IsNullOrEmpty(FacebookBehaviour.Instance.DoGetAccessToken()) &&  NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsPhone) {
			FacebookBehaviour.Instance.Startup();	
		}
	}
	
	public void CreateScreen() {
		StopWaiting();
		if (FacebookBehaviour.Instance.IsFacebookEnabledOnDevice() && !string.IsNullOrEmpty(FacebookBehaviour.Instance.DoGetAccessToken())) {
			GoLogin.SetActive(false);
			GoFriends.SetActive(true);
			Setup();
		} else {
			GoLogin.SetActive(true);
			GoFriends.SetActive(false);
		}
	}
	
	public void Setup() {
		if (FacebookBehaviour.Instance.friends==null) return;
		if (ItemInviteFriend == null)	CreateItemInviteFriend();
		if (FacebookBehaviour.Instance.friends.Length>0) Array.Sort(FacebookBehaviour.Instance.friends, 
			delegate(FacebookFriend f1, FacebookFriend f2) {
				if (f2.stars==f1.stars) 
					return f1.name.CompareTo(f2.name);
				else
					return f2.stars.CompareTo (f1.stars);
        } );
		
		float nextY = 0;
		int lastPosition = 0;
		int lastStars = -1;
		List<FriendItem> listReusable = new List<FriendItem>(ListFriendItems);
		//new and update
		for (int i=0; i<FacebookBehaviour.Instance.friends.Length; i++) {
			FacebookFriend ff = FacebookBehaviour.Instance.friends[i];
			if (ff.friendItem!=null) {
				Transform newTransform = ff.friendItem.transform;
				newTransform.parent = TransformListParent;
				newTransform.name = "Friend-" + i.ToString().PadLeft(3, '0');
				newTransform.localPosition = new Vector3(0, nextY, 0);
				
				//set background
				ff.friendItem.SpriteBackground.color = (i%2==0) ? ITEM_UNSELECTED_1 : ITEM_UNSELECTED_2;
				ff.friendItem.SpriteBackground.gameObject.SetActive(i%2==0);
					
				if (ff.stars!=lastStars) lastPosition++;
				lastStars = ff.stars;
				
				ff.friendItem.LabelPosition.text = lastPosition.ToString() + ".";
				ff.friendItem.LabelPosition.maxChars = ff.friendItem.LabelPosition.text.Length;
				ff.friendItem.LabelPosition.Commit();
				
				ff.friendItem.LabelName.text = ff.name;
				if (ff.friendItem.LabelName.text.Length>50) ff.friendItem.LabelName.text = ff.friendItem.LabelName.text.Substring(0,50);
				ff.friendItem.LabelName.maxChars = ff.friendItem.LabelName.text.Length;
				ff.friendItem.LabelName.Commit();
				
				ff.friendItem.LabelStars.text = ff.stars.ToString();
				ff.friendItem.LabelStars.maxChars = ff.friendItem.LabelStars.text.Length;
				ff.friendItem.LabelStars.Commit();
				
				ff.friendItem.gameObject.SetActive(true);
				ff.friendItem.uiItem.UpdateParent();
				
				listReusable.Remove(ff.friendItem);
				nextY-=ITEM_HEIGHT;
			}
		}

		//delete unused items
		SpawnPool pool = PoolManager.Pools["PoolMain"];
		for (int i=0; i<listReusable.Count; i++) {
			FriendItem fi = listReusable[i];
			ListFriendItems.Remove(fi);
			pool.Despawn(fi.gameObject.transform);
		}
		listReusable.Clear();
		ShowItemInviteFriend(nextY);
		
		ScrollableArea.ContentLength = (ITEM_HEIGHT * (FacebookBehaviour.Instance.friends.Length + (ItemInviteFriend != null?1:0))) + 47.0f; //47 px below
		ScrollableArea.VisibleAreaLength = SceneMain.Instance.tk2dCameraGame.ScreenExtents.height - LIST_OFFSET;
		Scrollbar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 25.0f/ScrollableArea.ContentLength;
	}
	
	public void CreateItemInviteFriend() {
		SpawnPool pool = PoolManager.Pools["PoolMain"];
		Transform newTransform = pool.Spawn(FacebookBehaviour.Instance.PrefabFriendItem);
		newTransform.localPosition = SceneMain.POSITION_COMPLETELY_HIDDEN;
		newTransform.name = "InviteFriendItem";
		ItemInviteFriend = newTransform.GetComponent<FriendItem>();
		
		ItemInviteFriend.LabelName.text = Globals.TextManager.GetText("INVITE FRIEND", "");
		ItemInviteFriend.LabelName.maxChars = ItemInviteFriend.LabelName.text.Length;
		ItemInviteFriend.LabelName.Commit();
		
		ItemInviteFriend.LabelPosition.text = "";
		ItemInviteFriend.LabelPosition.Commit();
		
		ItemInviteFriend.LabelStars.text = "";
		ItemInviteFriend.LabelStars.Commit();
		
		ItemInviteFriend.SpriteStar.gameObject.SetActive(false);
		
		TextBehavior inviteText = ItemInviteFriend.LabelName.gameObject.AddComponent<TextBehavior>();
		inviteText.TextID = "INVITE FRIEND";
		
		ItemInviteFriend.gameObject.SetActive(false);
	}
	
	public void ShowItemInviteFriend(float y) {
		if (ItemInviteFriend == null) return;
		
		ItemInviteFriend.transform.parent = TransformListParent;
		ItemInviteFriend.transform.localPosition = new Vector3(0, y, 0);
		
		//set background
		ItemInviteFriend.SpriteBackground.color = ITEM_INVITEFRIEND;
		ItemInviteFriend.SpriteBackground.gameObject.SetActive(true);
		
		ItemInviteFriend.gameObject.SetActive(true);
	}
	
	public void ButtonInviteFriend(FriendItem item) {
		if (item==ItemInviteFriend && FacebookBehaviour.Instance.IsFacebookEnabledOnDevice()) {
			FacebookBehaviour.Instance.DoInviteFriends();
		}
	}

	public void ButtonLogin() {		
		if (isLoggingIn) return;
		isLoggingIn = true;
		FacebookBehaviour.Instance.Startup();
		if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsPhone) {
			GoIgnoreClicks.SetActive(true);	
		}
	}
	
	public void StartWaiting() {
		RotatingWaiting = true;
		TransformSpriteWaiting.gameObject.SetActive(true);
		WaitingCounter++;
	}
	
	public void StopWaiting() {
		WaitingCounter--;
		if (WaitingCounter<0) WaitingCounter = 0;
		if(WaitingCounter<=0) {
			TransformSpriteWaiting.gameObject.SetActive(false);
			RotatingWaiting = false;
			isLoggingIn = false;
			GoIgnoreClicks.SetActive(false);
		}
	}
	
	public void ConnectionError() {
		StopWaiting();
		LabelMessage.text = Globals.TextManager.GetText("facebook error", "") + Globals.TextManager.GetText("CHECK INTERNET","");
		LabelMessage.maxChars = LabelMessage.text.Length;
		LabelMessage.Commit();
		GoFriends.SetActive(false);
		GoLogin.SetActive(true);
	}
	
	void Update() {
		if (RotatingWaiting && TransformSpriteWaiting!=null) {
			TransformSpriteWaiting.Rotate(-Vector3.forward*360.0f*Time.deltaTime);
		}
	}
}
