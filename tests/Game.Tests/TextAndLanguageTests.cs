/*
 * Checks how the text manager reads per-language text files and looks entries up, and how the
 * options' language key becomes the game language and back. The tests share the "Engine"
 * collection, so xUnit runs them one at a time. This matters because they all change global state
 * such as Globals.GameLanguage, Globals.TheOptions and the engine's resources folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class TextAndLanguageTests
{
	[Fact]
	public void TextFileEntriesAreReadByUpperCaseId()
	{
		EngineHost.Reset();
		// A random temp folder with a text/english.txt file stands in as the resources folder.
		string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Directory.CreateDirectory(Path.Combine(folder, "text"));
		// Each bracketed id starts an entry that runs up to the next header. The asserts show that
		// trailing blank lines are dropped and inner CRLF breaks are kept.
		File.WriteAllText(Path.Combine(folder, "text", "english.txt"),
			"[Hello]\r\nHi there\r\n[Two lines]\r\nline one\r\nline two\r\n\r\n[Brace]\r\nA {red} word\r\n");
		string oldFolder = EngineHost.ResourcesFolder;
		EngineHost.ResourcesFolder = folder;
		Resources.UnloadUnusedAssets();
		Globals.GameLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH;
		try
		{
			TextManager text = new TextManager();
			text.Refresh();

			// Lookups ignore case: "hello", "HELLO" and "Brace" all find their entries.
			Assert.Equal("Hi there", text.GetText("hello"));
			// The second argument is appended after the looked-up text.
			Assert.Equal("Hi there.", text.GetText("HELLO", "."));
			Assert.Equal("line one\r\nline two", text.GetText("two lines"));
			// Braced markup such as "{red}" comes back as "^cred".
			Assert.Equal("A ^cred word", text.GetText("Brace"));
			// An unknown id yields an empty string. The next test relies on this to spot missing
			// entries.
			Assert.Equal(string.Empty, text.GetText("missing"));
		}
		finally
		{
			// The old folder is restored even if an assert fails, so later tests read the real
			// resources.
			EngineHost.ResourcesFolder = oldFolder;
			Resources.UnloadUnusedAssets();
			Directory.Delete(folder, true);
		}
	}

	[Fact]
	public void EveryLanguageFileHoldsEveryTextTheGameAsksFor()
	{
		GameSession.Start();
		// Collects every id the game can ask for: ids on TextBehavior components and goal
		// descriptions with a "goal description " prefix.
		HashSet<string> ids = new HashSet<string>(EngineHost.AllGameObjects.SelectMany(g => g.GetComponents<TextBehavior>()).Select(t => t.TextID));
		ids.UnionWith(Globals.TheGoalManager.ListGoals.Select(g => "goal description " + g.TextID));
		ids.UnionWith(new[] { "LANGUAGENAME", "Tap", "Click", "Pinch", "MouseWheel", "Swipe", "Drag" });
		// Walks five levels up from the test binary to reach the repository root.
		string root = Path.Combine(AppContext.BaseDirectory, "../../../../..");
		// The regex only catches a string literal given as the first argument and followed by a
		// comma or ")". Ids built from variables or concatenation are not collected.
		foreach (string file in Directory.GetFiles(Path.Combine(root, "src"), "*.cs", SearchOption.AllDirectories))
			foreach (Match call in Regex.Matches(File.ReadAllText(file), "GetText\\(\"([^\"]+)\"\\s*[,)]"))
				ids.Add(call.Groups[1].Value);

		foreach (Globals.GAME_LANGUAGE_TYPE language in Enum.GetValues(typeof(Globals.GAME_LANGUAGE_TYPE)))
		{
			Globals.GameLanguage = language;
			TextManager text = new TextManager();
			text.Refresh();
			// Each failure is reported as "language: id", so one run lists all gaps.
			Assert.Empty(ids.Where(id => text.GetText(id) == string.Empty).Select(id => language + ": " + id));
		}
	}

	[Theory]
	[InlineData("english", Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH)]
	[InlineData("norwegian", Globals.GAME_LANGUAGE_TYPE.LANGUAGE_NORWEGIAN)]
	[InlineData("swedish", Globals.GAME_LANGUAGE_TYPE.LANGUAGE_SWEDISH)]
	[InlineData("danish", Globals.GAME_LANGUAGE_TYPE.LANGUAGE_DANISH)]
	[InlineData("finnish", Globals.GAME_LANGUAGE_TYPE.LANGUAGE_FINNISH)]
	[InlineData("french", Globals.GAME_LANGUAGE_TYPE.LANGUAGE_FRENCH)]
	[InlineData("German", Globals.GAME_LANGUAGE_TYPE.LANGUAGE_GERMAN)]
	[InlineData("american_spanish", Globals.GAME_LANGUAGE_TYPE.LANGUAGE_AMERICAN_SPANISH)]
	[InlineData("brazil_portuguese", Globals.GAME_LANGUAGE_TYPE.LANGUAGE_BRAZIL_PORTUGUESE)]
	[InlineData("italian", Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ITALIAN)]
	[InlineData("japanese", Globals.GAME_LANGUAGE_TYPE.LANGUAGE_JAPANESE)]
	public void LanguageKeyMapsBothWays(string key, Globals.GAME_LANGUAGE_TYPE language)
	{
		Globals.TheOptions = new Options();
		Globals.TheOptions.Language = key;
		Globals.SetGameLanguage();

		Assert.Equal(language, Globals.GameLanguage);
		// The "German" case shows the key is matched without regard to case, while
		// GetLanguageString returns it lowercased.
		Assert.Equal(key.ToLower(), Globals.GetLanguageString());
	}

	[Theory]
	[InlineData(SystemLanguage.Portuguese, "brazil_portuguese")]
	[InlineData(SystemLanguage.Chinese, "english")]
	public void DefaultLanguageComesFromTheSystemAndIsKept(SystemLanguage system, string key)
	{
		SystemLanguage oldLanguage = Application.systemLanguage;
		Application.SetSystemLanguage(system);
		Globals.TheOptions = new Options();
		Globals.TheOptions.Language = "default";
		Globals.SetGameLanguage();
		// The system language is restored before the asserts, so a failing assert cannot leak it
		// into other tests.
		Application.SetSystemLanguage(oldLanguage);

		// "default" is replaced by the resolved key. Portuguese maps to "brazil_portuguese", and
		// Chinese falls back to "english".
		Assert.Equal(key, Globals.TheOptions.Language);
		Assert.Equal(key, Globals.GetLanguageString());
	}
}
