// Stand-in for Prime31's Facebook Graph client: not Prime31 nor Facebook's SDK; real HTTP requests (the engine's WWW) with the access token to a Graph address that is a setting.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Prime31
{
	public class Facebook
	{
		// Stand-in only: the host may point it at the servers stand-in (or leave it and set HTTP_PROXY).
		public static string GraphUrl = "https://graph.facebook.com/";

		static Facebook _instance;
		public static Facebook instance { get { return _instance ?? (_instance = new Facebook()); } }

		public string accessToken;

		public void getFriends(Action<string, object> completionHandler) { graphRequest("me/friends", HTTPVerb.GET, null, completionHandler); }

		// The reply is decoded with Json and handed on, on the main thread, a frame or more later; a failed request hands on its error.
		public void graphRequest(string path, HTTPVerb verb, Dictionary<string, object> parameters, Action<string, object> completionHandler)
		{
			var fields = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
			if (!string.IsNullOrEmpty(accessToken))
				fields["access_token"] = accessToken;
			var url = GraphUrl.TrimEnd('/') + "/" + path.TrimStart('/');
			WWW request;
			if (verb == HTTPVerb.GET)
			{
				var query = new StringBuilder(url);
				var separator = url.Contains("?") ? '&' : '?';
				foreach (var field in fields)
				{
					query.Append(separator).Append(OAuthManager.urlEncode(field.Key)).Append('=').Append(OAuthManager.urlEncode(text(field.Value)));
					separator = '&';
				}
				request = new WWW(query.ToString());
			}
			else
			{
				var form = new WWWForm();
				foreach (var field in fields)
					form.AddField(field.Key, text(field.Value));
				request = new WWW(url, form);
			}
			StandInEvents.Run(complete(request, completionHandler));
		}

		static string text(object value) { return Convert.ToString(value, CultureInfo.InvariantCulture); }

		static IEnumerator complete(WWW request, Action<string, object> completionHandler)
		{
			yield return request;
			if (completionHandler == null)
				yield break;
			if (!string.IsNullOrEmpty(request.error))
				completionHandler(request.error, null);
			else
				completionHandler(null, Json.decode(request.text));
		}
	}
}
