/*
 * Holds one achievement's definition and its obtained flag, reads live progress from the shared
 * goal manager or options, and reports the goal to the platform when it is reached. ObtainedGoal
 * marks a goal only while the main scene is loaded. When it does, it shows a popup and then asks
 * the manager to re-check the all-goals goal. Save and Load persist just the obtained flag, under
 * a key built from ID.
 */
using UnityEngine;

public class Goal 
{
	public string	ID = string.Empty;
	public string	TextID = string.Empty;
	public string	GameservicesID = string.Empty;
	public string	Description = string.Empty;
	public bool		Obtained = false;
	public int		StarReward = 0;
	public bool		ShowProgress = false;
	public int		GoalValue = 0;
	public int		GoalValue2 = -1;	// only assigned when goal value 2 is necessary
	public GOAL_PROGRESS GoalProgress = GOAL_PROGRESS.NONE;
	public enum GOAL_PROGRESS { NONE, ALL, NUM_COMPLETED_BOARDS, NUM_COMPLETED_DAILY_BOARDS, NUM_COMPLETED_DAILY_BOARDS_ROW, FASTEST_TIME_COMPLETED, STAR_COUNT, 
		THREE_STARS, COMBO, SPECIAL};

	/// <summary>
	/// Per-session flag so an already obtained goal is reported to the platform again only on its
	/// first ObtainedGoal call; it is never saved.
	/// </summary>
	bool TempReported = false;

	public GoalItem GoalItem = null;

	public Goal(string theID, string theTextID, string theGameservicesID, 
	            int theStarReward, bool theShowProgress, int theGoalValue, int theGoalValue2, GOAL_PROGRESS theGoalProgress)
	{
		ID = theID;
		TextID = theTextID;
		GameservicesID = theGameservicesID;
		StarReward = theStarReward;
		ShowProgress = theShowProgress;
		GoalValue = theGoalValue;
		GoalValue2 = theGoalValue2;
		GoalProgress = theGoalProgress;
	}

	public void ObtainedGoal()
	{
		if (Obtained)
		{
			if (TempReported == false)
			{
				Globals.ThePlatform.ReportAchievement(this, 100);
				TempReported = true;
			}

			return;
		}


		// A goal not yet obtained stays unobtained when the main scene is absent, so a later call
		// can still award it.
		if (Application.loadedLevelName == Globals.SCENE_MAIN && SceneMain.Instance != null)
		{
			SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.TextManager.GetText("goal completed", string.Empty) + "\n" + GetDescription(), "star-list-on", false, false, this);
			Globals.ThePlatform.ReportAchievement(this, 100);
			Obtained = true;
			Globals.TheGoalManager.CheckCompletedAllGoals();
		}
	}

	public int GetGoalProgress()
	{
		// Kinds without a tracked counter (NONE, ALL, THREE_STARS, COMBO, SPECIAL) keep -1.
		int retval = -1;
		switch (GoalProgress)
		{
		case GOAL_PROGRESS.NUM_COMPLETED_BOARDS: 
		    retval = Globals.TheGoalManager.NumCompletedBoards; 
		    break;
		case GOAL_PROGRESS.NUM_COMPLETED_DAILY_BOARDS: 
		    retval = Globals.TheGoalManager.NumDailyExclusiveCompletedBoards; 
		    break;
		case GOAL_PROGRESS.NUM_COMPLETED_DAILY_BOARDS_ROW: 
		    retval = Globals.TheGoalManager.NumCompletedDailyExclusivesInRow; 
		    break;
		case GOAL_PROGRESS.FASTEST_TIME_COMPLETED: 
		    retval = Globals.TheGoalManager.FastestTimeOnAnyBoard; 
		    break;
		case GOAL_PROGRESS.STAR_COUNT: 
		    retval = Globals.TheOptions.StarsCount; 
		    break;
		}

		return retval;
	}

	public string GetDescription()
	{
		// Every '#' is replaced with GoalValue and every '%' with GoalValue2; for combo1 (7, 5)
		// that gives 7 and 5.
		return Globals.TextManager.GetText("goal description " + TextID, string.Empty).Replace("#", GoalValue.ToString()).Replace("%", GoalValue2.ToString());
	}

	public void Save()
	{
		// The key is 's.g.' plus ID, for example 's.g.combo1', so each ID must be unique and stay
		// the same across saves.
		Globals.TheSavegame.save.SetBool("s.g." + ID, Obtained, true);
	}
	
	public void Load(bool checkIcloud)
	{
		Obtained = Globals.TheSavegame.save.GetBool("s.g." + ID, false, checkIcloud, true);
	}
}
