/*
 * Shows queued popup messages one at a time on a panel that slides in from the top, stays, then
 * slides back out. Show activates the panel and appends to ListQueuedMessages. Update starts a
 * TweenSequence for the head item whenever none is running. OnCompleteTweenSequence removes that
 * item and clears the sequence, so the next message starts on a later frame. A message marked to
 * wait stays up until another is queued or the app pauses. Once the queue empties, the panel is
 * hidden and leaderboards are checked.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class PopupMessageItem
{
	public string Message;
	public string Icon;
	public bool RotateIcon;
	/// <summary>
	/// When true, the popup stays until a later message arrives instead of leaving after a fixed
	/// time.
	/// </summary>
	public bool WaitUntilNextMessage;
	public Goal TheGoal;
	
	public PopupMessageItem(string theMessage, string theIcon, bool theRotateIcon, bool theWaitUntilNextMessage, Goal theGoal)
	{
		Message = theMessage;
		Icon = theIcon;
		RotateIcon = theRotateIcon;
		WaitUntilNextMessage = theWaitUntilNextMessage;
		TheGoal = theGoal;
	}
}

public class PopupMessageBehaviour : NorvitiaMonoBehaviour
{
	public List<PopupMessageItem> ListQueuedMessages = new List<PopupMessageItem>();
	
	public tk2dTextMesh LabelMessage;
	public tk2dBaseSprite SpriteIcon;
	public Transform TransformIcon;
	public bool rotateIcon = false;
	
	public TweenSequence tweenSequence;
	
	/// <summary>
	/// Keeps CheckWaitNextMessage from starting more than one early completion per message; it is
	/// reset when the sequence ends.
	/// </summary>
	private bool didResetWaitNextMessage = false;
	
	private void OnApplicationPause(bool paused)
	{
		if(paused)
			CheckWaitNextMessage ();
	}
	
	public void Show(string message, string spriteIcon, bool rotateIcon, bool waitUntilNextMessage, Goal goal = null)
	{
		SceneMain.Instance.TransformPanelPopupMessage.gameObject.SetActive(true);
		
		ListQueuedMessages.Add(new PopupMessageItem(message, spriteIcon, rotateIcon, waitUntilNextMessage, goal) );
	}
	
	private IEnumerator ThreadCompleteTween()
	{
		yield return new WaitForSeconds(0.5f);
		
		tweenSequence.TweenComplete(null);
	}
	
	private void Update()
	{
		if( ListQueuedMessages.Count == 0 ) return;
		
		if( tweenSequence == null )
		{
			PopupMessageItem item = ListQueuedMessages[0];
			LabelMessage.text = item.Message;
			// Setting maxChars to the text length lets the whole message render.
			LabelMessage.maxChars = LabelMessage.text.Length;
			LabelMessage.Commit();
			SpriteIcon.SetSprite(item.Icon);
			TransformIcon.localRotation = Quaternion.identity;
			rotateIcon = item.RotateIcon;
			
			Vector3 stayPosition = new Vector3(0f, 0f, SceneMain.Instance.TransformPanelPopupMessage.localPosition.z);
			Vector3 hidePosition = SceneMain.POSITION_TOP_SMALL_PANEL_HIDE;
			hidePosition.z = SceneMain.Instance.TransformPanelPopupMessage.localPosition.z;
			
			trans.SetWithCurrentZ(SceneMain.POSITION_TOP_SMALL_PANEL_HIDE);
			
			tweenSequence = new TweenSequence(SceneMain.Instance.TransformPanelPopupMessage, OnCompleteTweenSequence);
			tweenSequence.Add(1f, new GoTweenConfig().
				localPosition( new Vector3(0f, 0f, SceneMain.Instance.TransformPanelPopupMessage.localPosition.z), false).
				setEaseType(GoEaseType.SineOut));
			
			// The popup is held either by a WAIT item, or for about 3 seconds: a 0.1 s tween to
			// the same stay position after a 2.9 s delay.
			if( item.WaitUntilNextMessage )
			{
				TweenItem wait = new TweenItem(0f, null);
				wait.tweenItemType = TweenItem.TWEENITEM_TYPE.WAIT;
				tweenSequence.AddCustom(wait);
			}
			else
			{
				tweenSequence.Add(0.1f, new GoTweenConfig().
					localPosition(stayPosition, false).
					setDelay(2.9f));
			}
			
			tweenSequence.Add(1f, new GoTweenConfig().
				localPosition(hidePosition, false).
				setEaseType(GoEaseType.SineOut));
			
			tweenSequence.Play();
			
			// A goal's stars are given when its message starts showing, not when it leaves.
			if(item.TheGoal != null)
			{
				SceneMain.Instance.TheStarsBehaviour.AddStars(item.TheGoal.StarReward);
			}
		}
		else if( ListQueuedMessages.Count != 1 )
		{
			CheckWaitNextMessage();
		}
		
		if( rotateIcon )
		{
			if( TransformIcon != null )
				TransformIcon.Rotate( -Vector3.forward * 360f * Time.deltaTime );
		}
	}
	
	private void CheckWaitNextMessage()
	{
		if( !didResetWaitNextMessage && tweenSequence != null && tweenSequence.currentTweenItem != null &&
			tweenSequence.currentTweenItem.tweenItemType == TweenItem.TWEENITEM_TYPE.WAIT )
		{
			didResetWaitNextMessage = true;
			// Completes the WAIT item 0.5 s later so the hide tween then runs.
			StartCoroutine( ThreadCompleteTween() );
		}
	}

	private void OnCompleteTweenSequence()
	{
		// The head is always the item being shown, so removing index 0 drops the finished message.
		ListQueuedMessages.RemoveAt(0);
		tweenSequence = null;
		didResetWaitNextMessage = false;
		
		if( ListQueuedMessages.Count == 0 )
		{
			SceneMain.Instance.TransformPanelPopupMessage.gameObject.SetActive(false);
			
			SceneMain.Instance.TheStarsBehaviour.CheckLeaderboards();
		}
	}
}
