using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class TextAndLanguageTests
{
	[Fact]
	public void TextFileEntriesAreReadByUpperCaseId()
	{
		EngineHost.Reset();
		string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Directory.CreateDirectory(Path.Combine(folder, "text"));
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

			Assert.Equal("Hi there", text.GetText("hello"));
			Assert.Equal("Hi there.", text.GetText("HELLO", "."));
			Assert.Equal("line one\r\nline two", text.GetText("two lines"));
			Assert.Equal("A ^cred word", text.GetText("Brace"));
			Assert.Equal(string.Empty, text.GetText("missing"));
		}
		finally
		{
			EngineHost.ResourcesFolder = oldFolder;
			Resources.UnloadUnusedAssets();
			Directory.Delete(folder, true);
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
		Application.SetSystemLanguage(oldLanguage);

		Assert.Equal(key, Globals.TheOptions.Language);
		Assert.Equal(key, Globals.GetLanguageString());
	}
}
