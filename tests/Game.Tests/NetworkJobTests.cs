/*
 * Covers the jobs that talk to the servers behind HTTP_PROXY: online options, promo messages,
 * error reports and asset bundle downloads. Tests that start online read the server replies by
 * polling with GameSession.Until, which runs game time between short real sleeps. Tests that call
 * parsers and URL builders directly go through reflection or static fields. Any static field a
 * test overrides is either reset by the next GameSession.Start or restored in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>The jobs that reach the game's servers (the servers stand-in), and the rules they rest on.</summary>
public class NetworkJobTests
{
	static List<Dictionary<string, string>> Reports()
	{
		// The copy is taken under a lock on the list, so the test gets a fixed snapshot while
		// reports may still be arriving.
		lock (GameSession.Servers.ErrorReports)
			return GameSession.Servers.ErrorReports.ToList();
	}

	static MessageBoxBehaviour Box { get { return SceneMain.Instance.TheMessageBoxBehaviour; } }

	[Fact]
	public void OnlineOptionsReplaceTheDefaultsAndAreSaved()
	{
		GameSession.Start("MacAppStore", online: true);
		// Until gives up after 300 rounds, so the assert on the next line is the real check, not
		// the wait.
		GameSession.Until(() => OnlineOptions.showrating == 1);
		Assert.Equal(1, OnlineOptions.showrating);
		// The value also has to be written to the save under its s.oo. key, so it can be read back
		// on the next launch.
		Assert.Equal(1, Globals.TheSavegame.save.GetInt("s.oo.showrating"));
	}

	[Fact]
	public void OnlineOptionsReplyIsReadAsKeyValuePairs()
	{
		MethodInfo parse = typeof(OnlineOptions).GetMethod("ParseText", BindingFlags.Static | BindingFlags.NonPublic);
		// The reply mixes \r\n, \n and ';' separators and puts spaces around '='. The key allowFB
		// gets the non-numeric "yes" and reads 0. The empty showad1 value leaves it at 1. A key
		// the game does not know is skipped without failing.
		parse.Invoke(null, new object[] { "showrating = 1;\r\nallowFB=yes;showad1=;unknown=2;assetbundleurl=http://cdn.example/a/;\n" });
		Assert.Equal(1, OnlineOptions.showrating);
		Assert.Equal(0, OnlineOptions.allowFB);
		Assert.Equal(1, OnlineOptions.showad1);
		Assert.Equal("http://cdn.example/a/", OnlineOptions.assetbundleurl);
	}

	[Fact]
	public void PromoMessageComesOnTheSixthQuickResumeAndOpensItsLink()
	{
		GameSession.Start("WindowsStore", online: true);
		// Each pause and resume pair counts as one quick resume. PROMO_COUNT of them has to
		// trigger the check that brings up the promo box.
		for (int i = 0; i < NorvitiaNetwork.PROMO_COUNT; i++)
			GameSession.Play("pause", "resume");
		GameSession.Until(() => Box.IsActive);
		Assert.Contains("New boards", Box.LabelMessage.text);
		GameSession.Play("click ButtonConfirm");
		Assert.Equal("http://www.norvitia.example/mahjongsolitaireepic/", Application.OpenedURLs.Last());
	}

	[Fact]
	public void PromoNeedsFourLinesAndIsShownOncePerId()
	{
		GameSession.Start();
		// A message with only three lines shows nothing. The fourth line, the link, is required.
		NorvitiaNetwork.Instance.ProcessNewMessage("Spring\r\nTitle\r\nNo link");
		Assert.False(Box.IsActive);
		NorvitiaNetwork.Instance.ProcessNewMessage("Spring\r\nTitle\r\nFirst\\nSecond\r\nhttp://promo.example/");
		// The first line is the id and is not shown. The title and the text are separated by a
		// blank line, and an escaped \n inside the text becomes a real line break.
		Assert.Equal("Title\n\nFirst\nSecond", Box.LabelMessage.text);
		NorvitiaNetwork.Instance.ProcessNewMessage("Summer\nOther\nText\nhttp://promo.example/2");
		// While one promo is open, a second one does not replace it.
		Assert.Equal("Title\n\nFirst\nSecond", Box.LabelMessage.text);
		GameSession.Play("click ButtonCancel");
		NorvitiaNetwork.Instance.ProcessNewMessage("SPRING\nAgain\nText\nhttp://promo.example/");
		// Ids are compared without regard to case, so SPRING counts as the already-shown Spring
		// and is skipped. Summer was never displayed, so it can still be shown.
		Assert.False(Box.IsActive);
		NorvitiaNetwork.Instance.ProcessNewMessage("Summer\nOther\nText\nhttp://promo.example/2");
		Assert.True(Box.IsActive);
	}

	[Fact]
	public void AnExceptionFromThePageIsReportedToTheErrorLogOnce()
	{
		GameSession.Start("Kongregate", online: true);
		int before = Reports().Count;
		string page = "page PlatformKongregateBehaviour(Clone) OnKongregateAPILoaded nobody";
		GameSession.Play(page, page);
		GameSession.Until(() => Reports().Count > before);
		// This extra real-time pause gives a duplicate report the chance to arrive before
		// Assert.Single checks that only one report was sent.
		Thread.Sleep(200);
		Dictionary<string, string> report = Assert.Single(Reports().Skip(before));
		Assert.StartsWith("FormatException", report["Error"]);
		Assert.Contains("OnKongregateAPILoaded", report["StackTrace"]);
		Assert.EndsWith(" - Kongregate", report["Product"]);
		Assert.Equal("SceneMain", report["LoadedLevelName"]);
	}

	[Fact]
	public void ErrorLogTakesWarningsAndExceptionsOnceEachAndAtMostFive()
	{
		GameSession.Start(online: true);
		int before = Reports().Count;
		Debug.Log("not an error");
		Debug.LogError("not sent either");
		for (int i = 0; i < 7; i++)
			Debug.LogWarning("warning " + Math.Max(0, i - 1));
		Debug.LogException(new InvalidOperationException("over the limit"));
		GameSession.Until(() => Reports().Count >= before + NorvitiaExceptionHandler.LIMIT_CRASHES);
		GameSession.Play("wait 1");
		// Log and LogError calls are not reported at all. The replies may arrive in any order,
		// which is why the errors are sorted before the compare.
		Assert.Equal(new[] { "warning 0", "warning 1", "warning 2", "warning 3", "warning 4" }, Reports().Skip(before).Select(r => r["Error"]).OrderBy(e => e));
	}

	[Fact]
	public void HdSetIsDownloadedWithItsProgressAndLoadedAtTheNextStart()
	{
		GameSession.Start("MacAppStore");
		// An offline first launch, paused to save, so the next start is a MacAppStore second
		// launch with the network available.
		GameSession.Play("pause");
		GameSession.Start("MacAppStore", keepSave: true, online: true);
		GameSession.Play("click ButtonContinue", "resize 1920 1080", "wait 1", "click ButtonOptions", "wait 1", "click ButtonDownloadHD", "click ButtonConfirm");
		// The progress message appears as soon as the download is confirmed, counting bundles as
		// done / total.
		Assert.Contains("label LabelMessage: 1 / 1", GameSession.Show());
		GameSession.Until(() => Box.IsActive);
		Assert.Equal(Globals.TextManager.GetText("FINISHED DOWNLOADING HD"), Box.LabelMessage.text);
		// A finished download leaves no pending bundle requests behind.
		Assert.Empty(AssetBundleManager.AssetBundleWwws);
		GameSession.Start("MacAppStore", keepSave: true);
		// The next launch loads the downloaded set: the sprite platform becomes 4x, with 42
		// definitions in the first collection.
		Assert.Equal("4x", tk2dSystem.CurrentPlatform);
		Assert.Equal(42, Globals.TheAssetDownloadManager.ListSpriteCollections[0].Data.inst.spriteDefinitions.Length);
	}

	[Fact]
	public void HdDownloadStopsAtAnError()
	{
		GameSession.Start(online: true);
		GameSession.Until(() => OnlineOptions.showrating == 1);
		OnlineOptions.assetbundleurl = "http://download.games.example/missing/";
		string error = null;
		AssetDownloadManager download = Globals.TheAssetDownloadManager;
		download.OnDownloadError = e => error = e;
		download.OnDownloadComplete = () => error = "completed";
		download.Setup(false);
		GameSession.Until(() => error != null);
		// A 404 ends the download through OnDownloadError, not OnDownloadComplete, and the sprite
		// platform stays at 2x.
		Assert.StartsWith("404", error);
		Assert.Equal("2x", tk2dSystem.CurrentPlatform);
		// A retry through Setup asks again rather than getting the failed request back.
		Assert.Empty(AssetBundleManager.AssetBundleWwws);
	}

	[Fact]
	public void AssetBundleUrlHasThePlatformsFolderAndTheBundlesVersion()
	{
		NorvitiaPlatform.PlatformType old = NorvitiaPlatform.platformType;
		// The lambda sets the static platform type before each build, because GetAssetBundleUrl
		// takes the folder from that field.
		Func<NorvitiaPlatform.PlatformType, string, string> url = (type, tk2d) => { NorvitiaPlatform.platformType = type; return Globals.GetAssetBundleUrl("ScMain", tk2d); };
		try
		{
			string online = OnlineOptions.assetbundleurl;
			Assert.Equal(online + "ios/ScMain-2x.unity3d", url(NorvitiaPlatform.PlatformType.iOS, "2x"));
			// Only the iOS 4x case carries the extra -3 suffix in these asserts. Amazon shares the
			// android folder, and MacAppStore shares the pc folder.
			Assert.Equal(online + "ios/ScMain-4x-3.unity3d", url(NorvitiaPlatform.PlatformType.iOS, "4x"));
			Assert.Equal(online + "android/ScMain-2x.unity3d", url(NorvitiaPlatform.PlatformType.Amazon, "2x"));
			Assert.Equal(online + "pc/ScMain-2x.unity3d", url(NorvitiaPlatform.PlatformType.MacAppStore, "2x"));
			Assert.Equal(online + "webplayer/ScMain-2x.unity3d", url(NorvitiaPlatform.PlatformType.Kongregate, "2x"));
			Assert.Equal(online + "windowsstore/ScMain-2x.unity3d", url(NorvitiaPlatform.PlatformType.WindowsStore, "2x"));
			Assert.Equal(online + "windowsphone/ScMain-2x.unity3d", url(NorvitiaPlatform.PlatformType.WindowsPhone, "2x"));
			// These two platform types ignore the online base. One uses a fixed https address, the
			// other a file URL under StreamingAssets in the data path.
			Assert.Equal("https://www.norvitia.example/onlinegames/mahjongsolitaireepic/assets/webplayer/ScMain-2x.unity3d", url(NorvitiaPlatform.PlatformType.Facebook, "2x"));
			Assert.Equal("file://" + Application.dataPath + "/StreamingAssets/pc/ScMain-2x.unity3d", url(NorvitiaPlatform.PlatformType.CasualPortal, "2x"));
		}
		finally
		{
			// Restored in finally, so a failed assert does not leave the other tests on a
			// different platform type.
			NorvitiaPlatform.platformType = old;
		}
	}
}
