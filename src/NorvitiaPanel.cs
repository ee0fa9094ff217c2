/*
 * Base for sliding left and right panels that tween between show and hide positions taken from
 * SceneMain, and keep SceneMain's current left and right panel slots up to date. Activate toggles
 * according to PanelState. Show and Hide call ShowPanel or HidePanel, then handle the banner ad,
 * the board and the tutorial. Showing a panel first hides whatever panel holds the same slot,
 * passing hideAd false so the banner stays. The board is hidden only when a right panel's show
 * tween completes, and a panel is deactivated only when its hide tween completes.
 */
using System;
using UnityEngine;

/// <summary>
/// Panel UI object.
/// </summary>
public abstract class NorvitiaPanel : NorvitiaMonoBehaviour
{
	public const float PANEL_SHOW_TIME = 0.5f;
	public const float PANEL_HIDE_TIME = 0.5f;
	public const int HIDDEN_Y = 5000;

	public bool IsActive;

	public GoTween TweenPanel;
	public PANEL_STATE PanelState = PANEL_STATE.HIDING;
	
	public abstract Transform GetPanelTransform();
	public abstract PANEL_TYPE GetPanelType();

	public enum PANEL_STATE
	{
		SHOWING = 1,
		HIDING = 2
	}

	public enum PANEL_TYPE
	{
		LEFT = 1,
		RIGHT = 2
	}

	/// <summary>
	/// Any running tween is destroyed first so its completion handler cannot fire after the toggle;
	/// PanelState holds the target of the last call, not whether the motion has finished.
	/// </summary>
	public void Activate()
	{
		if (TweenPanel != null)
		{
			TweenPanel.destroy();
			TweenPanel = null;
		}

		switch (PanelState)
		{
			case PANEL_STATE.SHOWING:
				this.Hide(true);
				break;
			case PANEL_STATE.HIDING:
				this.Show();
				break;
			default:
				break;
		}
	}

	public void Show()
	{
		this.ShowPanel(this.GetPanelType(), this.GetPanelTransform());
		if (GetPanelType() == PANEL_TYPE.RIGHT)
		{
			SceneMain.Instance.ShowBannerAd(true);
		}
		this.OnShow();
	}

	public void Hide(bool hideAd = true)
	{
		this.HidePanel(this.GetPanelType(), this.GetPanelTransform());
		// Closing a left panel also closes any open right panel.
		if (GetPanelType() == PANEL_TYPE.LEFT && SceneMain.Instance.CurrentRightPanel != null)
		{
			SceneMain.Instance.CurrentRightPanel.Hide();
		}
		if (GetPanelType() == PANEL_TYPE.RIGHT)
		{
			// The board is shown when the hide starts, not when it ends, so it is already visible
			// while the panel slides away.
			SceneMain.Instance.TheBoard.Show();
		}
		if (hideAd && GetPanelType() == PANEL_TYPE.RIGHT)
		{
			// The banner stays while the board is completed; when one right panel replaces
			// another, hideAd is false and the new panel's banner is left alone.
			if (SceneMain.Instance.TheBoard.BoardState != Board.BOARD_STATE.COMPLETED)
			{
				SceneMain.Instance.HideBannerAd();
			}
		}
		this.OnHide();

		if(SceneMain.Instance.TheTutorial.TutorialCloseMessage)
		{
			SceneMain.Instance.TheTutorial.ClosingMenu();
		}
	}

