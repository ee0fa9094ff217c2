/*
 * Defines the achievement set, keeps the play statistics that drive it, and decides when each goal
 * is reached. The constructor fills ListGoals in display order and skips some goals by
 * registration type, trial mode or build flag, leaving those fields null. SetCompletedBoard
 * updates the counters and then runs CheckGoals and CheckCompletedAllGoals. SetMatchedTile awards
 * the timed combo goals directly. Save and Load handle the counters first, then each listed goal's
 * flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GoalManager 
{
	/// <summary>
	/// This order is the row order in the goals panel. GoalAll1 must be in the list, because
	/// CheckCompletedAllGoals compares against Count - 1.
	/// </summary>
	public List<Goal> ListGoals = new List<Goal>();
	
	// all goals
	public Goal GoalAll1;

	public Goal GoalCompleteBoards1;
	public Goal GoalCompleteBoards2;
	public Goal GoalCompleteBoards3;
	public Goal GoalCompleteBoards4;
	public Goal GoalCompleteBoards5;
	
	public Goal GoalDailyExclusive1;
	public Goal GoalDailyExclusive2;
	public Goal GoalDailyExclusive3;

	public Goal GoalDailyExclusiveInRow1;
	public Goal GoalDailyExclusiveInRow2;

	public Goal GoalFastGamer1;
	public Goal GoalFastGamer2;
	public Goal GoalFastGamer3;

	public Goal GoalStarman1;
	public Goal GoalStarman2;
	public Goal GoalStarman3;
	public Goal GoalStarman4;
	public Goal GoalStarman5;

	public Goal GoalCombo1;
	public Goal GoalCombo2;
	public Goal GoalCombo3;

	public Goal GoalBoardAllstars1;

	public Goal GoalFacebook;

	public int	NumCompletedBoards = 0;
	public int	NumDailyExclusiveCompletedBoards = 0;
	/// <summary>
	/// Best completion time so far; 0 means no board has finished yet, and lower is better.
	/// </summary>
	public int	FastestTimeOnAnyBoard = 0;
	public int	NumCompletedDailyExclusivesInRow = 0;
	/// <summary>
	/// BoardFile of the last completed daily exclusive board; it stays empty until one is
	/// completed.
	/// </summary>
	public string	PreviousCompletedDailyExclusive = string.Empty;

	public GoalManager()
	{
		// The arguments are ID, text key, platform achievement ID, star reward, show progress,
		// GoalValue, GoalValue2 and progress kind.
		GoalAll1 = new Goal("all1", "all", "ACHIEVEMENT_ID_ALL1", 5, false, 1, -1, Goal.GOAL_PROGRESS.ALL);
		ListGoals.Add(GoalAll1);

		GoalCompleteBoards1 = new Goal("completeboards1", "completeboards", "ACHIEVEMENT_ID_COMPLETEBOARDS1", 1, true, 3, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_BOARDS);
		ListGoals.Add(GoalCompleteBoards1);

		GoalCompleteBoards2 = new Goal("completeboards2", "completeboards", "ACHIEVEMENT_ID_COMPLETEBOARDS2", 2, true, 10, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_BOARDS);
		ListGoals.Add(GoalCompleteBoards2);

		GoalCompleteBoards3 = new Goal("completeboards3", "completeboards", "ACHIEVEMENT_ID_COMPLETEBOARDS3", 3, true, 50, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_BOARDS);
		ListGoals.Add(GoalCompleteBoards3);

		
		// In demo registration these two goals and Starman4/5 stay null, so the list is shorter
		// there.
		if (NorvitiaPlatform.registrationType != NorvitiaPlatform.RegistrationType.Demo)
		{
			GoalCompleteBoards4 = new Goal("completeboards4", "completeboards", "ACHIEVEMENT_ID_COMPLETEBOARDS4", 4, true, 100, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_BOARDS);
			ListGoals.Add(GoalCompleteBoards4);
			
			GoalCompleteBoards5 = new Goal("completeboards5", "completeboards", "ACHIEVEMENT_ID_COMPLETEBOARDS5", 5, true, 300, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_BOARDS);
			ListGoals.Add(GoalCompleteBoards5);
		}


		// Daily exclusive goals exist only outside full registration and outside trial mode.
		if (NorvitiaPlatform.registrationType != NorvitiaPlatform.RegistrationType.Full && !Globals.IsTrialMode())
		{
			GoalDailyExclusive1 = new Goal("dailyexclusive1", "dailyexclusive", "ACHIEVEMENT_ID_DAILYEXCLUSIVE1", 1, true, 1, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_DAILY_BOARDS);
			ListGoals.Add(GoalDailyExclusive1);
			
			GoalDailyExclusive2 = new Goal("dailyexclusive2", "dailyexclusives", "ACHIEVEMENT_ID_DAILYEXCLUSIVE2", 2, true, 10, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_DAILY_BOARDS);
			ListGoals.Add(GoalDailyExclusive2);

			GoalDailyExclusive3 = new Goal("dailyexclusive3", "dailyexclusives", "ACHIEVEMENT_ID_DAILYEXCLUSIVE3", 3, true, 20, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_DAILY_BOARDS);
			ListGoals.Add(GoalDailyExclusive3);

			GoalDailyExclusiveInRow1 = new Goal("dailyexclusiveinrow1", "dailyexclusiveinrow",  "ACHIEVEMENT_ID_DAILYEXCLUSIVEINROW1", 1, true, 3, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_DAILY_BOARDS_ROW);
			ListGoals.Add(GoalDailyExclusiveInRow1);
			
			GoalDailyExclusiveInRow2 = new Goal("dailyexclusiveinrow2", "dailyexclusiveinrow",  "ACHIEVEMENT_ID_DAILYEXCLUSIVEINROW2", 2, true, 7, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_DAILY_BOARDS_ROW);
			ListGoals.Add(GoalDailyExclusiveInRow2);
		}

		// For time goals, GoalValue is an upper bound on FastestTimeOnAnyBoard: 180, 120 and 60.
		GoalFastGamer1 = new Goal("fastgamer1", "fastgamer", "ACHIEVEMENT_ID_FASTGAMER1", 1, false, 180, -1, Goal.GOAL_PROGRESS.FASTEST_TIME_COMPLETED);
		ListGoals.Add(GoalFastGamer1);

		GoalFastGamer2 = new Goal("fastgamer2", "fastgamer", "ACHIEVEMENT_ID_FASTGAMER2", 2, false, 120, -1, Goal.GOAL_PROGRESS.FASTEST_TIME_COMPLETED);
		ListGoals.Add(GoalFastGamer2);

		GoalFastGamer3 = new Goal("fastgamer3", "fastgamer", "ACHIEVEMENT_ID_FASTGAMER3", 3, false, 60, -1, Goal.GOAL_PROGRESS.FASTEST_TIME_COMPLETED);
		ListGoals.Add(GoalFastGamer3);



		GoalStarman1 = new Goal("starman1", "starman", "ACHIEVEMENT_ID_STARMAN1", 1, true, 25, -1, Goal.GOAL_PROGRESS.STAR_COUNT);
		ListGoals.Add(GoalStarman1);
		
		GoalStarman2 = new Goal("starman2", "starman", "ACHIEVEMENT_ID_STARMAN2", 2, true, 50, -1, Goal.GOAL_PROGRESS.STAR_COUNT);
		ListGoals.Add(GoalStarman2);
		
		GoalStarman3 = new Goal("starman3", "starman", "ACHIEVEMENT_ID_STARMAN3", 3, true, 100, -1, Goal.GOAL_PROGRESS.STAR_COUNT);
		ListGoals.Add(GoalStarman3);
		
		
		if (NorvitiaPlatform.registrationType != NorvitiaPlatform.RegistrationType.Demo)
		{
			GoalStarman4 = new Goal("starman4", "starman", "ACHIEVEMENT_ID_STARMAN4", 4, true, 250, -1, Goal.GOAL_PROGRESS.STAR_COUNT);
			ListGoals.Add(GoalStarman4);
			
			GoalStarman5 = new Goal("starman5", "starman", "ACHIEVEMENT_ID_STARMAN5", 5, true, 500, -1, Goal.GOAL_PROGRESS.STAR_COUNT);
			ListGoals.Add(GoalStarman5);
		}


		// For combos, GoalValue is the time window SetMatchedTile checks. GoalValue2 matches its
		// look-back counts of 5, 10 and 15, which SetMatchedTile uses as literals.
		GoalCombo1 = new Goal("combo1", "combo", "ACHIEVEMENT_ID_COMBO1", 1, false, 7, 5, Goal.GOAL_PROGRESS.COMBO);
		ListGoals.Add(GoalCombo1);

		GoalCombo2 = new Goal("combo2", "combo", "ACHIEVEMENT_ID_COMBO2", 2, false, 14, 10, Goal.GOAL_PROGRESS.COMBO);
		ListGoals.Add(GoalCombo2);

		GoalCombo3 = new Goal("combo3", "combo", "ACHIEVEMENT_ID_COMBO3", 3, false, 21, 15, Goal.GOAL_PROGRESS.COMBO);
		ListGoals.Add(GoalCombo3);
		
		
		GoalBoardAllstars1 = new Goal("boardallstars1", "boardallstars", "ACHIEVEMENT_ID_BOARDALLSTARS1", 1, false, 1, -1, Goal.GOAL_PROGRESS.THREE_STARS);
		ListGoals.Add(GoalBoardAllstars1);


		if (!Globals.IsNotFriendsBuild())
		{
			// This goal has an empty platform ID and the SPECIAL kind, which CheckReachedGoal
			// never reports as reached.
			GoalFacebook = new Goal ("facebook", "facebook", string.Empty, 1, false, 1, -1, Goal.GOAL_PROGRESS.SPECIAL);
			ListGoals.Add(GoalFacebook);
		}
	}

	public void Save()
	{
		Globals.TheSavegame.save.SetInt("s.stats.NumCompletedBoards", NumCompletedBoards, true);
		Globals.TheSavegame.save.SetInt("s.stats.NumDailyExclusiveCompletedBoards", NumDailyExclusiveCompletedBoards, true);
		Globals.TheSavegame.save.SetInt("s.stats.FastestTimeOnAnyBoard", FastestTimeOnAnyBoard, true);
		Globals.TheSavegame.save.SetInt("s.stats.NumCompletedDailyExclusivesInRow", NumCompletedDailyExclusivesInRow, true);
		Globals.TheSavegame.save.SetString("s.stats.PreviousCompletedDailyExclusive", PreviousCompletedDailyExclusive, true);

		for (int i = 0; i < ListGoals.Count; i++)
		{
			ListGoals[i].Save();
		}
	}
	
	public void Load(bool checkIcloud)
	{
		NumCompletedBoards = Globals.TheSavegame.save.GetInt("s.stats.NumCompletedBoards", 0, checkIcloud, true);
		NumDailyExclusiveCompletedBoards = Globals.TheSavegame.save.GetInt("s.stats.NumDailyExclusiveCompletedBoards", 0, checkIcloud, true);
		FastestTimeOnAnyBoard = Globals.TheSavegame.save.GetInt("s.stats.FastestTimeOnAnyBoard", 0, checkIcloud, false);
		NumCompletedDailyExclusivesInRow = Globals.TheSavegame.save.GetInt("s.stats.NumCompletedDailyExclusivesInRow", 0, checkIcloud, true);
		PreviousCompletedDailyExclusive = Globals.TheSavegame.save.GetString("s.stats.PreviousCompletedDailyExclusive", string.Empty, checkIcloud, true);

		// Only goals present in this build's list are loaded; flags saved for skipped goals are
		// left as they are.
		for (int i = 0; i < ListGoals.Count; i++)
		{
			ListGoals[i].Load(checkIcloud);
		}
	}

	// returns whether a new goal was completed
	public bool CheckGoals()
	{
		// True only if a reached goal had not been obtained before this call. Goals that are
		// already obtained still go through ObtainedGoal, so their one-time platform report
		// happens.
		bool retval = false;
		for (int i = 0; i < ListGoals.Count; i++)
		{
			Goal tempgoal = ListGoals[i];
			// Skipped because it is decided by CheckCompletedAllGoals instead.
			if (tempgoal == GoalAll1)
				continue;

			if (CheckReachedGoal(tempgoal))
			{
				if (tempgoal.Obtained == false)
				{
					retval = true;
				}
				tempgoal.ObtainedGoal();
			}
		}
		return retval;
	}

	public void CheckCompletedAllGoals()
	{
		int obtainedcount = 0;
		for (int i = 0; i < ListGoals.Count; i++)
		{
			Goal tempgoal = ListGoals[i];
			if (tempgoal == GoalAll1)
				continue;
			
			if (tempgoal.Obtained)
			{
				obtainedcount++;
			}
		}

		// GoalAll1 is in the list but not counted; with 25 goals, all 24 others must be obtained.
		// Once GoalAll1 is awarded, its ObtainedGoal calls back into this method, which then takes
		// GoalAll1's already-obtained branch.
		if (obtainedcount == ListGoals.Count - 1)
		{
			GoalAll1.ObtainedGoal();
		}
	}
	
	private bool CheckReachedGoal(Goal g)
	{
		// A single board finished with all stars reaches this goal. With none, it falls through,
		// and GetGoalProgress returns -1, which fails the final >= 1 test.
		if (g.GoalProgress == Goal.GOAL_PROGRESS.THREE_STARS)
		{
			if (SceneMain.Instance.TheBoardList.CountNumAllStarsCompletedBoards() >= 1)
				return true;
		}

		// These kinds are decided elsewhere: combos by SetMatchedTile, ALL by
		// CheckCompletedAllGoals, and SPECIAL never here.
		if (g.GoalProgress == Goal.GOAL_PROGRESS.ALL ||
		    g.GoalProgress == Goal.GOAL_PROGRESS.COMBO ||
		    g.GoalProgress == Goal.GOAL_PROGRESS.SPECIAL)
			return false;


		// Lower is better for time, but a stored 0 means no board has been timed yet, so it does
		// not count.
		if (g.GoalProgress == Goal.GOAL_PROGRESS.FASTEST_TIME_COMPLETED)
		{
			// With a best time of 95, fastgamer1 (180) and fastgamer2 (120) are reached but
			// fastgamer3 (60) is not.
			return g.GetGoalProgress() > 0 && g.GetGoalProgress() <= g.GoalValue;
		}
		
		// Counter goals are reached at or above the target: 10 boards reach both completeboards1
		// (3) and completeboards2 (10).
		return g.GetGoalProgress() >= g.GoalValue;
	}

	public void SetCompletedBoard(BoardItem theBoard)
	{
		// A null board skips the counters, but the goal checks at the end still run.
		if (theBoard != null)
		{
			NumCompletedBoards++;
			if (theBoard.IsDailyExclusive)
			{
				NumDailyExclusiveCompletedBoards++;
			}
			// A stored value of 0 or less accepts any time as the first best time.
			if (FastestTimeOnAnyBoard <= 0 || theBoard.CompletedTime < FastestTimeOnAnyBoard)
			{
				FastestTimeOnAnyBoard = theBoard.CompletedTime;
			}
			
			// Completing the same daily board as last time changes neither the streak nor the
			// stored board.
			if (theBoard.IsDailyExclusive)
			{
				if (PreviousCompletedDailyExclusive == string.Empty)
				{
					// first daily board completed
					PreviousCompletedDailyExclusive = theBoard.BoardFile;
					NumCompletedDailyExclusivesInRow = 1;
				}
				else
				{
					// we had previous completed dailies
					if (PreviousCompletedDailyExclusive != theBoard.BoardFile)
					{
						// we did not complete just the same board again
						BoardItem PreviousCompletedBoard = SceneMain.Instance.TheBoardList.FindDailyExclusiveBoard(PreviousCompletedDailyExclusive);
						BoardItem currentBoard = SceneMain.Instance.TheBoardList.FindDailyExclusiveBoard(theBoard.BoardFile);
						
						bool succeeded = false;
						// If either board is missing from the daily list, succeeded stays false
						// and the streak restarts at 1.
						if (PreviousCompletedBoard != null && currentBoard != null)
						{
							int previousindex = SceneMain.Instance.TheBoardList.GetDailyExclusiveBoardIndex(PreviousCompletedBoard);
							int currentIndex = SceneMain.Instance.TheBoardList.GetDailyExclusiveBoardIndex(currentBoard);
							if (previousindex != -1 && currentIndex != -1)
							{
								// The streak continues only if the current board is the one right
								// after the previous board, with wrap-around. With 7 dailies,
								// previous index 6 becomes 7 and wraps to 0, so completing board 0
								// continues the streak.
								previousindex += 1;
								if (previousindex >= SceneMain.Instance.TheBoardList.ListDailyExclusiveItems.Count)
								{
									previousindex = 0;
								}
								
								if (previousindex == currentIndex)
								{
									// this daily board is in a row
									succeeded = true;
								}
							}					
						}
						
						if (succeeded)
						{
							PreviousCompletedDailyExclusive = theBoard.BoardFile;
							NumCompletedDailyExclusivesInRow++;
						}
						else
						{
							PreviousCompletedDailyExclusive = theBoard.BoardFile;
							NumCompletedDailyExclusivesInRow = 1;
						}
					}
				}
			}
		}
		
		// CheckGoals already re-checks the all-goals goal for each goal it newly obtains. This
		// call also covers the case where nothing new was obtained.
		CheckGoals();
		CheckCompletedAllGoals();
	}

	public void SetMatchedTile(List<UndoMatch> UndoList)
	{
		// check what the current count of matched tiles is
		if (GoalCombo1 != null && UndoList.Count >= 5)
		{
			// The match 5 back from the newest marks the combo start; if it happened at Time.time
			// 100 and now is 106, then 6 <= 7 seconds awards combo1.
			float combostarttime = UndoList[UndoList.Count - 5].TimeMatched;
			// Entries with a TimeMatched of -1 or below never start a combo.
			if (combostarttime > -1)
			{
				if (Time.time - combostarttime <= GoalCombo1.GoalValue)
				{
					GoalCombo1.ObtainedGoal();
				}
			}
		}

		// Combo2 and combo3 repeat this check with 10 and 15 matches and their own windows. Combos
		// already obtained only reach ObtainedGoal's one-time report.
		if (GoalCombo2 != null && UndoList.Count >= 10)
		{
			float combostarttime = UndoList[UndoList.Count - 10].TimeMatched;
			if (combostarttime > -1)
			{
				if (Time.time - combostarttime <= GoalCombo2.GoalValue)
				{
					GoalCombo2.ObtainedGoal();
				}
			}
		}

		if (GoalCombo3 != null && UndoList.Count >= 15)
		{
			float combostarttime = UndoList[UndoList.Count - 15].TimeMatched;
			if (combostarttime > -1)
			{
				if (Time.time - combostarttime <= GoalCombo3.GoalValue)
				{
					GoalCombo3.ObtainedGoal();
				}
			}
		}
	}
}
