using System.Text;

namespace Norvitia
{
	/// <summary>
	/// The save text's encoding: each printable ASCII char is rotated within the printable range
	/// by the key plus its position; other chars are kept. The result stays plain text, so it
	/// survives the save file and PlayerPrefs.
	/// </summary>
	public static class kEncryption
	{
		private const int FIRST = 32;
		private const int RANGE = 95;

		public static string Encrypt(string text, char key)
		{
			return Rotate(text, key, 1);
		}

		public static string Decrypt(string text, char key)
		{
			return Rotate(text, key, -1);
		}

		private static string Rotate(string text, char key, int direction)
		{
			if (string.IsNullOrEmpty(text)) return text;

			StringBuilder sb = new StringBuilder(text.Length);
			for (int i = 0; i < text.Length; i++)
			{
				int c = text[i] - FIRST;
				if (c < 0 || c >= RANGE)
				{
					sb.Append(text[i]);
					continue;
				}
				int shift = (key + i * 7) % RANGE;
				sb.Append((char)(FIRST + ((c + direction * shift) % RANGE + RANGE) % RANGE));
			}
			return sb.ToString();
		}
	}
}
