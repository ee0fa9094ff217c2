/*
 * Shows a modal dialog in one of four layouts and reports which button was pressed. Show fills the
 * labels and toggles the button groups for the chosen type. It then fades in a half-transparent
 * black backdrop, scales the window up and activates the shared message-box panel; Hide
 * deactivates and parks that panel. Clicks, the back action and keys read in Update go to private
 * handlers that hide first and then call OnComplete with CONFIRM or CANCEL. The rating layout
 * never calls OnComplete: it saves options and, after Yes, waits for the app to resume to judge
 * whether the user stayed away long enough.
 */
using System;

using UnityEngine;

public class MessageBoxBehaviour : MonoBehaviour
{
	/// <summary>
	/// Seconds the user must stay away from the app after choosing Yes on the rating box for the
	/// rating to count; Show also uses this value as the window's Y position while a banner ad
	/// shows.
	/// </summary>
	public const float RATE_WAIT_TIME = 20.0f;
	
	public GameObject GoButtonConfirm;
	public GameObject GoButtonCancel;
	public GameObject GoButtonOK;
	public GameObject GoRate;
	public GameObject GoTextInput;
	public tk2dUITextInput TextInput;
	public tk2dTextMesh LabelButtonConfirm;
	public tk2dTextMesh LabelButtonCancel;
	public tk2dTextMesh LabelButtonOK;
	public tk2dTextMesh LabelMessage;
	public tk2dTextMesh LabelMessageRate;
	public tk2dTextMesh LabelTextCursor;
	public tk2dSlicedSprite SpriteBlackBackground;
	public Transform TransformWindow;
	
	public MSGBOX_TYPE MsgBoxType = MSGBOX_TYPE.OK;
	public MSGBOX_RESULT MsgBoxResult = MSGBOX_RESULT.CANCEL;
	/// <summary>
	/// True from Show until Hide runs.
	/// </summary>
	public bool IsActive;
	
	public TweenSequence TweenTextCursor;
	
	/// <summary>
	/// Set when Yes is pressed on the rating box and compared against DateTime.Now on the next
	/// resume.
	/// </summary>
	private DateTime ratingStartWaitTime;
	/// <summary>
	/// Guards OnApplicationPause so only the first resume after Yes is evaluated; it is cleared
	/// there before anything else happens.
	/// </summary>
	private bool ratingWaitingForReturn;
	
	/// <summary>
	/// Called at most once per box, by ButtonConfirm or ButtonCancel after hiding; a null value is
	/// skipped.
	/// </summary>
	public Action<MSGBOX_RESULT> OnComplete;
	
	// ===========================================================
	// Methods
	// ===========================================================	
	
