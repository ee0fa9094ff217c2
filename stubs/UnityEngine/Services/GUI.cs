// Stand-in for the Unity engine's GUI, GUILayout, GUIContent and TextEditor: not Unity; nothing is drawn, the host presses buttons by text.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		public static Color color = Color.white;
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public static class GUILayout
	{
		static readonly List<string> pressed = new List<string>();
		/// <summary>Stand-in only: the texts of the buttons drawn in the last OnGUI pass.</summary>
		public static readonly List<string> LastButtons = new List<string>();

		/// <summary>Stand-in only: the next Button with this text returns true, once.</summary>
		public static void Press(string text) { pressed.Add(text); }

		// Called by EngineHost before each OnGUI pass.
		internal static void BeginPass() { LastButtons.Clear(); }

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
