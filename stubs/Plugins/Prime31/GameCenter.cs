// Stand-in for Prime31's Game Center binding: not Prime31 nor Game Center; it records what is reported.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class GameCenterBinding
{
	// Stand-in only: what was reported, e.g. "achievement ID 100" or "score LEADERBOARD 42".
	public static readonly List<string> Reported = new List<string>();

	static bool authenticated;

	public static bool isGameCenterAvailable() { return Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.IPhonePlayer; }

	public static void authenticateLocalPlayer() { authenticated = isGameCenterAvailable(); }

	public static bool isPlayerAuthenticated() { return authenticated; }

	public static void reportAchievement(string identifier, float percentComplete) { report("achievement " + identifier + " " + percentComplete.ToString(CultureInfo.InvariantCulture)); }

	public static void reportScore(long score, string leaderboardId) { report("score " + leaderboardId + " " + score); }

	static void report(string what)
	{
		if (!authenticated)
		{
			Debug.Log("GameCenter: no player signed in; not reported: " + what);
			return;
		}
		Reported.Add(what);
		Debug.Log("GameCenter: reported " + what);
	}
}