	public void Show(MSGBOX_TYPE theType, string message, string buttonOKConfirm, string buttonCancel, string textInput = "", Action<MSGBOX_RESULT> doOnComplete = null)
	{
		// The callback is replaced on every call, so a box opened over another drops the earlier
		// caller's callback.
		IsActive = true;
		MsgBoxType = theType;
		OnComplete = doOnComplete;
		
		LabelMessage.text = message;
		// maxChars is raised to the string length so tk2d does not cut long text; Commit then
		// rebuilds the mesh with the new values.
		LabelMessage.maxChars = message.Length;
		LabelMessage.Commit();
		
		switch (MsgBoxType) {
			case MSGBOX_TYPE.OK :
				LabelButtonOK.text = buttonOKConfirm;
				LabelButtonOK.maxChars = buttonOKConfirm.Length;
				LabelButtonOK.Commit();
				
				LabelMessage.gameObject.SetActive(true);
				GoRate.SetActive(false);
				GoButtonConfirm.SetActive(false);
				GoButtonCancel.SetActive(false);
				GoButtonOK.SetActive(true);
				GoTextInput.SetActive(false);
				break;
				
			case MSGBOX_TYPE.YES_NO :
				LabelButtonConfirm.text = buttonOKConfirm;
				LabelButtonConfirm.maxChars = buttonOKConfirm.Length;
				LabelButtonConfirm.Commit();
				
				LabelButtonCancel.text = buttonCancel;;
				LabelButtonCancel.maxChars = buttonCancel.Length;
				LabelButtonCancel.Commit();
				
				LabelMessage.gameObject.SetActive(true);
				GoRate.SetActive(false);
				GoButtonConfirm.SetActive(true);
				GoButtonCancel.SetActive(true);
				GoButtonOK.SetActive(false);
				GoTextInput.SetActive(false);
				break;
				
			case MSGBOX_TYPE.RATE :
				// The rate text comes from the text manager with each "#" replaced by
				// BoardList.NUM_RATE; the message, button and textInput arguments go unused for
				// this type apart from LabelMessage, which is hidden.
				LabelMessageRate.text = Globals.TextManager.GetText("rate message").Replace("#", BoardList.NUM_RATE.ToString());
				LabelMessageRate.maxChars = LabelMessageRate.text.Length;
				LabelMessageRate.Commit();
				
				LabelMessage.gameObject.SetActive(false);
				GoRate.SetActive(true);
				GoButtonConfirm.SetActive(false);
				GoButtonCancel.SetActive(false);
				GoButtonOK.SetActive(false);
				GoTextInput.SetActive(false);
				break;
			
			case MSGBOX_TYPE.TEXT :
				LabelButtonConfirm.text = buttonOKConfirm;
				LabelButtonConfirm.maxChars = buttonOKConfirm.Length;
				LabelButtonConfirm.Commit();
				
				LabelButtonCancel.text = buttonCancel;;
				LabelButtonCancel.maxChars = buttonCancel.Length;
				LabelButtonCancel.Commit();
				
				TextInput.Text = textInput;
				
				LabelMessage.gameObject.SetActive(true);
				GoRate.SetActive(false);
				GoButtonConfirm.SetActive(true);
				GoButtonCancel.SetActive(true);
				GoButtonOK.SetActive(false);
				GoTextInput.SetActive(true);
				
				// Clearing isSelected before SetFocus makes the input take focus afresh each time
				// the box opens.
				TextInput.isSelected = false;
				TextInput.SetFocus();
				
				// Any earlier cursor tween is destroyed so repeated Show calls don't leave several
				// blink sequences running.
				if (TweenTextCursor != null) TweenTextCursor.Destroy();
				TweenTextCursor = new TweenSequence(LabelTextCursor, OnCompleteTweenCursor);
				// Each step waits 0.5 s and then switches color almost at once, yellow then
				// invisible; OnCompleteTweenCursor replays the sequence, so the cursor blinks with
				// a period of about one second.
				TweenTextCursor.Add(0.01f, new GoTweenConfig().setDelay(0.50f).colorProp("colorCommit", Color.yellow));
				TweenTextCursor.Add(0.01f, new GoTweenConfig().setDelay(0.50f).colorProp("colorCommit", Globals.COLOR_INVISIBLE));
				TweenTextCursor.Play();
				break;
		}
		
		if (SceneMain.Instance.IsShowingBannerAd) TransformWindow.SetY(RATE_WAIT_TIME);
		else TransformWindow.SetY(0.0f);
		
		FadeInBlack();
		
		// Starting from zero scale makes the window grow to full size over 0.30 s, the same time
		// as the backdrop fade.
		TransformWindow.localScale = Vector3.zero;
        TransformWindow.scaleTo(0.30f, Vector3.one);
		
		// The panel is moved to the origin while its own z is kept, undoing the hidden position
		// that Hide sets.
		SceneMain.Instance.TransformPanelMessageBox.SetWithCurrentZ(Vector3.zero);
		SceneMain.Instance.TransformPanelMessageBox.gameObject.SetActive(true);
	}
	
	private void Hide()
	{
		// Deactivating and parking the panel at POSITION_COMPLETELY_HIDDEN mirrors the two steps
		// Show uses to bring it back.
		SceneMain.Instance.TransformPanelMessageBox.gameObject.SetActive(false);
		SceneMain.Instance.TransformPanelMessageBox.SetWithCurrentZ(SceneMain.POSITION_COMPLETELY_HIDDEN);
		IsActive = false;
	}
	
	public void OnCompleteTweenCursor()
	{
		// Replays the two-step blink each time it ends, so the cursor keeps blinking until the
		// next TEXT Show destroys the sequence.
		TweenTextCursor.Play();
	}
	
	public void FadeInBlack()
	{	
		// Alpha starts at 0 and tweens to 0.5 over 0.30 s.
		SpriteBlackBackground.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		SpriteBlackBackground.gameObject.SetActive(true);
		Go.to(SpriteBlackBackground, 0.30f, new GoTweenConfig().colorProp("color", new Color(0.0f, 0.0f, 0.0f, 0.5f)));
	}
	
	public void FadeOutBlack()
	{
		// The sprite is deactivated only in the completion callback, so the fade stays visible
		// until it ends.
		Go.to(SpriteBlackBackground, 0.30f, new GoTweenConfig().colorProp("color", new Color(0.0f, 0.0f, 0.0f, 0.0f)).onComplete(TweenFadeOutBlackCompleted));
	}
	
	public void TweenFadeOutBlackCompleted(AbstractGoTween tween)
	{
		SpriteBlackBackground.gameObject.SetActive(false);
	}
	
	public void ButtonBack()
	{
		// Maps the back action per type: OK confirms, YES_NO cancels, RATE counts as Maybe, and a
		// TEXT box ignores it.
		switch (MsgBoxType) {
			case MSGBOX_TYPE.OK :
				ButtonConfirm();
				break;
			
			case MSGBOX_TYPE.YES_NO :
				ButtonCancel();
				break;
			
			case MSGBOX_TYPE.RATE :
				ButtonRateMaybe();
				break;
		}
	}
	
