/*
 * Drives the social login flow and turns its results into a friend list with scores. Startup can
 * check the game server first, then Connect logs in through the virtual Do* hooks that platform
 * subclasses override. A successful login fires two FQL queries whose handlers may finish in
 * either order, and whichever lands second merges the current player into the friend array. The
 * current-player handler registers with the game server when no server id is stored. Once
 * registered, GetIds pulls friends' server ids and stars, and pooled FriendItem objects are
 * spawned for display. The loaded and merged flags and the per-request retry counters are shared
 * state across these callbacks.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Norvitia;

public abstract class FacebookBehaviour : MonoBehaviour
{
	/// <summary>
	/// Tags which request failed when EventFacebookError is called; only LOGIN alerts the friends
	/// screen and makes the next Startup check the server first.
	/// </summary>
	public enum FACEBOOK_ERROR_TYPE
	{
		LOGIN = 0,
		GETCURRENTPLAYER = 1,
		GETFRIENDS = 2,
		REAUTHORIZEWRITEPERMISSIONS = 3
	}
	
	private const Int32 Size = 256;
	private const Int32 MAX_RETRY_COUNT = 1;	// How many times to retry in case of connection failure
	
	
	public Transform PrefabFriendItem;
	
	public FacebookFriend currentPlayer;
	/// <summary>
	/// After merging, this holds the parsed friends plus the current player, placed in the spare
	/// slot the parser reserves; entries can still be null.
	/// </summary>
	public FacebookFriend[] friends;
	
	/// <summary>
	/// Each FQL handler sets its flag when its callback arrives, success or not, so the other
	/// handler knows whether it finished second.
	/// </summary>
	private Boolean currentPlayerLoaded;
	private Boolean friendsLoaded;
	/// <summary>
	/// Limits MergePlayerAndFriendsList to one run per login; EventLoginSuccessfull clears it.
	/// </summary>
	private Boolean hasMergedLists;
	
	/// <summary>
	/// False at first, so the first Startup skips the server check; a LOGIN error sets it and a
	/// login success clears it.
	/// </summary>
	private Boolean checkInternetConnection;
	
	/// <summary>
	/// This is only ever set to true, so JointPlayerFriendsErrorChecking relogs at most once for
	/// the object's lifetime.
	/// </summary>
	private Boolean retriedLogin;
	
	/// <summary>
	/// Set by Startup; the Mac subclass reads and clears it so that only one plugin login event
	/// gets through per Startup.
	/// </summary>
	public Boolean userRequestedLogin;
	
	/// <summary>
	/// Per-request retry counters, compared against MAX_RETRY_COUNT and reset to 0 on success or
	/// when giving up.
	/// </summary>
	private Int32 retryCountRegisterNewUser;
	private Int32 retryCountUploadScore;
	private Int32 retryCountGetIds;
	
	
	private static FacebookBehaviour s_Instance = null;
	/// <summary>
	/// Finds the single FacebookBehaviour in the loaded scenes on first use and caches it. It
	/// returns null when there is none, and logs that only in the editor. DontDestroyOnLoad in
	/// Awake keeps the cached object alive across scene changes.
	/// </summary>
	public static FacebookBehaviour Instance
	{
	    get
	    {
	        if (FacebookBehaviour.s_Instance == null)
	        {
	            FacebookBehaviour.s_Instance = FindObjectOfType (typeof(FacebookBehaviour)) as FacebookBehaviour ;
	            if (FacebookBehaviour.s_Instance == null && Application.isEditor)
	            {             
	                Globals.Log("Could not locate a FacebookBehaviour object. You have to have exactly one FacebookBehaviour in the scene.");
	            }
	        }
	        
	        return FacebookBehaviour.s_Instance;
	    }
	}
	
    public void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }
	
	/// <summary>
	/// Entry point for a login the user started; the flag is set first so the platform's login
	/// callback forwards the result. Both outcomes of the server check end in Connect or
	/// EventFacebookError.
	/// </summary>
	public void Startup()
	{
		this.userRequestedLogin = true;
		
		if (this.checkInternetConnection) 
		{
			DragonConnection.CheckServerConnection (
				this.EventInternetAvailable,
				this.EventInternetUnavailable
			);	
		} else {
			this.EventInternetAvailable ();
		}
	}
	
	public void Connect()
	{
		// With the base hook, which always returns false, this always goes through Login.
		if (!this.DoIsSessionValid())
		{
			this.Login();
		} else {
			this.EventLoginSuccessfull();
		}
	}
	
	public void Login()
	{		
		if (this.DoIsSessionValid()) 
		{
			return;
		}
		
		this.DoInit ();
		
		
		// The second check lets a session that is valid after DoInit skip DoLogin. Login never
		// calls EventLoginSuccessfull itself; the platform's login callback has to.
		if (this.DoIsSessionValid()) 
		{
			return;
		}

		this.DoLogin();
	}
	
	
	
	public void Logout()
	{
		this.DoLogout();
	}
	
	public Boolean IsFacebookEnabledOnDevice()
	{
		// A stored server id above -1 means the player has been registered with the game server;
		// -1 is the value that makes the player handler call RegisterNewUser.
		return ((Globals.TheOptions.CurrentPlayerDID > -1));
	}
	
	public void ClearFacebookOnDevice()
	{
		Globals.TheOptions.CurrentPlayerDID = -1;
	}
	
	public void EventInternetAvailable()
	{
		this.Connect();
	}
	
	public void EventInternetUnavailable(Boolean failedOnImmediateCheck)
	{
		// The flag only ends up in the logged message.
		this.EventFacebookError(
			FACEBOOK_ERROR_TYPE.LOGIN, 
			"Manual error. No internet: " + failedOnImmediateCheck
		);
	}
	
	/// <summary>
	/// Marks the social goal and resets the three per-login flags so the two queries below can
	/// race, then issues both FQL requests. Their handlers run in whatever order the platform
	/// answers.
	/// </summary>
	public void EventLoginSuccessfull()
	{
		Globals.Log("EventLoginSuccessfull");
		
		Globals.TheGoalManager.GoalFacebook.ObtainedGoal ();
		Globals.TheGoalManager.CheckCompletedAllGoals ();
		
		this.checkInternetConnection = false;
		
		this.currentPlayerLoaded = false;
		this.friendsLoaded = false;
		this.hasMergedLists = false;
		
		if (SceneMain.Instance.TheFriendsBehaviour.IsActive) 
		{
			SceneMain.Instance.TheFriendsBehaviour.StartWaiting();
		}
		
		// Both queries select the same four columns so that ParseFacebookUserInfo can read either
		// result; the second keeps only friends who also use the app.
		String query = "SELECT uid, first_name, middle_name, pic_square FROM user ";
		this.DoFqlRequest(
			query + "WHERE uid = me()",
			this.EventFacebookCurrentPlayerFetched
		);
		this.DoFqlRequest(
			query + "WHERE uid IN (SELECT uid2 FROM friend WHERE uid1 = me()) AND is_app_user = 1",
			this.EventFacebookFriendListFetched
		);
		
	}
	
	public void EventFacebookReauthorizeWritePermissionsSuccessfull()
	{
	}
	
	/// <summary>
	/// Logs every error type, but only LOGIN errors notify an active friends screen and force the
	/// next Startup to check the server first.
	/// </summary>
	public void EventFacebookError(FACEBOOK_ERROR_TYPE errorType, String message)
	{
		String errorTypeMessage = String.Empty;
		
		switch (errorType)
		{
			case FACEBOOK_ERROR_TYPE.LOGIN:
			
				errorTypeMessage = "Login error. ";
			
				break;
		
			case FACEBOOK_ERROR_TYPE.GETFRIENDS:
			
				errorTypeMessage = "GetFriends error. ";
				
				break;
				
			case FACEBOOK_ERROR_TYPE.GETCURRENTPLAYER:
			
				errorTypeMessage = "GetCurrentPlayer error. ";
			
				break;

			case FACEBOOK_ERROR_TYPE.REAUTHORIZEWRITEPERMISSIONS:
			
				errorTypeMessage = "ReauthorizeWritePermissions error.";
			
				break;
		}

		Globals.Log("EventFacebookError: " + errorTypeMessage + message);
		
		if (errorType == FACEBOOK_ERROR_TYPE.LOGIN)
		{
			if (SceneMain.Instance.TheFriendsBehaviour.IsActive) 
			{
				SceneMain.Instance.TheFriendsBehaviour.ConnectionError();
			}
			
			this.checkInternetConnection = true;
		}
		
	}
	
	
	/// <summary>
	/// Replaces currentPlayer with the freshly parsed user but keeps the FriendItem already built
	/// for the old object. It then tops up stars from local storage and either registers with the
	/// game server or copies the stored server id onto the player.
	/// </summary>
	public void EventFacebookCurrentPlayerFetched(String error, object result)
	{
		Globals.Log("EventFacebookCurrentPlayerFetched");
		// This is set before any early return, so the friends handler can see that this callback
		// arrived even when it failed.
		this.currentPlayerLoaded = true;
		
		if (result == null)
		{
			this.EventFacebookError(FACEBOOK_ERROR_TYPE.GETCURRENTPLAYER, error);
			if (this.friendsLoaded)
			{
				// Only the second of the two handlers to arrive runs the joint check, so a double
				// failure triggers one relogin, not two.
				this.JointPlayerFriendsErrorChecking(error);
			}
			
			return;
		}
		
		FacebookFriend[] parsedCurrentPlayerList = this.ParseFacebookUserInfo(result, true);
		
		// A null array, an empty array and a null first entry all count as failure; a two-user
		// reply never gets here, because the parser returns null for it.
		if (parsedCurrentPlayerList != null && parsedCurrentPlayerList.Length > 0 && parsedCurrentPlayerList[0] != null)
		{
			FriendItem loadedFriendItem = null;
			if (currentPlayer != null && currentPlayer.friendItem != null)
			{
				loadedFriendItem = currentPlayer.friendItem;
			}
			
			currentPlayer = null;
			currentPlayer = parsedCurrentPlayerList[0];
			parsedCurrentPlayerList[0] = null;
			parsedCurrentPlayerList = null;
			
			if (loadedFriendItem != null)
			{
				currentPlayer.friendItem = loadedFriendItem;
			}
		} else {
			this.EventFacebookError(FACEBOOK_ERROR_TYPE.GETCURRENTPLAYER, error);
			if (this.friendsLoaded)
			{
				this.JointPlayerFriendsErrorChecking(error);
			}
			
			return;
		}
		
		this.LoadStoredScoresForCurrentPlayer();
		
		// -1 means there is no server id yet, so registration runs; its callback stores the new id
		// and then calls GetIds.
		if (Globals.TheOptions.CurrentPlayerDID == -1)
		{
			this.RegisterNewUser();
		} else {
			currentPlayer.did = Globals.TheOptions.CurrentPlayerDID;
		}
		
		// The merge runs only once per login, from whichever of the two handlers finishes second;
		// friends that failed to load take the joint retry instead.
		if (this.hasMergedLists == false && this.friendsLoaded)
		{
			if (this.friends == null)
			{
				this.JointPlayerFriendsErrorChecking(error);
			}
			else
			{
				this.MergePlayerAndFriendsList();
			}
		}
	}
	
	
	
	
	private void EventFacebookCurrentPlayerFetched_PC_TEST(String error, object result)
	{
	}
	
	
	/// <summary>
	/// Stores the friend list. On a re-fetch it carries stars, FriendItem and server id over from
	/// old entries with the same uid, so a rebuilt list keeps its loaded scores and spawned items.
	/// </summary>
	private void EventFacebookFriendListFetched(String error, object result)
	{
		Globals.Log("EventFacebookFriendListFetched");
		this.friendsLoaded = true;
		
		if (result == null)
		{
			this.EventFacebookError(FACEBOOK_ERROR_TYPE.GETFRIENDS, error);
			if (this.currentPlayerLoaded)
			{
				this.JointPlayerFriendsErrorChecking(error);
			}
			
			return;
		}
		
		if (this.friends == null || this.friends.Length == 0)
		{
			this.friends = this.ParseFacebookUserInfo(result, false);
			
			if (this.friends == null)
			{
				this.EventFacebookError(FACEBOOK_ERROR_TYPE.GETFRIENDS, error);
				if (this.currentPlayerLoaded)
				{
					this.JointPlayerFriendsErrorChecking(error);
				}
				
				return;
			}
		} else {
			FacebookFriend[] friendsLoadedNow = this.ParseFacebookUserInfo(result, false);
			
			if (friendsLoadedNow == null)
			{
				this.EventFacebookError(FACEBOOK_ERROR_TYPE.GETFRIENDS, error);
				if (this.currentPlayerLoaded)
				{
					this.JointPlayerFriendsErrorChecking(error);
				}
				
				return;
			}
			
			FacebookFriend[] oldList = this.friends;
			
			this.friends = friendsLoadedNow;
			
			// Each new entry is compared with each old one. Example: old A with stars 5 and did 7,
			// new A with did -1, gives new A stars 5, the old item and did 7; a did the new entry
			// already has is kept.
			foreach (FacebookFriend oldItem in oldList)
			{
				foreach(FacebookFriend newItem in this.friends)
				{
					
					if(oldItem != null && newItem != null && oldItem.uid == newItem.uid)
					{
						newItem.stars = oldItem.stars;
						newItem.friendItem = oldItem.friendItem;
						if(newItem.did == -1 ) 
						{
							newItem.did = oldItem.did;
						}
					}
				}
			}
			
			oldList = null;
			friendsLoadedNow = null;
		}
		
		
		// Merges here only when the current-player callback has already arrived; otherwise that
		// handler does the merge.
		if (this.hasMergedLists == false && this.currentPlayerLoaded)
		{
			this.MergePlayerAndFriendsList();
		}
	}
	
	/// <summary>
	/// Runs once both FQL handlers have arrived and at least one of them failed. The first time, it
	/// logs out and reconnects. After that, it passes the error to the crash logger if there is one
	/// and shows a connection error on an active friends screen.
	/// </summary>
	public void JointPlayerFriendsErrorChecking(String error)
	{
		if (this.retriedLogin == false)
		{
			UnityEngine.Debug.Log ("Failed retrieving player/friends. Re-trying login once.");

			this.retriedLogin = true;
			this.Logout ();
			this.Connect ();
		} else {
			if (NorvitiaExceptionHandler.Instance != null)
			{
				NorvitiaExceptionHandler.Instance.CrashLog(error, "Manual Error Handling at: JointPlayerFriendsErrorChecking"); 
			}
			
			if (SceneMain.Instance.TheFriendsBehaviour.IsActive) 
			{
				SceneMain.Instance.TheFriendsBehaviour.ConnectionError();
			}
		}
	}
	
	
	/// <summary>
	/// Expects a dictionary whose values are lists of row dictionaries; any other shape aborts with
	/// null. An empty dictionary also returns null, because the array is only created per entry.
	/// Each entry allocates a fresh array, so when there are several entries only the last one's
	/// rows are returned.
	/// </summary>
	private FacebookFriend[] ParseFacebookUserInfo(object result, Boolean isGettingCurrentPlayer)
	{
		if (!(result is IDictionary<string, object>))
		{
			UnityEngine.Debug.Log("ParseFacebookUserInfo: Received unknown data type: " + result.GetType ());
			
			return null;
		}
		
		FacebookFriend[] returnFriends = null;
		
		foreach (KeyValuePair<string, object> resultEntry in result as IDictionary<string, object>)
		{
			if (!(resultEntry.Value is IList<object>))
			{
				UnityEngine.Debug.Log("ParseFacebookUserInfo: Received unknown data type (II): " + resultEntry.Value.GetType ());
				
				return null;
			}
			
			IList<object> dictArray = resultEntry.Value as IList<object>;
			
			if (isGettingCurrentPlayer) 
			{
				// For the current player, more than one row is rejected; zero rows give an empty
				// array, which the caller also treats as failure.
				if (dictArray.Count > 1) 
				{
					return null;
				}
				
				returnFriends = new FacebookFriend[dictArray.Count];
			} else {
				// We will make an extra list item, if we are NOT about to update self.
				returnFriends = new FacebookFriend[dictArray.Count + 1];
			}
			
			int i = 0;
			
			foreach (object row in dictArray)
			{
				if (!(row is IDictionary<string, object>))
				{
					UnityEngine.Debug.Log("ParseFacebookUserInfo: Received unknown data type (III): " + row.GetType ());
					
					return null;
				}
				
				IDictionary<string, object> dictChild = row as IDictionary<string, object>;
				
				if (i < returnFriends.Length) 
				{
					returnFriends[i] = new FacebookFriend();
					
					String storedFirstName = String.Empty;
					String storedMiddleName = String.Empty;
					
					foreach(KeyValuePair<string, object> field in dictChild)
					{
						// Only string and numeric values are read. Other values, including null,
						// are logged and skipped without dropping the row.
						if (field.Value is String || field.Value is Double || field.Value is int || field.Value is float || field.Value is long)
						{
							
							switch(field.Key)
							{
								case "first_name":
									storedFirstName = field.Value.ToString();
									
									break;
									
								case "middle_name":
									storedMiddleName = field.Value.ToString();
									
									break;
									
								case "uid":
									returnFriends[i].uid = field.Value.ToString();
									
									break;
									
								case "pic_square" :
									returnFriends[i].pic_square = field.Value.ToString();
									
									break;
									
								default:
									UnityEngine.Debug.Log("ParseFacebookUserInfo: Unknown field key: " + field.Key);
									break;
							}
							
						} else {
							UnityEngine.Debug.Log("ParseFacebookUserInfo: Received unknown data field type (IV): " + (field.Value == null ? "null" : field.Value.GetType ().ToString()) + ". Operation is not aborted.");
						}
					}
					
					// The display name is the first name, plus a space and the middle name when
					// there is one: Ana and Lu give Ana Lu.
					returnFriends[i].name = storedFirstName;
					if (storedMiddleName.Length >= 1)
					{
						returnFriends[i].name += (" " + storedMiddleName);
					}
					
					i++;
				}				
			}
		}
		
		return returnFriends;
	}
	
	
	/// <summary>
	/// Puts currentPlayer into the first slot that is either empty or holds the player's uid, at
	/// most once. Example: [A, B, null] becomes [A, B, me]; if a uid match comes first, that
	/// entry's FriendItem moves to the player. With no current player, empty slots stay null.
	/// Afterwards it fetches server ids when the player is registered, then refreshes the list.
	/// </summary>
	private void MergePlayerAndFriendsList()
	{
		this.hasMergedLists = true;
		
		Boolean replacedOnce = false;
		
		for (int i = 0; i < this.friends.Length; i++)
		{
			if (replacedOnce == false)
			{
				if (this.friends[i] == null)
				{
					if (this.currentPlayer != null)
					{
						this.friends[i] = this.currentPlayer;
						
						replacedOnce = true;
					}
				} else if (this.currentPlayer != null && this.friends[i].uid == this.currentPlayer.uid) {
					
					if (this.friends[i].friendItem != null)
					{
						this.currentPlayer.friendItem = this.friends[i].friendItem;
					}
					
					
					this.friends[i] = this.currentPlayer;
					
					replacedOnce = true;
				}
			}
			
		}
		
		if (Globals.TheOptions.CurrentPlayerDID > -1)
		{
			this.GetIds();
		}
		
		this.UpdateList();
	}
	
	/// <summary>
	/// Spawns list items only once the player has a server id, then rebuilds the friends screen if
	/// it is showing. It is called after merging, after registration and after each GetIds reply.
	/// </summary>
	public void UpdateList()
	{
		if (Globals.TheOptions.CurrentPlayerDID > -1)
		{
			this.CreateFriendListGameObject();
		}
		
		if (SceneMain.Instance.TheFriendsBehaviour.IsActive) 
		{
			SceneMain.Instance.TheFriendsBehaviour.CreateScreen();
		}
	}
	
	/// <summary>
	/// Raises the player's stars to the locally stored count; a higher value already on the player
	/// is kept.
	/// </summary>
	private void LoadStoredScoresForCurrentPlayer()
	{
		if (this.currentPlayer != null && Globals.TheOptions != null && this.currentPlayer.stars < Globals.TheOptions.StarsCount)
		{
			this.currentPlayer.stars = Globals.TheOptions.StarsCount;
		}
	}
	
	
	/// <summary>
	/// For each friend without a FriendItem, spawns a pooled one, parks it off-screen, starts
	/// loading the picture and adds it to the friends screen's list. The friendItem check stops
	/// repeated UpdateList calls from spawning duplicates.
	/// </summary>
	private void CreateFriendListGameObject()
	{
		if (friends != null)
		{
			SpawnPool pool = PoolManager.Pools["PoolMain"];
		
			foreach (FacebookFriend curFriend in friends)
			{
				if (curFriend != null && curFriend.friendItem == null)
				{
					
					Transform instancedGameObject = pool.Spawn(this.PrefabFriendItem);
					instancedGameObject.localPosition = SceneMain.POSITION_COMPLETELY_HIDDEN;
					
					FriendItem friendItem = instancedGameObject.GetComponent<FriendItem>();
					
					friendItem.DownloadTexture.url = curFriend.pic_square;
					friendItem.DownloadTexture.DownloadTexture();
					
					curFriend.friendItem = friendItem;
					
					SceneMain.Instance.TheFriendsBehaviour.ListFriendItems.Add(friendItem);
					
				}
				
			}
		}
	}
	
	/// <summary>
	/// Needs currentPlayer to be set, because its uid is sent. Retries from the callback pass
	/// delayed as true.
	/// </summary>
	public void RegisterNewUser(Boolean delayed = false)
	{
		DragonConnection con = new DragonConnection(this.DragonEventRegisterNewUser);
		con.RequestRegisterNewUser(this.currentPlayer.uid, delayed);
		
		if (SceneMain.Instance.TheFriendsBehaviour.IsActive) 
		{
			SceneMain.Instance.TheFriendsBehaviour.StartWaiting();
		}
		
	}
	
	public void UploadScore(Boolean delayed = false)
	{
		DragonConnection con = new DragonConnection(this.DragonEventUploadScore);
		con.RequestUploadScore(delayed);
	}
	
	/// <summary>
	/// Sends each friend's uid together with its current server id, so the reply can be matched
	/// back by either.
	/// </summary>
	public void GetIds(Boolean delayed = false)
	{
		Norvitia.DragonCommon.Up_GetIds[] localFriendIds = 
			this.GetLocalFriendIDs();
		
		
		DragonConnection con = new DragonConnection(this.DragonEventGetIds);
		
		con.RequestGetIds(localFriendIds, delayed);
	}
	
	/// <summary>
	/// Packs non-null friends to the front of an array that keeps friends.Length slots, so [A,
	/// null, B] gives [A, B, null].
	/// </summary>
	private Norvitia.DragonCommon.Up_GetIds[] GetLocalFriendIDs()
	{
		Norvitia.DragonCommon.Up_GetIds[] returnIDs =
			new Norvitia.DragonCommon.Up_GetIds[this.friends.Length];
		
	
		int cFriendID = 0;
		for (int a = 0; a < this.friends.Length; a++)
		{
			if (this.friends[a] != null)
			{
				returnIDs[cFriendID] = new Norvitia.DragonCommon.Up_GetIds();
				
				returnIDs[cFriendID].id = this.friends[a].did;
				returnIDs[cFriendID].uid = this.friends[a].uid;

				cFriendID++;
			}
			
		}
		
		return returnIDs;
	}
	
	
	/// <summary>
	/// Reads the reply as a count followed by that many records, and looks only at the first. Code
	/// 10 stores the player's server ids, adopts a higher server score, then fetches ids and
	/// refreshes the list. Code 1 and HTTP errors are retried. Anything else is logged, including
	/// an empty reply, which throws on the first record.
	/// </summary>
	public void DragonEventRegisterNewUser(String response, Boolean isHttpError)
	{
		Boolean retryOnFail = false;
		int code = -1;
		
		try 
		{
			if (isHttpError) 
			{
				retryOnFail = true;
				
				throw new Exception ("HTTP error: " + response);
			}
			
			Norvitia.DragonCommon.Down_RegisterNewUser[] respBody = null;
			
			int elementCount = Norvitia.kSerializable.DeserializeCount(response);
			
			respBody = new Norvitia.DragonCommon.Down_RegisterNewUser[elementCount];
			for (int i = 0; i < elementCount; i++)
			{
				respBody[i] = new Norvitia.DragonCommon.Down_RegisterNewUser();
			}
			
			Norvitia.kSerializable.DeserializeFillData(respBody);
			
			code = respBody[0].code;

			if (code == 10)
			{
				Globals.TheOptions.CurrentPlayerDID = respBody[0].did;
				Globals.TheOptions.CurrentPlayerDID2 = respBody[0].did2;
				
				if (respBody[0].score > Globals.TheOptions.StarsCount)
				{
					Globals.TheOptions.StarsCount = respBody[0].score;
					this.LoadStoredScoresForCurrentPlayer();
				}
				
			} else if (code == 1)
			{
				retryOnFail = true;
				
				throw new Exception("Retry, code = 1");
			} else 
			{
				throw new Exception ("Login error: " + response);
			}

			this.retryCountRegisterNewUser = 0;
			
			this.GetIds();
			this.UpdateList();	
		} catch (Exception e) {

			// With MAX_RETRY_COUNT at 1, the first retryable failure sees 0 < 1, retries and sets
			// the count to 1. A second failure sees 1 < 1 as false, logs, and resets the count to
			// 0 for the next request.
			if (retryOnFail && this.retryCountRegisterNewUser < FacebookBehaviour.MAX_RETRY_COUNT)
			{
				UnityEngine.Debug.Log ("Retrying DragonEventRegisterNewUsere");
				this.retryCountRegisterNewUser++;

				this.RegisterNewUser(true);
			} else {			
				UnityEngine.Debug.Log ("DragonEventRegisterNewUsere error: " + e.Message);
				this.retryCountRegisterNewUser = 0;
			}
			
		}
		
	}
	
	/// <summary>
	/// Uses the same retry scheme as registration, but codes 10 and 1 both count as success and
	/// nothing is stored from the reply.
	/// </summary>
	public void DragonEventUploadScore(String response, Boolean isHttpError)
	{
		Boolean retryOnFail = false;
		int code = -1;
		
		try 
		{
			if (isHttpError) 
			{
				retryOnFail = true;
				
				throw new Exception ("HTTP error: " + response);
			}
			
			Norvitia.DragonCommon.Down_UploadScore[] respBody = null;
			
					
			int elementCount = Norvitia.kSerializable.DeserializeCount(response);
						
			respBody = new Norvitia.DragonCommon.Down_UploadScore[elementCount];
			for (int i = 0; i < elementCount; i++)
			{
				respBody[i] = new Norvitia.DragonCommon.Down_UploadScore();
			}
			
			Norvitia.kSerializable.DeserializeFillData(respBody);
			
			code = respBody[0].code;
						
			if (code == 10)
			{
				
			} else if (code == 1)
			{
				
			} else 
			{
				throw new Exception ("Login error: " + response);
			}
			
			this.retryCountUploadScore = 0;
		} catch (Exception e) {
			
			if (retryOnFail && this.retryCountUploadScore < FacebookBehaviour.MAX_RETRY_COUNT)
			{
				UnityEngine.Debug.Log ("Retrying DragonEventUploadScore");
				this.retryCountUploadScore++;

				this.UploadScore(true);
			} else {			
				UnityEngine.Debug.Log ("DragonEventUploadScore error: " + e.Message);
				this.retryCountUploadScore = 0;
			}
		}
	}
	
	
	/// <summary>
	/// Applies the server's id and score records to matching friends, then refreshes the list; HTTP
	/// errors are retried once, like the other requests.
	/// </summary>
	public void DragonEventGetIds(String response, Boolean isHttpError)
	{
		Boolean retryOnFail = false;
		
		try 
		{
			if (isHttpError) 
			{
				retryOnFail = true;
				
				throw new Exception ("HTTP error: " + response);
			}
			
			Norvitia.DragonCommon.Down_GetIds[] respBody = null;
			
			
			int elementCount = Norvitia.kSerializable.DeserializeCount(response);
			
			respBody = new Norvitia.DragonCommon.Down_GetIds[elementCount];
			for (int i = 0; i < elementCount; i++)
			{
				respBody[i] = new Norvitia.DragonCommon.Down_GetIds();
			}
			Norvitia.kSerializable.DeserializeFillData(respBody);
			
			for (int i = 0; i < respBody.Length; i++)
			{
				if (respBody[i] == null)
				{
					continue;
				}
				
				FacebookFriend curFriend = null;
				
				// Matches by uid first and falls back to the server id; FindFriendUsingDID ignores
				// ids below 1.
				if (string.IsNullOrEmpty(respBody[i].uid) == false)
				{
					curFriend = this.FindFriendUsingUID(respBody[i].uid);
				} else if (respBody[i].id > -1)
				{
					curFriend = this.FindFriendUsingDID(respBody[i].id);
				}
				
				if (curFriend != null)
				{
					int newStars = respBody[i].score;
					curFriend.did = respBody[i].id;
					
					// Stars only rise; a -1 score from the server leaves them unchanged.
					if (newStars != -1 && curFriend.stars < newStars)
					{
						curFriend.stars = newStars;
					}
					
					// Lets ensure the current player, doesn't have bigger stars amount
					if (curFriend.did == Globals.TheOptions.CurrentPlayerDID && Globals.TheOptions.StarsCount < newStars)
					{
						Globals.TheOptions.StarsCount = newStars;
					}
				}
			}
			
			this.retryCountGetIds = 0;
			
			this.UpdateList();
		} catch (Exception e) {
			
			if (retryOnFail && this.retryCountGetIds < FacebookBehaviour.MAX_RETRY_COUNT)
			{
				UnityEngine.Debug.Log ("Retrying DragonEventGetIds");
				this.retryCountGetIds++;

				this.GetIds(true);
			} else {			
				UnityEngine.Debug.Log ("DragonEventGetIds Error: " + e.Message);
				this.retryCountGetIds = 0;
			}
		}
	}
	
	/// <summary>
	/// Returns the first friend with this server id; ids below 1, including the default -1, never
	/// match.
	/// </summary>
	private FacebookFriend FindFriendUsingDID(int did)
	{
		if (this.friends == null)
		{
			return null;
		}
		
		if (did < 1)
		{
			return null;
		}
		
		for (int i = 0; i < this.friends.Length; i++)
		{
			if (this.friends[i] == null)
			{
				continue;
			}
			
			FacebookFriend cur = this.friends[i];
			
			if (cur != null && cur.did == did)
			{
				return cur;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns the first friend whose uid equals this one, or null when the list is missing or the
	/// uid is empty.
	/// </summary>
	private FacebookFriend FindFriendUsingUID(string uid)
	{
		if (this.friends == null)
		{
			return null;
		}
		
		if (string.IsNullOrEmpty(uid))
		{
			return null;
		}
		
		for (int i = 0; i < this.friends.Length; i++)
		{
			if (this.friends[i] == null)
			{
				continue;
			}
			
			FacebookFriend cur = this.friends[i];
			
			if (cur != null && cur.uid == uid)
			{
				return cur;
			}
		}
		
		return null;
	}

	// What these functions do: Mask platform API specifics.

    	public virtual bool DoIsSessionValid()
    	{
        	return false;
    	}
    
    	public virtual string DoGetAccessToken()
    	{
        	return string.Empty;
    	}
    
   	public virtual void DoSetup()
    	{
    	}

    	public virtual void DoInit()
    	{
    	}
    
    	public virtual void DoLogin()
    	{
    	}

    	public virtual void DoLogout()
    	{
    	}
    	
    	/// <summary>
    	/// The FQL handlers treat a null result as failure and pass the error string along.
    	/// </summary>
    	public virtual void DoFqlRequest(String query, Action<String, object> completionHandler)
    	{
    	}

    	public virtual void DoInviteFriends()
    	{
    	}

}
