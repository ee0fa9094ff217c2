/*
 * Plays the PC build through text commands (click, drag, wheel, key, type, wait, pause, resize)
 * sent by GameSession, then checks the result either in the "show" dump or straight on the game's
 * singletons and static globals. Each test calls GameSession.Start, directly or through
 * SecondLaunch and OpenBoard, so it begins from reset static state and, unless keepSave is passed,
 * an empty save. The tests depend on that reset and on running one at a time, which the
 * assembly-level CollectionBehavior enforces. Most tests wait after each action so that animations
 * and panel slides finish before any state is read.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 10, 11, 12, 15, 16, 17 and 26 on the PC build, played through the player's commands.</summary>
public class MenuJobTests
{
	/// <summary>
	/// Both properties go back to SceneMain.Instance on every read, so after each GameSession.Start
	/// they point at the new scene, not at objects from an earlier session.
	/// </summary>
	internal static SceneMain Main { get { return SceneMain.Instance; } }
	internal static Board TheBoard { get { return Main.TheBoard; } }

	/// <summary>A second launch (the first one saved on pause), the start nag closed: the game menu is open.</summary>
	internal static void SecondLaunch(bool online = false)
	{
		GameSession.Start(online: online);
		// The pause is what writes the save that the keepSave start reads back. The resume returns
		// the game to a normal running state before the second Start.
		GameSession.Play("click ButtonContinue", "wait 1", "pause", "resume");
		// keepSave skips emptying the data folder and the save root, so this start counts as a
		// second launch, and the start nag no longer opens over the menu.
		GameSession.Start(keepSave: true, online: online);
		GameSession.Play("click ButtonContinue", "wait 1");
	}

	/// <summary>Menu → Boards → the third row, standard/003.</summary>
	internal static void OpenBoard(bool online = false)
	{
		SecondLaunch(online);
		// Item-002 is zero-based, which is why later asserts expect standard/003 here and
		// standard/004 after Next. The 3-second wait lets the board deal before tiles are read.
		GameSession.Play("click Menu.ButtonBoards", "wait 1", "click Item-002", "wait 3");
	}

	/// <summary>The show lines of the tiles, with their types and states.</summary>
	internal static string Tiles()
	{
		// Keeping only the "layer " lines reduces a dump to its tiles, so two dumps compare as
		// plain strings regardless of what the panels and labels show.
		return string.Join("\n", GameSession.Show().Split('\n').Where(l => l.StartsWith("layer ")));
	}

	[Fact]
	public void UndoTapOnAMiddlePairBringsItAndTheLaterPairsBackWithTheLocks()
	{
		OpenBoard();
		Tile[] first = Play.Match();
		GameSession.Play("wait 2");
		// Taken after the first pair only. Undoing the second and third pairs must give back
		// exactly this text, locked states included.
		string before = Tiles();
		Tile[] second = Play.Match();
		Play.Match();
		GameSession.Play("wait 2");
		Assert.Equal(3, TheBoard.UndoList.Count);

		// second[1] belongs to the middle entry of the undo list. Tapping it undoes that pair and
		// every later pair: the list goes from 3 entries to 1, and only the first pair's entry is
		// left.
		GameSession.Play(Play.At(second[1]), "wait 2");

		Assert.Equal(new[] { first[0] }, TheBoard.UndoList.Select(u => u.TileA));
		Assert.Equal(before, Tiles());
		// Each undone tile has to land back on its recorded OriginalPosition, not just somewhere
		// close to it.
		Assert.All(second, t => Assert.Equal(t.OriginalPosition, t.transform.localPosition));
	}

	[Fact]
	public void UndoToTheNewestPairReturnsOnlyItAndDraggingTheListScrollsItNotTheBoard()
	{
		OpenBoard();
		Play.Match();
		Play.Match();
		Tile[] last = Play.Match();
		GameSession.Play("wait 2");
		Vector3 boardAt = TheBoard.transform.localPosition;
		Vector3 list = Main.CameraGame.WorldToScreenPoint(TheBoard.ColliderUndoList.transform.position);
		// The drag begins 20 pixels above the centre of the list's collider and moves 0
		// horizontally and 60 vertically. It has to move the list within (UndoListPositionStartY,
		// UndoListPositionEndY] and leave the board where it was.
		GameSession.Play("drag " + list.x + " " + (list.y + 20) + " 0 60", "wait 0.1");
		Assert.True(TheBoard.TransformUndoList.localPosition.y > TheBoard.UndoListPositionStartY);
		Assert.True(TheBoard.TransformUndoList.localPosition.y <= TheBoard.UndoListPositionEndY);
		Assert.Equal(boardAt, TheBoard.transform.localPosition);

		// Tapping last[0], a tile of the newest pair, undoes only that pair, so the count drops
		// from 3 to 2.
		GameSession.Play("wait 2", Play.At(last[0]), "wait 2");
		Assert.Equal(2, TheBoard.UndoList.Count);
		Assert.All(last, t => Assert.NotEqual(Tile.TILE_STATE.MATCHED, t.State));
	}

	[Fact]
	public void RestartDealsTheSameBoardAgainAndNextOpensTheFollowingRow()
	{
		OpenBoard();
		int tiles = TheBoard.NumTilesInBoard;
		Play.PlayOut();
		GameSession.Play("click Finished.ButtonRestart", "wait 3");
		Assert.Contains("board: PLAYING standard/003, time 0.0", GameSession.Show());
		// After a restart the number of unmatched tiles must equal the count read before playing,
		// which shows the same layout was dealt again.
		Assert.Equal(tiles, TheBoard.BoardList.Count(t => t.State != Tile.TILE_STATE.MATCHED));
		Assert.Empty(TheBoard.UndoList);

		Play.PlayOut();
		GameSession.Play("click Finished.ButtonNext", "wait 3");
		Assert.Contains("board: PLAYING standard/004", GameSession.Show());
	}

	[Fact]
	public void NextGoesOnInTheFullListWhenAFilteredListWasShown()
	{
		OpenBoard();
		Play.PlayOut();
		// ButtonListFinished filters the list to finished boards. Only standard/003 is finished,
		// so the filtered list has one row, and Item-000 below is that board.
		GameSession.Play("click ButtonMenu", "wait 1", "click Menu.ButtonBoards", "wait 1", "click ButtonListFinished", "wait 1");
		Assert.Equal(new[] { "standard/003" }, Main.TheBoardList.ListCurrentBoardItems.Select(b => b.BoardFile));
		GameSession.Play("click Item-000", "wait 3");
		Play.PlayOut();
		GameSession.Play("click Finished.ButtonNext", "wait 3");
		Assert.Contains("board: PLAYING standard/004", GameSession.Show());
		// Next has to step through the full list (003 to 004) and switch the list type back to
		// ALL, even though the board was opened from the filtered list.
		Assert.Equal(Board.LIST_TYPE.ALL, Main.TheBoardList.ListType);
	}

	[Fact]
	public void WheelZoomsBetweenTheFittedSizeAndTwiceAndDragPansWithinTheClamp()
	{
		OpenBoard();
		Transform board = TheBoard.transform;
		GameSession.Play("drag 500 380 120 80", "wait 0.5");
		// At scale 1 the board fills the screen, so a drag does not pan and the position stays at
		// zero.
		Assert.Equal(Vector3.zero, board.localPosition);
		// A drag that starts and ends on a free tile pans; it selects nothing.
		Vector3 free = Main.CameraGame.WorldToScreenPoint(TheBoard.MatchableList[0].TheBoxCollider.bounds.center);
		GameSession.Play("drag " + (free.x - 4) + " " + free.y + " 8 0", "wait 0.5");
		Assert.Null(TheBoard.SelectedTile);

		GameSession.Play("wheel 0.5", "wait 0.5");
		// From scale 1 a wheel of 0.5 gives 1.5. The wheel of 5 that follows stops at the cap of
		// 2, and the 3000-pixel drag stops at the clamp checked below.
		Assert.Equal(1.5f, board.localScale.x, 3);
		GameSession.Play("wheel 5", "wait 0.5", "drag 500 380 3000 3000", "wait 0.5");
		Assert.Equal(2f, board.localScale.x, 3);
		Rect screen = Main.tk2dCameraGame.ScreenExtents;
		// The pan clamp is half the screen width times the background's x scale. The drag has to
		// reach a positive x no larger than that.
		float maxX = screen.width * TheBoard.TransformBackground.localScale.x / 2f;
		Assert.InRange(board.localPosition.x, 1f, maxX);
		Assert.InRange(board.localPosition.y, 1f, screen.height * TheBoard.TransformBackground.localScale.y / 2f);

		GameSession.Play("wheel -5", "wait 0.5");
		// A wheel of -5 stops at the lower cap of 1, and at that scale the board is moved back to
		// the origin.
		Assert.Equal(1f, board.localScale.x, 3);
		Assert.Equal(Vector3.zero, board.localPosition);
	}

	[Fact]
	public void FinishingABoardShowsGoalPopupsAddsTheirStarsAndTheGoalsListShowsProgress()
	{
		OpenBoard();
		Play.PlayOut();
		Assert.Contains("label LabelMessage: Goal completed!", GameSession.Show());
		// Sixty seconds of game time let the goal popups and the star count-up finish before the
		// totals are compared.
		GameSession.Play("wait 60");
		GoalManager goals = Globals.TheGoalManager;
		int rewards = goals.ListGoals.Where(g => g.Obtained).Sum(g => g.StarReward);
		Assert.True(goals.GoalFastGamer1.Obtained);
		// The save started empty, so the star total should be exactly the stars earned on
		// standard/003 plus the rewards of every goal obtained so far.
		Assert.Equal(Main.TheBoardList.ListAllBoardItems[2].CompletedStars.Count(s => s) + rewards, Globals.TheOptions.StarsCount);

		GameSession.Play("click Finished.ButtonBoards", "wait 1", "click ButtonGoals", "wait 1");
		string screen = GameSession.Show();
		Assert.Contains("label Description: Complete 3 boards", screen);
		Assert.Contains("label Progress: Progress: 1 / 3", screen);
		Assert.Contains("label Progress: Progress: " + Globals.TheOptions.StarsCount + " / 25", screen);
	}

	[Fact]
	public void StarsPanelCountsUpToTheNewTotal()
	{
		OpenBoard();
		Play.PlayOut();
		// Right after the board ends, the label still shows a number below the new total. It
		// reaches the total during the wait that follows.
		int shown = int.Parse(Main.TheStarsBehaviour.LabelStars.text);
		Assert.True(shown < Globals.TheOptions.StarsCount);
		GameSession.Play("wait 60");
		Assert.Equal(Globals.TheOptions.StarsCount.ToString(), Main.TheStarsBehaviour.LabelStars.text);
	}

	[Fact]
	public void TrialNagOnStartTimerRunsOnlyWhileTheUpgradePanelIsClosedAndExitNagsThenQuits()
	{
		GameSession.Start();
		string screen = GameSession.Show();
		Assert.Contains("panels: PanelRightUpgrade", screen);
		Assert.Contains("Trial time left: 60 minutes.", screen);
		Assert.Contains("label Label: Play", screen);

		// On a first launch the upgrade panel is open. Ninety seconds pass with it open, and the
		// trial timer must not move.
		GameSession.Play("wait 90");
		Assert.Equal(0f, Globals.DemoTimer.GetElapsedTime(), 1);
		GameSession.Play("click ButtonContinue", "wait 90", "key Escape", "wait 1", "click Menu.ButtonUpgrade", "wait 1");
		// Ninety seconds of play take 60 minutes down to 58.5, and the panel shows that as 58.
		Assert.Contains("Trial time left: 58 minutes.", GameSession.Show());

		GameSession.Play("key Escape", "wait 1", "click ButtonExit", "wait 1");
		screen = GameSession.Show();
		Assert.True(Main.TheUpgradeBehaviour.IsShowingNag());
		Assert.Contains("label Label: Exit", screen);
		Assert.DoesNotContain("label Label: Play", screen);
		// Clicking Exit only opens the nag in its exit form. The game quits only when Continue on
		// that nag is clicked.
		Assert.False(GamePlayer.HasQuit);
		GameSession.Play("click ButtonContinue");
		Assert.True(GamePlayer.HasQuit);
	}

	[Fact]
	public void KeyEntryRefusesAWrongOrEmptyKeyAndEscapeCancelsIt()
	{
		GameSession.Start();
		GameSession.Play("click ButtonContinue", "wait 1", "key Escape", "wait 1", "click Menu.ButtonUpgrade", "wait 1", "click ButtonRestore", "wait 1");
		Assert.Contains("label LabelMessage: Enter your registration key:", GameSession.Show());
		GameSession.Play("type ABCD-1234");
		Assert.Equal("ABCD-1234", Main.TheMessageBoxBehaviour.TextInput.Text);
		GameSession.Play("click ButtonConfirm", "wait 1");
		Assert.Contains("label LabelMessage: The registration key is not valid.", GameSession.Show());

		// Confirming with nothing typed gets the same refusal as a wrong key.
		GameSession.Play("click ButtonOK", "wait 1", "click ButtonRestore", "wait 1", "click ButtonConfirm", "wait 1");
		Assert.Contains("label LabelMessage: The registration key is not valid.", GameSession.Show());

		GameSession.Play("click ButtonOK", "wait 1", "click ButtonRestore", "wait 1", "type ABC", "key Escape", "wait 1");
		Assert.False(Main.TheMessageBoxBehaviour.IsActive);
		// After the wrong, empty and cancelled keys, the game is still in trial mode, no key is
		// stored, and the trial timer is still running.
		Assert.True(Globals.IsTrialMode() && !Globals.TheOptions.KulKar);
		Assert.Equal(string.Empty, Globals.TheOptions.RegistrationKey);
		Assert.NotNull(Globals.DemoTimer);
	}

	[Fact]
	public void TrialTimeOutShowsTheExitingNagWhichEscapeCannotCloseAndIsSaved()
	{
		GameSession.Start();
		GameSession.Play("click ButtonContinue", "wait 1");
		// Restarting the timer with the single value 2f lets three seconds of waiting run the
		// trial out.
		Globals.DemoTimer.Start(new float[] { 2f });
		GameSession.Play("wait 3");
		Assert.True(Globals.TheOptions.HasExpired);
		Assert.True(Main.TheUpgradeBehaviour.IsShowingNag() && Main.TheUpgradeBehaviour.isExiting);
		GameSession.Play("key Escape", "wait 1");
		// On the exiting nag, Escape does not close the upgrade panel.
		Assert.True(Main.TheUpgradeBehaviour.IsActive);

		GameSession.Start(keepSave: true);
		// Once the trial has expired and that state is saved, a new start creates no trial timer
		// and opens straight on the exiting nag.
		Assert.Null(Globals.DemoTimer);
		Assert.True(Main.TheUpgradeBehaviour.IsShowingNag() && Main.TheUpgradeBehaviour.isExiting);
		Assert.Contains("label Label: Exit", GameSession.Show());
	}

	[Fact]
	public void EscapeClosesTheMessageBoxThenTheRightPanelThenTogglesTheMenu()
	{
		OpenBoard();
		// On this offline session, clicking the bundle background ScBackground-07 opens a message
		// box over the options panel.
		GameSession.Play("click ButtonMenu", "wait 1", "click ButtonOptions", "wait 1", "click ScBackground-07", "wait 1");
		Assert.True(Main.TheMessageBoxBehaviour.IsActive);

		// Each Escape closes only the topmost layer: first the message box, then the right panel,
		// then the left menu. After that, Escape and the Menu key toggle the menu.
		GameSession.Play("key Escape", "wait 1");
		Assert.False(Main.TheMessageBoxBehaviour.IsActive);
		Assert.Equal(Main.TheOptionsBehaviour, Main.CurrentRightPanel);
		GameSession.Play("key Escape", "wait 1");
		Assert.Null(Main.CurrentRightPanel);
		Assert.Equal(Main.TheGameMenuBehaviour, Main.CurrentLeftPanel);
		GameSession.Play("key Escape", "wait 1");
		Assert.Null(Main.CurrentLeftPanel);
		GameSession.Play("key Escape", "wait 1");
		Assert.Equal(Main.TheGameMenuBehaviour, Main.CurrentLeftPanel);
		GameSession.Play("key Menu", "wait 1");
		Assert.Null(Main.CurrentLeftPanel);

		// A panel that gives way to another while it slides in, and is opened again at once, stays open.
		GameSession.Play("key Escape", "wait 1", "click Menu.ButtonBoards", "wait 0.3", "click ButtonOptions", "wait 0.3", "click Menu.ButtonBoards", "wait 1");
		Assert.Equal(Main.TheBoardList, Main.CurrentRightPanel);
		Assert.True(Main.TheBoardList.GetPanelTransform().gameObject.activeSelf);
	}

	[Fact]
	public void MenuKeyIsIgnoredOnTheTutorialPromptAndPauseSavesTheBoard()
	{
		GameSession.Start();
		// The first launch ends on the tutorial prompt, where the Menu key opens no left panel.
		// OpenBoard then begins a new session.
		GameSession.Play("click ButtonContinue", "wait 1", "key Menu", "wait 1");
		Assert.Null(Main.CurrentLeftPanel);

		OpenBoard();
		Play.Match();
		GameSession.Play("wait 2", "pause");
		string tiles = Tiles();
		GameSession.Start(keepSave: true);
		Assert.Equal(tiles, Tiles());
	}

	[Fact]
	public void ResizingTheWindowLaysTheScreenOutAgainAndKeepsTheBoard()
	{
		OpenBoard();
		Play.Match();
		GameSession.Play("wait 2", "click ButtonMenu", "wait 1");
		string tiles = Tiles();
		Vector3 menu = Main.GoButtonMenu.transform.position;
		// An anchored label offset by half its width, free on both axes, and a vertical list.
		GameObject go = new GameObject("AnchoredLabel");
		tk2dTextMesh label = go.AddComponent<tk2dTextMesh>();
		label.font = Main.FontNormal;
		label.text = "Anchored";
		GuiAnchor anchor = go.AddComponent<GuiAnchor>();
		anchor.tk2dTextMesh = label;
		// An x share of -0.5 shifts the label by half its own width. With that offset and the
		// scrollable area attached, one anchor covers both axes and a vertical list.
		anchor.tk2dTextMeshPercentageDimensions = new Vector2(-0.5f, 0f);
		anchor.tk2dUIScrollableArea = go.AddComponent<tk2dUIScrollableArea>();
		GameSession.Play("wait 1");
		Vector3 placed = go.transform.localPosition;
		Assert.NotEqual(0f, placed.x);
		// The game takes the first size change after its start for the window settling and lays out from the second.
		GameSession.Play("resize 1280 720", "wait 1", "resize 1600 900", "wait 1");
		Assert.Equal(placed, go.transform.localPosition);
		Assert.Equal(Main.tk2dCameraGame.ScreenExtents.height, anchor.tk2dUIScrollableArea.VisibleAreaLength);
		// The hidden right panel sits 10 units beyond the screen height, so it moves with every
		// resize.
		Assert.Equal(Main.tk2dCameraGame.ScreenExtents.height + 10, SceneMain.POSITION_RIGHT_PANEL_HIDE.y);
		Assert.NotEqual(menu.x, Main.GoButtonMenu.transform.position.x);
		Assert.Equal(tiles, Tiles());
		// A resize must leave the board and its undo list as they were: the tiles are unchanged
		// and the one undo entry remains.
		Assert.Single(TheBoard.UndoList);
	}
}
