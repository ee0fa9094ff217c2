// Stand-in for the Unity engine's Application, Debug and script attributes: not Unity; only what the game's scripts and the other stand-ins call.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback logCallback;

		public static readonly List<string> OpenedURLs = new List<string>();
		public static readonly List<string> ExternalCalls = new List<string>();

		public static string loadedLevelName { get; internal set; } = "";
		public static RuntimePlatform platform { get; private set; } = OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;
		public static NetworkReachability internetReachability { get; private set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage { get; private set; } = LanguageOf(CultureInfo.CurrentUICulture);
		/// <summary>
		/// Always false in this stub, unlike Unity, where it is true while the game runs inside the
		/// Editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool runInBackground { get; set; }
		/// <summary>
		/// A fixed text here, unlike Unity, which gives the engine's version number.
		/// </summary>
		public static string unityVersion { get { return "stand-in"; } }
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string persistentDataPath { get { return EngineHost.DataFolder; } }

		public static void SetPlatform(RuntimePlatform value) { platform = value; }
		public static void SetInternetReachability(NetworkReachability value) { internetReachability = value; }
		public static void SetSystemLanguage(SystemLanguage value) { systemLanguage = value; }

		static SystemLanguage LanguageOf(CultureInfo culture)
		{
			while (!culture.IsNeutralCulture && culture.Parent != culture && !string.IsNullOrEmpty(culture.Parent.Name))
				culture = culture.Parent;
			SystemLanguage language;
			return Enum.TryParse(culture.EnglishName.Split(' ')[0], out language) ? language : SystemLanguage.Unknown;
		}

		public static void LoadLevel(string name) { EngineHost.LoadScene(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return EngineHost.LoadLater(name); }
		public static void Quit() { EngineHost.Quit(); }
		public static void CancelQuit() { EngineHost.quitCancelled = true; }
		/// <summary>
		/// The address is only recorded in OpenedURLs and printed, unlike Unity, which hands it to
		/// the system so a browser or other handler opens it.
		/// </summary>
		public static void OpenURL(string url) { OpenedURLs.Add(url); Console.WriteLine("OpenURL: " + url); }
		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
		/// <summary>
		/// Nothing is evaluated: the script text is only recorded and printed, unlike Unity's web
		/// player, which ran it in the hosting page.
		/// </summary>
		public static void ExternalEval(string script) { ToPage(script); }

		public static void ExternalCall(string functionName, params object[] args)
		{
			ToPage(functionName + "(" + string.Join(", ", Array.ConvertAll(args, a => Convert.ToString(a, CultureInfo.InvariantCulture))) + ")");
		}

		// A call to the web page is kept and shown on standard output, as an opened address is.
		static void ToPage(string call) { ExternalCalls.Add(call); Console.WriteLine("page: " + call); }
	}

	public static class Debug
	{
		[ThreadStatic] static bool inCallback;

		public static void Log(object message) { Write(message, LogType.Log, null); }
		public static void LogWarning(object message) { Write(message, LogType.Warning, null); }
		public static void LogError(object message) { Write(message, LogType.Error, null); }
		public static void LogException(Exception exception) { Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, ScriptFrames(exception.StackTrace ?? "")); }

		// The frames down to the script's method, as Unity gives them: the reflective call that ran it (which differs from call to call) is left out.
		static string ScriptFrames(string trace)
		{
			string[] lines = trace.Split('\n');
			int n = Array.FindIndex(lines, l => l.Contains(" System.Reflection.") || l.Contains(" System.RuntimeMethodHandle.") || l.Contains(" InvokeStub_"));
			return n < 0 ? trace : string.Join("\n", lines, 0, n);
		}

		static void Write(object message, LogType type, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
			Application.LogCallback callback = Application.logCallback;
			if (callback == null || inCallback) return;
			inCallback = true;
			try { callback(text, stackTrace ?? new StackTrace(2, false).ToString(), type); }
			finally { inCallback = false; }
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
}