	private void ButtonConfirm()
	{
		Hide();
		// Hiding before the callback lets the callback open another box through Show without that
		// box being hidden afterwards.
		if (OnComplete != null) OnComplete(MSGBOX_RESULT.CONFIRM);
	}
	
	private void ButtonCancel()
	{
		Hide();
		if (OnComplete != null) OnComplete(MSGBOX_RESULT.CANCEL);
	}
	
	private void ButtonRateNo()
	{
		// Both No and Maybe reset and save the ask counter; only No also turns RateShow off.
		Globals.TheOptions.RateShow = false;
		Globals.TheOptions.RateAskCount = 0;
		Globals.TheSavegame.Save();
		
		Hide();
	}
	
	private void ButtonRateMaybe()
	{
		Globals.TheOptions.RateAskCount = 0;
		Globals.TheSavegame.Save();
		
		Hide();
	}
	
	private void ButtonRateYes()
	{
		// The box stays open while the review page is shown; the result is decided in
		// OnApplicationPause when the app resumes.
		ratingStartWaitTime = DateTime.Now;
		ratingWaitingForReturn = true;
		Globals.TheOptions.RateShow = false;
		Globals.TheOptions.RateAskCount = 0;
		Globals.TheSavegame.Save();
		
		Application.OpenURL(NorvitiaNetwork.Instance.GetUrlRateReview());
	}
	
	private void OnApplicationPause(bool paused)
	{
		if (paused == false && ratingWaitingForReturn == true) {
			ratingWaitingForReturn = false;
			
			TimeSpan total = DateTime.Now.Subtract(ratingStartWaitTime);
			// Example: a return 25 s after Yes gives 25 >= 20, so the rating counts; a return
			// after 10 s instead re-enables the prompt and just hides the box.
			if (total.TotalSeconds >= RATE_WAIT_TIME) {
				Globals.TheOptions.DidRate = true;
				SceneMain.Instance.TheBoardList.AddRateBoards(true);
				
				Globals.TheSavegame.Save();
				
				Hide();
				// An upsell item, if present, is left out of the range. Example: with 20 board
				// items, NUM_RATE of 5 and an upsell item, "#" becomes "14-18", from 20-5-1 to
				// 20-1-1.
				int upsell = SceneMain.Instance.TheBoardList.UpsellItem != null ? 1 : 0;
				Show(MSGBOX_TYPE.OK, Globals.TextManager.GetText("rate successfull").Replace("#", string.Format("{0}-{1}", SceneMain.Instance.TheBoardList.ListAllBoardItems.Count - BoardList.NUM_RATE - upsell, SceneMain.Instance.TheBoardList.ListAllBoardItems.Count - 1 - upsell)), Globals.TextManager.GetText("ok"), string.Empty, string.Empty, null);
			}
			else {
				Globals.TheOptions.RateShow = true;
				Globals.TheSavegame.Save();
				
				Hide();
			}
		}
	}
	
	private void Update()
	{	
		// Keys act on release (GetKeyUp), except the paste shortcut, which fires when V goes down
		// while Control or Command is held.
		if (MsgBoxType == MSGBOX_TYPE.TEXT) {
			if ((Input.GetKeyUp(KeyCode.Return) == true) || (Input.GetKeyUp(KeyCode.KeypadEnter) == true)) {
				ButtonConfirm();
			}
			else if (Input.GetKeyUp(KeyCode.Escape) == true) {
				ButtonCancel();
			}
			else if ((Input.GetKey(KeyCode.LeftControl) == true) || (Input.GetKey(KeyCode.RightControl) == true) || (Input.GetKey(KeyCode.LeftCommand) == true) || (Input.GetKey(KeyCode.RightCommand) == true)) {
				if (Input.GetKeyDown(KeyCode.V) == true) {
					TextEditor te = new TextEditor();
					// TextEditor.Paste reads the system clipboard into the editor; its text is
					// appended to the end of the input, not inserted at a cursor.
					te.Paste();
					TextInput.Text += te.content.text;
				}
			}
		}
		else if (MsgBoxType == MSGBOX_TYPE.OK) {
			// An OK box closes on Enter, keypad Enter or Escape, all reported as CONFIRM; YES_NO
			// and RATE boxes have no key handling here.
			if ((Input.GetKeyUp(KeyCode.Return) == true) || (Input.GetKeyUp(KeyCode.KeypadEnter) == true) || (Input.GetKeyUp(KeyCode.Escape) == true)) {
				ButtonConfirm();
			}
		}
	}
	
	// ===========================================================
	// Enums
	// ===========================================================
	
	public enum MSGBOX_TYPE : int
	{
		OK = 1,
		YES_NO = 2,
		RATE = 3,
		TEXT = 4
	};
	
	public enum MSGBOX_RESULT : int
	{
		CONFIRM = 1,
		CANCEL = 2
	};
}
