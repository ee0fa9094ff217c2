/*
 * Shows a star counter panel that slides in, replays each star award as a pulse of the label with
 * a sound, and slides back out, saving when the slide-out ends. The shown count lags the stored
 * total: AddStars updates the total at once and queues the amount, and Update advances the label
 * by one queued amount per pulse while no tween runs. After the queue empties the panel stays up
 * only when it was opened through Show with its default argument. CheckLeaderboards separately
 * submits the total when it has changed.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class StarsBehaviour : MonoBehaviour
{
	public	const string			LEADERBOARDS_ID						= "grp.mse.stars";
	public	const string			LEADERBOARDS_GAMESERVICES_ID		= "YOUR_GAMESERVICES_LEADERBOARD_ID";

	public	tk2dTextMesh	LabelStars;
	public	AudioSource		StarAudioSource;
	public	GoTween			tweenFadeIn				= null;
	public	GoTween			tweenFadeOut			= null;
	public	TweenSequence	tweenSequence			= null;
	public	bool			isShowing				= false;
	public	bool			wasCalledFromShow		= false;

	public	List<int>		ListQueuedPopups		= new List<int>();
	/// <summary>
	/// Count currently shown on the label; -1 means it has not yet been captured from the stored
	/// total.
	/// </summary>
	public	int				originalStarsCount		= -1;
	public	int				lastSubmittedStars		= -1;

	public void Show(bool setWasCalledFromShow = true)
	{
		wasCalledFromShow = setWasCalledFromShow;
		SceneMain.Instance.TransformPanelStars.gameObject.SetActive(true);
		
		if(originalStarsCount == -1)
		{
			originalStarsCount									= Globals.TheOptions.StarsCount;
		}

		if(!isShowing)
		{
			isShowing								= true;
			if(tweenFadeOut != null)
			{
				tweenFadeOut.destroy();
				tweenFadeOut						= null;
			}
			if(tweenFadeIn == null && tweenSequence == null && tweenFadeOut == null)
			{
				SetTextStars();
				// Snaps the panel to its hidden position first, so the slide-in always starts from
				// there.
				SceneMain.Instance.TransformPanelStars.SetWithCurrentZ(SceneMain.POSITION_TOP_SMALL_PANEL_HIDE);
				
				tweenFadeIn							= Go.to(SceneMain.Instance.TransformPanelStars, 1.0f, new GoTweenConfig().localPosition(new Vector3(0, 0, SceneMain.Instance.TransformPanelStars.localPosition.z)).setEaseType(GoEaseType.CircInOut).onComplete(TweenCompleteFadeIn) );
			}
		}
	}

	public void Hide()
	{
		wasCalledFromShow						= false;
		// Does nothing while a pulse or the slide-in runs; a pending pulse calls Hide again when
		// it finishes with the queue empty.
		if(isShowing && tweenSequence == null && tweenFadeIn == null)
		{
			originalStarsCount					= -1;
			isShowing							= false;
			
			tweenFadeOut						= Go.to(SceneMain.Instance.TransformPanelStars, 1.0f, new GoTweenConfig().localPosition(new Vector3(SceneMain.POSITION_TOP_SMALL_PANEL_HIDE.x, SceneMain.POSITION_TOP_SMALL_PANEL_HIDE.y, SceneMain.Instance.TransformPanelStars.localPosition.z)).setEaseType(GoEaseType.CircInOut).onComplete(TweenCompleteFadeOut) );
			
		}
	}

	/// <summary>
	/// Example: total 10, then AddStars(3) and AddStars(2) leave the total at 15 and the queue at
	/// [3, 2]; the label then shows 10, 13 and 15.
	/// </summary>
	public void AddStars(int addStars)
	{
		if(originalStarsCount == -1)
		{
			originalStarsCount										= Globals.TheOptions.StarsCount;
		}
		
		Globals.TheOptions.StarsCount += addStars;
		ListQueuedPopups.Add(addStars);
		if(!isShowing)
		{
			Show(false);
		}
		
	}

	void Update()
	{
		// Only one queued amount is applied per pulse, since tweenSequence stays set until
		// OnCompleteTweenSequence removes that amount.
		if(ListQueuedPopups.Count != 0 && tweenFadeIn == null && tweenFadeOut == null && tweenSequence == null)
		{

			originalStarsCount									+= ListQueuedPopups[0];
			
			
			SetTextStars();
			
			StarAudioSource.clip					= SceneMain.Instance.TheSoundCore.SoundStar;
			SceneMain.Instance.TheSoundCore.PlaySound(StarAudioSource);
			tweenSequence							= new TweenSequence(LabelStars.transform, OnCompleteTweenSequence);
			tweenSequence.Add(0.5f,	new GoTweenConfig().scale(Vector3.one * 1.2f).setEaseType(GoEaseType.QuadInOut) );
			tweenSequence.Add(0.5f,	new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.QuadInOut) );
			tweenSequence.Play();
			
		}
	}

	private void SetTextStars()
	{
		LabelStars.text = originalStarsCount.ToString();
		LabelStars.maxChars = LabelStars.text.Length;
		LabelStars.Commit();
	}

	private void OnCompleteTweenSequence()
	{
		ListQueuedPopups.RemoveAt(0);
		tweenSequence = null;
		// Hides only when the queue is empty and the panel was opened by AddStars rather than by
		// Show.
		if(ListQueuedPopups.Count == 0 && !wasCalledFromShow)
		{
			Hide();
		}
	}

	public void TweenCompleteFadeIn(AbstractGoTween at)
	{
		tweenFadeIn					= null;
	}

	public void TweenCompleteFadeOut(AbstractGoTween at)
	{
		tweenFadeOut 				= null;
		SceneMain.Instance.TransformPanelStars.gameObject.SetActive(false);

		Globals.TheSavegame.Save(true);
		
	}

	public void CheckLeaderboards()
	{
		int starsCount										= Globals.TheOptions.StarsCount;
		// Skips resubmitting an unchanged total; the starting value of -1 lets the first call
		// submit.
		if(starsCount == lastSubmittedStars)
		{
			return;
		}
		lastSubmittedStars									= starsCount;

		// game center
		if(!Globals.HasBelowMountainLion())
		{
			if (GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated())
			{
				GameCenterBinding.reportScore(starsCount, LEADERBOARDS_ID);
			}
		}

		if(!Globals.IsNotFriendsBuild())
		{
			// facebook
			if(FacebookBehaviour.Instance != null && FacebookBehaviour.Instance.IsFacebookEnabledOnDevice())
			{
				FacebookBehaviour.Instance.UploadScore(false);
			}
		}
	}
}
