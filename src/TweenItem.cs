/*
 * Describes one step of a TweenSequence: a timed Go tween with its config, an instant jump to
 * positionTarget, or a wait, chosen by tweenItemType.
 */
using UnityEngine;

public class TweenItem
{
	public enum TWEENITEM_TYPE
	{
		NORMAL = 1,
		POSITION = 2,
		LOCALPOSITION = 3,
		WAIT = 4
	}

	public float duration;

	public GoTweenConfig tweenConfig;

	public TWEENITEM_TYPE tweenItemType = TWEENITEM_TYPE.NORMAL;

	public Vector3 positionTarget = Vector3.zero;

	public TweenItem() {}

	public TweenItem(float theDuration, GoTweenConfig theTweenConfig)
	{
		duration = theDuration;
		tweenConfig = theTweenConfig;
	}
}
