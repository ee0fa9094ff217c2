using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Norvitia;
using Xunit;

/// <summary>Jobs 29 (Friends) and 30 (the Mac social plug-in's own GUI) on the Mac App Store build, with the servers stand-in.</summary>
public class FriendsJobTests
{
	/// <summary>
	/// The uids the tests use to find friends and server users; Ada is the player.
	/// </summary>
	const string Ada = "100001", Bram = "100002", Cleo = "100003";
	/// <summary>The rows after the login: Ada, the player, has the star of the Facebook goal.</summary>
	static readonly string[] Listed = { "1. Bram K. 7", "2. Ada 1", "2. Cleo 1" };
	/// <summary>Menu → Friends again: the open panel closes and shows, which logs in again once registered.</summary>
	static readonly string[] Reopen = { "click ButtonFriends", "wait 1", "click ButtonFriends", "wait 1" };

	[DllImport("SocialNetworkingPlugin")]
	static extern void SocialStandIn_FailNext(int count);

	/// <summary>
	/// Both read their singletons on each use, so they follow the new objects after each
	/// GameSession.Start.
	/// </summary>
	static FacebookBehaviour Fb { get { return FacebookBehaviour.Instance; } }
	static FriendsBehaviour Panel { get { return SceneMain.Instance.TheFriendsBehaviour; } }

	/// <summary>A second launch (menu open), the score server holding Bram (7 stars) and Cleo (1); menu → Friends, then Login unless told.</summary>
	static void OpenFriends(bool login = true)
	{
		// Clears failures left by an earlier test, since the count lives in the native library,
		// not in this process's managed state.
		SocialStandIn_FailNext(0);
		GameSession.Start("MacAppStore", online: true);
		GameSession.Play("click ButtonContinue", "wait 1", "pause", "resume");
		lock (GameSession.Servers.ScoreUsers)
		{
			// Clearing also drops Ada, so she is back on the server only once the game registers
			// her again.
			GameSession.Servers.ScoreUsers.Clear();
			GameSession.Servers.ScoreUsers[Bram] = new GameServers.ScoreUser { Did = 1, Did2 = 5, Score = 7 };
			GameSession.Servers.ScoreUsers[Cleo] = new GameServers.ScoreUser { Did = 2, Did2 = 5, Score = 1 };
		}
		GameSession.Start("MacAppStore", keepSave: true, online: true);
		GameSession.Play("click ButtonContinue", "wait 1", "click ButtonFriends", "wait 1");
		if (login)
		{
			GameSession.Play("click ButtonLogin");
			// The ?. is needed because Ada is missing from the server until registration, and the
			// wait holds until her score equals the local StarsCount.
			GameSession.Until(() => Rows().SequenceEqual(Listed) && OnServer(Ada)?.Score == Globals.TheOptions.StarsCount);
		}
	}

	/// <summary>The rows top to bottom, "position name stars", once every picture has come.</summary>
	static string[] Rows()
	{
		// Only visible rows, top first, since a higher local y is nearer the top.
		FriendItem[] rows = Panel.ListFriendItems.Where(i => i.gameObject.activeInHierarchy).OrderByDescending(i => i.transform.localPosition.y).ToArray();
		// Gives no rows while any picture is still downloading, so a wait comparing with Listed
		// never matches a half-filled panel.
		return rows.All(i => i.DownloadTexture.isDone) ? rows.Select(i => i.LabelPosition.text + " " + i.LabelName.text + " " + i.LabelStars.text).ToArray() : new string[0];
	}

	/// <summary>
	/// Single throws when the uid is missing or appears twice, so a duplicated player fails the
	/// test here.
	/// </summary>
	static FacebookFriend Friend(string uid) { return Fb.friends.Single(f => f.uid == uid); }

	static GameServers.ScoreUser OnServer(string uid)
	{
		lock (GameSession.Servers.ScoreUsers)
			return GameSession.Servers.ScoreUsers.GetValueOrDefault(uid);
	}

