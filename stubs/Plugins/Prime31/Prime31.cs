// Stand-in for Prime31's utilities (Json, the extension methods, Utils, HTTPVerb, MacSharingService): not Prime31; only what the scripts call. JSON is handed on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

namespace Prime31
{
	public enum HTTPVerb { GET, POST }

	public enum MacSharingService { Facebook, Twitter, SinaWeibo, Flickr, Email }

	public static class Json
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		// Objects become Dictionary<string, object>, arrays List<object>, numbers long (whole) or double; null when the text is not JSON.
		public static object decode(string json)
		{
			if (json == null)
				return null;
			try
			{
				using (var document = JsonDocument.Parse(json))
					return plain(document.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string encode(object obj) { return JsonSerializer.Serialize(obj, options); }

		public static object jsonDecode(string json) { return decode(json); }

		public static string jsonEncode(object obj) { return encode(obj); }

		static object plain(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var dictionary = new Dictionary<string, object>();
					foreach (var property in e.EnumerateObject())
						dictionary[property.Name] = plain(property.Value);
					return dictionary;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (var item in e.EnumerateArray())
						list.Add(plain(item));
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					long whole;
					return e.TryGetInt64(out whole) ? (object)whole : e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}

	public static class Utils
	{
		public static void logObject(object obj) { Debug.Log(Json.encode(obj)); }
	}

	public static class Extensions
	{
		public static string toJson(this IDictionary obj) { return Json.encode(obj); }

		public static Dictionary<string, object> dictionaryFromJson(this string json) { return Json.decode(json) as Dictionary<string, object>; }

		// "a=1&b=x%20y" (or a URL with such a query) to its decoded pairs.
		public static Dictionary<string, string> parseQueryString(this string self)
		{
			var result = new Dictionary<string, string>();
			var start = self.IndexOf('?');
			foreach (var pair in self.Substring(start + 1).Split('&'))
			{
				if (pair.Length == 0)
					continue;
				var equals = pair.IndexOf('=');
				result[unescape(equals < 0 ? pair : pair.Substring(0, equals))] = equals < 0 ? string.Empty : unescape(pair.Substring(equals + 1));
			}
			return result;
		}

		static string unescape(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

		public static void fire(this Action handler)
		{
			if (handler != null)
				handler();
		}

		public static void fire<T>(this Action<T> handler, T arg)
		{
			if (handler != null)
				handler(arg);
		}
	}
}
