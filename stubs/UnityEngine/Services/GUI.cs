// Stand-in for the Unity engine's GUI, GUILayout, GUIContent and TextEditor: not Unity; nothing is drawn (textures are listed), the host presses buttons by text.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public static class GUI
	{
		public static Color color = Color.white;
		/// <summary>Stand-in only: what the last OnGUI pass drew, a line a texture (its size, the screen rect, the colour's alpha).</summary>
		public static readonly List<string> LastDrawn = new List<string>();

		public static void DrawTexture(Rect position, Texture image)
		{
			LastDrawn.Add(string.Format(CultureInfo.InvariantCulture, "{0}x{1} at {2:0},{3:0} {4:0}x{5:0} alpha {6:0.00}", image.width, image.height, position.x, position.y, position.width, position.height, color.a));
		}
	}

	public static class GUILayout
	{
		static readonly List<string> pressed = new List<string>();
		/// <summary>Stand-in only: the texts of the buttons drawn in the last OnGUI pass.</summary>
		public static readonly List<string> LastButtons = new List<string>();

		/// <summary>Stand-in only: the next Button with this text returns true, once.</summary>
		public static void Press(string text) { pressed.Add(text); }

		// Called by EngineHost before each OnGUI pass.
		internal static void BeginPass() { LastButtons.Clear(); GUI.LastDrawn.Clear(); }

		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }

		public static bool Button(string text)
		{
			LastButtons.Add(text);
			return pressed.Remove(text);
		}
	}

	public class GUIContent
	{
		public string text = "";
	}

	public class TextEditor
	{
		/// <summary>Stand-in only: the system clipboard's text, set by the host.</summary>
		public static string Clipboard = "";
		public GUIContent content = new GUIContent();

		public bool Paste()
		{
			if (string.IsNullOrEmpty(Clipboard))
				return false;
			content.text += Clipboard;
			return true;
		}
	}
}
