using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the player does, from a first launch unless told to keep the save: the
/// engine and the game's static state go back to a fresh process, the data folder is emptied.
/// </summary>
public static class GameSession
{
	public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-data");
	static GameServers servers;

	/// <summary>The servers stand-in, started once, with HTTP_PROXY pointing at it.</summary>
	public static GameServers Servers
	{
		get
		{
			if (servers == null)
			{
				servers = GameServers.Start();
				Environment.SetEnvironmentVariable("HTTP_PROXY", servers.ProxyUrl);
			}
			return servers;
		}
	}

	public static void Start(string platform = "PC", bool keepSave = false, bool online = false)
	{
		if (online)
			_ = Servers;
		EngineHost.Reset();
		ResetStatics();
		if (!keepSave)
		{
			if (Directory.Exists(DataFolder))
				Directory.Delete(DataFolder, true);
			string saveRoot = Path.Combine("/", Globals.COMPANY);
			if (Directory.Exists(saveRoot))
				Directory.Delete(saveRoot, true);
		}
		EngineHost.DataFolder = DataFolder;
		Application.SetPlatform(Environment.OSVersion.Platform == PlatformID.Unix ? RuntimePlatform.LinuxPlayer : RuntimePlatform.WindowsPlayer);
		Application.SetInternetReachability(online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable);
		GamePlayer.Setup(platform);
		GamePlayer.Start();
	}

	/// <summary>Runs the commands one a line and returns what the last one printed.</summary>
	public static string Play(params string[] commands)
	{
		string output = string.Empty;
		foreach (string command in commands)
			output = GamePlayer.Run(command);
		return output;
	}

	/// <summary>Runs game time until done, giving the servers stand-in real time to answer.</summary>
	public static void Until(Func<bool> done)
	{
		for (int i = 0; i < 300 && !done(); i++)
		{
			Thread.Sleep(10);
			GamePlayer.Run("wait 0.1");
		}
	}

	public static string Show()
	{
		return GamePlayer.Run("show");
	}

	/// <summary>Every static field of the game's own assembly back to its value at process start.</summary>
	static void ResetStatics()
	{
		foreach (Type type in typeof(Globals).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!field.IsLiteral && !field.IsInitOnly)
					field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
			if (type.TypeInitializer != null)
			{
				// Reflection's Invoke of a type initializer that has run is a no-op; a direct call runs it again.
				DynamicMethod rerun = new DynamicMethod("rerun", null, Type.EmptyTypes, type.Module, true);
				ILGenerator il = rerun.GetILGenerator();
				il.Emit(OpCodes.Call, type.TypeInitializer);
				il.Emit(OpCodes.Ret);
				((Action)rerun.CreateDelegate(typeof(Action)))();
			}
		}
	}
}
