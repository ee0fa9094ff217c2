// Stand-in for the Unity engine's Input, Screen and Time: not Unity; the host sets input and screen size, EngineHost advances time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup { get; internal set; }
		/// <summary>
		/// Internal here, so scripts cannot read it, unlike Unity's public Time.frameCount.
		/// </summary>
		internal static int frameCount { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static float scroll;
		static bool reset;

		public static Vector3 mousePosition { get; private set; }
		public static string inputString { get; private set; } = "";

		public static bool GetKey(KeyCode key) { return !reset && held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return !reset && down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !reset && up.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		/// <summary>
		/// Only the scroll wheel axis exists here, so axes that Unity's default input settings
		/// define, such as "Horizontal" or "Mouse X", throw instead.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			if (axisName != "Mouse ScrollWheel")
				throw new ArgumentException("Input Axis " + axisName + " is not setup.");
			return reset ? 0 : scroll;
		}

		// Everything reads as released until the end of this frame.
		public static void ResetInputAxes() { reset = true; }

		public static void SetMousePosition(Vector3 position) { mousePosition = position; }
		public static void SetMouseButton(int button, bool isHeld) { SetKey(KeyCode.Mouse0 + button, isHeld); }
		public static void AddInputString(string text) { inputString += text; }
		public static void SetScroll(float delta) { scroll = delta; }

		public static void SetKey(KeyCode key, bool isHeld)
		{
			if (isHeld ? held.Add(key) : held.Remove(key))
				(isHeld ? down : up).Add(key);
		}

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
			inputString = "";
			scroll = 0;
			reset = false;
		}

		internal static void Clear()
		{
			EndFrame();
			held.Clear();
			mousePosition = Vector3.zero;
		}
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen
	{
		// The modes of the stand-in's display, smallest first, as Unity lists them.
		static readonly int[] modes = { 640, 480, 800, 600, 1024, 768, 1280, 720, 1280, 800, 1366, 768, 1600, 900, 1920, 1080 };

		public static int width { get; private set; } = 1024;
		public static int height { get; private set; } = 768;
		public static bool fullScreen { get; set; }

		public static Resolution[] resolutions
		{
			get
			{
				Resolution[] list = new Resolution[modes.Length / 2];
				for (int i = 0; i < list.Length; i++)
					list[i] = new Resolution { width = modes[2 * i], height = modes[2 * i + 1] };
				return list;
			}
		}

		public static void SetSize(int w, int h) { width = w; height = h; }
		/// <summary>
		/// The new size shows at once in width and height here, while Unity applies the switch only
		/// when the current frame ends.
		/// </summary>
		public static void SetResolution(int w, int h, bool full) { SetSize(w, h); fullScreen = full; }
	}
}
