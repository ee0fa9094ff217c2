// Stand-in for 2D Toolkit's tk2dUIItem: not 2D Toolkit; the events and SendMessage calls of a pressed UI item.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnDown;
	public event Action OnRelease;
	public event Action OnClick;
	public event Action<tk2dUIItem> OnDownUIItem;
	public event Action<tk2dUIItem> OnReleaseUIItem;
	public event Action<tk2dUIItem> OnClickUIItem;

	public GameObject sendMessageTarget;
	public string SendMessageOnDownMethodName = "";
	public string SendMessageOnReleaseMethodName = "";
	public string SendMessageOnClickMethodName = "";
	// A parent item with this set gets the down and release of its children's presses too (e.g. a scrollable list's background).
	public bool registerPressFromChildren;
	public Transform[] editorExtraBounds = new Transform[0];
	public Transform[] editorIgnoreBounds = new Transform[0];
	tk2dUIItem parentUIItem;

	public bool IsPressed { get; private set; }

	// Finds the nearest tk2dUIItem above this one (a pooled item calls it after being re-parented).
	public void UpdateParent()
	{
		parentUIItem = null;
		for (Transform t = transform.parent; t != null && parentUIItem == null; t = t.parent)
			parentUIItem = t.GetComponent<tk2dUIItem>();
	}

	internal void Down()
	{
		IsPressed = true;
		Fire(OnDown, OnDownUIItem, SendMessageOnDownMethodName);
		UpdateParent();
		if (parentUIItem != null && parentUIItem.registerPressFromChildren) parentUIItem.Down();
	}

	// Released over the item, it is a click; the click comes before the release (the game's items rely on that order).
	internal void Release(bool click)
	{
		IsPressed = false;
		if (click) Fire(OnClick, OnClickUIItem, SendMessageOnClickMethodName);
		Fire(OnRelease, OnReleaseUIItem, SendMessageOnReleaseMethodName);
		if (parentUIItem != null && parentUIItem.registerPressFromChildren) parentUIItem.Release(false);
	}

	void Fire(Action action, Action<tk2dUIItem> itemAction, string method)
	{
		if (action != null) action();
		if (itemAction != null) itemAction(this);
		if (sendMessageTarget != null && !string.IsNullOrEmpty(method)) sendMessageTarget.SendMessage(method);
	}
}
