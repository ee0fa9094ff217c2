// Stand-in for GoKit's tween manager (Go) and its Transform extension: not GoKit; only what the game's scripts call.
using System.Collections.Generic;
using UnityEngine;

public class Go : MonoBehaviour
{
	private static Go instance;
	private readonly List<GoTween> tweens = new List<GoTween>();

	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		if (instance == null)
		{
			GameObject go = new GameObject("GoKit");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<Go>();
		}
		GoTween tween = new GoTween(target, duration, config);
		instance.tweens.Add(tween);
		return tween;
	}

	// Before a save: every running tween jumps to its end (and calls its onComplete), so nothing is left half-way.
	public static void CheckIfModified()
	{
		if (instance != null) instance.step(float.PositiveInfinity);
	}

	private void Update()
	{
		step(Time.deltaTime);
	}

	private void step(float deltaTime)
	{
		foreach (GoTween tween in tweens.ToArray()) tween.update(deltaTime);
		tweens.RemoveAll(t => t.state != GoTweenState.Running);
	}
}

public static class GoKitTweenExtensions
{
	public static GoTween scaleTo(this Transform self, float duration, Vector3 endValue)
	{
		return Go.to(self, duration, new GoTweenConfig().scale(endValue));
	}
}
