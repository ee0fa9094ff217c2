/*
 * Checks the save encryption, the key=value record serializer, CRC-32 and the single int a
 * BoardItem saves. The encryption test goes through a UTF-16 file to check the decrypted text
 * comes back whole. DeserializeFillData takes no text, so each serializer test first hands the
 * text to DeserializeCount and then fills records from it. BoardItemSaveTests packs stars and time
 * into one int and reads them back.
 */
using System.IO;
using System.Text;
using Norvitia;
using UnityEngine;
using Xunit;

public class SaveFormatTests
{
	[Theory]
	[InlineData("")]
	[InlineData("[{\"ID\":\"s.o.StarsCount\",\"Value\":42}]")]
	[InlineData("line one\r\nÆrø 日本 ~{|}")]
	public void EncryptionRoundTripsThroughTheSaveFile(string text)
	{
		string encrypted = kEncryption.Encrypt(text, Savegame.ENCRYPT_KEY);
		string file = Path.GetTempFileName();
		// UTF-16 keeps the non-ASCII characters of the third case intact on disk.
		File.WriteAllText(file, encrypted, Encoding.Unicode);

		Assert.Equal(text, kEncryption.Decrypt(File.ReadAllText(file, Encoding.Unicode), Savegame.ENCRYPT_KEY));
		// Only the empty text may come out unchanged.
		Assert.True(text.Length == 0 || encrypted != text);
		File.Delete(file);
	}

	[Fact]
	public void EncryptionKeepsPrintableTextPrintable()
	{
		// With the key '!', every encrypted character must fall between space and tilde.
		string encrypted = kEncryption.Encrypt("{\"a\":\"b c\"}", '!');
		foreach (char c in encrypted)
			Assert.InRange(c, ' ', '~');
	}

	[Fact]
	public void SerializableCountsAndFillsRecords()
	{
		// Two lines hold data, split on CRLF or LF; the blank lines are not counted.
		int count = kSerializable.DeserializeCount("code=10&did=5&did2=7&score=12\r\ncode=1\n\n");
		DragonCommon.Down_RegisterNewUser[] records = { new DragonCommon.Down_RegisterNewUser(), new DragonCommon.Down_RegisterNewUser() };
		kSerializable.DeserializeFillData(records);

		Assert.Equal(2, count);
		Assert.Equal(new[] { 10, 5, 7, 12 }, new[] { records[0].code, records[0].did, records[0].did2, records[0].score });
		Assert.Equal(1, records[1].code);
		// A field missing from its line is left at -1.
		Assert.Equal(-1, records[1].did);
		Assert.Equal(0, kSerializable.DeserializeCount(""));
	}

	[Fact]
	public void SerializedRequestSkipsEmptySlotsAndReadsBack()
	{
		DragonCommon.Up_GetIds friend = new DragonCommon.Up_GetIds();
		friend.id = 3;
		friend.uid = "a&b=c d";
		// The null slot is skipped, and a uid holding '&', '=' and a space must come back whole.
		string request = kSerializable.Serialize(new DragonCommon.Up_GetIds[] { friend, null });

		DragonCommon.Down_GetIds[] back = { new DragonCommon.Down_GetIds() };
		Assert.Equal(1, kSerializable.DeserializeCount(request));
		kSerializable.DeserializeFillData(back);
		Assert.Equal(3, back[0].id);
		Assert.Equal("a&b=c d", back[0].uid);
		// A field the request did not carry reads as -1.
		Assert.Equal(-1, back[0].score);
	}

	[Fact]
	public void Crc32MatchesTheCheckValue()
	{
		CRC32 crc = new CRC32();
		// 0xCBF43926 is the standard CRC-32 check value for "123456789"; the string and stream
		// overloads must both give it.
		Assert.Equal(0xCBF43926u, crc.GetCrc32("123456789"));
		Assert.Equal(0xCBF43926u, crc.GetCrc32(new MemoryStream(Encoding.ASCII.GetBytes("123456789"))));
	}
}

[Collection("Engine")]
public class BoardItemSaveTests
{
	/// <summary>
	/// Star 1 adds 1,000,000, star 2 adds 10,000,000, star 3 adds 100,000,000, and the time fills
	/// the lower digits: stars 1 to 3 with 125 s give 111000125.
	/// </summary>
	[Theory]
	[InlineData(false, false, false, 0, 0)]
	[InlineData(true, false, false, 125, 1000125)]
	[InlineData(true, true, true, 125, 111000125)]
	[InlineData(false, true, false, 99999, 10099999)]
	public void SaveIntHoldsStarsAndTime(bool star1, bool star2, bool star3, int time, int saved)
	{
		EngineHost.Reset();
		BoardItem item = NewItem();
		item.CompletedStars = new bool[] { star1, star2, star3 };
		item.CompletedTime = time;
		Assert.Equal(saved, item.GetSaveInt());

		BoardItem loaded = NewItem();
		loaded.SetSaveInt(saved);
		// Any saved int at or above zero, 0 included, loads as completed.
		Assert.True(loaded.Completed);
		Assert.Equal(new[] { star1, star2, star3 }, loaded.CompletedStars);
		Assert.Equal(time, loaded.CompletedTime);
	}

	[Fact]
	public void NoRecordLeavesTheItemUnplayed()
	{
		EngineHost.Reset();
		BoardItem item = NewItem();
		// -1 means no record: the item stays unfinished with its time at -1.
		item.SetSaveInt(-1);
		Assert.False(item.Completed);
		Assert.Equal(-1, item.CompletedTime);
	}

	static BoardItem NewItem()
	{
		GameObject go = new GameObject();
		go.SetActive(false);
		return go.AddComponent<BoardItem>();
	}
}
