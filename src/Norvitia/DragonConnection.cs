using UnityEngine;
using System;
using System.Collections;

namespace Norvitia
{
	/// <summary>
	/// The score-server client. Each request is a POST of the fields "action" and "data" (the
	/// records in kSerializable's format); the reply text, or the error on an HTTP error, goes to
	/// the callback. A delayed request waits DELAY seconds before it is sent.
	/// </summary>
	public class DragonConnection
	{
		public static string ServerUrl = "http://scores.norvitia.example/dragon/";
		public const float DELAY = 1f;

		private Action<string, bool> onResponse;

		public DragonConnection(Action<string, bool> theOnResponse)
		{
			onResponse = theOnResponse;
		}

		public void RequestRegisterNewUser(string uid, bool delayed)
		{
			DragonCommon.Up_RegisterNewUser record = new DragonCommon.Up_RegisterNewUser();
			record.uid = uid;
			Post("RegisterNewUser", new DragonCommon.Up_RegisterNewUser[] { record }, delayed);
		}

		public void RequestUploadScore(bool delayed)
		{
			DragonCommon.Up_UploadScore record = new DragonCommon.Up_UploadScore();
			record.did = Globals.TheOptions.CurrentPlayerDID;
			record.did2 = Globals.TheOptions.CurrentPlayerDID2;
			record.score = Globals.TheOptions.StarsCount;
			Post("UploadScore", new DragonCommon.Up_UploadScore[] { record }, delayed);
		}

		public void RequestGetIds(DragonCommon.Up_GetIds[] ids, bool delayed)
		{
			Post("GetIds", ids, delayed);
		}

		/// <summary>
		/// With no network at all unavailable(true) is called at once; if the server does not
		/// answer, unavailable(false).
		/// </summary>
		public static void CheckServerConnection(Action available, Action<bool> unavailable)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				unavailable(true);
				return;
			}
			DragonConnection con = new DragonConnection((response, isHttpError) => { if (isHttpError) unavailable(false); else available(); });
			con.Post("Ping", new object[0], false);
		}

		private void Post(string action, Array records, bool delayed)
		{
			WWWForm form = new WWWForm();
			form.AddField("action", action);
			form.AddField("data", kSerializable.Serialize(records));

			GameObject go = new GameObject("DragonConnection");
			UnityEngine.Object.DontDestroyOnLoad(go);
			Runner runner = go.AddComponent<Runner>();
			runner.StartCoroutine(Send(form, delayed, go));
		}

		private IEnumerator Send(WWWForm form, bool delayed, GameObject go)
		{
			if (delayed) yield return new WaitForSeconds(DELAY);

			WWW www = new WWW(ServerUrl, form);
			yield return www;

			bool isHttpError = !string.IsNullOrEmpty(www.error);
			UnityEngine.Object.Destroy(go);
			onResponse(isHttpError ? www.error : www.text, isHttpError);
		}

		/// <summary>Carries a request's coroutine; its object is destroyed when the reply came.</summary>
		private class Runner : MonoBehaviour
		{
		}
	}
}
