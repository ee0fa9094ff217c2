// Stand-in for 2D Toolkit's tk2dTextMesh and tk2dFontData: not 2D Toolkit; nothing is drawn, sizes are estimated from the font's line height.
using System.Text;
using UnityEngine;

public class tk2dFontData : MonoBehaviour
{
	public float lineHeight;
	public tk2dSpriteCollectionData spriteCollection;
	public Material material;

	// A glyph is estimated at half the line height wide.
	internal float CharWidth { get { return lineHeight * 0.5f; } }

	public void Init()
	{
		if (material == null && spriteCollection != null && spriteCollection.inst.materials.Length > 0)
			material = spriteCollection.inst.materials[0];
	}
}

public class tk2dTextMesh : MonoBehaviour
{
	// Set values take effect on Commit (DisplayText and DisplayColor, stand-in only, are what the mesh shows).
	public string text = "";
	public Color color = Color.white;
	public tk2dFontData font;
	public int maxChars = 16;
	public int wordWrapWidth;
	public tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.LowerLeft;
	string displayText = "";
	Color displayColor = Color.white;
	Mesh mesh;

	public string DisplayText { get { return displayText; } }
	public Color DisplayColor { get { return displayColor; } }

	public Color colorCommit { get { return color; } set { color = value; Commit(); } }

	protected void Awake()
	{
		mesh = null;
		Commit();
	}

	public void Commit()
	{
		displayText = FormatText(text);
		displayColor = color;
		Vector2 size = Measure(displayText, font);
		mesh = tk2dBaseSprite.SetMeshBounds(gameObject, mesh, tk2dBaseSprite.AnchoredBounds(anchor, size.x, size.y));
	}

	public Vector2 GetMeshDimensionsForString(string str)
	{
		return Measure(FormatText(str), font);
	}

	static Vector2 Measure(string str, tk2dFontData f)
	{
		if (f == null || str.Length == 0) return Vector2.zero;
		string[] lines = str.Split('\n');
		int longest = 0;
		foreach (string line in lines) longest = Mathf.Max(longest, line.Length);
		return new Vector2(longest * f.CharWidth, lines.Length * f.lineHeight);
	}

	// Cuts to maxChars, then breaks lines at spaces so that none is wider than wordWrapWidth.
	string FormatText(string str)
	{
		if (str == null) str = "";
		if (str.Length > maxChars) str = str.Substring(0, Mathf.Max(0, maxChars));
		if (wordWrapWidth <= 0 || font == null || font.CharWidth <= 0) return str;
		int perLine = Mathf.Max(1, (int)(wordWrapWidth / font.CharWidth));
		StringBuilder sb = new StringBuilder();
		string[] lines = str.Split('\n');
		for (int l = 0; l < lines.Length; l++)
		{
			if (l > 0) sb.Append('\n');
			int lineLength = 0;
			bool first = true;
			foreach (string word in lines[l].Split(' '))
			{
				if (!first && lineLength + 1 + word.Length > perLine)
				{
					sb.Append('\n');
					lineLength = 0;
				}
				else if (!first)
				{
					sb.Append(' ');
					lineLength++;
				}
				sb.Append(word);
				lineLength += word.Length;
				first = false;
			}
		}
		return sb.ToString();
	}
}
