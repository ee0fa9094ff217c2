/*
 * Keeps player settings and progress flags in public fields and copies them to and from the shared
 * savegame item list under keys prefixed "s.o.". Save writes each field through
 * Globals.TheSavegame.save, which only updates the in-memory list. Load reads the fields back, and
 * with checkIcloud true it merges many keys with the cloud copy of that list. The star total is
 * kept as a list of increments, and only their sum is stored. Load must run after the savegame
 * items are read, because every getter looks them up in that list.
 */
using UnityEngine;
using System.Collections.Generic;

public class Options
{
	/// <summary>
	/// Used both as field initializers and as the fallbacks in Load, so a missing key gives the
	/// same volume as a fresh instance.
	/// </summary>
	private const float DefaultSoundVolume = 0.75f;
	private const float DefaultMusicVolume = 0.4f;
	
	public bool FirstLaunch = true;
	public bool FirstCloudSync = true;
	public float SoundVolume = DefaultSoundVolume;
	public float MusicVolume = DefaultMusicVolume;
	public bool DarkenLockedTiles = true;
	public bool ShowTime = false;
	public string Background = string.Empty;
	public string Tileset = string.Empty;
	public bool RateShow = true;
	public int RateAskCount = 0;
	public bool EnabledGameService = false;
	/// <summary>
	/// Star increments whose sum is StarsCount; only the sum is saved, so loading into a fresh
	/// instance starts the list from the stored total.
	/// </summary>
	private List<int> ListStarsCount = new List<int>();
	public bool TutorialUndoShown = false;
	public bool TutorialHintShown = false;
	public int AndroidDailyNotificationId = -1;
	public int AndroidWeeklyNotificationId = -1;
	public string Language = string.Empty;
	public int CurrentPlayerDID = -1;
	public int CurrentPlayerDID2 = -1;
	
	public bool DidRate = false;
	
	public bool KulKar = false;
	
	public bool HasChangedBackgroundTileset = false;
	
	public bool ShownReminderChangeBackground = false;
	
	public bool ShownMessageHdEnabled = false;
	public bool ShownMessageHdAvailable = false;
	
	public string RegistrationKey = string.Empty;
	
	public bool HasExpired = false;
	public float DemoTimeLeft = 3600;
	
	/// <summary>
	/// The getter adds up every entry and gives 0 for an empty list; the setter records differences
	/// instead of replacing a total.
	/// </summary>
	public int StarsCount
	{
		get
		{
			int totalCount = 0;
			for (int i = 0; i < ListStarsCount.Count; ++i)
			{
				totalCount += ListStarsCount[i];
			}
			return totalCount;
		}
		set
		{
			// The first assignment splits the value into two halves, plus a 1 for an odd
			// remainder; for example, 7 becomes [3, 3, 1], which sums to 7.
			if (ListStarsCount.Count == 0)
			{
				int oldStarsCount = value;
				ListStarsCount.Add(oldStarsCount / 2);
				ListStarsCount.Add(oldStarsCount / 2);
				
				if (oldStarsCount % 2 != 0)
				{
					ListStarsCount.Add(1);
				}
			}
			else
			{
				// Later assignments append only the difference from the current sum; for example,
				// a sum of 10 set to 12 appends 2, and setting the same value appends 0.
				ListStarsCount.Add(value - StarsCount);
				
				// Caps the list at 20 entries by folding the oldest entry into the next one, which
				// leaves the sum unchanged.
				if (ListStarsCount.Count > 20)
				{
					ListStarsCount[1] += ListStarsCount[0];
					ListStarsCount.RemoveAt(0);
				}
			}
		}
	}
	
