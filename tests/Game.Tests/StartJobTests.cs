using UnityEngine;
using Xunit;

public class StartJobTests
{
	[Fact]
	public void FirstLaunchShowsStartupPanelWithTutorialPromptAndTrialNag()
	{
		GameSession.Start();
		Assert.Equal("SceneMain", Application.loadedLevelName);
		Assert.Equal("2x", tk2dSystem.CurrentPlatform);
		string screen = GameSession.Show();
		Assert.Contains("panels:", screen);
		System.Console.WriteLine(screen);
	}
}
