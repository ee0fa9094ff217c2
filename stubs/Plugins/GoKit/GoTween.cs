// Stand-in for GoKit's tweens, their states and ease types: not GoKit; only what the game's scripts call.
using System;
using System.Reflection;
using UnityEngine;

public enum GoTweenState { Running, Complete, Destroyed }

/// <summary>
/// These nine curves are all that ease below handles; GoKit's own GoEaseType has many more, such as
/// the Elastic and Bounce families.
/// </summary>
public enum GoEaseType { Linear, QuadIn, QuadOut, QuadInOut, CubicOut, SineOut, SineInOut, CircInOut, BackOut }

public abstract class AbstractGoTween
{
	public GoTweenState state = GoTweenState.Running;

	public void destroy()
	{
		state = GoTweenState.Destroyed;
	}
}

public class GoTween : AbstractGoTween
{
	private readonly object target;
	private readonly float duration;
	private readonly GoTweenConfig config;
	private PropertyInfo[] members;
	private object[] starts, ends;
	private float elapsed;

	internal GoTween(object target, float duration, GoTweenConfig config)
	{
		this.target = target;
		this.duration = duration;
		this.config = config;
	}

	internal void update(float deltaTime)
	{
		if (state != GoTweenState.Running) return;
		if (target == null || (target is UnityEngine.Object o && o == null))
		{
			state = GoTweenState.Destroyed;
			return;
		}
		elapsed += deltaTime;
		if (elapsed < config.delay) return;
		if (members == null) begin();
		float t = duration > 0 ? Math.Min((elapsed - config.delay) / duration, 1f) : 1f;
		float e = t >= 1f ? 1f : ease(config.easeType, t);
		for (int i = 0; i < members.Length; i++)
		{
			GoSpline path = config.properties[i].path;
			members[i].SetValue(target, path != null ? path.getPointOnPath(e) : combine(starts[i], ends[i], 1f - e, e));
		}
		if (t < 1f) return;
		state = GoTweenState.Complete;
		if (config.onCompleteHandler != null) config.onCompleteHandler(this);
	}

	// The start values are read when the delay has passed.
	private void begin()
	{
		int n = config.properties.Count;
		members = new PropertyInfo[n];
		starts = new object[n];
		ends = new object[n];
		for (int i = 0; i < n; i++)
		{
			GoTweenConfig.Property p = config.properties[i];
			for (Type type = target.GetType(); members[i] == null && type != null; type = type.BaseType)
				members[i] = type.GetProperty(p.name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			if (members[i] == null) throw new ArgumentException("GoTween: " + target.GetType().Name + " has no property " + p.name);
			if (p.path != null) continue;
			starts[i] = members[i].GetValue(target);
			ends[i] = p.isRelative ? combine(starts[i], p.value, 1f, 1f) : p.value;
			if (p.name == "eulerAngles")
			{
				Vector3 from = (Vector3)starts[i], to = (Vector3)ends[i];
				ends[i] = from + new Vector3(shortestTurn(from.x, to.x), shortestTurn(from.y, to.y), shortestTurn(from.z, to.z));
			}
		}
	}

	private static float shortestTurn(float from, float to)
	{
		float d = (to - from) % 360f;
		return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
	}

	private static object combine(object a, object b, float ka, float kb)
	{
		if (a is Color)
		{
			Color c = (Color)a, d = (Color)b;
			return new Color(c.r * ka + d.r * kb, c.g * ka + d.g * kb, c.b * ka + d.b * kb, c.a * ka + d.a * kb);
		}
		Vector3 u = (Vector3)a, v = (Vector3)b;
		return new Vector3(u.x * ka + v.x * kb, u.y * ka + v.y * kb, u.z * ka + v.z * kb);
	}

	private static float ease(GoEaseType type, float t)
	{
		const float back = 1.70158f;
		switch (type)
		{
			case GoEaseType.QuadIn: return t * t;
			case GoEaseType.QuadOut: return t * (2f - t);
			case GoEaseType.QuadInOut: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case GoEaseType.CubicOut: return 1f + (t - 1f) * (t - 1f) * (t - 1f);
			case GoEaseType.SineOut: return MathF.Sin(t * MathF.PI / 2f);
			case GoEaseType.SineInOut: return (1f - MathF.Cos(t * MathF.PI)) / 2f;
			case GoEaseType.CircInOut: return t < 0.5f ? (1f - MathF.Sqrt(1f - 4f * t * t)) / 2f : (1f + MathF.Sqrt(1f - 4f * (1f - t) * (1f - t))) / 2f;
			case GoEaseType.BackOut: return 1f + (t - 1f) * (t - 1f) * ((back + 1f) * (t - 1f) + back);
			default: return t;
		}
	}
}
