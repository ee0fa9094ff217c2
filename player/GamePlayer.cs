/*
 * Runs the game's engine frames and turns one-line text commands into engine input, then reports
 * the resulting screen as text. Setup must run first: it sets the platform, installs the social
 * plug-in host and registers both scene builders, which Start needs before it loads SceneLoad.
 * Every action ends in Step, which pumps the social plug-in host and then advances the engine by
 * one FRAME. Input commands set a pointer, key or scroll state, step, clear it and step again, so
 * each press lasts exactly one frame. Show reads the live objects, the immediate-mode GUI's last
 * frame and SceneMain's board.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Does Unity's part for the game: registers the two scenes' builders, loads SceneLoad, runs frames
/// and turns the typed commands into engine input. The tests drive the game through it too.
/// </summary>
public static class GamePlayer
{
	/// <summary>
	/// Every Step advances the engine clock by this amount, so Wait(1) runs about 30 steps (float
	/// rounding can add one).
	/// </summary>
	public const float FRAME = 1f / 30f;

	public static bool HasQuit { get { return EngineHost.HasQuit; } }

	/// <summary>Sets the build's platform before SceneLoad runs; registrationType stays as the code sets it.</summary>
	public static void Setup(string platform)
	{
		// The parse ignores case, so "pc" and "PC" both work; an unknown name throws
		// ArgumentException, which Setup does not catch.
		NorvitiaPlatform.platformType = (NorvitiaPlatform.PlatformType)Enum.Parse(typeof(NorvitiaPlatform.PlatformType), platform, true);
		if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore)
			Application.SetPlatform(RuntimePlatform.OSXPlayer);
		// The Graph answers come from the servers stand-in, through HTTP_PROXY.
		Prime31.Facebook.GraphUrl = "http://graph.facebook.example/";
		SocialPluginHost.Install();
		// Both builders must be registered before Start calls LoadScene.
		EngineHost.RegisterScene("SceneLoad", SceneLoadBuilder.Build);
		EngineHost.RegisterScene("SceneMain", SceneMainBuilder.Build);
		Screen.SetSize(1024, 768);
	}

	/// <summary>Loads SceneLoad and runs frames until SceneMain has started or SceneLoad draws (the portal build's logos).</summary>
	public static void Start()
	{
		EngineHost.LoadScene("SceneLoad");
		// Clearing first means only drawing done after this load can end the loop below.
		GUI.LastDrawn.Clear();
		// Stops after at most 300 frames (10 seconds of game time), once SceneMain is loaded and
		// its instance exists, or as soon as the GUI has drawn anything.
		for (int i = 0; i < 300 && (Application.loadedLevelName != "SceneMain" || SceneMain.Instance == null) && GUI.LastDrawn.Count == 0; i++)
			Step();
		Wait(0.5f);
	}

	public static void Step()
	{
		// The plug-in host is pumped once before each engine frame, so the two advance together.
		SocialPluginHost.Pump();
		EngineHost.Step(FRAME);
	}

	public static void Wait(float seconds)
	{
		// Stops early once the game has quit.
		for (float t = 0; t < seconds && !HasQuit; t += FRAME)
			Step();
	}

	/// <summary>Carries out one command line and returns what it prints.</summary>
	public static string Run(string line)
	{
		// Empty entries are dropped, so "  tap 10   20" gives tap, 10, 20; rest is the trimmed
		// text after the command word, so "type a b" gives "a b".
		string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0)
			return string.Empty;
		string rest = line.Trim().Substring(w[0].Length).Trim();
		try
		{
			switch (w[0])
			{
				// Arguments are read by index, so a missing one throws IndexOutOfRangeException
				// and is reported below as a missing argument.
				case "wait": Wait(F(w[1])); break;
				case "click": return Click(rest);
				case "tap": Tap(new Vector3(F(w[1]), F(w[2]), 0)); break;
				case "tile": return TapTile(int.Parse(w[1]), int.Parse(w[2]), int.Parse(w[3]));
				case "drag": Drag(new Vector3(F(w[1]), F(w[2]), 0), new Vector3(F(w[3]), F(w[4]), 0)); break;
				// The scroll is set for one frame and then reset to 0, so it acts as a single
				// wheel notch.
				case "wheel": Input.SetScroll(F(w[1])); Step(); Input.SetScroll(0); Step(); break;
				case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); break;
				case "type": Input.AddInputString(rest); Step(); break;
				case "pause": EngineHost.Pause(); Step(); break;
				case "resume": EngineHost.Resume(); Step(); break;
				case "quit": EngineHost.Quit(); Step(); return HasQuit ? "quit" : "quit cancelled";
				case "resize": Screen.SetSize(int.Parse(w[1]), int.Parse(w[2])); Step(); break;
				case "show": return Show();
				// Words after the method are rejoined with single spaces, so "page O M a   b"
				// sends "a b".
				case "page": return Page(w[1], w[2], string.Join(" ", w.Skip(3)));
				default: return "unknown command: " + w[0];
			}
		}
		catch (IndexOutOfRangeException)
		{
			return "missing argument: " + line;
		}
		catch (FormatException)
		{
			return "bad argument: " + line;
		}
		catch (ArgumentException)
		{
			return "bad argument: " + line;
		}
		// Commands that print nothing fall through to the empty string, which Program does not
		// print.
		return string.Empty;
	}

	static float F(string s)
	{
		// Invariant culture makes "0.5" parse the same on every system locale.
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static string Click(string name)
	{
		// Only active objects count; when several share the name, the first with a tk2dUIItem in
		// AllGameObjects order wins.
		tk2dUIItem item = EngineHost.AllGameObjects.Where(g => g.name == name && g.activeInHierarchy)
			.Select(g => g.GetComponent<tk2dUIItem>()).FirstOrDefault(i => i != null);
		if (item != null)
			tk2dUIManager.Instance.Press(item);
		else if (GUILayout.LastButtons.Contains(name))
			GUILayout.Press(name);
		else
			return "no button " + name;
		Step();
		return string.Empty;
	}

	/// <summary>The web page's SendMessage(object, method, argument) to the game.</summary>
	static string Page(string name, string method, string arg)
	{
		GameObject go = GameObject.Find(name);
		if (go == null)
			return "no object " + name;
		go.SendMessage(method, arg);
		Step();
		return string.Empty;
	}

	static void Tap(Vector3 pos)
	{
		Input.SetMousePosition(pos);
		Input.SetMouseButton(0, true);
		Step();
		Input.SetMouseButton(0, false);
		Step();
	}

	static string TapTile(int layer, int row, int column)
	{
		Board board = SceneMain.Instance.TheBoard;
		// Indices are layer, row, column; any outside the array throw IndexOutOfRangeException,
		// which Run reports as a missing argument.
		Tile tile = board.BoardTiles[layer, row, column];
		if (tile == null)
			return "no tile at " + layer + " " + row + " " + column;
		// Taps the screen point of the tile collider's centre as the game camera projects it.
		Tap(SceneMain.Instance.CameraGame.WorldToScreenPoint(tile.TheBoxCollider.bounds.center));
		return string.Empty;
	}

	static void Drag(Vector3 from, Vector3 delta)
	{
		Input.SetMousePosition(from);
		Input.SetMouseButton(0, true);
		Step();
		for (int i = 1; i <= 10; i++)
		{
			// The second argument is an offset: from (100,100) with (50,0) the pointer moves to
			// 105, 110 … 150, twelve steps in all.
			Input.SetMousePosition(from + delta * (i / 10f));
			Step();
		}
		Input.SetMouseButton(0, false);
		Step();
	}

	static void Key(KeyCode key)
	{
		Input.SetKey(key, true);
		Step();
		Input.SetKey(key, false);
		Step();
	}

	/// <summary>What the screen shows, as text.</summary>
	public static string Show()
	{
		StringBuilder sb = new StringBuilder();
		List<GameObject> live = EngineHost.AllGameObjects.Where(g => g.activeInHierarchy).ToList();
		sb.AppendLine("scene: " + Application.loadedLevelName);
		sb.AppendLine("panels: " + string.Join(", ", live.Where(g => g.GetComponent<NorvitiaPanel>() != null && g.GetComponent<NorvitiaPanel>().IsActive).Select(g => g.name)));
		// Lists tk2d items and then the last frame's GUI buttons.
		sb.AppendLine("buttons: " + string.Join(", ", live.Where(g => g.GetComponent<tk2dUIItem>() != null).Select(g => g.name).Concat(GUILayout.LastButtons)));
		if (GUI.LastDrawn.Count > 0)
			sb.AppendLine("drawn: " + string.Join("; ", GUI.LastDrawn));
		foreach (GameObject g in live)
		{
			tk2dTextMesh label = g.GetComponent<tk2dTextMesh>();
			if (label != null && !string.IsNullOrEmpty(label.DisplayText))
				sb.AppendLine("label " + g.name + ": " + label.DisplayText.Replace("\r", "").Replace("\n", " / "));
		}
		SceneMain main = SceneMain.Instance;
		if (main != null && main.TheBoard != null)
		{
			Board board = main.TheBoard;
			sb.AppendLine("board: " + board.BoardState + (main.TheBoardList.CurrentBoardItem != null ? " " + main.TheBoardList.CurrentBoardItem.BoardFile : "")
				+ ", time " + board.BoardTime.ToString("0.0", CultureInfo.InvariantCulture) + (board.StartedTime ? " running" : ""));
			for (int l = 0; l < Board.NUM_LAYERS; l++)
			{
				List<string> tiles = new List<string>();
				for (int r = 0; r < Board.NUM_ROWS; r++)
					for (int c = 0; c < Board.NUM_COLUMNS; c++)
					{
						Tile t = board.BoardTiles[l, r, c];
						// Matched tiles are left out; open tiles show "row,column:type" and any
						// other state adds its name in lower case.
						if (t != null && t.State != Tile.TILE_STATE.MATCHED)
							tiles.Add(r + "," + c + ":" + t.TileType + (t.State == Tile.TILE_STATE.OPEN ? "" : t.State.ToString().ToLower()));
					}
				if (tiles.Count > 0)
					sb.AppendLine("layer " + l + ": " + string.Join(" ", tiles));
			}
			// Each undo entry is shown by the type of its first tile.
			sb.AppendLine("undo: " + string.Join(" ", board.UndoList.Select(u => u.TileA.TileType.ToString())));
			sb.AppendLine("stars: " + Globals.TheOptions.StarsCount);
		}
		// TrimEnd drops the final line break.
		return sb.ToString().TrimEnd();
	}
}
