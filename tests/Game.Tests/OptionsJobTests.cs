/*
 * Tests the options panel and what it changes: volumes, toggles, fullscreen, language, backgrounds
 * and tilesets, music and sound sources, plus the saved state a new launch reads back. The using
 * static import supplies Main, TheBoard, OpenBoard and Tiles from MenuJobTests, so these tests
 * start the same way, on standard/003 after a second launch. Scrollbars are set by tapping a
 * computed screen point, and messages are read from whichever box is active. Restart tests pause
 * or quit to write the save, then call GameSession.Start with keepSave.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using static MenuJobTests;

/// <summary>Jobs 13, 14, 19 and 25 on the PC build, played through the player's commands.</summary>
public class OptionsJobTests
{
	static void OpenOptions(bool online = false)
	{
		OpenBoard(online);
		GameSession.Play("click ButtonMenu", "wait 1", "click ButtonOptions", "wait 1");
	}

	/// <summary>Taps a horizontal scrollbar at the given part of its range.</summary>
	static void SetBar(tk2dUIScrollbar bar, float value)
	{
		// The thumb centre runs from thumbLength/2 at 0 to scrollBarLength - thumbLength/2 at 1.
		// For a bar 100 long with a thumb of 20, the value 0.25 gives 10 + 0.25 * 80 = 30.
		float x = bar.thumbLength / 2f + value * (bar.scrollBarLength - bar.thumbLength);
		Vector3 p = Main.CameraGame.WorldToScreenPoint(bar.transform.position + new Vector3(x, 0f, 0f));
		GameSession.Play("tap " + p.x + " " + p.y);
	}

	static string Message()
	{
		// Some replies open the modal message box and others only a popup, so the text is read
		// from the modal box when it is active and from the popup otherwise.
		return Main.TheMessageBoxBehaviour.IsActive ? Main.TheMessageBoxBehaviour.LabelMessage.text : Main.ThePopupMessageBehaviour.LabelMessage.text;
	}

	[Fact]
	public void OptionsSetVolumesDarkeningTimeAndFullscreenAndOpenCreditsHelpAndMoreGames()
	{
		OpenOptions();
		OptionsBehaviour options = Main.TheOptionsBehaviour;
		SetBar(options.ScollBarSound, 0.25f);
		SetBar(options.ScollBarMusic, 0.75f);
		Assert.Equal(0.25f, Globals.TheOptions.SoundVolume, 2);
		Assert.Equal(0.25f, tk2dUIAudioManager.Instance.audioSrc.volume, 2);
		// The sound level has to reach both the stored option and the UI audio source, and the
		// music level has to reach the music player's source.
		Assert.Equal(0.75f, Main.TheMusicPlayer.TheAudioSource.volume, 2);

		GameSession.Play("click CheckboxShadows", "click CheckboxTime", "click ButtonOptions", "wait 1");
		Assert.False(Globals.TheOptions.DarkenLockedTiles);
		Assert.True(Globals.TheOptions.ShowTime);
		Assert.True(Main.TextTime.gameObject.activeInHierarchy);
		// With darkening off, every locked tile is drawn in the normal colour.
		Assert.All(TheBoard.BoardList.Where(t => t.State == Tile.TILE_STATE.LOCKED), t => Assert.Equal(Tile.ColorNormal, t.SpriteTile.color));

		GameSession.Play("click ButtonOptions", "wait 1", "click CheckboxFullscreen", "wait 2");
		Assert.True(Screen.fullScreen);
		// Fullscreen switches to 1920 wide, and clicking the checkbox again returns to a 720-high
		// window.
		Assert.Equal(1920, Screen.width);
		GameSession.Play("click CheckboxFullscreen", "wait 2");
		Assert.False(Screen.fullScreen);
		Assert.Equal(720, Screen.height);

		GameSession.Play("click ButtonCredits", "wait 1");
		Assert.Equal(Main.TheCreditsBehaviour, Main.CurrentRightPanel);
		GameSession.Play("click ButtonOptions", "wait 1", "click ButtonHelp", "wait 1");
		Assert.Equal(Main.TheHelpBehaviour, Main.CurrentRightPanel);
		GameSession.Play("click ButtonOptions", "wait 1", "click ButtonMoreGames");
		Assert.Contains("http://www.studio-apps.example/macgames/", Application.OpenedURLs);
	}

	[Fact]
	public void LanguageCyclesThroughTheElevenLanguagesRelabellingEverythingAndIsKept()
	{
		OpenOptions();
		List<string> names = new List<string>(), menus = new List<string>();
		for (int i = 0; i < 11; i++)
		{
			names.Add(Main.TheOptionsBehaviour.LabelButtonLanguage.text);
			menus.Add(string.Join(",", Main.TheGameMenuBehaviour.LabelButtons.Select(l => l.text)));
			Assert.Contains("label LabelLanguage: " + Globals.TextManager.GetText("language"), GameSession.Show());
			// Each click moves to the next language. The 0.2-second wait lets the labels refresh
			// before the next round reads them.
			GameSession.Play("click ButtonLanguage", "wait 0.2");
		}
		Assert.Equal(11, names.Distinct().Count());
		Assert.Equal(11, menus.Distinct().Count());
		// After eleven clicks the cycle is back at the first language, so there are exactly eleven
		// of them.
		Assert.Equal(names[0], Main.TheOptionsBehaviour.LabelButtonLanguage.text);

		GameSession.Play("click ButtonLanguage", "wait 0.2", "click ButtonOptions", "wait 1", "pause");
		GameSession.Start(keepSave: true);
		Assert.Contains("label LabelHeader: " + Globals.TextManager.GetText("full version"), GameSession.Show());
		// The twelfth click sets names[1]. It is saved on pause and is the language of the next
		// launch.
		Assert.Equal(names[1], Globals.TextManager.GetText("LANGUAGENAME"));
	}

	[Fact]
	public void BackgroundFromResourcesAndTilesetSwitchedOnARunningBoard()
	{
		OpenBoard();
		Play.Match();
		string tiles = Tiles();
		GameSession.Play("click ButtonMenu", "wait 1", "click ButtonOptions", "wait 1", "click ScBackground-03", "wait 1");
		Assert.Equal("ScBackground-03", Main.SpriteBackground.CurrentSprite.name);
		Assert.Equal("ScBackground-03", Globals.TheOptions.Background);

		GameSession.Play("click ButtonMenu", "wait 1", "click ButtonOptions", "wait 1", "click Tileset-flags", "wait 1");
		Assert.Equal("flags", Globals.TheOptions.Tileset);
		Assert.Equal(Board.BOARD_STATE.PLAYING, TheBoard.BoardState);
		Assert.Single(TheBoard.UndoList);
		// Both sets hold 42 tiles: every tile keeps its type.
		Assert.All(TheBoard.BoardList, t => Assert.Equal(t.OriginalTileType, t.TileType));
		// The tile sprites now come from the flags set: each sprite name has the same prefix
		// before '-' as the set's first definition.
		Assert.All(TheBoard.BoardList, t => Assert.Equal(Main.TheTileset.SpriteCollectionData.spriteDefinitions[0].name.Split('-')[0], t.SpriteTile.CurrentSprite.name.Split('-')[0]));
		// Counting ':' characters checks that the tile dump has the same length after the switch.
		Assert.Equal(tiles.Count(c => c == ':'), Tiles().Count(c => c == ':'));
	}

	[Fact]
	public void PremiumBackgroundsAreLockedAndBundleBackgroundsAskThenDownload()
	{
		OpenOptions(true);
		Assert.True(Main.TheOptionsBehaviour.FindBackgroundItem("ScBackground-05").SpriteLock.gameObject.activeSelf);
		GameSession.Play("click ScBackground-05", "wait 1");
		// A locked premium background is not applied. Its message leads to the upgrade panel, and
		// the background stays ScBackground-01.
		Assert.Equal(Globals.TextManager.GetText("background premium"), Message());
		GameSession.Play("click ButtonOK", "wait 1");
		Assert.Equal(Main.TheUpgradeBehaviour, Main.CurrentRightPanel);
		Assert.Equal("ScBackground-01", Globals.TheOptions.Background);

		Application.SetInternetReachability(NetworkReachability.NotReachable);
		GameSession.Play("click ButtonOptions", "wait 1", "click ScBackground-07", "wait 1");
		// With no internet reachable, a bundle background shows a message and changes nothing.
		Assert.Equal(Globals.TextManager.GetText("background no internet"), Message());
		GameSession.Play("click ButtonOK", "wait 1");
		Assert.Equal("ScBackground-01", Globals.TheOptions.Background);

		Application.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
		GameSession.Play("click ScBackground-07", "wait 1", "click ButtonCancel", "wait 1");
		// Cancelling the question starts no download.
		Assert.False(Main.IsDownloadingAssetBundleBackground);
		GameSession.Play("click ScBackground-07", "wait 1");
		Assert.Equal(Globals.TextManager.GetText("background ask download"), Message());
		GameSession.Play("click ButtonConfirm", "wait 0.2");
		Assert.Equal(Globals.TextManager.GetText("background downloading"), Message());
		GameSession.Until(() => !Main.IsDownloadingAssetBundleBackground);
		// The extra wait lets the finished message replace the downloading one.
		GameSession.Play("wait 3");
		Assert.Equal(Globals.TextManager.GetText("background finished"), Message());
		Assert.Equal("ScBackground-07", Globals.TheOptions.Background);
		Assert.Equal("ScBackground-07", Main.TheBackground);
	}

	[Fact]
	public void QuitAndStartAgainBringsBackOptionsProgressGoalsAndTheBoardInPlay()
	{
		OpenBoard();
		Play.PlayOut();
		int best = Main.TheBoardList.ListAllBoardItems[2].CompletedTime;
		GameSession.Play("click Finished.ButtonNext", "wait 3", "click ButtonMenu", "wait 1", "click ButtonOptions", "wait 1", "click CheckboxTime", "click ButtonOptions", "wait 1");
		Play.Match();
		Play.Match();
		GameSession.Play("wait 3");
		string tiles = Tiles();
		float time = TheBoard.BoardTime;
		List<int> undo = TheBoard.UndoList.Select(u => u.TileA.TileType).ToList();
		int stars = Globals.TheOptions.StarsCount;
		// In trial mode the first quit is held by the exiting nag. The second quit actually ends
		// the game.
		Assert.Equal("quit cancelled", GameSession.Play("quit"));
		Assert.True(Main.TheUpgradeBehaviour.IsShowingNag() && Main.TheUpgradeBehaviour.isExiting);
		Assert.Equal("quit", GameSession.Play("quit"));

		GameSession.Start(keepSave: true);
		Assert.True(Globals.TheOptions.ShowTime);
		Assert.True(Main.TheBoardList.ListAllBoardItems[2].Completed);
		Assert.Equal(best, Main.TheBoardList.ListAllBoardItems[2].CompletedTime);
		Assert.True(Globals.TheGoalManager.GoalFastGamer1.Obtained);
		Assert.Equal(stars, Globals.TheOptions.StarsCount);
		// The board's time is printed with one decimal and the invariant culture, so the dump
		// matches on any locale.
		Assert.Contains("board: PLAYING standard/004, time " + time.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture), GameSession.Show());
		Assert.Equal(tiles, Tiles());
		// The undo list is restored in its original order, which is compared by the tile type of
		// each entry's first tile.
		Assert.Equal(undo, TheBoard.UndoList.Select(u => u.TileA.TileType));
	}

	[Fact]
	public void ATutorialBoardInPlayIsNotBroughtBack()
	{
		GameSession.Start();
		GameSession.Play("click ButtonContinue", "wait 1", "click ButtonTutorialTouch", "wait 3");
		Play.Match();
		GameSession.Play("wait 2", "pause");
		GameSession.Start(keepSave: true);
		// A tutorial board saved in play is not restored. The next launch has no board state and
		// returns to the startup panel.
		Assert.Equal(Board.BOARD_STATE.NONE, TheBoard.BoardState);
		Assert.Empty(TheBoard.BoardList);
		Assert.False(Main.TheTutorial.TutorialTouchMessage);
		Assert.True(Main.TransformPanelRightStartup.gameObject.activeSelf);
	}

	[Fact]
	public void SongsPlayInOrderAtTheMusicVolumeAndEachSoundTakesTheNextSourceAtTheSoundVolume()
	{
		OpenOptions();
		SetBar(Main.TheOptionsBehaviour.ScollBarSound, 0.4f);
		GameSession.Play("click ButtonClose", "wait 1");
		MusicPlayer music = Main.TheMusicPlayer;
		int first = System.Array.IndexOf(music.Songs, music.TheAudioSource.clip);
		Assert.True(music.TheAudioSource.isPlaying);
		Assert.False(music.TheAudioSource.loop);
		Assert.Equal(Globals.TheOptions.MusicVolume, music.TheAudioSource.volume);
		GameSession.Play("wait " + (music.TheAudioSource.clip.length + 1));
		// Without random picking the songs play in list order, wrapping through three entries, and
		// each song plays once without looping.
		Assert.Equal(music.Songs[(first + 1) % 3], music.TheAudioSource.clip);
		// At random, with an empty slot, the list of played songs starts over once each song has had its turn.
		music.PickRandomSong = true;
		// The empty slot in the middle checks that random picking steps over a null song.
		music.Songs = new[] { music.Songs[0], null, music.Songs[1] };
		music.PreviousSongs.Clear();
		MethodInfo next = typeof(MusicPlayer).GetMethod("PlayNextSong", BindingFlags.Instance | BindingFlags.NonPublic);
		// Three calls run on a worker thread with a 5-second limit, so if picking never finishes,
		// the test fails instead of hanging.
		Assert.True(Task.Run(() => { for (int i = 0; i < 3; i++) next.Invoke(music, null); }).Wait(5000));

		List<AudioSource> used = new List<AudioSource>();
		for (int i = 0; i < 3; i++)
		{
			Play.Match();
			used.AddRange(Main.TheSoundCore.AudioSources.Where(s => s.isPlaying && !used.Contains(s)));
		}
		// Across three matches, at least six distinct audio sources were playing. All of them use
		// the sound volume, not the music volume.
		Assert.True(used.Count >= 6);
		Assert.All(used, s => Assert.Equal(0.4f, s.volume, 2));
	}
}
