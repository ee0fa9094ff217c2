/*
 * Builds the scrollable goals panel once from the manager's goal list, taking one row per goal
 * from a shared pool. Each time the panel is shown, it refreshes every row's text and obtained
 * icon. Setup runs from Start or OnShow, whichever comes first, and links each Goal to its row
 * through Goal.GoalItem. OnShow updates only goals that already have a row.
 */
using UnityEngine;

public class GoalList : NorvitiaPanel
{
	/// <summary>
	/// Rows are stacked downward by this amount, at local y 0, -60, -120 and so on.
	/// </summary>
	public const float ITEM_HEIGHT = 60;
	public const float LIST_OFFSET = 6;
	
	public tk2dSlicedSprite		SpriteBackground;
	public tk2dUIScrollbar		Scrollbar;
	public Transform 			PrefabGoalItem;
	public Transform			TransformListParent;
	public tk2dUIScrollableArea	ScrollableArea;
	public BoxCollider			ColliderScrollableArea;
	public bool					hasSetup = false;

	public static Color ITEM_UNSELECTED_1 = new Color(1, 1, 1, 0.1f);
	public static Color ITEM_UNSELECTED_2 = new Color(1, 1, 1, 0.0f);

	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelRightGoals;
	}
	
	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.RIGHT;
	}

	void Start()
	{
		Setup();
	}
	
	void Setup()
	{
		// Guards against spawning the rows twice, because both Start and OnShow call Setup.
		if (hasSetup)
			return;

		SpawnPool thepool = PoolManager.Pools["PoolMain"];

		// create the goals
		float theYoffset = 0;
		for (int i = 0; i < Globals.TheGoalManager.ListGoals.Count; i++)
		{
			Goal theGoal = Globals.TheGoalManager.ListGoals[i];
			
			Transform thechild = thepool.Spawn(PrefabGoalItem);
			thechild.parent = TransformListParent;
			thechild.name = "Item-" + i.ToString().PadLeft(3, '0');
			thechild.localPosition = new Vector3(0, theYoffset, 0);
			
			GoalItem tempgoalitem = thechild.GetComponent<GoalItem>();
			theGoal.GoalItem = tempgoalitem;
			
			// set background color
			tempgoalitem.SpriteBackground.color = i % 2 == 0 ? ITEM_UNSELECTED_1 : ITEM_UNSELECTED_2;
			// show only for even indices
			tempgoalitem.SpriteBackground.gameObject.SetActive(i % 2 == 0);
			
			// set the goal description
			tempgoalitem.LabelGoalDescription.text = theGoal.Description;
			// maxChars is raised to the text length before Commit so the label can hold the whole
			// string.
			tempgoalitem.LabelGoalDescription.maxChars = tempgoalitem.LabelGoalDescription.text.Length;
			tempgoalitem.LabelGoalDescription.Commit();
			
			// set the goal reward
			tempgoalitem.LabelGoalReward.text = Globals.TextManager.GetText("reward", " ") + theGoal.StarReward.ToString();
			tempgoalitem.LabelGoalReward.maxChars = tempgoalitem.LabelGoalReward.text.Length;
			tempgoalitem.LabelGoalReward.Commit();
			
			theYoffset -= ITEM_HEIGHT;			
		}
		// Content height is one row per goal plus one extra row less 13; with 20 goals this is
		// 60*20+60-13 = 1247.
		ScrollableArea.ContentLength = ITEM_HEIGHT * (Globals.TheGoalManager.ListGoals.Count) + ITEM_HEIGHT - 13;
		ScrollableArea.VisibleAreaLength = SceneMain.Instance.tk2dCameraGame.ScreenExtents.height - LIST_OFFSET;

		// One scroll wheel step moves 25 units, given as a fraction of the content; for 1247 that
		// is about 0.02.
		Scrollbar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 25 / ScrollableArea.ContentLength;

		hasSetup = true;
	}
	
	public override void OnShow()
	{
		Setup();

		for (int i = 0; i < Globals.TheGoalManager.ListGoals.Count; i++)
		{
			Goal theGoal = Globals.TheGoalManager.ListGoals[i];
			if (theGoal.GoalItem != null)
			{
				// show icon for obtained goal
				theGoal.GoalItem.SpriteObtained.gameObject.SetActive(theGoal.Obtained);
				
				// The description is rebuilt here because Setup used the Description field, while
				// GetDescription fills in the goal values.
				theGoal.GoalItem.LabelGoalDescription.text = theGoal.GetDescription();
				theGoal.GoalItem.LabelGoalDescription.maxChars = theGoal.GoalItem.LabelGoalDescription.text.Length;
				theGoal.GoalItem.LabelGoalDescription.Commit();
				
				if (theGoal.ShowProgress == false)
				{
					theGoal.GoalItem.LabelGoalProgress.text = string.Empty;							
				}
				else
				{
					// For completeboards2 after 4 completed boards, this gives the progress text
					// followed by '4 / 10'.
					theGoal.GoalItem.LabelGoalProgress.text = Globals.TextManager.GetText("progress", " ") + theGoal.GetGoalProgress().ToString() + " / " + theGoal.GoalValue.ToString();				
				}
				
				theGoal.GoalItem.LabelGoalProgress.maxChars = theGoal.GoalItem.LabelGoalProgress.text.Length;
				theGoal.GoalItem.LabelGoalProgress.Commit();
			}
		}
	}
}