	/// <summary>What Debug.Log printed while the action ran and until the log satisfied the condition.</summary>
	static string Logged(Action act, Func<string, bool> until = null)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		// Console output is redirected for the action and the wait; finally puts the old writer
		// back even when either throws, so later tests print normally.
		Console.SetOut(log);
		try
		{
			act();
			if (until != null)
				GameSession.Until(() => until(log.ToString()));
		}
		finally { Console.SetOut(console); }
		return log.ToString();
	}

	[Fact]
	public void LoginShowsWaitingThenFriendsByStarsWithThePlayerAndTheInviteRow()
	{
		OpenFriends(login: false);
		GameSession.Play("click ButtonLogin");
		Assert.True(Panel.TransformSpriteWaiting.gameObject.activeSelf);

		GameSession.Until(() => Rows().SequenceEqual(Listed));

		Assert.Equal(Listed, Rows());
		Assert.False(Panel.TransformSpriteWaiting.gameObject.activeSelf);
		Assert.True(Panel.ItemInviteFriend.gameObject.activeInHierarchy);
		Assert.Equal("Invite a friend", Panel.ItemInviteFriend.LabelName.text);
		// Login also registers the player, whose id on the server is CurrentPlayerDID.
		Assert.Equal(Globals.TheOptions.CurrentPlayerDID, OnServer(Ada).Did);

		const string sent = "label LabelMessage: Your invitation was sent.";
		GameSession.Play("click InviteFriendItem");
		GameSession.Until(() => GameSession.Show().Contains(sent));
		Assert.Contains(sent, GameSession.Show());
	}

	[Fact]
	public void FinishingABoardUploadsTheNewStars()
	{
		OpenFriends();
		GameSession.Play("click ButtonClose", "click ButtonMenu", "click Menu.ButtonBoards", "wait 1", "click Item-002", "wait 3");
		Play.PlayOut();

		GameSession.Until(() => Globals.TheOptions.StarsCount > 1 && OnServer(Ada).Score == Globals.TheOptions.StarsCount);

		Assert.True(Globals.TheOptions.StarsCount > 1);
		Assert.Equal(Globals.TheOptions.StarsCount, OnServer(Ada).Score);
	}

	[Fact]
	public void TwoFailedLoginsClearTheRegistrationAndShowTheError()
	{
		OpenFriends();
		int did = Globals.TheOptions.CurrentPlayerDID;
		// With two failures queued, the first Reopen keeps the registration and the friends view;
		// the second clears CurrentPlayerDID to -1 and shows the login view with the error text.
		SocialStandIn_FailNext(2);
		try
		{
			GameSession.Play(Reopen);
			Assert.Equal(did, Globals.TheOptions.CurrentPlayerDID);
			Assert.True(Panel.GoFriends.activeSelf);

			GameSession.Play(Reopen);
		}
		finally
		{
			SocialStandIn_FailNext(0);
		}
		Assert.Equal(-1, Globals.TheOptions.CurrentPlayerDID);
		Assert.True(Panel.GoLogin.activeSelf);
		Assert.False(Panel.GoFriends.activeSelf);
		Assert.Equal(Globals.TextManager.GetText("facebook error", "") + Globals.TextManager.GetText("CHECK INTERNET", ""), Panel.LabelMessage.text);
	}

	[Fact]
	public void FriendsFailingBeforeThePlayerComesTakeTheLoginRetry()
	{
		OpenFriends(login: false);
		// Calls the private friends-list handler by reflection with the error "timed out" and a
		// null result, so the friends fail before the player arrives.
		typeof(FacebookBehaviour).GetMethod("EventFacebookFriendListFetched", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(Fb, new object[] { "timed out", null });
		Dictionary<string, object> me = new Dictionary<string, object> { ["uid"] = 100001.0, ["first_name"] = "Ada" };
		// The player arrives as one entry of a "data" list, uid a double; with the friends already
		// failed, the log must tell of one login retry.
		string log = Logged(() => Fb.EventFacebookCurrentPlayerFetched(null, new Dictionary<string, object> { ["data"] = new List<object> { me } }));
		Assert.Contains("Failed retrieving player/friends. Re-trying login once.", log);
	}

	[Fact]
	public void PluginGuiCallsReachTheStandInAndItsEventsComeBackToTheListener()
	{
		OpenFriends(login: false);
		Assert.Contains("Init Facebook, Login to Facebook (requires init)", GameSession.Show());

		// Presses the plug-in's own GUI buttons by their text, then waits until the friends graph
		// result naming Bram is logged.
		string log = Logged(() => GameSession.Play("click Init Facebook", "click Login to Facebook (requires init)", "wait 0.2",
			"click Get Access Token (requires login)", "click Show a Dialog (requires login)", "click Get Friends Graph Request (requires login)",
			"click Share via Email", "click Show Twitter Intent (no login required)", "click Login to Twitter (requires init)", "wait 0.2"),
			l => l.Contains("\"name\":\"Bram K.\""));

		Assert.Contains("facebookLoginEvent with access token received", log);
		Assert.Matches("access token: standin-token-\\d+", log);
		Assert.Matches("dialogFinishedWithUrlEvent: http://sample-site.example\\?post_id=\\d+", log);
		Assert.Contains("\"name\":\"Bram K.\"", log);
		Assert.Contains("didShareItemsEvent", log);
		Assert.Contains("webIntentFinishedEvent", log);
		Assert.Contains("twitterLoginFailedEvent: Attempted to login before receiving a request token", log);

		// One queued failure makes the next share end as cancelled.
		SocialStandIn_FailNext(1);
		Assert.Contains("didFailToShareItemsEvent: The user cancelled sharing", Logged(() => GameSession.Play("click Share on Facebook (no login required)", "wait 0.2")));

		// A queued action that queues another: each runs once.
		TwitterMacThreadingHelper helper = Prime31.AbstractManager.getThreadingCallbackHelper();
		int outer = 0, inner = 0;
		helper.enabled = true;
		// The outer action queues the inner one; after 0.2 s each has run exactly once, so neither
		// ran again nor was dropped.
		helper.addActionToQueue(() => { outer++; helper.addActionToQueue(() => inner++); });
		GameSession.Play("wait 0.2");
		Assert.Equal((1, 1), (outer, inner));
	}

	[Fact]
	public void ReloginMergesThePlayerIntoTheFriendsOnceAndKeepsTheRows()
	{
		OpenFriends();
		// Kept to check below that relogin reuses the same FriendItem objects.
		FriendItem[] rows = Panel.ListFriendItems.ToArray();
		FacebookFriend player = Fb.currentPlayer;
		Assert.Same(player, Friend(Ada));

		GameSession.Play(Reopen);
		// Waits until a new currentPlayer object has replaced the old one and is among the
		// friends.
		GameSession.Until(() => Fb.currentPlayer != player && Fb.friends.Contains(Fb.currentPlayer));

		Assert.Equal(rows, Panel.ListFriendItems);
		// Still three friends: the player was merged in, not added a second time.
		Assert.Equal(3, Fb.friends.Length);
		Assert.Same(Fb.currentPlayer, Friend(Ada));
		Assert.Same(player.friendItem, Fb.currentPlayer.friendItem);
		Assert.Equal(Listed, Rows());
	}

	[Fact]
	public void RegisterRetriesOnceOnAnHttpErrorOrCodeOneOnly()
	{
		OpenFriends();
		DragonConnection.ServerUrl = "http://scores.norvitia.example/missing/";
		string log = Logged(() => Fb.RegisterNewUser(), l => l.Contains("DragonEventRegisterNewUsere error"));
		Assert.Single(log.Split('\n'), l => l.StartsWith("Retrying DragonEventRegisterNewUsere"));
		Assert.Contains("DragonEventRegisterNewUsere error: HTTP error: 404", log);

		DragonConnection.ServerUrl = "http://scores.norvitia.example/dragon/";
		// Clears the users so that OnServer(Ada) stays null until a retry registers her.
		lock (GameSession.Servers.ScoreUsers)
			GameSession.Servers.ScoreUsers.Clear();
		// A reply of code=2 gives no retry; code=1 retries, and the retry registers Ada.
		Assert.DoesNotContain("Retrying", Logged(() => Fb.DragonEventRegisterNewUser("code=2", false)));
		Assert.Contains("Retrying", Logged(() => Fb.DragonEventRegisterNewUser("code=1", false), l => OnServer(Ada) != null));
		Assert.NotNull(OnServer(Ada));
	}

	[Fact]
	public void GetIdsFindsAFriendByUidElseById()
	{
		OpenFriends();
		// Bram is found by uid and gets id 9 and 8 stars; the next call has an empty uid and finds
		// him by id 9, moving his stars to 12 and keeping him on top.
		Fb.DragonEventGetIds("id=9&uid=" + Bram + "&score=8", false);
		Assert.Equal(9, Friend(Bram).did);
		Assert.Equal(8, Friend(Bram).stars);
		Fb.DragonEventGetIds("id=9&uid=&score=12", false);
		Assert.Equal(12, Friend(Bram).stars);
		Assert.Equal("1. Bram K. 12", Rows()[0]);
	}

	[Fact]
	public void StarsFromTheServerOnlyGoUpForFriendsAndThePlayer()
	{
		OpenFriends();
		lock (GameSession.Servers.ScoreUsers)
		{
			// Bram drops from 7 to 3, Cleo rises from 1 to 5 and Ada to 20; after relogin Bram
			// keeps 7, Cleo shows 5, and the player's StarsCount becomes 20.
			GameSession.Servers.ScoreUsers[Bram].Score = 3;
			GameSession.Servers.ScoreUsers[Cleo].Score = 5;
			GameSession.Servers.ScoreUsers[Ada].Score = 20;
		}
		string[] raised = { "1. Ada 20", "2. Bram K. 7", "3. Cleo 5" };

		GameSession.Play(Reopen);
		GameSession.Until(() => Rows().SequenceEqual(raised));

		Assert.Equal(raised, Rows());
		Assert.Equal(20, Globals.TheOptions.StarsCount);
	}
}
