using System;

/// <summary>
/// The start: `dotnet run --project player [-- --platform NAME] [-- --offline]`, then one command a
/// line on standard input (see README). Debug.Log and `show` go to standard output.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string platform = "PC";
		bool offline = false;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--platform" && i + 1 < args.Length) platform = args[++i];
			else if (args[i] == "--offline") offline = true;
		}

		GameServers servers = offline ? null : GameServers.Start();
		if (servers != null)
			Environment.SetEnvironmentVariable("HTTP_PROXY", servers.ProxyUrl);

		GamePlayer.Setup(platform);
		if (offline)
			UnityEngine.Application.SetInternetReachability(UnityEngine.NetworkReachability.NotReachable);
		GamePlayer.Start();

		string line;
		while (!GamePlayer.HasQuit && (line = Console.ReadLine()) != null)
		{
			string output = GamePlayer.Run(line);
			if (output.Length > 0)
				Console.WriteLine(output);
		}

		if (servers != null)
			servers.Stop();
		return 0;
	}
}
