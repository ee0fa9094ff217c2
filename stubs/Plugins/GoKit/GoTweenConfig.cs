// Stand-in for GoKit's GoTweenConfig and GoSpline: not GoKit; only what the game's scripts call.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoTweenConfig
{
	internal class Property
	{
		public string name;
		public object value;
		public bool isRelative;
		public GoSpline path;
	}

	internal readonly List<Property> properties = new List<Property>();
	internal float delay;
	internal GoEaseType easeType = GoEaseType.Linear;
	public Action<AbstractGoTween> onCompleteHandler;

	private GoTweenConfig add(string name, object value, bool isRelative, GoSpline path = null)
	{
		properties.Add(new Property { name = name, value = value, isRelative = isRelative, path = path });
		return this;
	}

	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false) { return add("localPosition", endValue, isRelative); }
	public GoTweenConfig positionPath(GoSpline path) { return add("position", null, false, path); }
	public GoTweenConfig scale(Vector3 endValue) { return add("localScale", endValue, false); }
	public GoTweenConfig scale(float endValue) { return scale(new Vector3(endValue, endValue, endValue)); }
	public GoTweenConfig rotation(Vector3 endValue) { return add("eulerAngles", endValue, false); }
	public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false) { return add(propertyName, endValue, isRelative); }
	public GoTweenConfig setEaseType(GoEaseType easeType) { this.easeType = easeType; return this; }
	public GoTweenConfig setDelay(float seconds) { delay = seconds; return this; }
	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) { onCompleteHandler = onComplete; return this; }
}

// A Bezier curve through its nodes' control polygon: 2 nodes a line, 3 a quadratic curve, 4 a cubic one.
public class GoSpline
{
	private readonly Vector3[] nodes;

	public GoSpline(Vector3[] nodes)
	{
		this.nodes = (Vector3[])nodes.Clone();
	}

	internal Vector3 getPointOnPath(float t)
	{
		Vector3[] p = (Vector3[])nodes.Clone();
		// With five or more nodes, this gives one Bezier curve of that higher degree. GoKit's
		// GoSpline instead uses a Catmull-Rom curve through the nodes once there are five or more.
		for (int n = p.Length - 1; n > 0; n--)
			for (int i = 0; i < n; i++) p[i] = p[i] + (p[i + 1] - p[i]) * t;
		return p[0];
	}
}
