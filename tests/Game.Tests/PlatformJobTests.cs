/*
 * Drives each platform build through GameSession's typed commands and checks buying, cloud saving,
 * rating, the portal logos and the Kongregate page callback. Every test starts a new session with
 * GameSession.Start, naming the build and whether it is online, then reads results from Globals,
 * SceneMain and the engine's records such as Application.OpenedURLs. Store answers are static
 * switches on StoreKitBinding and MetroStore.Store; each is set for a single step and reset in a
 * finally block. FinishTutorial and WriteCloudSave are shared by several tests, and the rating
 * test also uses Play.PlayOut.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The store, cloud, rate, portal and Kongregate jobs, played through the player on their builds.</summary>
public class PlatformJobTests
{
	/// <summary>
	/// Takes a first-launch session past the trial nag and through the tutorial board, which
	/// PlayOut matches until it is completed. The session must still be on the first-launch screen,
	/// since ButtonContinue and ButtonTutorialTouch are clicked by name.
	/// </summary>
	static void FinishTutorial()
	{
		GameSession.Play("click ButtonContinue", "wait 1", "click ButtonTutorialTouch", "wait 2");
		Play.PlayOut();
	}

	[Fact]
	public void PcBuyOpensTheBuyLinkAndAWebBuildTheUpsellLink()
	{
		GameSession.Start();
		GameSession.Play("click Upgrade.ButtonUpgrade");
		// Single() also fails the test if the click opened more than one URL.
		Assert.Contains("redirect.php", Application.OpenedURLs.Single());
		// The later Single() check expects the opened URLs to begin empty for this new session.
		GameSession.Start("Facebook");
		Assert.DoesNotContain("Upgrade.ButtonUpgrade", GameSession.Show());
		GameSession.Play("click ButtonCheckOut");
		Assert.Equal("http://www.studio.example/game/", Application.OpenedURLs.Single());
	}

	[Fact]
	public void MacAppStoreBuysNothingUnpaidFindsNothingToRestoreAndBuysWhenPaid()
	{
		GameSession.Start("MacAppStore", online: true);
		GameSession.Play("click Upgrade.ButtonUpgrade", "wait 1");
		// Without a paid answer the click leaves KulKar false and no purchase attempt pending.
		Assert.False(Globals.TheOptions.KulKar);
		Assert.False(SceneMain.Instance.TheUpgradeBehaviour.attemptingPurchase);
		GameSession.Play("click ButtonRestore", "wait 1");
		Assert.True(Play.Shows("restore none"));
		GameSession.Play("click ButtonOK");
		// The switch is static, so it is cleared in finally; a failing step would otherwise leave
		// later tests buying.
		StoreKitBinding.AnswerPaid = true;
		try
		{
			GameSession.Play("click Upgrade.ButtonUpgrade", "wait 1");
		}
		finally
		{
			StoreKitBinding.AnswerPaid = false;
		}
		Assert.True(Globals.TheOptions.KulKar);
	}

	[Fact]
	public void WindowsStoreBuysOnALicenceChangeAndWindowsPhoneFailsUnpaid()
	{
		GameSession.Start("WindowsStore", online: true);
		// The Windows Store build offers no restore button, unlike the Mac App Store build.
		Assert.DoesNotContain("ButtonRestore", GameSession.Show());
		MetroStore.Store.AnswerPaid = true;
		try
		{
			GameSession.Play("click Upgrade.ButtonUpgrade", "wait 1");
		}
		finally
		{
			MetroStore.Store.AnswerPaid = false;
		}
		Assert.True(Globals.TheOptions.KulKar);

		// On Windows Phone no switch is set, so the same click must end in the "purchase failed"
		// text.
		GameSession.Start("WindowsPhone", online: true);
		GameSession.Play("click Upgrade.ButtonUpgrade", "wait 1");
		Assert.False(Globals.TheOptions.KulKar);
		Assert.True(Play.Shows("purchase failed"));
	}

	[Fact]
	public void MacAppStoreSavesToPlayerPrefsAndTheCloudStore()
	{
		GameSession.Start("MacAppStore");
		FinishTutorial();
		GameSession.Play("pause");
		// Pausing writes the save, and the cloud key "c.save" must hold the same string as the
		// PlayerPrefs key "save".
		Assert.Equal(PlayerPrefs.GetString("save"), P31Prefs.getString("c.save"));
		GameSession.Start("MacAppStore", keepSave: true);
		// The restart that keeps the save reads back the 3 stars earned on the tutorial board and
		// is no longer a first launch.
		Assert.Equal(3, Globals.TheOptions.StarsCount);
		Assert.False(Globals.TheOptions.FirstLaunch);
	}

	/// <summary>
	/// Puts a save into the cloud store file as another writer would: the file's other keys are
	/// kept, "c.save" is replaced by a one-item list holding StarsCount, and it is encrypted with
	/// Savegame's key so the game can read it.
	/// </summary>
	static void WriteCloudSave(int stars)
	{
		string path = Path.Combine(GameSession.DataFolder, "iCloudKeyValueStore.json");
		// The cast expects the file's top-level JSON to be an object.
		Dictionary<string, object> store = File.Exists(path) ? (Dictionary<string, object>)Prime31.Json.decode(File.ReadAllText(path)) : new Dictionary<string, object>();
		string save = Prime31.Json.encode(new List<SavegameItem> { new SavegameItem("s.o.StarsCount", stars) });
		store["c.save"] = Norvitia.kEncryption.Encrypt(save, Savegame.ENCRYPT_KEY);
		File.WriteAllText(path, Prime31.Json.encode(store));
	}

	[Fact]
	public void ACloudSaveFromAnotherWriterIsSyncedInWithAMessageAfterTheFirst()
	{
		GameSession.Start("MacAppStore");
		WriteCloudSave(40);
		GameSession.Play("wait 1.5");
		Assert.Equal(40, Globals.TheOptions.StarsCount);
		// The first sync after a start is applied silently.
		Assert.False(Play.Shows("CLOUD SYNCED"));
		// The message is expected only for a sync that comes after this pause and resume.
		GameSession.Play("pause", "resume");
		WriteCloudSave(50);
		GameSession.Play("wait 1.5");
		Assert.Equal(50, Globals.TheOptions.StarsCount);
		Assert.True(Play.Shows("CLOUD SYNCED"));
	}

	[Fact]
	public void SixFinishedBoardsAskForARatingAndRatingUnlocksTheRateBoards()
	{
		GameSession.Start("MacAppStore", online: true);
		// Waits for the online options to turn the rating prompt on before any board is finished.
		GameSession.Until(() => OnlineOptions.showrating == 1);
		FinishTutorial();
		// The tutorial board plus these five restarts make the six finished boards.
		for (int i = 0; i < 5; i++)
		{
			GameSession.Play("click Finished.ButtonRestart", "wait 2");
			Play.PlayOut();
		}
		GameSession.Play("click ButtonRateYes", "pause");
		Assert.Equal(NorvitiaNetwork.ASKRATE_URL_MACAPPSTORE, Application.OpenedURLs.Last());
		// The player was away at the store for 20 s.
		FieldInfo started = typeof(MessageBoxBehaviour).GetField("ratingStartWaitTime", BindingFlags.Instance | BindingFlags.NonPublic);
		// The field is private, so reflection is used; moving it back by exactly RATE_WAIT_TIME
		// makes the resume see a full wait without the test sleeping.
		started.SetValue(SceneMain.Instance.TheMessageBoxBehaviour, DateTime.Now.AddSeconds(-MessageBoxBehaviour.RATE_WAIT_TIME));
		GameSession.Play("resume");
		// After the wait, exactly NUM_RATE boards with files under "rate/" are in the full list.
		Assert.Equal(BoardList.NUM_RATE, SceneMain.Instance.TheBoardList.ListAllBoardItems.Count(b => b.BoardFile.StartsWith("rate/")));
		Assert.True(Globals.TheOptions.DidRate);

		// The Blackberry build's upsell row went with its premium boards: rating adds the rate boards after the rows, moving none.
		GameSession.Start("Blackberry");
		List<BoardItem> rows = SceneMain.Instance.TheBoardList.ListAllBoardItems.ToList();
		Globals.TheOptions.DidRate = true;
		SceneMain.Instance.TheBoardList.AddRateBoards(true);
		// The rows taken before rating must still lead the list, unchanged and in order.
		Assert.Equal(rows, SceneMain.Instance.TheBoardList.ListAllBoardItems.Take(rows.Count));
	}

	[Fact]
	public void PortalBuildShowsEachLogoWithItsFadeAndAClickSkips()
	{
		string folder = Application.dataPath + "/Data/Logos/";
		Directory.CreateDirectory(folder);
		try
		{
			foreach (int i in new[] { 0, 1 })
			{
				// A PNG's signature and header, 40x20 and 20x20 pixels.
				byte[] png = Convert.FromHexString("89504E470D0A1A0A0000000D49484452000000" + (i == 0 ? "28" : "14") + "00000014080200000000000000");
				File.WriteAllBytes(folder + "logo-" + i + ".png", png);
			}
			GameSession.Start("CasualPortal");
			// The first logo is drawn at 40x20 under a 1x1 overlay whose alpha is between 0.1 and
			// 0.9, so a fade is under way.
			Assert.Matches("drawn: 40x20 .*; 1x1 .* alpha 0\\.[1-9]", GameSession.Show());
			// After 1.5 s the full-screen 1x1 overlay is fully transparent.
			Assert.Contains("1x1 at 0,0 1024x768 alpha 0.00", GameSession.Play("wait 1.5", "show"));
			Assert.Contains("drawn: 20x20", GameSession.Play("wait 3", "show"));
			// Two taps skip the logos that are left, and SceneMain is then loaded.
			GameSession.Play("tap 10 10", "tap 10 10", "wait 1");
			Assert.Equal("SceneMain", Application.loadedLevelName);
		}
		finally
		{
			// Deletes the whole Data folder, not just the Logos folder.
			Directory.Delete(Application.dataPath + "/Data", true);
		}
	}

	[Fact]
	public void KongregatePageCallbackFillsTheUserFields()
	{
		GameSession.Start("Kongregate");
		// Captures the two arguments the build passed to initAPI in its page calls.
		Match init = Regex.Match(string.Join("\n", Application.ExternalCalls), @"initAPI\('([^']+)','(\w+)'\)");
		// Answers with those two arguments and a pipe-separated payload; the asserts show its
		// parts land in userId, username and gameAuthToken, in that order.
		GameSession.Play("page " + init.Groups[1].Value + " " + init.Groups[2].Value + " 4711|someone|abc123");
		Assert.True(PlatformKongregateBehaviour.isKongregateReady);
		Assert.Equal(4711, PlatformKongregateBehaviour.userId);
		Assert.Equal("someone", PlatformKongregateBehaviour.username);
		Assert.Equal("abc123", PlatformKongregateBehaviour.gameAuthToken);
	}
}
