/*
 * Left-side game menu panel holding the buttons that open the other panels (boards, options,
 * goals, upgrade, friends) plus shuffle and exit. Start drops buttons that don't apply to this
 * build and then stacks the rest vertically. Showing or hiding the panel also slides the hint
 * control in or out and moves the undo list. Each button highlights its own sprite through
 * CheckActiveButton, which tracks one highlighted sprite at a time. Most handlers do nothing while
 * the upgrade nag is showing.
 */
using UnityEngine;

public class GameMenuBehaviour : NorvitiaPanel {
	
	public static Color COLOR_ACTIVE = new Color(186.0f/255.0f, 28.0f/255.0f, 42.0f/255.0f, 1.0f);
	/// <summary>
	/// Alpha is zero, so an inactive button's highlight sprite is invisible.
	/// </summary>
	public static Color COLOR_NOTACTIVE = new Color(1, 1, 1, 0);
	
	public GameObject GoButtonExit;
	public GameObject GoButtonUpgrade;
	public GameObject GoButtonFriends;
	
	public tk2dBaseSprite SpriteButtonBoards;
	public tk2dBaseSprite SpriteButtonOptions;
	public tk2dBaseSprite SpriteButtonGoals;
	public tk2dBaseSprite SpriteButtonUpgrade;
	public tk2dBaseSprite SpriteButtonFriends;
	public tk2dBaseSprite LastActiveButton = null;
	
	public tk2dTextMesh[] LabelButtons;
	public GoTween TweenHint = null;
	
	/// <summary>
	/// List order sets the vertical order of the buttons. Entries must be removed before
	/// RepositionButtons runs, or hidden buttons leave gaps.
	/// </summary>
	public System.Collections.Generic.List<GuiAnchor> ListButtons = new System.Collections.Generic.List<GuiAnchor>();
	
	public override Transform GetPanelTransform() {
		return SceneMain.Instance.TransformPanelLeftGameMenu;
	}
	
	public override PANEL_TYPE GetPanelType() {
		return PANEL_TYPE.LEFT;
	}
	
	void Start() {
		// Remove Upgrade button if cut version
		SetUpgradeButton();
		// Remove Exit button if needed
		SetExitButton();
		// Remove Friends button for Trial, cut version and Declined for FB
		if (Globals.IsNotFriendsBuild() || OnlineOptions.allowFB!=1) {
			// Removed from the list before Destroy so RepositionButtons never touches a destroyed
			// anchor.
			ListButtons.Remove(GoButtonFriends.GetComponent<GuiAnchor>());
			GameObject.Destroy(GoButtonFriends);
			GoButtonFriends = null;
		}
		// Repositions buttons
		RepositionButtons();
	}
	
	public void RepositionButtons() {
		// Buttons are spaced 44 units apart from -22, e.g. three buttons land at -22, -66 and
		// -110.
		float nextY = -22.0f;
		foreach (var button in ListButtons) {
			button.anchorOffset.y = nextY;
			button.Setup();
			nextY-=44.0f;//y position
		}
	}
	
	/// <summary>
	/// Tutorial messages and the hint button are hidden only once the slide-out has finished.
	/// </summary>
	public override void OnHideFinished() {
		base.OnHideFinished();
		SceneMain.Instance.TheTutorial.HideUndoMessage();
		SceneMain.Instance.TheTutorial.HideHintMessage();
		SceneMain.Instance.GoButtonHint.SetActive(false);
	}
	
	public override void OnShow() {
		if (SceneMain.Instance.TheBoard.BoardState==Board.BOARD_STATE.PLAYING) SceneMain.Instance.ShowUndoList(); //move undo list
		if (!Globals.TheOptions.TutorialUndoShown) SceneMain.Instance.TheTutorial.ShowUndoMessage();
		if (!Globals.TheOptions.TutorialHintShown) SceneMain.Instance.TheTutorial.ShowHintMessage();
		
		if (SceneMain.Instance.TheBoard.BoardState==Board.BOARD_STATE.PLAYING) { //show hint
			// Any running hint tween is destroyed first so two tweens don't drive the same
			// transform.
			if (TweenHint!=null) TweenHint.destroy();
			SceneMain.Instance.TransformHint.SetWithCurrentZ(SceneMain.POSITION_HINT_HIDDEN);
			SceneMain.Instance.GoButtonHint.SetActive(true);
			TweenHint = Go.to(SceneMain.Instance.TransformHint, 0.5f, new GoTweenConfig().localPosition(new Vector3(0, 0, 0))
			                                                      .setEaseType(GoEaseType.QuadOut));
		}
		
		SetFont();
	}
	
	public override void OnHide() {
		DeactivateActiveButton();
		if (SceneMain.Instance.TheBoard.BoardState==Board.BOARD_STATE.PLAYING) SceneMain.Instance.HideUndoList(); //move undo list away
		// Runs whatever the board state, unlike the undo list move above it.
		SceneMain.Instance.TheBoard.SpringUndoListTo(SceneMain.Instance.TheBoard.UndoListPositionStartY);
		if (!Globals.TheOptions.TutorialHintShown) SceneMain.Instance.TheTutorial.HideHintMessage();
		
		if (SceneMain.Instance.TheBoard.BoardState==Board.BOARD_STATE.PLAYING) { //hide hint
			if (TweenHint!=null) TweenHint.destroy();
			TweenHint = Go.to(SceneMain.Instance.TransformHint, 0.5f, new GoTweenConfig().localPosition(new Vector3(SceneMain.POSITION_HINT_HIDDEN.x, SceneMain.POSITION_HINT_HIDDEN.y, 0))
			                                                      .setEaseType(GoEaseType.QuadOut));
		}
	}
	
