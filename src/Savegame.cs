/*
 * Persists key/value items for the whole game. Components write typed values through NorvitiaSave
 * into an in-memory local list, and Savegame turns that list into encrypted JSON. Save asks the
 * options, board list, board and goals to write their keys. SaveItems then stores the text in
 * PlayerPrefs, plus a cloud copy, on the Mac App Store platform, or in a file under the config
 * folder elsewhere. Load first fills the lists through LoadItems and ParseJson, then lets each
 * component read its keys, optionally merging a separate cloud list. OnlineOptions fetches remote
 * settings over HTTP, parses them and keeps them in the same local list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.IO;
using System.Security;
using System.Text;

public class Savegame
{
	/// <summary>
	/// The same character is given to Encrypt in SaveItems and to Decrypt in LoadItems, so both
	/// sides must keep using one value for stored data to be read back.
	/// </summary>
	public const char ENCRYPT_KEY = '!';
	/// <summary>
	/// PlayerPrefs key for the local copy; the cloud copy uses the same key with
	/// NorvitiaSave.CLOUD_PREFIX in front.
	/// </summary>
	public const string SAVE_KEY = "save";
	/// <summary>
	/// File name appended to GetConfigFolder on platforms other than the Mac App Store.
	/// </summary>
	public const string SAVEGAME_FILE = "game.dat";
	
	/// <summary>
	/// Typed accessor; its methods reach the item lists through Globals.TheSavegame, so reads and
	/// writes land in whatever object that global refers to.
	/// </summary>
	public NorvitiaSave save;
	
	/// <summary>
	/// Native helpers called only from the macOS and Windows branches below.
	/// </summary>
	[DllImport("Fullaccess")]
	public static extern string GetSharedUserDataFolder();
	
	[DllImport("Fullaccess")]
	public static extern string GetApplicationSupportFolder();
	
	[DllImport("Fullaccess")]
	public static extern string GetLogsFolder();
	
	[DllImport("Fullaccess")]
	public static extern bool GiveDirectoryFullAccessOSX(string folder);

    /// <summary>
    /// Windows counterpart used by SetAccessRights.
    /// </summary>
    [DllImport("fullaccess")]
    public static extern bool GiveDirectoryFullAccess(string folder);
	
	public Savegame()
	{
		save = new NorvitiaSave();
	}
	
	#region HighScore savegames
	/// <summary>
	/// Local items; every NorvitiaSave setter writes here, and this is the only list SaveItems
	/// stores.
	/// </summary>
	public List<SavegameItem> ListSaveItems = new List<SavegameItem>();
	/// <summary>
	/// Cloud items, filled only when LoadItems or ParseJson runs with checkCloud true; getters
	/// consult this list only when merging.
	/// </summary>
	public List<SavegameItem> ListCloudSaveItems = new List<SavegameItem>();
	
	/// <summary>
	/// Inserts or updates by ID: an existing item keeps its place and receives the new Value, so a
	/// list filled only through here holds one item per ID. Null input is ignored.
	/// </summary>
	public void AddSavegameItem(SavegameItem newItem, bool checkCloud)
	{
		if (newItem == null) return;
		
		SavegameItem item = GetSavegameItem(newItem.ID, checkCloud);
		if (item != null)
		{
			item.Value = newItem.Value;
		}
		else
		{
			if (checkCloud) ListCloudSaveItems.Add(newItem);
			else ListSaveItems.Add(newItem);
		}
	}
	
	/// <summary>
	/// Linear search of the chosen list; returns the first item with a matching ID, or null when
	/// none matches.
	/// </summary>
	public SavegameItem GetSavegameItem(string key, bool checkCloud)
	{
		List<SavegameItem> list = checkCloud ? ListCloudSaveItems : ListSaveItems;
		for (int i = 0;i < list.Count;i++)
		{
			SavegameItem item = list[i];
			if (item.ID == key)
			{
				return item;
			}
		}
		
		return null;
	}
	#endregion
		
	/// <summary>
	/// Each component pushes its values into ListSaveItems first; SaveItems must run last,
	/// otherwise the stored text would lack this round's values. SceneMain.Instance must be set
	/// when this is called.
	/// </summary>
	public void Save(bool saveCloud = true)
	{
		Globals.TheOptions.Save();
		SceneMain.Instance.TheBoardList.Save();
		SceneMain.Instance.TheBoard.Save();
		Globals.TheGoalManager.Save();
		
		SaveItems(saveCloud);
	}


	/// <summary>
	/// LoadItems runs first because every component's Load reads through the lists it fills;
	/// OnlineOptions.Load comes last and keeps its in-code values for missing keys.
	/// </summary>
	public void Load (bool checkIcloud)
	{
		LoadItems(checkIcloud);
		
		Globals.TheOptions.Load(checkIcloud);
		SceneMain.Instance.TheBoardList.Load(checkIcloud);
		SceneMain.Instance.TheBoard.Load(checkIcloud);
		Globals.TheGoalManager.Load(checkIcloud);
		OnlineOptions.Load();
	}
	
	public void LoadItems(bool checkCloud)
	{
		// Mac App Store builds keep the data in PlayerPrefs; checkCloud picks the prefixed cloud
		// key, and its items go to the cloud list.
		if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore)
		{
			string tempString = PlayerPrefs.GetString(checkCloud ? NorvitiaSave.CLOUD_PREFIX + SAVE_KEY : SAVE_KEY,string.Empty);
			tempString = Norvitia.kEncryption.Decrypt(tempString, Savegame.ENCRYPT_KEY);
			
			ParseJson(tempString, checkCloud);
		}
		else
		{
			string Folder = GetConfigFolder();
			string File = Folder + SAVEGAME_FILE;
			string tempString = string.Empty;
			
			// Folders are created and access rights set even when the file is missing; in that
			// case the lists are left untouched.
			CreateFolder();
			
			if (System.IO.File.Exists(File))
			{
				// UTF-16 must match the encoding SaveItems writes with.
				using (StreamReader reader = new StreamReader(File, System.Text.Encoding.Unicode))
				{
					tempString = reader.ReadToEnd();
				}
				// Parsed items merge into the existing list through AddSavegameItem, so values
				// already in memory are overwritten but keys absent from the stored text remain.
				tempString = Norvitia.kEncryption.Decrypt(tempString, Savegame.ENCRYPT_KEY);
				ParseJson(tempString, checkCloud);
			}
		}
	}
	
	public void SaveItems(bool saveCloud)
	{
		// Only the local list is encoded; the cloud list is not written back from here.
		if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore)
		{
			string tempString = Prime31.Json.encode(ListSaveItems);
			tempString = Norvitia.kEncryption.Encrypt(tempString, Savegame.ENCRYPT_KEY);
			PlayerPrefs.SetString(SAVE_KEY, tempString);

			// The cloud copy in P31Prefs is written only when Globals.HasBelowMountainLion returns
			// false; PlayerPrefs gets the local copy either way.
			if (Globals.HasBelowMountainLion() == false)
            {
                P31Prefs.setString(NorvitiaSave.CLOUD_PREFIX + SAVE_KEY, tempString);
            }
		}
		else
		{
			string tempString = Prime31.Json.encode(ListSaveItems);
			string Folder = GetConfigFolder();
			string File = Folder + SAVEGAME_FILE;
			
			// Passing false for append overwrites the whole file on each save.
			using (StreamWriter writer = new StreamWriter(File, false, System.Text.Encoding.Unicode))
			{			
				writer.Write(Norvitia.kEncryption.Encrypt(tempString, Savegame.ENCRYPT_KEY));
			}
			
			// On macOS the written file is then given full access; on other platforms this call
			// does nothing.
			SetFileAccess(File);
		}
	}
	
	/// <summary>
	/// Expects a JSON array of objects with "ID" and "Value" fields; empty or null text is skipped.
	/// An object without "ID" is added with an empty ID, and one without "Value" with a null value.
	/// </summary>
	public void ParseJson(string theString, bool checkCloud)
	{
		if (string.IsNullOrEmpty(theString)) return;
		
		var model = Prime31.Json.decode(theString);
		
		List<object> list = model as List<object>;
		
		foreach (object item in list)
		{
			Dictionary<string, object> nested = item as Dictionary<string, object>;
			string id = string.Empty;
			object value = null;
			
			foreach (KeyValuePair<string, object> pair in nested)
			{
				if (pair.Key == "ID")
				{
					id = pair.Value as string;
				}
				if (pair.Key == "Value")
				{
					value = pair.Value;
				}
			}
			
			AddSavegameItem(new SavegameItem(id, value), checkCloud);
		}
	}
	
	/// <summary>
	/// Joins root, company, game and portal with "/" and ends with "/", so SAVEGAME_FILE can be
	/// appended directly; on other platforms the empty root makes the path start with "/".
	/// </summary>
	public string GetConfigFolder()
	{
		return GetRootFolder() + "/" + Globals.COMPANY + "/" + Globals.GAMENAME + "/" + Globals.PORTAL + "/";
	}
	
	/// <summary>
	/// macOS picks a native folder depending on the portal, Windows uses the common application
	/// data folder, and any other platform gets an empty string.
	/// </summary>
	public string GetRootFolder()
	{
		if (Application.platform == RuntimePlatform.OSXEditor ||
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			if (Globals.PORTAL == Globals.PORTAL_GAMEHOUSE || Globals.PORTAL == Globals.PORTAL_OBERON) 
				return GetApplicationSupportFolder();
			else 
				return GetSharedUserDataFolder();
		}
		else if (Application.platform == RuntimePlatform.WindowsEditor ||
				Application.platform == RuntimePlatform.WindowsPlayer)
		{
			return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// After making sure the config folder exists, walks up from it one segment at a time and sets
	/// access rights on each level until the path equals the root, which is not itself passed.
	/// Example: root R and config R/C/G/P/ give calls for R/C/G/P/, R/C/G and R/C.
	/// </summary>
	public void CreateFolder()
	{
		string Folder = GetConfigFolder();
			
		if (!Directory.Exists(Folder))
		{	
			Directory.CreateDirectory(Folder);
		}
		
		string tempFolder = GetRootFolder();
		while (tempFolder != Folder)
		{
			SetAccessRights(Folder);
			
			// Dropping a trailing separator lets the next loop strip the last folder name instead
			// of stopping at once.
			if (Folder.EndsWith("\\") || Folder.EndsWith("/"))
			{
				Folder = Folder.Substring(0, Folder.Length - 1);					
			}
			
			while (!Folder.EndsWith("\\") && !Folder.EndsWith("/"))
			{
				Folder = Folder.Remove(Folder.Length - 1);
			}
			
			// Removing the separator as well leaves the parent path without a trailing separator,
			// the form that is compared against the root.
			Folder = Folder.Remove(Folder.Length - 1);
		}
	}
	
	/// <summary>
	/// Only macOS gets a call here, passing the file path to the native directory helper.
	/// </summary>
	public void SetFileAccess (string file)
	{
		if (Application.platform == RuntimePlatform.OSXEditor ||
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			GiveDirectoryFullAccessOSX(file);
		}
	}
	
	/// <summary>
	/// Dispatches to the native helper for the running platform; other platforms do nothing.
	/// </summary>
	public void SetAccessRights (string folder)
	{
		if (Application.platform == RuntimePlatform.OSXEditor ||
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			GiveDirectoryFullAccessOSX(folder);
		}
		else if (Application.platform == RuntimePlatform.WindowsEditor ||
			Application.platform == RuntimePlatform.WindowsPlayer)
		{
            GiveDirectoryFullAccess(folder);
		}
	}

}


/// <summary>
/// One stored key/value pair; Value is an object, so it can hold whatever the setters or the JSON
/// decoding put there.
/// </summary>
public class SavegameItem
{
	public string ID;
	public object Value;
	
	public SavegameItem(string theID, object theValue)
	{
		ID = theID;
		Value = theValue;
	}
}

/// <summary>
/// Typed front end over the Savegame item lists: setters always write to the local list, and
/// getters read it and, when asked, combine it with the cloud list.
/// </summary>
public class NorvitiaSave
{
	public const string CLOUD_PREFIX = "c.";

    public void SetInt(string key, int value, bool saveToiCloud = true)
	{
		Globals.TheSavegame.AddSavegameItem(new SavegameItem(key, value), false);
	}
	
	public void SetFloat(string key, float value, bool saveToiCloud = true)
	{
		Globals.TheSavegame.AddSavegameItem(new SavegameItem(key, value), false);
	}
	
	public void SetString(string key, string value, bool saveToiCloud = true)
    {
		Globals.TheSavegame.AddSavegameItem(new SavegameItem(key, value), false);
	}
	
	/// <summary>
	/// Composite values are split into float items under suffixed keys, here key_x, key_y and
	/// key_z; GetVector3 reads the same suffixes with a default of 0.
	/// </summary>
	public void SetVector3(string key, Vector3 value)
	{
		SetFloat(key + "_x", value.x);
		SetFloat(key + "_y", value.y);
		SetFloat(key + "_z", value.z);
	}
	
	public void SetBool(string key, bool value, bool saveToiCloud = true)
	{
		Globals.TheSavegame.AddSavegameItem(new SavegameItem(key, value), false);
	}
	
	public void SetQuaternion(string key, Quaternion value)
	{
		SetFloat(key + "_x", value.x);
		SetFloat(key + "_y", value.y);
		SetFloat(key + "_z", value.z);
		SetFloat(key + "_w", value.w);
	}
	
	/// <summary>
	/// Stores world position, local position and local scale as three vectors under _pos, _lp and
	/// _ls; GetTransform applies them back in that order.
	/// </summary>
	public void SetTransform(string key, Transform trans)
	{
		SetVector3(key + "_pos", trans.position);
		SetVector3(key + "_lp", trans.localPosition);
		SetVector3(key + "_ls", trans.localScale);
	}
	
	/// <summary>
	/// Seven int items hold day, month, year, millisecond, second, minute and hour; ticks below a
	/// millisecond and the DateTime kind are not stored.
	/// </summary>
	public void SetDateTime(string key, DateTime value)
	{
		SetInt(key + "_d", value.Day);
		SetInt(key + "_mo", value.Month);
		SetInt(key + "_y", value.Year);
		SetInt(key + "_mil", value.Millisecond);
		SetInt(key + "_s", value.Second);
		SetInt(key + "_min", value.Minute);
		SetInt(key + "_h", value.Hour);
	}
	
	/// <summary>
	/// Reads the local value first through a recursive call with checkIcloud false. When a cloud
	/// item exists, its number is converted and returned outright if alwaysReturniCloud is set;
	/// otherwise the larger or smaller of the two wins. Example: local 5 and cloud 8 give 8 by
	/// default and 5 with onCheckUseHighest false. With no cloud item, the local value (or
	/// defaultValue) comes back.
	/// </summary>
	public int GetInt(string key, int defaultValue = 0, bool checkIcloud = false, bool onCheckUseHighest = true, bool alwaysReturniCloud = false)
	{
		if (checkIcloud)
		{
			int normalValue = GetInt(key, defaultValue, false, false);
			
			SavegameItem item = Globals.TheSavegame.GetSavegameItem(key, true);
			if (item != null)
			{
				int cloudValue = defaultValue;
				
				if (item.Value != null)
				{
					// Accepts long, int and double; any other type leaves cloudValue at
					// defaultValue.
					if (item.Value is long)
						cloudValue = (int)((long)item.Value);
					if (item.Value is int)
						cloudValue = (int)item.Value;
					if (item.Value is double)
						cloudValue = (int)((double)item.Value);
				}
				
				if (alwaysReturniCloud)
				{
					return cloudValue;
				}
				else if (onCheckUseHighest)
				{
					return cloudValue > normalValue ? cloudValue : normalValue;
				}
				else
				{
					return cloudValue < normalValue ? cloudValue : normalValue;
				}
			}
			
			return normalValue;
		}
		else
		{
			SavegameItem item = Globals.TheSavegame.GetSavegameItem(key, false);
			
			if (item != null && item.Value != null)
			{
				if (item.Value is long)
					return (int)((long)item.Value);
				if (item.Value is int)
					return (int)item.Value;
				if (item.Value is double)
					return (int)((double)item.Value);
			}
			return defaultValue;
		}
	}
	
	/// <summary>
	/// Same merge as GetInt, but with no option to force the cloud value; a cloud item with a null
	/// or non-numeric Value competes as defaultValue.
	/// </summary>
	public float GetFloat(string key, float defaultValue = 0, bool checkIcloud = false, bool onCheckUseHighest = true)
	{
		if (checkIcloud)
		{
			float normalValue = GetFloat(key, defaultValue, false, false);
			
			SavegameItem item = Globals.TheSavegame.GetSavegameItem(key, true);
			if (item != null)
			{
				float cloudValue = defaultValue;
				
				if (item.Value != null)
				{
					if (item.Value is long)
						cloudValue = (long)item.Value;
					if (item.Value is int)
						cloudValue = (int)item.Value;
					if (item.Value is double)
						cloudValue = (float)((double)item.Value);
				}
				
				if (onCheckUseHighest)
				{
					return cloudValue > normalValue ? cloudValue : normalValue;
				}
				else
				{
					return cloudValue < normalValue ? cloudValue : normalValue;
				}
			}
			
			return normalValue;
		}
		else
		{
			SavegameItem item = Globals.TheSavegame.GetSavegameItem(key, false);
			
			if (item != null && item.Value != null)
			{
				if (item.Value != null)
				{
					if (item.Value is long)
						return (long)item.Value;
					if (item.Value is int)
						return (int)item.Value;
					if (item.Value is double)
						return (float)((double)item.Value);
				}
			}
			return defaultValue;
		}
	}
	
	/// <summary>
	/// The merge does not compare values: the local string wins unless it is exactly empty, in
	/// which case the cloud string is used. A local item with a null Value returns null rather than
	/// defaultValue.
	/// </summary>
	public string GetString(string key, string defaultValue = "", bool checkIcloud = false, bool onCheckUseHighest = true)
	{
		if (checkIcloud)
		{
			string normalValue = GetString(key, defaultValue, false, false);
			
			SavegameItem item = Globals.TheSavegame.GetSavegameItem(key, true);
			if (item != null)
			{
				string cloudValue = item.Value != null ? (string)item.Value : defaultValue;
				
				if (normalValue == string.Empty)
					return cloudValue;
				
				return normalValue;
			}
			
			return normalValue;
		}
		else
		{
			SavegameItem item = Globals.TheSavegame.GetSavegameItem(key, false);
			return item != null ? (string)item.Value : defaultValue;
		}
	}
	
	public Vector3 GetVector3(string key)
	{
		return new Vector3(
			GetFloat(key + "_x"),
			GetFloat(key + "_y"),
			GetFloat(key + "_z"));
	}
	
	/// <summary>
	/// Merges with OR by default and with AND when onCheckUseHighest is false; for example, local
	/// true and cloud false give true by default and false otherwise.
	/// </summary>
	public bool GetBool(string key, bool defaultValue = false, bool checkIcloud = false, bool onCheckUseHighest = true)
	{
		if (checkIcloud)
		{
			bool normalValue = GetBool(key, defaultValue, false, false);
			
			SavegameItem item = Globals.TheSavegame.GetSavegameItem(key, true);
			if (item != null)
			{
				bool cloudValue = item.Value != null ? (bool)item.Value : defaultValue;
				
				if (onCheckUseHighest)
					return cloudValue || normalValue;
				else
					return cloudValue && normalValue;
			}
			
			return normalValue;
		}
		else
		{
			SavegameItem item = Globals.TheSavegame.GetSavegameItem(key, false);
			return item != null ? (bool)item.Value : defaultValue;
		}
	}
	
	public Quaternion GetQuaternion(string key)
	{
		return new Quaternion(
			GetFloat(key + "_x"),
			GetFloat(key + "_y"),
			GetFloat(key + "_z"),
			GetFloat(key + "_w"));
	}
	
	public Transform GetTransform(string key, Transform trans)
	{
		trans.position = GetVector3(key + "_pos");
		trans.localPosition = GetVector3(key + "_lp");
		trans.localScale = GetVector3(key + "_ls");
		return trans;
	}
	
	/// <summary>
	/// The presence of the year item decides whether a date is stored; without it the result is
	/// DateTime(0), and every component is read from the local list only.
	/// </summary>
	public DateTime GetDateTime(string key)
	{
		if (!HasKey(key + "_y"))
		{
			return new DateTime(0);
		}
		return new DateTime(
			GetInt(key + "_y"),
			GetInt(key + "_mo"),
			GetInt(key + "_d"),
			GetInt(key + "_h"),
			GetInt(key + "_min"),
			GetInt(key + "_s"),
			GetInt(key + "_mil"));
	}
	
	/// <summary>
	/// Same as the overload above, but returns emptyValue when the year item is missing.
	/// </summary>
	public DateTime GetDateTime(string key, DateTime emptyValue)
	{
		if (!HasKey(key + "_y"))
		{
			return emptyValue;
		}
		return new DateTime(
			GetInt(key + "_y"),
			GetInt(key + "_mo"),
			GetInt(key + "_d"),
			GetInt(key + "_h"),
			GetInt(key + "_min"),
			GetInt(key + "_s"),
			GetInt(key + "_mil"));
	}
	
	/// <summary>
	/// Removes every local item with this key and the key from P31Prefs; the cloud item list is
	/// left as it is.
	/// </summary>
	public void DeleteKey(string key)
	{
		Globals.TheSavegame.ListSaveItems.RemoveAll(item => item.ID == key);
		if (P31Prefs.hasKey(key))
			P31Prefs.removeObjectForKey(key);
	}
	
	private bool HasKey(string key)
	{
		return Globals.TheSavegame.GetSavegameItem(key, false) != null;
	}
	
	/// <summary>
	/// Looks in P31Prefs rather than in ListCloudSaveItems.
	/// </summary>
	private bool HasKeyiCloud(string key)
	{
		return P31Prefs.hasKey(key);
	}

	public const int GAMESERVICES_CLOUD_KEY = 0;
}

/// <summary>
/// Remote feature switches held in static fields; the in-code values act as defaults until a saved
/// or fetched value replaces them.
/// </summary>
public class OnlineOptions
{
	public const string assetbundleurlFacebook = "https://www.games.example/onlinegames/mahjongsolitaireepic/assets/";
	
	public static int allowFB = 1;
	
	public static int showad1 = 1;
	public static int showad2 = 1;
	public static int showad3 = 1;
	
	public static string assetbundleurl = "http://download.games.example/assets/mahjongsolitaireepic/";
	
	public static int showrating = 0;
	
	/// <summary>
	/// Shared between Update and WaitForResponse, so a new request can dispose the previous one and
	/// stop its poller.
	/// </summary>
	private static WWW www;
	private static Coroutine waitForResponse;
	
	private static string url = "http://options.games.example/Mahjong/Options";

    /// <summary>
    /// Skipped for portal builds. Posts the platform number as a form field, disposing any earlier
    /// request and stopping its coroutine first so only one poll loop runs. SceneMain.Instance must
    /// exist to host the coroutine.
    /// </summary>
    public static void Update()
    {
        if (Globals.IsPortalBuild())
            return;
        WWWForm form = new WWWForm();
        form.AddField("Key", "YOUR_OPTIONS_KEY");
        form.AddField("Platform", (int)NorvitiaPlatform.platformType);

		if (www != null)
			www.Dispose();
		www = new WWW(url, form);
        
        if (waitForResponse != null)
            SceneMain.Instance.StopCoroutine (waitForResponse);
		waitForResponse = SceneMain.Instance.StartCoroutine(WaitForResponse());
	}
	
	/// <summary>
	/// Checks the request every 0.25 seconds for up to 20 seconds. On success the text is parsed
	/// and the values are saved into the local item list; an error is only logged, and a timeout
	/// just drops the request.
	/// </summary>
	private static IEnumerator WaitForResponse()
	{
		System.TimeSpan timeout = new System.TimeSpan(0, 0, 20);
		System.DateTime startTime = System.DateTime.Now;
		
		while (true)
		{
			if (www != null && www.isDone)
			{
				if( www.error != null )
				{
					Debug.Log("OnlineOptions failed: " + www.error);
				}
				else
				{
					ParseText(www.text);
					
					Save();
				}
				
				// Clearing the field leaves a later Update with nothing to dispose.
				www.Dispose();
				www = null;
				
				break;
			}
			
			if (System.DateTime.Now - startTime > timeout)
			{
				if (www != null)
					www.Dispose();
				
				www = null;
				
				break;
			}
			
			yield return new WaitForSeconds(0.25f);
		}
	}
	
	/// <summary>
	/// Reads "key=value;" pairs. Example: "a=1;b=2;" passes a/1 and b/2 to RetrieveValue. Text
	/// after the last ";" is not read, so "a=1;b=2" yields only a/1, and text without any ";"
	/// yields nothing.
	/// </summary>
	private static void ParseText(string text)
	{
		int start = 0;
		bool done = false;
		while (!done)
		{
			int pos = text.IndexOf(";", start);
			if (pos == -1)
				pos = start;
			
			string between = text.Substring(start, pos - start);
			string between2 = between;
			// The key is the trimmed text before the first "=" and the value is the trimmed text
			// after it; without "=" the key is empty and the pair is skipped.
			between = between.Substring(0, Math.Max(0, between.IndexOf("="))).Trim();
			between2 = between2.Substring(between2.IndexOf("=") + 1).Trim();
			
			if (between != null && between.Length > 0 && between2 != null && between2.Length > 0)
			{
				RetrieveValue(between, between2);
			}
			
			start = text.IndexOf(";", start);
			if (start == -1)
			{
				done = true;
			}
			else
			{
				start++;
				if (text.IndexOf(";", start) == -1)
				{
					done = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Non-numeric text becomes 0 rather than keeping the previous value.
	/// </summary>
	private static int TryParseInt (string s)
	{
		int temp = 0;
		if (int.TryParse(s, out temp))
			return temp;
		
		return 0;
	}
	
	/// <summary>
	/// Unknown keys are logged and otherwise ignored; assetbundleurl takes the text as it is.
	/// </summary>
	private static void RetrieveValue (string key, string value)
	{
		switch (key)
		{
		case "allowFB":
			allowFB = TryParseInt(value);
			break;
		case "showad1":
			showad1 = TryParseInt(value);
			break;
		case "showad2":
			showad2 = TryParseInt(value);
			break;
		case "showad3":
			showad3 = TryParseInt(value);
			break;
		case "showrating":
			showrating = TryParseInt(value);
			break;
		case "assetbundleurl":
			assetbundleurl = value;
			break;
		default:
			Debug.Log ("Invalid Update: " + key + ": " + value);
			break;
		}
	}
	
	/// <summary>
	/// Writes into the local item list only; storage waits for the next Savegame.Save or SaveItems.
	/// </summary>
	private static void Save()
	{
		Globals.TheSavegame.save.SetInt("s.oo.allowFB", allowFB);
		Globals.TheSavegame.save.SetInt("s.oo.showad1", showad1);
		Globals.TheSavegame.save.SetInt("s.oo.showad2", showad2);
		Globals.TheSavegame.save.SetInt("s.oo.showad3", showad3);
		Globals.TheSavegame.save.SetInt("s.oo.showrating", showrating);
		Globals.TheSavegame.save.SetString("s.oo.assetbundleurl", assetbundleurl);
	}
	
	/// <summary>
	/// The current field values serve as the defaults, so keys that were never saved keep the
	/// in-code values; no cloud merge is done.
	/// </summary>
	public static void Load()
	{
		allowFB = Globals.TheSavegame.save.GetInt("s.oo.allowFB", allowFB);
		showad1 = Globals.TheSavegame.save.GetInt("s.oo.showad1", showad1);
		showad2 = Globals.TheSavegame.save.GetInt("s.oo.showad2", showad2);
		showad3 = Globals.TheSavegame.save.GetInt("s.oo.showad3", showad3);
		showrating = Globals.TheSavegame.save.GetInt("s.oo.showrating", showrating);
		assetbundleurl = Globals.TheSavegame.save.GetString("s.oo.assetbundleurl", assetbundleurl);
	}
	
}
