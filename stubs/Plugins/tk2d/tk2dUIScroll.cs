// Stand-in for 2D Toolkit's tk2dUIScrollbar and tk2dUIScrollableArea: not 2D Toolkit; only what the game's scripts call.
using System;
using UnityEngine;

public class tk2dUIScrollbar : MonoBehaviour
{
	public enum Axes { XAxis, YAxis }

	public Axes scrollAxes = Axes.YAxis;
	public float scrollBarLength;
	public float thumbLength;
	public Transform thumbTransform;
	public tk2dUIItem thumbBtn;
	public tk2dUIItem barUIItem;
	// The step of one mouse-wheel notch, as a part of the whole range.
	public float WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 0.1f;
	public event Action<tk2dUIScrollbar> OnScroll;
	float percent;

	public float Value
	{
		get { return percent; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == percent) return;
			SetScrollPercentWithoutEvent(v);
			if (OnScroll != null) OnScroll(this);
		}
	}

	public void SetScrollPercentWithoutEvent(float value)
	{
		percent = Mathf.Clamp01(value);
		if (thumbTransform == null) return;
		Vector3 p = thumbTransform.localPosition;
		float along = percent * (scrollBarLength - thumbLength);
		if (scrollAxes == Axes.XAxis) p.x = along; else p.y = -along;
		thumbTransform.localPosition = p;
	}

	// While the bar or the thumb is held, the thumb follows the mouse.
	protected void Update()
	{
		if ((thumbBtn == null || !thumbBtn.IsPressed) && (barUIItem == null || !barUIItem.IsPressed)) return;
		Vector3 m = tk2dUIManager.MouseLocal(transform);
		float along = scrollAxes == Axes.XAxis ? m.x : -m.y;
		float range = scrollBarLength - thumbLength;
		if (range > 0f) Value = (along - thumbLength / 2f) / range;
	}
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public enum Axes { XAxis, YAxis }

	public Axes scrollAxes = Axes.YAxis;
	public GameObject contentContainer;
	public tk2dUIScrollbar scrollBar;
	// Pressing it, or an item under it that registers its children's presses, drags the content.
	public tk2dUIItem backgroundUIItem;
	float contentLength = 1f;
	float visibleAreaLength = 1f;
	float percent;
	bool swiping;
	float swipeStart, swipeStartValue;

	public float ContentLength { get { return contentLength; } set { contentLength = value; Relayout(); } }
	public float VisibleAreaLength { get { return visibleAreaLength; } set { visibleAreaLength = value; Relayout(); } }
	float Range { get { return Mathf.Max(0f, contentLength - visibleAreaLength); } }

	public float Value
	{
		get { return percent; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == percent) return;
			percent = v;
			PlaceContent();
			if (scrollBar != null) scrollBar.SetScrollPercentWithoutEvent(percent);
		}
	}

	void PlaceContent()
	{
		Vector3 p = contentContainer.transform.localPosition;
		if (scrollAxes == Axes.XAxis) p.x = -percent * Range; else p.y = percent * Range;
		contentContainer.transform.localPosition = p;
	}

	// A new length keeps the content inside the scroll range.
	void Relayout()
	{
		UpdateScrollbarPosition();
		if (contentContainer != null) PlaceContent();
	}

	// Takes the value from where the content now is; the scrollbar shows only when the content is longer than the view.
	public void UpdateScrollbarPosition()
	{
		if (contentContainer != null)
		{
			Vector3 p = contentContainer.transform.localPosition;
			percent = Range > 0f ? Mathf.Clamp01((scrollAxes == Axes.XAxis ? -p.x : p.y) / Range) : 0f;
		}
		if (scrollBar == null) return;
		scrollBar.SetScrollPercentWithoutEvent(percent);
		scrollBar.gameObject.SetActive(contentLength > visibleAreaLength);
	}

	public void StopScrolling()
	{
		swiping = false;
	}

	protected void OnEnable()
	{
		if (scrollBar != null) scrollBar.OnScroll += ScrollBarMoved;
		if (backgroundUIItem != null) backgroundUIItem.OnDown += SwipeStart;
		if (tk2dUIManager.Instance != null) tk2dUIManager.Instance.OnScrollWheelChange += Wheel;
	}

	protected void OnDisable()
	{
		if (scrollBar != null) scrollBar.OnScroll -= ScrollBarMoved;
		if (backgroundUIItem != null) backgroundUIItem.OnDown -= SwipeStart;
		if (tk2dUIManager.Instance != null) tk2dUIManager.Instance.OnScrollWheelChange -= Wheel;
		swiping = false;
	}

	void ScrollBarMoved(tk2dUIScrollbar bar) { Value = bar.Value; }

	void SwipeStart()
	{
		swiping = true;
		swipeStart = MouseAlong();
		swipeStartValue = percent;
	}

	float MouseAlong()
	{
		Vector3 m = tk2dUIManager.MouseLocal(transform);
		return scrollAxes == Axes.XAxis ? -m.x : m.y;
	}

	// The wheel scrolls when the mouse is over this area or its scrollbar.
	void Wheel(float change)
	{
		tk2dUIItem hover = tk2dUIManager.Instance.HoverItem;
		if (hover == null || Range <= 0f) return;
		for (Transform t = hover.transform; t != null; t = t.parent)
			if (t == transform || scrollBar != null && t == scrollBar.transform)
			{
				Value -= Mathf.Sign(change) * (scrollBar != null ? scrollBar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT : 0.1f);
				return;
			}
	}

	protected void Update()
	{
		if (!swiping) return;
		if (!Input.GetMouseButton(0)) { swiping = false; return; }
		if (Range > 0f) Value = swipeStartValue + (MouseAlong() - swipeStart) / Range;
	}
}
