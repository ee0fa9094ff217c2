// Stand-in for 2D Toolkit's tk2dUIManager, tk2dUITime and tk2dUIAudioManager: not 2D Toolkit; only what the game's scripts call.
using System;
using UnityEngine;

public static class tk2dUITime
{
	// The frame's real time (not scaled by Time.timeScale), kept by tk2dUIManager.
	public static float deltaTime { get; internal set; }
}

public class tk2dUIManager : MonoBehaviour
{
	static tk2dUIManager instance;
	public static tk2dUIManager Instance
	{
		get
		{
			if (instance == null) instance = FindObjectOfType(typeof(tk2dUIManager)) as tk2dUIManager;
			return instance;
		}
	}

	Camera uiCamera;
	public Camera UICamera { get { return uiCamera; } set { uiCamera = value; } }
	public event Action<float> OnScrollWheelChange;
	tk2dUIItem pressedItem;
	float lastRealtime;

	// The item under the mouse this frame.
	internal tk2dUIItem HoverItem { get; private set; }

	protected void Awake()
	{
		instance = this;
		lastRealtime = Time.realtimeSinceStartup;
	}

	// Stand-in only, for the host: the whole press of an item (down, click, release), as if tapped and released over it.
	public void Press(tk2dUIItem item)
	{
		item.Down();
		item.Release(true);
	}

	protected void Update()
	{
		tk2dUITime.deltaTime = Mathf.Max(0f, Time.realtimeSinceStartup - lastRealtime);
		lastRealtime = Time.realtimeSinceStartup;
		HoverItem = ItemAtMouse();
		if (Input.GetMouseButtonDown(0))
		{
			pressedItem = HoverItem;
			if (pressedItem != null) pressedItem.Down();
		}
		if (Input.GetMouseButtonUp(0) && pressedItem != null)
		{
			tk2dUIItem item = pressedItem;
			pressedItem = null;
			item.Release(ItemAtMouse() == item);
		}
		float wheel = Input.GetAxis("Mouse ScrollWheel");
		if (wheel != 0f && OnScrollWheelChange != null) OnScrollWheelChange(wheel);
	}

	// The nearest collider under the mouse, if it carries an enabled item.
	tk2dUIItem ItemAtMouse()
	{
		if (uiCamera == null) return null;
		RaycastHit hit;
		if (!Physics.Raycast(uiCamera.ScreenPointToRay(Input.mousePosition), out hit)) return null;
		tk2dUIItem item = hit.collider.GetComponent<tk2dUIItem>();
		return item != null && item.enabled ? item : null;
	}

	// The mouse in the given transform's local space.
	internal static Vector3 MouseLocal(Transform t)
	{
		return t.worldToLocalMatrix.MultiplyPoint(Instance.uiCamera.ScreenToWorldPoint(Input.mousePosition));
	}
}

public class tk2dUIAudioManager : MonoBehaviour
{
	static tk2dUIAudioManager instance;
	AudioSource source;

	public static tk2dUIAudioManager Instance
	{
		get
		{
			if (instance == null) instance = FindObjectOfType(typeof(tk2dUIAudioManager)) as tk2dUIAudioManager;
			if (instance == null) instance = new GameObject("tk2dUIAudioManager").AddComponent<tk2dUIAudioManager>();
			return instance;
		}
	}

	public AudioSource audioSrc
	{
		get
		{
			if (source == null) source = GetComponent<AudioSource>();
			if (source == null) source = gameObject.AddComponent<AudioSource>();
			return source;
		}
	}
}