	/// <summary>
	/// Writes every field into the in-memory item list; nothing is stored until Savegame.SaveItems
	/// runs, which Savegame.Save does right after this call.
	/// </summary>
	public void Save()
	{
		// While a demo timer exists, the remaining time is refreshed from it (phase length minus
		// elapsed time) before being written.
		if (Globals.DemoTimer != null)
			DemoTimeLeft = Globals.DemoTimer.GetCurrentPhaseLength() - Globals.DemoTimer.GetElapsedTime();
		
		Globals.TheSavegame.save.SetBool("s.o.FirstLaunch", FirstLaunch);
		Globals.TheSavegame.save.SetBool("s.o.FirstCloudSync", FirstCloudSync);
		Globals.TheSavegame.save.SetFloat ("s.o.MusicVolume", MusicVolume);
		Globals.TheSavegame.save.SetFloat ("s.o.SoundVolume", SoundVolume);
		Globals.TheSavegame.save.SetBool ("s.o.DarkenLockedTiles", DarkenLockedTiles);
		Globals.TheSavegame.save.SetBool("s.o.ShowTime", ShowTime);
		Globals.TheSavegame.save.SetString("s.o.Background", Background);
		Globals.TheSavegame.save.SetString("s.o.Tileset", Tileset);
		Globals.TheSavegame.save.SetInt("s.o.RateAskCount", RateAskCount);
		Globals.TheSavegame.save.SetBool("s.o.RateShow", RateShow);
		Globals.TheSavegame.save.SetBool("s.o.EnabledGameService", EnabledGameService);
		Globals.TheSavegame.save.SetInt("s.o.StarsCount", StarsCount);
		Globals.TheSavegame.save.SetBool("s.o.TutorialUndoShown", TutorialUndoShown);
		Globals.TheSavegame.save.SetBool("s.o.TutorialHintShown", TutorialHintShown);
		Globals.TheSavegame.save.SetInt("s.o.AndroidDailyNotificationId", AndroidDailyNotificationId);
		Globals.TheSavegame.save.SetInt("s.o.AndroidWeeklyNotificationId", AndroidWeeklyNotificationId);
		Globals.TheSavegame.save.SetString("s.o.Language", Language);
		Globals.TheSavegame.save.SetBool("s.o.DidRate", DidRate);
		Globals.TheSavegame.save.SetBool("s.o.KulKar", KulKar);
		Globals.TheSavegame.save.SetInt("s.o.CurrentPlayerDID", CurrentPlayerDID);
		Globals.TheSavegame.save.SetInt("s.o.CurrentPlayerDID2", CurrentPlayerDID2);
		Globals.TheSavegame.save.SetBool("s.o.HasChangedBackgroundTileset", HasChangedBackgroundTileset);
		Globals.TheSavegame.save.SetBool("s.o.ShownReminderChangeBackground", ShownReminderChangeBackground);
		Globals.TheSavegame.save.SetBool("s.o.ShownMessageHdEnabled", ShownMessageHdEnabled);
		Globals.TheSavegame.save.SetBool("s.o.ShownMessageHdAvailable", ShownMessageHdAvailable);
		Globals.TheSavegame.save.SetString("s.o.RegistrationKey", RegistrationKey);
		Globals.TheSavegame.save.SetBool("s.o.HasExpired", HasExpired);
		Globals.TheSavegame.save.SetFloat("s.o.DemoTimeLeft", DemoTimeLeft);
	}
	
