/*
 * Checks rules that need no scene: Globals.CutVerticalPlane refusing keys, and GoalManager
 * counting completed boards and combos. The goal tests reset the engine and put a new Options and
 * GoalManager in Globals, so every case starts from zero counts. The "Engine" collection keeps
 * these tests from running in parallel with the other engine tests.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RegistrationKeyTests
{
	[Theory]
	[InlineData("")]
	[InlineData("KX56")]
	[InlineData("ABCD-EFGH-IJKL-MNOP")]
	[InlineData("KX54-2555-9519-5033")]
	[InlineData("kx56-abcd-ef12-ghij")]
	public void WrongShortEmptyAndSimpleKeysAreRefused(string key)
	{
		// Each key, the empty one included, must return false.
		Assert.False(Globals.CutVerticalPlane(key));
	}
}

[Collection("Engine")]
public class GoalRulesTests
{
	/// <summary>
	/// Returns the manager it has just put in Globals.TheGoalManager.
	/// </summary>
	static GoalManager NewGoalManager()
	{
		EngineHost.Reset();
		Globals.TheOptions = new Options();
		Globals.TheGoalManager = new GoalManager();
		// The all-stars goal counts the scene's board list; the other checks need no scene.
		Globals.TheGoalManager.ListGoals.Remove(Globals.TheGoalManager.GoalBoardAllstars1);
		return Globals.TheGoalManager;
	}

	/// <summary>
	/// A BoardItem on an inactive GameObject with only the file, daily flag and time that the goal
	/// checks read.
	/// </summary>
	static BoardItem Board(string file, bool daily, int time)
	{
		GameObject go = new GameObject();
		go.SetActive(false);
		BoardItem item = go.AddComponent<BoardItem>();
		item.BoardFile = file;
		item.IsDailyExclusive = daily;
		item.CompletedTime = time;
		return item;
	}

	[Fact]
	public void CompletedBoardsCountDailiesAndKeepTheFastestTime()
	{
		GoalManager goals = NewGoalManager();
		// No board timed yet: the fastest time of 0 reaches no fast-gamer goal.
		Assert.False(goals.CheckGoals());

		goals.SetCompletedBoard(Board("daily/01", true, 100));
		Assert.Equal(1, goals.NumCompletedDailyExclusivesInRow);
		Assert.Equal("daily/01", goals.PreviousCompletedDailyExclusive);

		// The same daily board again keeps the streak at 1, but it is still counted as a daily and
		// a completed board; the expected totals are 2 dailies and 3 boards, and the fastest time
		// is 50.
		goals.SetCompletedBoard(Board("daily/01", true, 50));
		goals.SetCompletedBoard(Board("standard/001", false, 200));

		Assert.Equal(1, goals.NumCompletedDailyExclusivesInRow);
		Assert.Equal(2, goals.NumDailyExclusiveCompletedBoards);
		Assert.Equal(3, goals.NumCompletedBoards);
		Assert.Equal(50, goals.FastestTimeOnAnyBoard);
	}

	[Theory]
	[InlineData(4, 20f, "")]
	[InlineData(5, 13f, "combo1")]
	[InlineData(5, 12.5f, "")]
	[InlineData(10, 8f, "combo2")]
	[InlineData(15, 0f, "combo3")]
	[InlineData(15, -1f, "")]
	public void ComboCountsTheMatchesWithinItsWindow(int matches, float matchedAt, string reached)
	{
		GoalManager goals = NewGoalManager();
		// The platform type is None only while NorvitiaPlatform is built; the static value is then
		// restored for later tests.
		NorvitiaPlatform.PlatformType oldType = NorvitiaPlatform.platformType;
		NorvitiaPlatform.platformType = NorvitiaPlatform.PlatformType.None;
		Globals.ThePlatform = new NorvitiaPlatform();
		NorvitiaPlatform.platformType = oldType;
		RuntimePlatform oldPlatform = Application.platform;
		// On the OSX player the reports go to GameCenterBinding, whose list is cleared after
		// authenticating.
		Application.SetPlatform(RuntimePlatform.OSXPlayer);
		GameCenterBinding.authenticateLocalPlayer();
		GameCenterBinding.Reported.Clear();
		// Goals already obtained are reported again once, which shows which combo was reached.
		goals.GoalCombo1.Obtained = goals.GoalCombo2.Obtained = goals.GoalCombo3.Obtained = true;

		// The clock stands at 20 s, so each case's matchedAt gives how long ago the matches were
		// made. Example: 5 matches 7 s ago reach combo1 but 7.5 s ago do not; 15 matches 20 s ago
		// reach combo3 but 21 s ago do not; 4 matches reach nothing.
		EngineHost.Step(20f);
		List<UndoMatch> undoList = new List<UndoMatch>();
		for (int i = 0; i < matches; i++)
			undoList.Add(new UndoMatch { TimeMatched = matchedAt });
		goals.SetMatchedTile(undoList);
		Application.SetPlatform(oldPlatform);

		// Expects exactly one report line for the combo reached, or none.
		Assert.Equal(reached == "" ? "" : "achievement grp.mse." + reached + " 100", string.Join(",", GameCenterBinding.Reported));
	}
}