	public void SetFont() {
		// English uses FontNormal and other languages FontNormal26. Null labels are skipped, and
		// only labels whose font differs are changed and recommitted.
		tk2dFontData FontType = Globals.GameLanguage==Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH ? SceneMain.Instance.FontNormal : SceneMain.Instance.FontNormal26;
		for (int i=0; i<LabelButtons.Length; i++) {
			if (LabelButtons[i]==null) continue;
			if (LabelButtons[i].font!=FontType) {
				LabelButtons[i].font = FontType;
				LabelButtons[i].Commit();
			}
		}
	}
	
	public void SetExitButton() {
		// The exit button is kept only on standalone PC builds.
		GoButtonExit.SetActive(Globals.IsStandalonePcBuild());
		if (!GoButtonExit.activeSelf) ListButtons.Remove(GoButtonExit.GetComponent<GuiAnchor>());
	}
	
	public void SetUpgradeButton() {
		// Upgrade is offered unless registration is Full or the KulKar option is set.
		GoButtonUpgrade.SetActive(NorvitiaPlatform.registrationType!=NorvitiaPlatform.RegistrationType.Full && !Globals.TheOptions.KulKar);
		if (!GoButtonUpgrade.activeSelf) ListButtons.Remove(GoButtonUpgrade.GetComponent<GuiAnchor>());
	}
	
	public void DeactivateActiveButton() {
		CheckActiveButton(null, null);
	}
	
	/// <summary>
	/// Clears the previous highlight first, then records the new sprite and colors it active only
	/// if its panel is SHOWING after the Activate call. With null arguments it only clears.
	/// </summary>
	private void CheckActiveButton(tk2dBaseSprite spriteButton, NorvitiaPanel thePanel) {
		if (LastActiveButton!=null) LastActiveButton.color = COLOR_NOTACTIVE;
		LastActiveButton=null;
		
		if (spriteButton != null && thePanel != null) {
			if (thePanel.PanelState == PANEL_STATE.SHOWING) {
				spriteButton.color = COLOR_ACTIVE;
			} else {
				spriteButton.color = COLOR_NOTACTIVE;
			}
			LastActiveButton=spriteButton;
		}
	}
	
	private void ButtonCheat() {
		if (SceneMain.Instance.TheBoard.BoardState==Board.BOARD_STATE.PLAYING) {
			// While playing, sets the in-a-row counter to 10 and finishes the board at once.
			Globals.TheGoalManager.NumCompletedDailyExclusivesInRow = 10;
			SceneMain.Instance.TheBoard.FinishedBoard();
		}
	}

	public void ButtonExit() {
		if (SceneMain.Instance.TheUpgradeBehaviour.IsShowingNag()) return;
		// In trial mode the nag is shown instead of quitting, unless CutBufferLimited is true or
		// the upgrade panel is already active.
		if (Globals.IsTrialMode()) {
			if (!Globals.CutBufferLimited() && !SceneMain.Instance.TheUpgradeBehaviour.IsActive) {
				SceneMain.Instance.ShowNag(true);
			} else {
				Application.Quit();
			}
		} else {
			Application.Quit();	
		}
	}
	
	public void ButtonShuffle() {
		if (SceneMain.Instance.TheUpgradeBehaviour.IsShowingNag()) return;
		if (SceneMain.Instance.TheBoard.BoardState==Board.BOARD_STATE.PLAYING) {
			SceneMain.Instance.TheBoard.Show();
			// The board is shown first. The menu's Activate is called only when Shuffle returns
			// true.
			if (SceneMain.Instance.TheBoard.Shuffle(false)) SceneMain.Instance.TheGameMenuBehaviour.Activate();
		}
	}
	
	public void ButtonBoards() {
		if (SceneMain.Instance.TheUpgradeBehaviour.IsShowingNag()) return;
		SceneMain.Instance.TheBoardList.Activate();
		CheckActiveButton(SpriteButtonBoards, SceneMain.Instance.TheBoardList);		
	}
	
	public void ButtonOptions() {
		if (SceneMain.Instance.TheUpgradeBehaviour.IsShowingNag()) return;
		SceneMain.Instance.TheOptionsBehaviour.Activate();	
		CheckActiveButton(SpriteButtonOptions, SceneMain.Instance.TheOptionsBehaviour);
	}
	
	public void ButtonClose() {
		if (SceneMain.Instance.TheUpgradeBehaviour.IsShowingNag()) return;
		SceneMain.Instance.TheGameMenuBehaviour.Activate();
		// Only records the boards sprite without coloring it, so the next CheckActiveButton resets
		// that sprite to the inactive color.
		LastActiveButton = SpriteButtonBoards;
	}
	
	private void ButtonGoals() {
		if (SceneMain.Instance.TheUpgradeBehaviour.IsShowingNag()) return;
		SceneMain.Instance.TheGoalList.Activate();
		CheckActiveButton(SpriteButtonGoals, SceneMain.Instance.TheGoalList);
	}
	
	public void ButtonUpgrade() {
		if (SceneMain.Instance.TheUpgradeBehaviour.IsShowingNag()) return;
		// Both flags are cleared before Activate so the upgrade panel opens with them false.
		SceneMain.Instance.TheUpgradeBehaviour.isExiting = false;
		SceneMain.Instance.TheUpgradeBehaviour.isNag = false;

		SceneMain.Instance.TheUpgradeBehaviour.Activate();
		CheckActiveButton(SpriteButtonUpgrade, SceneMain.Instance.TheUpgradeBehaviour);
	}
	
	private void ButtonFriends() {
		if (SceneMain.Instance.TheUpgradeBehaviour.IsShowingNag()) return;
		SceneMain.Instance.TheFriendsBehaviour.Activate();
		CheckActiveButton(SpriteButtonFriends, SceneMain.Instance.TheFriendsBehaviour);
	}
}