	public void ShowPanel(PANEL_TYPE panelType, Transform thePanel)
	{
		bool isRightPanel = (panelType == PANEL_TYPE.RIGHT);

		Vector3 pos_hide = (isRightPanel ? SceneMain.POSITION_RIGHT_PANEL_HIDE : SceneMain.POSITION_LEFT_PANEL_HIDE);
		Vector3 pos_show = (isRightPanel ? SceneMain.POSITION_RIGHT_PANEL_SHOW : SceneMain.POSITION_LEFT_PANEL_SHOW);
		NorvitiaPanel currentPanel = (isRightPanel ? SceneMain.Instance.CurrentRightPanel : SceneMain.Instance.CurrentLeftPanel);

        // The y value is truncated to int before the comparison; a panel parked at HIDDEN_Y is
        // first placed at its hide position through SetWithCurrentZ so the tween starts from
        // there.
        if ((int)thePanel.localPosition.y == NorvitiaPanel.HIDDEN_Y)
        {
            thePanel.SetWithCurrentZ(pos_hide);
        }

        thePanel.gameObject.SetActive(true);
		if (currentPanel != null) 
		{
			// If the slot holds this same panel, its hide tween and the cleared slot are both
			// overwritten by the steps below.
			currentPanel.Hide(false);	
		}

		GoTweenConfig goTweenConfig = new GoTweenConfig();
		// The target keeps the panel's current z, so only x and y are animated.
		goTweenConfig.localPosition(new Vector3(pos_show.x, pos_show.y, thePanel.localPosition.z), false);
		goTweenConfig.setEaseType(GoEaseType.SineOut);
		goTweenConfig.onCompleteHandler = this.TweenFinishedShowPanel;
		// A hide tween still running would deactivate the panel when it completes.
		if (this.TweenPanel != null)
		{
			this.TweenPanel.destroy();
		}
		this.TweenPanel = Go.to(thePanel, PANEL_SHOW_TIME, goTweenConfig);
		
		// The slot is set after the previous panel's Hide, which clears it to null, so the order
		// matters.
		if (isRightPanel)
		{
			SceneMain.Instance.CurrentRightPanel = this;
		} 
		else
		{
			SceneMain.Instance.CurrentLeftPanel = this;
		}
		this.PanelState = PANEL_STATE.SHOWING;
		this.IsActive = true;
	}

	public void HidePanel(PANEL_TYPE panelType, Transform thePanel)
	{
		bool isRightPanel = (panelType == PANEL_TYPE.RIGHT);
		Vector3 pos_hide = (isRightPanel ? SceneMain.POSITION_RIGHT_PANEL_HIDE : SceneMain.POSITION_LEFT_PANEL_HIDE);

		GoTweenConfig goTweenConfig = new GoTweenConfig();
		goTweenConfig.localPosition(new Vector3(pos_hide.x, pos_hide.y, thePanel.localPosition.z), false);
		goTweenConfig.setEaseType(GoEaseType.SineOut);
		goTweenConfig.onCompleteHandler = this.TweenFinishedHidePanel;
		// A show tween still running would hide the board when it completes.
		if (this.TweenPanel != null)
		{
			this.TweenPanel.destroy();
		}
		this.TweenPanel = Go.to(thePanel, PANEL_HIDE_TIME, goTweenConfig);

		if (isRightPanel)
		{
			SceneMain.Instance.CurrentRightPanel = null;	
		} 
		else
		{
			SceneMain.Instance.CurrentLeftPanel = null;	
		}
		this.PanelState = PANEL_STATE.HIDING;
	}

	public void TweenFinishedShowPanel(AbstractGoTween at)
	{
		this.TweenPanel = null;
		this.OnShowFinished();
		if (GetPanelType() == PANEL_TYPE.RIGHT)
		{
			// The board is hidden only after the right panel's show tween ends; a show that gets
			// interrupted never hides it.
			SceneMain.Instance.TheBoard.Hide();
		}
	}

	public void TweenFinishedHidePanel(AbstractGoTween at)
	{
		this.TweenPanel = null;
		this.OnHideFinished();
		// IsActive stays true for the whole hide tween and becomes false only here.
		GetPanelTransform().gameObject.SetActive(false);
		this.IsActive = false;
	}

	public virtual void OnShow()
	{
	}

	public virtual void OnHide()
	{
	}

	public virtual void OnShowFinished()
	{
	}

	public virtual void OnHideFinished()
	{
	}
}
