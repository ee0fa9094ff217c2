/*
 * Drives an on-screen tutorial as a chain of text stages that cross-fade. Stage changes fade the
 * white label and its black shadow to transparent over 0.5 seconds. The completion callback on the
 * shadow tween then swaps in the next text and fades both back in. Match and LastMatch count
 * player moves down through MatchesLeft to move between stages, and the menu methods step through
 * the close and last texts. Separate undo and hint messages are shown and hidden on their own, and
 * the hint slides between local zero and HINT_HIDDEN.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour
{
	/// <summary>
	/// Local offset the hint message slides to when hidden, 60 units up on y from its shown
	/// position at local zero; HideHintMessage tweens to it and ShowHintMessage tweens back to
	/// Vector3.zero.
	/// </summary>
	public static Vector3 HINT_HIDDEN = new Vector3(0.0f, 60f, 0.0f);

	public bool IsActive;

	public bool TutorialTouchMessage;

	public bool TutorialMatchMessage;

	public bool TutorialMenuMessage;

	public bool TutorialCloseMessage;

	public bool TutorialUndoMessage;

	public bool TutorialLastMessage;

	public bool TutorialHintMessage;

	public tk2dBaseSprite SpriteTutorialBackground;

	public tk2dBaseSprite SpriteTutorialUndoBackground;

	public GameObject GoTutorialMessage;

	public tk2dTextMesh LabelTutorialMessage;

	public tk2dTextMesh LabelTutorialMessageShadow;

	public GameObject GoTutorialUndoMessage;

	public tk2dTextMesh LabelTutorialUndoMessage;

	public tk2dTextMesh LabelTutorialUndoMessageShadow;

	public GameObject GoTutorialHintMessage;

	public tk2dTextMesh LabelTutorialHintMessage;

	public tk2dTextMesh LabelTutorialHintMessageShadow;

	public GoTween TweenHint;

	public GoTween TweenButtonMenuBounce;

	/// <summary>
	/// Matches the player must make before the current stage advances; reset to 2 each time the
	/// match or the last stage starts.
	/// </summary>
	private int MatchesLeft = 2;

	/// <summary>
	/// Does nothing unless a tutorial is running, so a second call has no effect. It clears every
	/// stage flag and hides the main message at once with no fade, and leaves the undo and hint
	/// objects as they are.
	/// </summary>
	public void CloseTutorial()
	{
		if (IsActive)
		{
			IsActive = false;
			TutorialTouchMessage = false;
			TutorialMatchMessage = false;
			TutorialMenuMessage = false;
			TutorialCloseMessage = false;
			TutorialUndoMessage = false;
			TutorialLastMessage = false;
			TutorialHintMessage = false;
			GoTutorialMessage.SetActive(false);
			CleanupTweenMenuBounce();
		}
	}

	/// <summary>
	/// Stops the menu button bounce if one is running and puts the button scale back to one,
	/// because destroying the tween leaves the scale wherever the bounce was at that moment.
	/// </summary>
	public void CleanupTweenMenuBounce()
	{
		if (TweenButtonMenuBounce != null)
		{
			TweenButtonMenuBounce.destroy();
			TweenButtonMenuBounce = null;
			SceneMain.Instance.GoButtonMenu.transform.localScale = Vector3.one;
		}
	}

	public void StartTutorialMatchMessage()
	{
		IsActive = true;
		MatchesLeft = 2;
		GoTutorialMessage.SetActive(true);
		LabelTutorialMessage.text = Globals.TextManager.GetText("tutorial match");
		// maxChars is sized to the string so the whole message fits the text mesh; the shadow gets
		// the same text and size so the two line up.
		LabelTutorialMessage.maxChars = LabelTutorialMessage.text.Length;
		LabelTutorialMessageShadow.text = LabelTutorialMessage.text;
		LabelTutorialMessageShadow.maxChars = LabelTutorialMessageShadow.text.Length;
		// Both start fully transparent and tween their alpha to 1 over 0.5 s, while the background
		// sprite darkens to half-opaque black at the same time.
		LabelTutorialMessage.colorCommit = new Color(1f, 1f, 1f, 0f);
		LabelTutorialMessageShadow.colorCommit = new Color(0f, 0f, 0f, 0f);
		Go.to(LabelTutorialMessage, 0.5f, new GoTweenConfig().colorProp("colorCommit", new Color(1f, 1f, 1f, 1f), false));
		Go.to(LabelTutorialMessageShadow, 0.5f, new GoTweenConfig().colorProp("colorCommit", new Color(0f, 0f, 0f, 1f), false));
		Go.to(SpriteTutorialBackground, 0.5f, new GoTweenConfig().colorProp("color", new Color(0f, 0f, 0f, 0.5f), false));
		SceneMain.Instance.GoButtonMenu.SetActive(false);
	}

	/// <summary>
	/// Counts one match in the first stage. With MatchesLeft starting at 2, the second call starts
	/// the fade to the last stage, and TweenCompleteMatchFadeOut then resets the count to 2 for
	/// LastMatch.
	/// </summary>
	public void Match()
	{
		--MatchesLeft;
		if (MatchesLeft <= 0)
		{
			StartTutorialLastMessage();
		}
	}

	/// <summary>
	/// Counts a match in the last stage. At zero it fades out the label, shadow and background, and
	/// TweenCompleteLastFadeOut then hides the message and clears IsActive, which ends the
	/// tutorial.
	/// </summary>
	public void LastMatch()
	{
		--MatchesLeft;
		if (MatchesLeft <= 0)
		{
			TutorialLastMessage = false;
			Go.to(LabelTutorialMessage, 0.5f, new GoTweenConfig().colorProp("colorCommit", new Color(1f, 1f, 1f, 0f), false));
			Go.to(LabelTutorialMessageShadow, 0.5f, new GoTweenConfig().colorProp("colorCommit", new Color(0f, 0f, 0f, 0f), false).onComplete(TweenCompleteLastFadeOut));
			Go.to(SpriteTutorialBackground, 0.5f, new GoTweenConfig().colorProp("color", new Color(0f, 0f, 0f, 0f), false));
		}
	}

	/// <summary>
	/// Called as the menu opens. It stops the bounce and fades the current text out, and
	/// TweenCompleteMenuFadeOut then fades the close text in. The flags change at once, before the
	/// fade has finished.
	/// </summary>
	public void ShowingMenu()
	{
		CleanupTweenMenuBounce();
		Go.to(LabelTutorialMessage, 0.5f, new GoTweenConfig().colorProp("colorCommit", new Color(1f, 1f, 1f, 0f), false));
		Go.to(LabelTutorialMessageShadow, 0.5f, new GoTweenConfig().colorProp("colorCommit", new Color(0f, 0f, 0f, 0f), false).onComplete(TweenCompleteMenuFadeOut));
		TutorialMenuMessage = false;
		TutorialCloseMessage = true;
	}

	/// <summary>
	/// Counterpart of ShowingMenu for closing the menu: it fades out, then
	/// TweenCompleteCloseFadeOut fades in the last-stage text.
	/// </summary>
	public void ClosingMenu()
	{
		Go.to(LabelTutorialMessage, 0.5f, new GoTweenConfig().colorProp("colorCommit", new Color(1f, 1f, 1f, 0f), false));
		Go.to(LabelTutorialMessageShadow, 0.5f, new GoTweenConfig().colorProp("colorCommit", new Color(0f, 0f, 0f, 0f), false).onComplete(TweenCompleteCloseFadeOut));
		TutorialCloseMessage = false;
		TutorialLastMessage = true;
	}

	public void ShowUndoMessage()
	{
		// With an empty undo list nothing is shown and no flag is set.
		if (SceneMain.Instance.TheBoard.UndoList.Count <= 0)
		{
			return;
		}
		TutorialUndoMessage = true;
		LabelTutorialUndoMessage.text = Globals.TextManager.GetText("tutorial undo");
		LabelTutorialUndoMessage.maxChars = LabelTutorialUndoMessage.text.Length;
		LabelTutorialUndoMessage.Commit();
		LabelTutorialUndoMessageShadow.text = LabelTutorialUndoMessage.text;
		LabelTutorialUndoMessageShadow.maxChars = LabelTutorialUndoMessageShadow.text.Length;
		LabelTutorialUndoMessageShadow.Commit();
		// On one platform type the text is prepared and TutorialUndoMessage is set, but the
		// message object is not activated.
		if (NorvitiaPlatform.platformType != NorvitiaPlatform.PlatformType.WindowsStore)
		{
			GoTutorialUndoMessage.SetActive(true);
		}
	}

	public void ShowHintMessage()
	{
		// The hint appears only while the board is in the PLAYING state.
		if (SceneMain.Instance.TheBoard.BoardState != Board.BOARD_STATE.PLAYING)
		{
			return;
		}
		// An earlier show or hide tween is destroyed first, so two position tweens never drive the
		// same transform at once.
		if (TweenHint != null)
		{
			TweenHint.destroy();
		}
		TweenHint = Go.to(GoTutorialHintMessage.transform, 0.5f, new GoTweenConfig().localPosition(Vector3.zero, false).setEaseType(GoEaseType.SineOut));
		TutorialHintMessage = true;
		LabelTutorialHintMessage.text = Globals.TextManager.GetText("tutorial hint");
		LabelTutorialHintMessage.maxChars = LabelTutorialHintMessage.text.Length;
		LabelTutorialHintMessage.Commit();
		LabelTutorialHintMessageShadow.text = LabelTutorialHintMessage.text;
		LabelTutorialHintMessageShadow.maxChars = LabelTutorialHintMessageShadow.text.Length;
		LabelTutorialHintMessageShadow.Commit();
		// Activated after the tween is created. The slide starts from the current position, which
		// is HINT_HIDDEN after a completed hide.
		GoTutorialHintMessage.SetActive(true);
	}

	public void HideUndoMessage()
	{
		GoTutorialUndoMessage.SetActive(false);
	}

	/// <summary>
	/// Slides the hint up to HINT_HIDDEN, and the object is deactivated only when that tween
	/// completes.
	/// </summary>
	public void HideHintMessage()
	{
		if (TweenHint != null)
		{
			TweenHint.destroy();
		}
		TweenHint = Go.to(GoTutorialHintMessage.transform, 0.5f, new GoTweenConfig().localPosition(HINT_HIDDEN, false).setEaseType(GoEaseType.SineOut).onComplete(TweenCompleteHintHide));
	}

	public void TweenCompleteHintHide(AbstractGoTween at)
	{
		GoTutorialHintMessage.SetActive(false);
	}

	/// <summary>
	/// Only records in the shared options that the hint tutorial was shown; nothing on screen
	/// changes here.
	/// </summary>
	public void Hinted()
	{
		Globals.TheOptions.TutorialHintShown = true;
	}

	/// <summary>
	/// Records the undo tutorial as done and fades the undo label, shadow and background out;
	/// TweenCompleteUndoFadeOut deactivates the object afterwards.
	/// </summary>
	public void Undoed()
	{
		Globals.TheOptions.TutorialUndoShown = true;
		TutorialUndoMessage = false;
		Go.to(LabelTutorialUndoMessage, 0.5f, new GoTweenConfig().colorProp("colorCommit", new Color(1f, 1f, 1f, 0f), false));
		Go.to(LabelTutorialUndoMessageShadow, 0.5f, new GoTweenConfig().colorProp("colorCommit", new Color(0f, 0f, 0f, 0f), false).onComplete(TweenCompleteUndoFadeOut));
		Go.to(SpriteTutorialUndoBackground, 0.5f, new GoTweenConfig().colorProp("color", new Color(0f, 0f, 0f, 0f), false));
	}

	/// <summary>
	/// Fades the main text out; TweenCompleteMatchFadeOut then resets MatchesLeft and fades the
	/// last-stage text in.
	/// </summary>
	public void StartTutorialLastMessage()
	{
		Go.to(LabelTutorialMessage, 0.5f, new GoTweenConfig().colorProp("colorCommit", new Color(1f, 1f, 1f, 0f), false));
		Go.to(LabelTutorialMessageShadow, 0.5f, new GoTweenConfig().colorProp("colorCommit", new Color(0f, 0f, 0f, 0f), false).onComplete(TweenCompleteMatchFadeOut));
	}

	/// <summary>
	/// Uses the same fade-out callback as StartTutorialLastMessage, so the text shown afterwards is
	/// also the last-stage text. It also shows the menu button again straight away.
	/// </summary>
	public void StartTutorialMenuMessage()
	{
		Go.to(LabelTutorialMessage, 0.5f, new GoTweenConfig().colorProp("colorCommit", new Color(1f, 1f, 1f, 0f), false));
		Go.to(LabelTutorialMessageShadow, 0.5f, new GoTweenConfig().colorProp("colorCommit", new Color(0f, 0f, 0f, 0f), false).onComplete(TweenCompleteMatchFadeOut));
		SceneMain.Instance.GoButtonMenu.SetActive(true);
	}

	public void TweenCompleteUndoFadeOut(AbstractGoTween at)
	{
		GoTutorialUndoMessage.SetActive(false);
	}

	public void TweenCompleteLastFadeOut(AbstractGoTween at)
	{
		GoTutorialMessage.SetActive(false);
		IsActive = false;
	}

	public void TweenCompleteMenuFadeOut(AbstractGoTween at)
	{
		LabelTutorialMessage.text = Globals.TextManager.GetText("tutorial close");
		LabelTutorialMessage.maxChars = LabelTutorialMessage.text.Length;
		LabelTutorialMessageShadow.text = LabelTutorialMessage.text;
		LabelTutorialMessageShadow.maxChars = LabelTutorialMessageShadow.text.Length;
		LabelTutorialMessage.colorCommit = new Color(1f, 1f, 1f, 0f);
		LabelTutorialMessageShadow.colorCommit = new Color(0f, 0f, 0f, 0f);
		Go.to(LabelTutorialMessage, 0.5f, new GoTweenConfig().colorProp("colorCommit", new Color(1f, 1f, 1f, 1f), false));
		Go.to(LabelTutorialMessageShadow, 0.5f, new GoTweenConfig().colorProp("colorCommit", new Color(0f, 0f, 0f, 1f), false));
	}

	public void TweenCompleteCloseFadeOut(AbstractGoTween at)
	{
		LabelTutorialMessage.text = Globals.TextManager.GetText("tutorial last");
		LabelTutorialMessage.maxChars = LabelTutorialMessage.text.Length;
		LabelTutorialMessageShadow.text = LabelTutorialMessage.text;
		LabelTutorialMessageShadow.maxChars = LabelTutorialMessageShadow.text.Length;
		LabelTutorialMessage.colorCommit = new Color(1f, 1f, 1f, 0f);
		LabelTutorialMessageShadow.colorCommit = new Color(0f, 0f, 0f, 0f);
		Go.to(LabelTutorialMessage, 0.5f, new GoTweenConfig().colorProp("colorCommit", new Color(1f, 1f, 1f, 1f), false));
		Go.to(LabelTutorialMessageShadow, 0.5f, new GoTweenConfig().colorProp("colorCommit", new Color(0f, 0f, 0f, 1f), false));
	}

	/// <summary>
	/// Ends the match stage. It sets the last-stage flags and resets MatchesLeft to 2 before any
	/// LastMatch call can count, then fades the last-stage text in from transparent.
	/// </summary>
	public void TweenCompleteMatchFadeOut(AbstractGoTween at)
	{
		TutorialMatchMessage = false;
		TutorialLastMessage = true;
		MatchesLeft = 2;
		LabelTutorialMessage.text = Globals.TextManager.GetText("tutorial last");
		LabelTutorialMessage.maxChars = LabelTutorialMessage.text.Length;
		LabelTutorialMessageShadow.text = LabelTutorialMessage.text;
		LabelTutorialMessageShadow.maxChars = LabelTutorialMessageShadow.text.Length;
		LabelTutorialMessage.colorCommit = new Color(1f, 1f, 1f, 0f);
		LabelTutorialMessageShadow.colorCommit = new Color(0f, 0f, 0f, 0f);
		Go.to(LabelTutorialMessage, 0.5f, new GoTweenConfig().colorProp("colorCommit", new Color(1f, 1f, 1f, 1f), false));
		Go.to(LabelTutorialMessageShadow, 0.5f, new GoTweenConfig().colorProp("colorCommit", new Color(0f, 0f, 0f, 1f), false));
	}
}
