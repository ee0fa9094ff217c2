// Stand-in for Prime31's AbstractManager: not Prime31; its threading helper is the game's own TwitterMacThreadingHelper.
// StandInEvents (stand-in only) is the hidden object on which the stand-ins' replies arrive on a later frame, as a store's or a server's do.
using System;
using System.Collections;
using UnityEngine;

namespace Prime31
{
	public static class AbstractManager
	{
		static TwitterMacThreadingHelper helper;

		public static void createThreadingCallbackHelper()
		{
			if (helper != null)
				return;
			var holder = new GameObject("prime31ThreadingCallbackHelper");
			UnityEngine.Object.DontDestroyOnLoad(holder);
			helper = holder.AddComponent<TwitterMacThreadingHelper>();
		}

		public static TwitterMacThreadingHelper getThreadingCallbackHelper() { return helper; }
	}

	internal class StandInEvents : MonoBehaviour
	{
		static StandInEvents instance;

		internal static Coroutine Run(IEnumerator routine)
		{
			if (instance == null)
			{
				var holder = new GameObject("prime31StandInEvents");
				DontDestroyOnLoad(holder);
				instance = holder.AddComponent<StandInEvents>();
			}
			return instance.StartCoroutine(routine);
		}

		internal static void Later(Action raise) { Run(nextFrame(raise)); }

		static IEnumerator nextFrame(Action raise)
		{
			yield return null;
			raise();
		}
	}
}
