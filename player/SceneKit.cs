using System.Text;
using UnityEngine;

/// <summary>
/// Small helpers for the scene builders: named objects under a parent, buttons, labels, sprites,
/// scrollbars and scrollable lists. Art is blank (the placeholder collection ScMain); labels use Font.
/// </summary>
public static class SceneKit
{
	public const int LAYER_GUI = 8;

	public static tk2dFontData Font;

	static tk2dSpriteCollectionData mainCollection;

	/// <summary>The main placeholder collection "ScMain": the UI icons and one picture per board (file name without folder); made once, kept across loads.</summary>
	public static tk2dSpriteCollectionData MainCollection()
	{
		if (mainCollection != null)
			return mainCollection;
		StringBuilder sb = new StringBuilder("tk2dSpriteCollectionData\n");
		foreach (string s in new[] { "info", "star-list-on", "star-list-off", "slider-thumb", "check", "cross", "progress", "clock", "lock", "download", "logo", "title", "title2", "emptytile" })
			sb.Append(s).Append(" 32 32\n");
		for (int i = 1; i <= BoardList.NUM_PREMIUM; i++)
		{
			string n = i.ToString("D3");
			sb.Append("premium-").Append(n).Append(" 48 48\n");
			if (i <= 50) sb.Append(n).Append(" 48 48\n");
			if (i <= BoardList.NUM_DAILY) sb.Append("daily-").Append(n).Append(" 48 48\n");
			if (i <= BoardList.NUM_RATE) sb.Append("rate-").Append(n).Append(" 48 48\n");
		}
		mainCollection = Prefab("ScMain").AddComponent<tk2dSpriteCollectionData>();
		mainCollection.LoadResourceText(sb.ToString());
		return mainCollection;
	}

	public static GameObject Go(string name, Transform parent, float x = 0f, float y = 0f, float z = 0f, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		go.SetActive(active);
		return go;
	}

	public static T Add<T>(string name, Transform parent, float x = 0f, float y = 0f, float z = 0f) where T : Component
	{
		return Go(name, parent, x, y, z).AddComponent<T>();
	}

	/// <summary>An inactive object outside the scene, for Instantiate and the pool.</summary>
	public static GameObject Prefab(string name)
	{
		return EngineHost.CreatePrefab(name);
	}

	/// <summary>A GUI-layer collider of w by h with a UI item; with a method, a click SendMessages it to target.</summary>
	public static tk2dUIItem Item(GameObject go, float w, float h, GameObject target = null, string method = null)
	{
		go.layer = LAYER_GUI;
		go.AddComponent<BoxCollider>().size = new Vector3(w, h, 1f);
		tk2dUIItem item = go.AddComponent<tk2dUIItem>();
		item.sendMessageTarget = target;
		item.SendMessageOnClickMethodName = method ?? "";
		return item;
	}

	public class UiButton
	{
		public GameObject go;
		public tk2dSlicedSprite sprite;
		public tk2dTextMesh label;
	}

	/// <summary>A button named name that sends method to target, with a backing sprite and a caption (fixed when given a text ID).</summary>
	public static UiButton Button(string name, Transform parent, float x, float y, GameObject target, string method, string textId = null, float w = 160f, float h = 40f)
	{
		UiButton b = new UiButton();
		b.go = Go(name, parent, x, y);
		Item(b.go, w, h, target, method);
		b.sprite = Sliced("Sprite", b.go.transform, 0f, 0f, 0.1f, w, h, Color.white);
		b.label = Label("Label", b.go.transform, 0f, 0f, textId);
		return b;
	}

	/// <summary>A centred label; with a text ID it carries a TextBehavior that fills and relabels it.</summary>
	public static tk2dTextMesh Label(string name, Transform parent, float x, float y, string textId = null, string text = "")
	{
		tk2dTextMesh label = Add<tk2dTextMesh>(name, parent, x, y, -0.1f);
		label.font = Font;
		label.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		label.maxChars = 256;
		label.text = text;
		if (textId != null)
			label.gameObject.AddComponent<TextBehavior>().TextID = textId;
		return label;
	}

