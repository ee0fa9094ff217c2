/*
 * Plays boards through the test host and checks the board rules: every board file deals each tile
 * type an even number of times and plays out with reshuffles, lock states agree with Play.Locked
 * after each match, tapping an undo entry rewinds it and every later pair, two unmatchable last
 * tiles are relaid and dealt again, and the hint, the stars and a restore after a pause follow
 * their rules. Each test opens its board through Play or GameSession and then reads it through B.
 * Snapshot and Key compare boards by original coordinates, so moved tiles still line up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BoardRuleTests
{
	/// <summary>
	/// The getter runs on each use, so B is whatever Play.Board gives after the last step.
	/// </summary>
	static Board B { get { return Play.Board; } }

	[Fact]
	public void EveryBoardFileDealsInPairsAndPlaysOut()
	{
		GameSession.Start();
		string folder = Path.Combine(EngineHost.ResourcesFolder, "boards");
		string[] files = Directory.GetFiles(folder, "*.txt", SearchOption.AllDirectories).OrderBy(f => f).ToArray();
		// The count pins the number of board files, so adding or removing one fails here until
		// this number changes.
		Assert.Equal(371, files.Length);
		SceneMain.Instance.TheBoardList.SetCurrentBoard("standard/001");
		B.Show();
		foreach (string path in files)
		{
			string file = Path.GetRelativePath(folder, path).Replace('\\', '/').Replace(".txt", "");
			// Counts the '1' characters in lines at least NUM_COLUMNS long made only of '0' and
			// '1'; a line "0110" with NUM_COLUMNS 4 adds 2. Lines are split on "\r\n" only, so a
			// file with bare '\n' ends forms one line holding '\n', no line passes, tiles stays 0
			// and the check below fails.
			int tiles = File.ReadAllText(path).Split("\r\n").Where(l => l.Length >= Board.NUM_COLUMNS && l.All(c => c == '0' || c == '1')).Sum(l => l.Count(c => c == '1'));
			B.CreateBoard(file, false);
			Assert.True(tiles > 0 && tiles == B.NumTilesInBoard && tiles == B.BoardList.Count, file);
			// Every tile type present must be above 0 and appear an even number of times, so all
			// tiles can pair off.
			Assert.All(B.BoardList.GroupBy(t => t.TileType), g => Assert.True(g.Key > 0 && g.Count() % 2 == 0, file));
			// deals counts every stuck moment on this board, not only consecutive ones: the tenth
			// time no free pair exists the test fails, so at most nine shuffles are allowed.
			for (int deals = 0; B.BoardState == Board.BOARD_STATE.PLAYING; )
			{
				Tile[] pair = Play.FreePair();
				if (pair == null)
				{
					Assert.True(++deals < 10, file + " stays stuck");
					B.Shuffle(true);
					continue;
				}
				B.CreateMatch(pair[0], pair[1]);
				B.UpdateBoard();
			}
			// Steps game time in 0.7 s slices until no match animation is left, so the next
			// CreateBoard starts with none running.
			while (B.ListAnimationTileMatch.Count > 0)
				EngineHost.Step(0.7f);
		}
	}

	/// <summary>
	/// Rebuilt on each use, so it reflects the matches made since the last read.
	/// </summary>
	static List<Tile> Live { get { return B.BoardList.Where(t => t.State != Tile.TILE_STATE.MATCHED).ToList(); } }

	static void AssertLocks()
	{
		List<Tile> live = Live;
		// Each live tile must be LOCKED exactly when Play.Locked says so against the live tiles
		// only, so matched tiles never hold a lock.
		Assert.All(live, t => Assert.Equal(Play.Locked(t, live), t.State == Tile.TILE_STATE.LOCKED));
	}

	[Fact]
	public void LocksFollowTheSidesAndTheLayerAboveAfterEveryMatch()
	{
		Play.OpenBoard("Item-001");
		List<Tile> live = Live;
		// These two checks make sure the board has a layer-0 tile locked with only layer-0 tiles
		// considered, and one locked with only layer-1 tiles, so both kinds of lock are exercised.
		Assert.Contains(live, t => t.Layer == 0 && Play.Locked(t, live.Where(o => o.Layer == 0).ToList()));
		Assert.Contains(live, t => t.Layer == 0 && Play.Locked(t, live.Where(o => o.Layer == 1).ToList()));
		AssertLocks();
		Play.Match();
		AssertLocks();
		Play.Match();
		AssertLocks();
	}

	[Fact]
	public void TappingAPairInTheUndoListRewindsItAndEveryLaterPair()
	{
		Play.OpenBoard("Item-000");
		List<Tile[]> pairs = new List<Tile[]>();
		for (int i = 0; i < 3; i++)
		{
			pairs.Add(Play.FreePair());
			Play.Match(pairs[i]);
		}
		GameSession.Play("wait 2", "click ButtonMenu", "wait 1");
		// Tapping a tile of the second pair, once the menu is open, must undo that pair and the
		// third one too.
		Play.Tap(pairs[1][0]);
		GameSession.Play("wait 2");
		// Only the first pair stays in UndoList; the others must be unmatched, back under
		// TransformTiles and at their original local positions.
		Assert.Equal(pairs[0], new[] { B.UndoList.Single().TileA, B.UndoList.Single().TileB });
		Assert.All(pairs[1].Concat(pairs[2]), t =>
		{
			Assert.NotEqual(Tile.TILE_STATE.MATCHED, t.State);
			Assert.Same(B.TransformTiles, t.transform.parent);
			Assert.Equal(t.OriginalPosition, t.transform.localPosition);
		});
		AssertLocks();
	}

	[Fact]
	public void TwoUnmatchableTilesLeftAreLaidOutSideBySideAndDealtAgain()
	{
		Play.OpenBoard("Item-000");
		List<Tile[]> order = Play.Deal();
		Tile[] last = order[order.Count - 1];
		// Gives last[1] the type TheTileset.NumTiles and redraws its sprite; after every other
		// pair is matched, these two are the only tiles left.
		last[1].TileType = SceneMain.Instance.TheTileset.NumTiles;
		last[1].SetupSprite();
		foreach (Tile[] pair in order.Take(order.Count - 1))
			Play.Match(pair);
		// Waits one second at a time, up to 20 times, for the unsolvable message to show.
		for (int i = 0; i < 20 && !Play.Shows("message unsolvable"); i++)
			GameSession.Play("wait 1");
		Assert.True(Play.Shows("message unsolvable"));
		Assert.Equal(last, B.BoardList);
		// The two tiles are relaid on layer 0, row 7, at columns 16 and 18, and get equal types so
		// they match.
		Assert.Equal(new[] { "0,7,16", "0,7,18" }, last.Select(t => t.Layer + "," + t.Row + "," + t.Column));
		Assert.Equal(last[0].TileType, last[1].TileType);
		// The redeal counts in NumShufflesUsed but leaves HasUsedShuffle false.
		Assert.Equal((false, 1), (B.HasUsedShuffle, B.NumShufflesUsed));
		Play.Match(last);
		Assert.Equal(Board.BOARD_STATE.COMPLETED, B.BoardState);
	}

	[Fact]
	public void HintPicksTheEarliestOfTheFreePairsThatFreeMostTiles()
	{
		Play.OpenBoard("Item-000");
		List<Tile[]> order = Play.Deal();
		GameSession.Play("click ButtonMenu", "wait 1", "click ButtonHint");
		// The hinted tiles are found by their sprite colour, cyan (0, 1, 1, 1).
		Tile[] hinted = B.BoardList.Where(t => t.SpriteTile.color == new Color(0, 1, 1, 1)).ToArray();
		List<Tile> live = Live;
		// For a pair, counts live tiles locked now that would be free with the pair gone; a pair
		// that frees 3 tiles scores 3.
		Func<Tile[], int> frees = pair => live.Count(t => Play.Locked(t, live) && !Play.Locked(t, live.Except(pair).ToList()));
		// OrderByDescending is stable, so among fully matchable pairs with the top score the
		// earliest in deal order comes first.
		Tile[] best = order.Where(p => p.All(t => t.IsMatchable())).OrderByDescending(frees).First();
		Assert.True(frees(best) > 0);
		Assert.Equal(best, hinted);
	}

	[Fact]
	public void StarsNeedNoHintOrShuffleForTheSecondAndNoHintWithinTheStarTimeForTheThird()
	{
		// Each case gives the help button to press (none if empty), whether to wait past StarTime,
		// and the expected stars: a hint gives "TFF", a shuffle "TFT", slowness alone "TTF".
		foreach (var (help, slow, stars) in new[] { ("ButtonHint", false, "TFF"), ("Menu.ButtonShuffle", false, "TFT"), ("", true, "TTF") })
		{
			Play.OpenBoard("Item-004");
			Play.Deal();
			if (help != "")
				GameSession.Play("click ButtonMenu", "wait 1", "click " + help, "wait 2.5", "click ButtonClose", "wait 1");
			Play.Match();
			// Waits one second beyond StarTime, so the time limit for the third star has passed.
			if (slow)
				GameSession.Play("wait " + (B.StarTime + 1));
			Play.PlayOut();
			Assert.Equal(stars, string.Concat(SceneMain.Instance.TheBoardList.CurrentBoardItem.CompletedStars.Select(s => s ? "T" : "F")));
		}
	}

	static string Key(Tile t) { return t.OriginalLayer + "," + t.OriginalRow + "," + t.OriginalColumn; }

	static string Snapshot()
	{
		// Lists the tiles sorted by original coordinates with type and state, then the undo pairs
		// in their order; equal strings mean the same layout, states and undo history.
		return string.Join(" ", B.BoardList.OrderBy(Key).Select(t => Key(t) + ":" + t.TileType + t.State)) + " undo " + string.Join(" ", B.UndoList.Select(u => Key(u.TileA) + "+" + Key(u.TileB)));
	}

	[Fact]
	public void ABoardInPlayComesBackWithItsUndoListAndTimeAfterAPauseAndAStart()
	{
		Play.OpenBoard("Item-001");
		Play.Match();
		Play.Match();
		GameSession.Play("wait 3", "pause");
		string before = Snapshot();
		float time = B.BoardTime;
		// Starts again with the save kept, as a new launch of the game would.
		GameSession.Start(keepSave: true);
		GameSession.Play("click ButtonContinue", "wait 2.5");
		Assert.Contains("board: PLAYING standard/002", GameSession.Show());
		Assert.Equal(before, Snapshot());
		// BoardTime must equal the time before the pause within 0.05 s, even after the 2.5 s wait
		// that follows Continue.
		Assert.Equal(time, B.BoardTime, 0.05f);
		Assert.All(Live, t => Assert.Equal(t.OriginalPosition, t.transform.localPosition));
		Play.Match();
		// A third undo entry after one more match shows the two restored entries were kept.
		Assert.Equal(3, B.UndoList.Count);
	}
}
