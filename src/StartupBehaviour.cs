/*
 * Drives the startup panel: picks the title sprite for the build, pulses a tutorial prompt, and on
 * a touch fades the logo and titles before opening the tutorial board. The prompt and its shadow
 * share one alpha taken from TimerTutorial, which Update advances while it is set and restarts
 * each time it finishes, flipping between fading in and fading out. A touch clears the timer,
 * stopping the pulse, and starts the fade whose completion hands control to the tutorial.
 */
using UnityEngine;

public class StartupBehaviour : NorvitiaPanel
{
	public	Transform		TransformPanel;
	public	GoTween			CurrentTween;
	public	tk2dBaseSprite	SpriteLogo;
	public	tk2dBaseSprite	SpriteTitle;
	public	tk2dBaseSprite	SpriteTitle2;
	public	GameObject		ButtonTutorialMessage;
	public	GuiAnchor		CenterGuiAnchor;
	public	tk2dTextMesh	LabelTutorialMessage;
	public	tk2dTextMesh	LabelTutorialShadowMessage;

	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelRightStartup;
	}
	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.RIGHT;
	}

	public kTimer	TimerTutorial;
	public bool		FadeIn;

	public void Setup()
	{
		if(Globals.IsMahjongEpic2Build())
		{
			SpriteTitle.gameObject.SetActive(false);
			SpriteTitle2.gameObject.SetActive(true);
		}
		else
		{
			SpriteTitle.gameObject.SetActive(true);
			SpriteTitle2.gameObject.SetActive(false);
		}
	}

	public void ShowTutorialMessage()
	{
		// Removes the anchor component and starts both labels fully transparent, so the first
		// fade-in rises from zero.
		Destroy(CenterGuiAnchor);
		CenterGuiAnchor											= null;
		FadeIn													= true;
		ButtonTutorialMessage.SetActive(true);
		LabelTutorialMessage.color								= new Color(1.0f, 1.0f, 1.0f, 0.0f);
		LabelTutorialMessage.Commit();
		LabelTutorialShadowMessage.color						= new Color(0.0f, 0.0f, 0.0f, 0.0f);
		LabelTutorialShadowMessage.Commit();
		LabelTutorialMessage.gameObject.SetActive(true);
		TimerTutorial											= new kTimer();
		TimerTutorial.Start(1);
		SceneMain.Instance.GoButtonMenu.SetActive(false);
		if(NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsStore)
		{
			LabelTutorialMessage.transform.localPosition		+= new Vector3(0, 20, 0);
		}
	}

	void ButtonTutorialTouch()
	{
		// Touches are ignored while TheUpgradeBehaviour is active.
		if(SceneMain.Instance.TheUpgradeBehaviour.IsActive)
		{
			return;
		}
		SceneMain.Instance.TheTutorial.TutorialTouchMessage		= false;
		SceneMain.Instance.TheTutorial.TutorialMatchMessage		= true;
		TimerTutorial											= null;
		LabelTutorialMessage.gameObject.SetActive(false);
		ButtonTutorialMessage.SetActive(false);

		Go.to(SpriteLogo, 0.5f, new GoTweenConfig().colorProp("color", new Color(1.0f, 1.0f, 1.0f, 0.0f)) );
		// Only this fade has a completion callback, so TweenCompleteFadingOut runs once, after
		// 0.5.
		Go.to(SpriteTitle, 0.5f, new GoTweenConfig().colorProp("color", new Color(1.0f, 1.0f, 1.0f, 0.0f)).onComplete(TweenCompleteFadingOut) );
		Go.to(SpriteTitle2, 0.5f, new GoTweenConfig().colorProp("color", new Color(1.0f, 1.0f, 1.0f, 0.0f)) );
	}

	void Update()
	{
		if(TimerTutorial != null)
		{
			TimerTutorial.Update();
			if(FadeIn)
			{
				LabelTutorialMessage.color = new Color(1.0f, 1.0f, 1.0f, TimerTutorial.GetPercentage());
			}
			else
			{
				LabelTutorialMessage.color = new Color(1.0f, 1.0f, 1.0f, TimerTutorial.GetPercentageInv());
			}
			LabelTutorialMessage.Commit();
			if(FadeIn)
			{
				LabelTutorialShadowMessage.color = new Color(0.0f, 0.0f, 0.0f, TimerTutorial.GetPercentage());
			}
			else
			{
				LabelTutorialShadowMessage.color = new Color(0.0f, 0.0f, 0.0f, TimerTutorial.GetPercentageInv());
			}
			LabelTutorialShadowMessage.Commit();
			// Flipping on each finish makes the prompt fade in and out repeatedly until it is
			// touched.
			if(TimerTutorial.IsFinished())
			{
				TimerTutorial.Restart();
				FadeIn = !FadeIn;
			}
		}
	}

	public void TweenCompleteFadingOut(AbstractGoTween at)
	{
		// Runs only after the titles have faded, so the tutorial board and match message follow
		// the fade.
		SceneMain.Instance.TheBoardList.SelectedBoard(SceneMain.Instance.TheBoardList.TutorialBoardItem, true);
		SceneMain.Instance.TransformPanelRightStartup.gameObject.SetActive(false);
		SceneMain.Instance.TheTutorial.StartTutorialMatchMessage();
	}
}