	public static tk2dSprite Sprite(string name, Transform parent, float x, float y, string spriteName)
	{
		tk2dSprite sprite = Add<tk2dSprite>(name, parent, x, y);
		sprite.SetSprite(MainCollection(), spriteName);
		return sprite;
	}

	public static tk2dSlicedSprite Sliced(string name, Transform parent, float x, float y, float z, float w, float h, Color color)
	{
		tk2dSlicedSprite sprite = Add<tk2dSlicedSprite>(name, parent, x, y, z);
		sprite.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		sprite.dimensions = new Vector2(w, h);
		sprite.color = color;
		return sprite;
	}

	/// <summary>Keeps go at a screen edge or centre plus offset (in the parent's screen-centred space).</summary>
	public static GuiAnchor Anchor(GameObject go, GuiAnchor.AnchorHorizontal h, GuiAnchor.AnchorVertical v, float offsetX = 0f, float offsetY = 0f)
	{
		GuiAnchor anchor = go.AddComponent<GuiAnchor>();
		anchor.anchorHorizontal = h;
		anchor.anchorVertical = v;
		anchor.anchorOffset = new Vector2(offsetX, offsetY);
		return anchor;
	}

	/// <summary>A sliced sprite kept at the screen's size less subtract, centred plus offset.</summary>
	public static tk2dSlicedSprite ScreenSprite(string name, Transform parent, float z, Color color, float subtractX = 0f, float offsetX = 0f)
	{
		tk2dSlicedSprite sprite = Sliced(name, parent, offsetX, 0f, z, 1024f, 768f, color);
		GuiAnchor anchor = Anchor(sprite.gameObject, GuiAnchor.AnchorHorizontal.Center, GuiAnchor.AnchorVertical.Middle, offsetX);
		anchor.slicedSprite = sprite;
		anchor.slicedSpriteSubtractDimensions = new Vector2(subtractX, 0f);
		return sprite;
	}

	public static tk2dUIScrollbar Scrollbar(string name, Transform parent, float x, float y, float length, bool vertical)
	{
		GameObject go = Go(name, parent, x, y);
		tk2dUIScrollbar bar = go.AddComponent<tk2dUIScrollbar>();
		bar.scrollAxes = vertical ? tk2dUIScrollbar.Axes.YAxis : tk2dUIScrollbar.Axes.XAxis;
		bar.scrollBarLength = length;
		bar.thumbLength = 20f;
		bar.barUIItem = Item(go, vertical ? 20f : length, vertical ? length : 20f);
		go.GetComponent<BoxCollider>().center = vertical ? new Vector3(0f, -length / 2f, 0f) : new Vector3(length / 2f, 0f, 0f);
		GameObject thumb = Go("Thumb", go.transform, 0f, 0f, -0.2f);
		bar.thumbTransform = thumb.transform;
		bar.thumbBtn = Item(thumb, 20f, 20f);
		Sprite("Sprite", thumb.transform, 0f, 0f, "slider-thumb");
		return bar;
	}

	/// <summary>A vertical list area of w by h under its top centre; rows go in contentContainer, a press anywhere in it drags.</summary>
	public static tk2dUIScrollableArea ScrollArea(string name, Transform parent, float w, float h, tk2dUIScrollbar bar)
	{
		GameObject go = Go(name, parent);
		tk2dUIScrollableArea area = go.AddComponent<tk2dUIScrollableArea>();
		area.scrollAxes = tk2dUIScrollableArea.Axes.YAxis;
		area.scrollBar = bar;
		area.backgroundUIItem = Item(go, w, h);
		area.backgroundUIItem.registerPressFromChildren = true;
		go.GetComponent<BoxCollider>().center = new Vector3(0f, -h / 2f, 1f);
		area.contentContainer = Go("Content", go.transform);
		return area;
	}
}
