/*
 * Plays a list of TweenItem steps on one target, one after another. Play starts the item at index.
 * A finished tween, or an instant position step, calls TweenComplete, which advances index and
 * calls Play again. The chain runs until the list is used up, and then Complete fires onComplete.
 * Destroy stops the running tween and marks the sequence complete.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class TweenSequence
{
	public List<TweenItem> listTweenItems = new List<TweenItem>();

	public object target;

	public Action onComplete;

	public bool isComplete;

	public TweenItem currentTweenItem;

	public GoTween currentTween;

	public int index;

	public TweenSequence(object theTarget, Action onCompleteHandler)
	{
		target = theTarget;
		onComplete = onCompleteHandler;
	}

	public void Add(float duration, GoTweenConfig tweenConfig)
	{
		listTweenItems.Add(new TweenItem(duration, tweenConfig));
	}

	public void AddCustom(TweenItem ti)
	{
		listTweenItems.Add(ti);
	}

	public void Destroy()
	{
		if (currentTween != null)
		{
			currentTween.destroy();
			currentTween = null;
		}
		isComplete = true;
	}

	/// <summary>
	/// Index goes back to 0, so a later Play starts again from the first item.
	/// </summary>
	public void Complete()
	{
		Destroy();
		index = 0;
		if (onComplete != null)
		{
			onComplete();
		}
	}

	public void Play()
	{
		Transform transform = null;
		if (index < listTweenItems.Count)
		{
			currentTweenItem = listTweenItems[index];
			switch (currentTweenItem.tweenItemType)
			{
            case TweenItem.TWEENITEM_TYPE.NORMAL:
					// The sequence's TweenComplete is attached to the item's config, so the next
					// step starts when this tween ends.
					currentTween = Go.to(target, currentTweenItem.duration, currentTweenItem.tweenConfig.onComplete(TweenComplete));
					break;
                case TweenItem.TWEENITEM_TYPE.POSITION:
					transform = target as Transform;
					if (transform != null)
					{
						transform.position = currentTweenItem.positionTarget;
					}
					// Position steps finish at once and go straight on to the next step. A target
					// that is not a Transform skips the move but still advances.
					TweenComplete(null);
					break;
                case TweenItem.TWEENITEM_TYPE.LOCALPOSITION:
					transform = target as Transform;
					if (transform != null)
					{
						transform.localPosition = currentTweenItem.positionTarget;
					}
					TweenComplete(null);
					break;
                // A wait step starts nothing and does not advance, so the sequence stays on it
                // until TweenComplete is called.
                case TweenItem.TWEENITEM_TYPE.WAIT:
					break;
			}
		}
		else
		{
			Complete();
		}
	}

	public void TweenComplete(AbstractGoTween at)
	{
		var tween = at as GoTween;
		// The finished tween is destroyed if it still exists; the null passed by position steps
		// skips this.
		if (tween != null && tween.state != GoTweenState.Destroyed)
		{
			tween.destroy();
		}
		++index;
		Play();
	}
}