	/// <summary>
	/// checkIcloud decides, per key, whether the local value is merged with the cloud list; keys
	/// read without it, such as the volumes and notification ids, come only from the local list.
	/// </summary>
	public void Load(bool checkIcloud)
	{
		// Passing false for onCheckUseHighest makes the bool merge an AND, so FirstLaunch stays
		// true only if both copies say true; keys using the default merge with OR.
		FirstLaunch = Globals.TheSavegame.save.GetBool("s.o.FirstLaunch", true, checkIcloud, false);
		FirstCloudSync = Globals.TheSavegame.save.GetBool("s.o.FirstCloudSync", true, checkIcloud, false);
		MusicVolume = Globals.TheSavegame.save.GetFloat ("s.o.MusicVolume", DefaultMusicVolume);
		SoundVolume = Globals.TheSavegame.save.GetFloat ("s.o.SoundVolume", DefaultSoundVolume);
		DarkenLockedTiles = Globals.TheSavegame.save.GetBool("s.o.DarkenLockedTiles", true, checkIcloud);
		ShowTime = Globals.TheSavegame.save.GetBool("s.o.ShowTime", false, checkIcloud);
		Background = Globals.TheSavegame.save.GetString("s.o.Background", Globals.OPTION_DEFAULT_BACKGROUND, checkIcloud);
		// Fallbacks here can differ from the field initializers; for example, Tileset becomes
		// "classic" rather than empty when no local key exists.
		Tileset = Globals.TheSavegame.save.GetString("s.o.Tileset", "classic", checkIcloud);
		RateAskCount = Globals.TheSavegame.save.GetInt("s.o.RateAskCount", 0, checkIcloud);
		RateShow = Globals.TheSavegame.save.GetBool("s.o.RateShow", true, checkIcloud, false);
		EnabledGameService = Globals.TheSavegame.save.GetBool("s.o.EnabledGameService", false);
		// Goes through the StarsCount setter, so this appends a difference rather than replacing
		// the list; on a fresh instance it seeds the halves instead.
		StarsCount = Globals.TheSavegame.save.GetInt("s.o.StarsCount", 0, checkIcloud);
		TutorialUndoShown = Globals.TheSavegame.save.GetBool("s.o.TutorialUndoShown", false, checkIcloud);
		TutorialHintShown = Globals.TheSavegame.save.GetBool("s.o.TutorialHintShown", false, checkIcloud);
		AndroidDailyNotificationId = Globals.TheSavegame.save.GetInt("s.o.AndroidDailyNotificationId", -1);
		AndroidWeeklyNotificationId = Globals.TheSavegame.save.GetInt("s.o.AndroidWeeklyNotificationId", -1);
		Language = Globals.TheSavegame.save.GetString("s.o.Language", "default", checkIcloud);
		DidRate = Globals.TheSavegame.save.GetBool("s.o.DidRate", false, checkIcloud);
		CurrentPlayerDID = Globals.TheSavegame.save.GetInt("s.o.CurrentPlayerDID", -1);
		CurrentPlayerDID2 = Globals.TheSavegame.save.GetInt("s.o.CurrentPlayerDID2", -1);
		HasChangedBackgroundTileset = Globals.TheSavegame.save.GetBool("s.o.HasChangedBackgroundTileset", false, checkIcloud);
		ShownReminderChangeBackground = Globals.TheSavegame.save.GetBool("s.o.ShownReminderChangeBackground", false, checkIcloud);
		ShownMessageHdEnabled = Globals.TheSavegame.save.GetBool("s.o.ShownMessageHdEnabled", false);
		ShownMessageHdAvailable = Globals.TheSavegame.save.GetBool("s.o.ShownMessageHdAvailable", false);
		RegistrationKey = Globals.TheSavegame.save.GetString("s.o.RegistrationKey", string.Empty, checkIcloud);
		HasExpired = Globals.TheSavegame.save.GetBool("s.o.HasExpired", false, checkIcloud);
		// With onCheckUseHighest false, the smaller of the local and cloud time left is kept.
		DemoTimeLeft = Globals.TheSavegame.save.GetFloat("s.o.DemoTimeLeft", 3600, checkIcloud, false);
		// The default comes from the registration type, and the cloud merge is switched off on the
		// Mac App Store platform by passing false there.
		KulKar = Globals.TheSavegame.save.GetBool("s.o.KulKar", NorvitiaPlatform.registrationType == NorvitiaPlatform.RegistrationType.Full,
			NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore ? false : checkIcloud);
		
		// Applies the tileset only on the local pass and only once the main scene exists, so a
		// cloud-merging reload leaves the current tileset as it is.
		if (!checkIcloud && SceneMain.Instance != null)
			SceneMain.Instance.LoadTileset(Tileset);
	}
}
