// Stand-in for Prime31's OAuthManager: not Prime31; OAuth 1.0a (RFC 5849, HMAC-SHA1) signing and the token exchanges the Twitter script calls, over HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace Prime31
{
	public class OAuthResponse
	{
		public readonly string responseText;

		public OAuthResponse(string text) { responseText = text; }
	}

	public class OAuthManager
	{
		static readonly HttpClient client = new HttpClient();
		readonly Dictionary<string, string> values = new Dictionary<string, string>();
		// The request token's secret signs only the access-token exchange; "token_secret" stays empty until then.
		string requestTokenSecret = string.Empty;

		// "consumer_key", "consumer_secret", "token", "token_secret"; unset ones are empty.
		public string this[string key]
		{
			get { string value; return values.TryGetValue(key, out value) ? value : string.Empty; }
			set { values[key] = value ?? string.Empty; }
		}

		// RFC 3986: all but the unreserved characters as %XX of their UTF-8 bytes.
		public static string urlEncode(string value) { return Uri.EscapeDataString(value ?? string.Empty); }

		public string generateAuthzHeader(string uri, string method) { return header(uri, method, this["token_secret"], null, null); }

		// Blocking; called from worker threads. A failed request throws the network's own error.
		public OAuthResponse acquireRequestToken(string uri, string method)
		{
			this["token"] = string.Empty;
			var reply = send(uri, method, header(uri, method, string.Empty, "oauth_callback", "oob"));
			var fields = reply.responseText.parseQueryString();
			this["token"] = field(fields, "oauth_token");
			requestTokenSecret = field(fields, "oauth_token_secret");
			return reply;
		}

		public OAuthResponse acquireAccessToken(string uri, string method, string verifier)
		{
			var reply = send(uri, method, header(uri, method, requestTokenSecret, "oauth_verifier", verifier));
			var fields = reply.responseText.parseQueryString();
			this["token"] = field(fields, "oauth_token");
			this["token_secret"] = field(fields, "oauth_token_secret");
			return reply;
		}

		static string field(Dictionary<string, string> fields, string name)
		{
			string value;
			if (!fields.TryGetValue(name, out value))
				throw new InvalidOperationException("OAuth reply without " + name);
			return value;
		}

		string header(string uri, string method, string tokenSecret, string extraName, string extraValue)
		{
			var oauth = new SortedDictionary<string, string>(StringComparer.Ordinal)
			{
				{ "oauth_consumer_key", this["consumer_key"] },
				{ "oauth_nonce", Convert.ToHexString(RandomNumberGenerator.GetBytes(16)) },
				{ "oauth_signature_method", "HMAC-SHA1" },
				{ "oauth_timestamp", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString() },
				{ "oauth_version", "1.0" },
			};
			if (this["token"].Length > 0)
				oauth["oauth_token"] = this["token"];
			if (extraName != null)
				oauth[extraName] = extraValue;

			var target = new Uri(uri);
			var parameters = oauth.Concat(target.Query.parseQueryString())
				.Select(p => new KeyValuePair<string, string>(urlEncode(p.Key), urlEncode(p.Value)))
				.OrderBy(p => p.Key, StringComparer.Ordinal).ThenBy(p => p.Value, StringComparer.Ordinal);
			var signatureBase = method.ToUpperInvariant() + "&" + urlEncode(target.GetLeftPart(UriPartial.Path)) + "&"
				+ urlEncode(string.Join("&", parameters.Select(p => p.Key + "=" + p.Value)));
			var key = Encoding.UTF8.GetBytes(urlEncode(this["consumer_secret"]) + "&" + urlEncode(tokenSecret));
			oauth["oauth_signature"] = Convert.ToBase64String(HMACSHA1.HashData(key, Encoding.UTF8.GetBytes(signatureBase)));
			return "OAuth " + string.Join(", ", oauth.Select(p => urlEncode(p.Key) + "=\"" + urlEncode(p.Value) + "\""));
		}

		static OAuthResponse send(string uri, string method, string authorization)
		{
			var request = new HttpRequestMessage(new HttpMethod(method.ToUpperInvariant()), uri);
			request.Headers.TryAddWithoutValidation("Authorization", authorization);
			using (var response = client.Send(request))
			using (var reader = new StreamReader(response.Content.ReadAsStream()))
			{
				var text = reader.ReadToEnd();
				if (!response.IsSuccessStatusCode)
					throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase + ": " + text);
				return new OAuthResponse(text);
			}
		}
	}
}
