// Stand-in for Prime31's iCloud plug-in (P31Prefs, iCloudBinding, iCloudManager): not Prime31 nor iCloud; the key-value store is a JSON file of its own under EngineHost.DataFolder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prime31;
using UnityEngine;

public static class P31Prefs
{
	public static bool hasKey(string key) { return iCloudBinding.values.ContainsKey(key); }

	public static string getString(string key)
	{
		object value;
		return iCloudBinding.values.TryGetValue(key, out value) && value is string ? (string)value : string.Empty;
	}

	public static void setString(string key, string value) { iCloudBinding.write(key, value); }

	public static void removeObjectForKey(string key) { iCloudBinding.write(key, null); }
}

public static class iCloudBinding
{
	// The values as this process last read or wrote them; other writers' changes show at synchronize().
	static Dictionary<string, object> known;

	static string path { get { return Path.Combine(EngineHost.DataFolder, "iCloudKeyValueStore.json"); } }

	internal static Dictionary<string, object> values { get { return known ?? (known = readFile()); } }

	static Dictionary<string, object> readFile()
	{
		return (File.Exists(path) ? Json.decode(File.ReadAllText(path)) as Dictionary<string, object> : null) ?? new Dictionary<string, object>();
	}

	// A null value removes the key.
	internal static void write(string key, string value)
	{
		var file = readFile();
		foreach (var store in new[] { file, values })
		{
			if (value == null)
				store.Remove(key);
			else
				store[key] = value;
		}
		Directory.CreateDirectory(EngineHost.DataFolder);
		File.WriteAllText(path, Json.encode(file));
	}

	static bool watching;

	// Raises keyValueStoreDidChangeEvent, on a later frame, with the keys another writer changed since this process last read or wrote them;
	// from the first call on, such changes also come by themselves (looked for each second), as the cloud pushes them.
	public static void synchronize()
	{
		var old = values;
		var file = readFile();
		var changed = file.Keys.Union(old.Keys).Where(key => !Equals(file.GetValueOrDefault(key), old.GetValueOrDefault(key))).Cast<object>().ToList();
		known = file;
		if (changed.Count > 0)
			iCloudManager.keyValueStoreDidChange(changed);
		if (!watching)
		{
			watching = true;
			StandInEvents.Run(watch());
		}
	}

	static IEnumerator watch()
	{
		while (true)
		{
			yield return new WaitForSeconds(1f);
			synchronize();
		}
	}
}

public static class iCloudManager
{
	public class iCloudDocument {}

	public static event Action<List<object>> keyValueStoreDidChangeEvent;
	public static event Action entitlementsMissingEvent;
	public static event Action<List<iCloudDocument>> documentStoreUpdatedEvent;

	internal static void keyValueStoreDidChange(List<object> keys) { StandInEvents.Later(() => keyValueStoreDidChangeEvent.fire(keys)); }
}
