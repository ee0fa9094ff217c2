/*
 * Play is the shared driver for SceneMain's board: it finds tiles and turns each tap into a "tile
 * layer row column" command, so every action goes through the same input path as a click.
 * PlayJobTests uses it to check start-up, the tutorial, the board list, dealing, selecting and
 * matching, finishing, the stuck board, hints and shuffles. Deal rewrites the board's tile types
 * in an order built from Locked, a copy of the lock rule, so a test can know which pairs come off
 * and in what order. PlayOut and OpenBoard are also used by the platform tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Plays SceneMain's board through the player: tiles are found on the board, every action is a typed command.</summary>
static class Play
{
	/// <summary>
	/// Reads SceneMain.Instance on every call, so it follows the scene of the latest Start.
	/// </summary>
	public static Board Board { get { return SceneMain.Instance.TheBoard; } }

	/// <summary>Whether the screen shows the text of that ID (a wrapped label shows " / " for a line break).</summary>
	public static bool Shows(string id) { return GameSession.Show().Replace(" / ", " ").Contains(": " + Globals.TextManager.GetText(id).Replace("\n", " ")); }

	public static string At(Tile t) { return "tile " + t.Layer + " " + t.Row + " " + t.Column; }

	public static void Tap(Tile t) { GameSession.Play(At(t)); }

	/// <summary>Taps the pair (a free pair if none is given) and returns it.</summary>
	public static Tile[] Match(Tile[] pair = null)
	{
		// FreePair returns null when no pair is free, so a caller that passes no pair must know
		// one exists.
		pair = pair ?? FreePair();
		GameSession.Play(At(pair[0]), At(pair[1]), "wait 0.1");
		return pair;
	}

	/// <summary>
	/// Returns the first two different tiles in MatchableList order that share a TileType, or null
	/// when no type appears twice among the matchable tiles.
	/// </summary>
	public static Tile[] FreePair()
	{
		List<Tile> open = Board.MatchableList;
		return open.SelectMany(a => open.Where(b => b != a && b.TileType == a.TileType).Select(b => new[] { a, b })).FirstOrDefault();
	}

	/// <summary>A second start (the first one saved on pause), the nag closed, then Boards in the game menu it opens with.</summary>
	public static void OpenBoardList()
	{
		GameSession.Start();
		GameSession.Play("pause");
		// keepSave reuses the save written on pause, so this start is no longer a first launch.
		GameSession.Start(keepSave: true);
		GameSession.Play("click ButtonContinue", "wait 1", "click Menu.ButtonBoards", "wait 1");
	}

	public static void OpenBoard(string row)
	{
		OpenBoardList();
		GameSession.Play("click " + row, "wait 2.5");
	}

	/// <summary>Taps free pairs until the board is finished, shuffling from the no-more-matches panel when stuck.</summary>
	public static void PlayOut()
	{
		// The loop is capped at 300 rounds and stops once the board leaves PLAYING; the assert
		// then fails both when the cap runs out and when the board ends in another state.
		for (int i = 0; i < 300 && Board.BoardState == Board.BOARD_STATE.PLAYING; i++)
		{
			Tile[] pair = FreePair();
			if (pair != null)
				Match(pair);
			else
				GameSession.Play("wait 1", "click NoMoreMatches.ButtonShuffle", "wait 2.5");
		}
		Assert.Equal(Board.BOARD_STATE.COMPLETED, Board.BoardState);
		GameSession.Play("wait 2");
	}

	/// <summary>The lock rule, written from the job: a live tile on the layer above within one cell, or live tiles two columns off on both sides.</summary>
	public static bool Locked(Tile t, ICollection<Tile> live)
	{
		// A tile is near t when it is on the given layer and at most one row away.
		Func<Tile, int, bool> near = (o, layer) => o.Layer == layer && Math.Abs(o.Row - t.Row) <= 1;
		// Example: a tile at layer 0, row 4, column 6 is locked by a live tile at layer 1, row 5,
		// column 7, or by live tiles at columns 4 and 8 on layer 0 in rows 3 to 5; a tile on one
		// side alone does not lock it.
		return live.Any(o => near(o, t.Layer + 1) && Math.Abs(o.Column - t.Column) <= 1)
			|| (live.Any(o => near(o, t.Layer) && o.Column == t.Column - 2) && live.Any(o => near(o, t.Layer) && o.Column == t.Column + 2));
	}

	/// <summary>The test's own deal of the types: one type a pair, the pairs coming off in the returned order (the first two free tiles each time).</summary>
	public static List<Tile[]> Deal()
	{
		// Copies the tiles so that removing them here leaves the board's own list unchanged.
		List<Tile> live = Board.BoardList.ToList();
		List<Tile[]> order = new List<Tile[]>();
		while (live.Count > 1)
		{
			// Each round takes the first two unlocked tiles still live, and removing them lets the
			// next round see the tiles they freed; fewer than two free tiles fails the test.
			Tile[] pair = live.Where(t => !Locked(t, live)).Take(2).ToArray();
			Assert.Equal(2, pair.Length);
			foreach (Tile t in pair)
			{
				// The pairs get types 1, 2, 3 and so on in the order they come off;
				// OriginalTileType is set to the same value, and the sprite is redrawn.
				t.TileType = t.OriginalTileType = order.Count + 1;
				t.SetupSprite();
				live.Remove(t);
			}
			order.Add(pair);
		}
		// Called once, after every type has changed.
		Board.UpdateBoard();
		return order;
	}
}

public class PlayJobTests
{
	static Board B { get { return Play.Board; } }

	[Fact]
	public void StartPicksTheAtlasFromTheScreenHeightAndLoadsSceneMain()
	{
		// Each case gives a screen size and the atlas expected for that height; 768 is the
		// start-up height, so only the other sizes resize and rerun start-up.
		foreach (var (width, height, atlas) in new[] { (1024, 768, "2x"), (480, 320, "1x"), (1920, 1080, "4x") })
		{
			GameSession.Start();
			if (height != 768)
			{
				GameSession.Play("resize " + width + " " + height);
				// Clearing HasRunInit lets GamePlayer.Start run the game's set-up again at the new
				// height.
				Globals.HasRunInit = false;
				GamePlayer.Start();
			}
			Assert.Equal(atlas, tk2dSystem.CurrentPlatform);
			Assert.Equal("SceneMain", Application.loadedLevelName);
			Assert.NotNull(SceneMain.Instance);
			Assert.True(Globals.TextManager != null && Globals.TheOptions != null && Globals.TheGoalManager != null && Globals.ThePlatform != null);
			// The second start-up must still leave exactly one PC platform object.
			Assert.Single(EngineHost.AllGameObjects, g => g.GetComponent<PlatformPcBehaviour>() != null);
		}
	}

	[Fact]
	public void FirstLaunchBlinksTheTutorialPromptUnderTheTrialNag()
	{
		GameSession.Start();
		string screen = GameSession.Show();
		Assert.Contains("panels: PanelRightUpgrade", screen);
		Assert.True(SceneMain.Instance.TheUpgradeBehaviour.isNag);
		Assert.True(Play.Shows("tutorial touch"));
		Assert.DoesNotContain("ButtonMenu", screen);
		tk2dTextMesh prompt = SceneMain.Instance.TheStartupBehaviour.LabelTutorialMessage;
		// Eight samples 0.25 s apart cover two seconds; a spread above 0.5 shows the prompt
		// blinking rather than staying at one alpha.
		float[] alpha = new float[8];
		for (int i = 0; i < alpha.Length; i++)
		{
			GameSession.Play("wait 0.25");
			alpha[i] = prompt.color.a;
		}
		Assert.True(alpha.Max() - alpha.Min() > 0.5f);
	}

	[Fact]
	public void TutorialTakesTwoMatchesThenTheLastStageAndCloses()
	{
		GameSession.Start();
		GameSession.Play("click ButtonContinue", "wait 1", "click ButtonTutorialTouch", "wait 2");
		Assert.Contains("board: PLAYING standard/tutorial", GameSession.Show());
		Assert.True(Play.Shows("tutorial match"));
		Play.Match();
		// After two matches the last stage's text shows; the third match leaves the tutorial open,
		// and the fourth closes it.
		Play.Match();
		GameSession.Play("wait 1.5");
		Assert.True(Play.Shows("tutorial last"));
		Play.Match();
		GameSession.Play("wait 1.5");
		Assert.True(SceneMain.Instance.TheTutorial.IsActive);
		Play.Match();
		GameSession.Play("wait 1.5");
		Assert.False(SceneMain.Instance.TheTutorial.IsActive);
		Assert.False(Play.Shows("tutorial last"));

		// The save written on pause makes the next start open the game menu with no tutorial
		// prompt.
		GameSession.Play("pause");
		GameSession.Start(keepSave: true);
		string screen = GameSession.Show();
		Assert.DoesNotContain("ButtonTutorialTouch", screen);
		Assert.Contains("PanelLeftGameMenu", screen);
	}

	[Fact]
	public void BoardListNumbersTheRowsFiltersThemAndAsksBeforeReplacingATimedGame()
	{
		Play.OpenBoardList();
		BoardList list = SceneMain.Instance.TheBoardList;
		// At two screen pixels a unit, a 12-pixel scroll of the list is no tap on its row.
		GameSession.Play("resize 2048 1536", "wait 1");
		// The fourth row's position is turned into screen pixels with the game camera so the drag
		// starts on it.
		Vector3 fourth = SceneMain.Instance.CameraGame.WorldToScreenPoint(list.ListCurrentBoardItems[3].transform.position);
		// A 12-pixel drag upward from that row, then back to the normal screen size; no row may
		// become current.
		GameSession.Play("drag " + fourth.x + " " + fourth.y + " 0 12", "wait 1", "resize 1024 768", "wait 1");
		Assert.Null(list.CurrentBoardItem);
		Assert.Equal(360, list.ListCurrentBoardItems.Count);
		for (int i = 0; i < 360; i++)
		{
			BoardItem row = list.ListCurrentBoardItems[i];
			// Example: i = 0 gives standard/001, Item-000, "1"; i = 50 gives premium/premium-001;
			// i = 300 gives daily/daily-001 with the label "301".
			string file = i < 50 ? "standard/" + (i + 1).ToString("D3") : i < 300 ? "premium/premium-" + (i - 49).ToString("D3") : "daily/daily-" + (i - 299).ToString("D3");
			Assert.Equal((file, "Item-" + i.ToString("D3"), (i + 1).ToString()), (row.BoardFile, row.name, row.TextBoardNumber.text));
		}
		// On this fresh save no board is finished, so the finished filter is empty and the
		// unfinished filter shows all 360 rows.
		GameSession.Play("click ButtonListFinished");
		Assert.Empty(list.ListCurrentBoardItems);
		GameSession.Play("click ButtonListUnfinished");
		Assert.Equal(360, list.ListCurrentBoardItems.Count);
		// One match starts the clock on the first board, so the game is now timed and under way.
		GameSession.Play("click ButtonListAll", "click Item-000", "wait 2.5");
		Play.Match();

		// Picking another row mid-game asks first, and the current item stays the board being
		// played until the player confirms.
		GameSession.Play("click ButtonMenu", "wait 1", "click Menu.ButtonBoards", "wait 1", "click Item-001", "wait 1");
		Assert.True(Play.Shows("message load board"));
		Assert.Equal("standard/001", list.CurrentBoardItem.BoardFile);
		GameSession.Play("click ButtonConfirm", "wait 2.5");
		// After confirming, the second board starts with its clock at zero.
		Assert.Contains("board: PLAYING standard/002, time 0.0", GameSession.Show());
	}

	[Fact]
	public void PlayingABoardDealsItsFileSelectsShakesAndMatchesWithTheClockFromTheFirstMatch()
	{
		Play.OpenBoard("Item-001");
		string[] lines = File.ReadAllText(Path.Combine(EngineHost.ResourcesFolder, "boards/standard/002.txt")).Split("\r\n");
		List<string> cells = new List<string>();
		// Each "Layer" line is followed by NUM_ROWS lines for that layer, and in the first
		// NUM_COLUMNS characters of each, a '1' marks a tile; for example a second layer whose row
		// 3 starts "0110" gives 1,3,1 and 1,3,2.
		for (int i = 0, layer = -1; i < lines.Length; i++)
			if (lines[i].StartsWith("Layer"))
				for (int r = 0, l = ++layer; r < Board.NUM_ROWS; r++)
					cells.AddRange(lines[i + 1 + r].Take(Board.NUM_COLUMNS).Select((ch, c) => ch == '1' ? l + "," + r + "," + c : null).Where(s => s != null));
		// The dealt tiles must sit on exactly the file's cells; both sides are sorted, so order
		// does not matter.
		Assert.Equal(cells.OrderBy(s => s), B.BoardList.Select(t => t.Layer + "," + t.Row + "," + t.Column).OrderBy(s => s));
		// Every type is positive and used an even number of times, so the deal can always be
		// paired off.
		Assert.All(B.BoardList.GroupBy(t => t.TileType), g => Assert.True(g.Key > 0 && g.Count() % 2 == 0));
		Assert.False(B.StartedTime);

		// A tile locked only by tiles on its own layer, so the shake can be checked on its side
		// neighbours.
		Tile locked = B.BoardList.First(t => t.State == Tile.TILE_STATE.LOCKED && t.ListBeingLockedBy.All(o => o.Layer == t.Layer));
		Play.Tap(locked);
		Assert.NotNull(locked.TweenShake);
		Assert.All(locked.ListBeingLockedBy, t => Assert.NotNull(t.TweenShake));
		Assert.Null(B.SelectedTile);

		Tile[] pair = Play.FreePair();
		Play.Tap(pair[0]);
		// A second tap on the selected tile leaves it selected.
		Play.Tap(pair[0]);
		Assert.Equal(Tile.TILE_STATE.SELECTED, pair[0].State);
		GameSession.Play("wait 1");
		// A second spent with a tile selected does not start the clock; only the first match does.
		Assert.Equal(0f, B.BoardTime);
		Play.Tap(pair[1]);
		Assert.Equal(Tile.TILE_STATE.MATCHED, pair[1].State);
		GameSession.Play("wait 2");
		// The undo entry keeps the pair in tap order, and the matched tiles move under
		// TransformUndoList.
		Assert.Equal(new[] { pair[0], pair[1] }, new[] { B.UndoList[0].TileA, B.UndoList[0].TileB });
		Assert.All(pair, t => Assert.Same(B.TransformUndoList, t.transform.parent));
		// The 2 s wait after the match is expected to read between 1.9 and 2.2 s.
		Assert.InRange(B.BoardTime, 1.9f, 2.2f);
		Assert.Contains("undo: " + pair[0].TileType, GameSession.Show());
	}

	[Fact]
	public void FinishingABoardGivesItsStarsKeepsTheBestTimeMarksItAndSaves()
	{
		Play.OpenBoard("Item-000");
		Play.PlayOut();
		BoardItem item = SceneMain.Instance.TheBoardList.CurrentBoardItem;
		Assert.True(Play.Shows("board finished"));
		// The first star is always earned, the second only with no shuffle used, the third only
		// when the time is below StarTime.
		bool[] stars = { true, !B.HasUsedShuffle, B.BoardTime < B.StarTime };
		Assert.Equal(stars, item.CompletedStars);
		FinishedBehaviour panel = SceneMain.Instance.TheFinishedBehaviour;
		Assert.Equal(stars, new[] { panel.StarCompleted1, panel.StarCompleted2, panel.StarCompleted3 }.Select(s => s.gameObject.activeSelf));
		// The saved time is BoardTime cut to whole seconds.
		Assert.Equal((int)B.BoardTime, item.CompletedTime);
		Assert.Equal(1, Globals.TheGoalManager.NumCompletedBoards);
		Assert.Equal(item.GetSaveInt(), Globals.TheSavegame.save.GetInt("s.b.standard-001"));

		// The second run waits 5 s after its first match, and the earlier time must stay the saved
		// best.
		int best = item.CompletedTime;
		GameSession.Play("click Finished.ButtonRestart", "wait 2.5");
		Play.Match();
		GameSession.Play("wait 5");
		Play.PlayOut();
		Assert.Equal(best, item.CompletedTime);
		GameSession.Play("click Finished.ButtonBoards", "wait 1", "click ButtonListFinished");
		// Only this board is in the finished filter after both runs.
		Assert.Equal(new[] { item }, SceneMain.Instance.TheBoardList.ListCurrentBoardItems);
	}

	[Fact]
	public void NoFreePairShowsTheNoMoreMatchesPanelWhoseShuffleDealsAgain()
	{
		Play.OpenBoard("Item-000");
		List<Tile[]> order = Play.Deal();
		Tile[] last = order[order.Count - 1], before = order[order.Count - 2];
		(before[1].TileType, last[0].TileType) = (last[0].TileType, before[1].TileType);
		foreach (Tile[] pair in order.Take(order.Count - 2))
			Play.Match(pair);
		GameSession.Play("wait 1.5");
		string screen = GameSession.Show();
		Assert.True(Play.Shows("no more matches"), screen);
		Assert.Contains("NoMoreMatches.ButtonShuffle", screen);
		Assert.Null(Play.FreePair());

		GameSession.Play("click NoMoreMatches.ButtonShuffle", "wait 2.5");
		Assert.DoesNotContain("NoMoreMatches.ButtonShuffle", GameSession.Show());
		// The shuffle clears the undo list and deals the four tiles left again so a pair is free.
		Assert.Empty(B.UndoList);
		Assert.Equal(4, B.BoardList.Count);
		Assert.NotNull(Play.FreePair());
	}

	[Fact]
	public void HintTintsAndShakesAFreePairAndIsCounted()
	{
		Play.OpenBoard("Item-001");
		GameSession.Play("click ButtonMenu", "wait 1", "click ButtonHint");
		// Hinted tiles are found by their cyan tint.
		Tile[] hinted = B.BoardList.Where(t => t.SpriteTile.color == new Color(0, 1, 1, 1)).ToArray();
		Assert.Equal(2, hinted.Length);
		Assert.Equal(hinted[0].TileType, hinted[1].TileType);
		Assert.All(hinted, t => Assert.True(t.IsMatchable() && t.TweenHint != null));
		Assert.True(B.HasUsedHint);
		Assert.Equal(1, B.NumHintsUsed);
	}

	[Fact]
	public void ShuffleDropsTheMatchedPairsAndDealsTheRestAgain()
	{
		Play.OpenBoard("Item-001");
		Play.Match();
		Play.Match();
		GameSession.Play("wait 2", "click ButtonMenu", "wait 1", "click Menu.ButtonShuffle", "wait 2.5");
		Assert.Empty(B.UndoList);
		// The second board starts with 20 tiles, and the two matches take 4 off.
		Assert.Equal(16, B.BoardList.Count);
		// Every tile must still be stored in BoardTiles at its own layer, row and column after the
		// shuffle.
		Assert.All(B.BoardList, t => Assert.Same(t, B.BoardTiles[t.Layer, t.Row, t.Column]));
		Assert.All(B.BoardList.GroupBy(t => t.TileType), g => Assert.True(g.Key > 0 && g.Count() % 2 == 0));
		Assert.NotNull(Play.FreePair());
		Assert.True(B.HasUsedShuffle);
		Assert.Equal(1, B.NumShufflesUsed);
	}
}
