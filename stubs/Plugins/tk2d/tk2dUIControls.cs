// Stand-in for 2D Toolkit's tk2dUIToggleControl, tk2dUITextInput and tk2dUIMask: not 2D Toolkit; only what the game's scripts call.
using UnityEngine;

public class tk2dUIToggleControl : MonoBehaviour
{
	public tk2dUIItem uiItem;
	public GameObject onStateGO;
	public GameObject offStateGO;
	bool isOn;

	public bool IsOn
	{
		get { return isOn; }
		set
		{
			isOn = value;
			if (onStateGO != null) onStateGO.SetActive(isOn);
			if (offStateGO != null) offStateGO.SetActive(!isOn);
		}
	}

	protected void OnEnable() { if (uiItem != null) uiItem.OnClick += Toggle; }
	protected void OnDisable() { if (uiItem != null) uiItem.OnClick -= Toggle; }
	void Toggle() { IsOn = !isOn; }
}

public class tk2dUITextInput : MonoBehaviour
{
	public tk2dUIItem uiItem;
	public tk2dTextMesh inputLabel;
	public Transform cursor;
	public int maxCharacterLength = 30;
	public bool isSelected;
	protected string text = "";

	public bool IsFocus { get { return isSelected; } }

	public virtual string Text
	{
		get { return text; }
		set
		{
			if (text == value) return;
			text = value.Length > maxCharacterLength ? value.Substring(0, maxCharacterLength) : value;
			FormatTextForDisplay(text);
			if (isSelected) SetCursorPosition();
		}
	}

	public void SetFocus() { SetFocus(true); }

	public void SetFocus(bool focus)
	{
		isSelected = focus;
		if (cursor != null) cursor.gameObject.SetActive(focus);
		if (focus) SetCursorPosition();
	}

	protected void OnEnable() { if (uiItem != null) uiItem.OnClick += SetFocus; }
	protected void OnDisable() { if (uiItem != null) uiItem.OnClick -= SetFocus; }

	// While focused, typed text is appended; a backspace removes one character and Enter leaves the field.
	protected void Update()
	{
		if (!isSelected || string.IsNullOrEmpty(Input.inputString)) return;
		string t = Text;
		foreach (char c in Input.inputString)
		{
			if (c == '\b') { if (t.Length > 0) t = t.Substring(0, t.Length - 1); }
			else if (c == '\n' || c == '\r') { SetFocus(false); break; }
			else if (!char.IsControl(c)) t += c;
		}
		Text = t;
	}

	protected void FormatTextForDisplay(string value)
	{
		if (inputLabel == null) return;
		inputLabel.text = value;
		inputLabel.Commit();
	}

	// The cursor goes just after the shown text.
	protected void SetCursorPosition()
	{
		if (cursor == null || inputLabel == null) return;
		Vector3 p = cursor.localPosition;
		p.x = inputLabel.transform.localPosition.x + inputLabel.GetMeshDimensionsForString(inputLabel.text).x;
		cursor.localPosition = p;
	}
}

public class tk2dUIMask : MonoBehaviour
{
	public Vector2 size = new Vector2(1f, 1f);
	public tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter;
	Mesh mesh;

	protected void Awake()
	{
		mesh = null;
		Build();
	}

	// The mask's mesh covers size (nothing is clipped here, as nothing is drawn).
	public void Build()
	{
		mesh = tk2dBaseSprite.SetMeshBounds(gameObject, mesh, tk2dBaseSprite.AnchoredBounds(anchor, size.x, size.y));
	}
}
