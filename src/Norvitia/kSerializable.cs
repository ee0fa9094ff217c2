using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace Norvitia
{
	/// <summary>
	/// The score server's text format, for requests and replies alike: one record per line
	/// ('\n'), each record's public fields as name=value pairs joined by '&', names and values
	/// url-encoded. DeserializeCount parses a reply and DeserializeFillData fills records from it.
	/// </summary>
	public static class kSerializable
	{
		private static List<Dictionary<string, string>> lastRecords = new List<Dictionary<string, string>>();

		public static string Serialize(Array records)
		{
			List<string> lines = new List<string>();
			foreach (object record in records)
			{
				if (record == null) continue;

				List<string> pairs = new List<string>();
				foreach (FieldInfo field in record.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					string value = Convert.ToString(field.GetValue(record), CultureInfo.InvariantCulture);
					pairs.Add(Uri.EscapeDataString(field.Name) + "=" + Uri.EscapeDataString(value));
				}
				lines.Add(string.Join("&", pairs.ToArray()));
			}
			return string.Join("\n", lines.ToArray());
		}

		public static int DeserializeCount(string response)
		{
			lastRecords = new List<Dictionary<string, string>>();
			foreach (string line in (response ?? string.Empty).Split('\n'))
			{
				string trimmed = line.Trim();
				if (trimmed.Length == 0) continue;

				Dictionary<string, string> record = new Dictionary<string, string>();
				foreach (string pair in trimmed.Split('&'))
				{
					int split = pair.IndexOf('=');
					if (split < 0) continue;
					record[Uri.UnescapeDataString(pair.Substring(0, split))] = Uri.UnescapeDataString(pair.Substring(split + 1));
				}
				lastRecords.Add(record);
			}
			return lastRecords.Count;
		}

		/// <summary>
		/// Fills record i from the i-th record of the reply last given to DeserializeCount; fields
		/// the reply does not name keep their values.
		/// </summary>
		public static void DeserializeFillData(Array records)
		{
			for (int i = 0; i < records.Length && i < lastRecords.Count; i++)
			{
				object record = records.GetValue(i);
				if (record == null) continue;

				foreach (FieldInfo field in record.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					string value;
					if (lastRecords[i].TryGetValue(field.Name, out value))
						field.SetValue(record, Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
				}
			}
		}
	}
}
