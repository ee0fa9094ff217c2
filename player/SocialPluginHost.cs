// The host's side of the Mac social plug-in stand-in (stubs/native): hands its events to the internal static methods
// of FacebookMac, TwitterMac and SharingMac, as the real plug-in's messages reach them in Unity.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;

public static class SocialPluginHost
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	delegate void EventCallback(string method, string arg);

	[DllImport("SocialNetworkingPlugin")]
	static extern void SocialStandIn_RegisterCallback(EventCallback cb);

	[DllImport("SocialNetworkingPlugin")]
	static extern void SocialStandIn_Pump();

	static readonly Type[] receivers = { typeof(FacebookMac), typeof(TwitterMac), typeof(SharingMac) };
	static EventCallback callback;

	public static void Install()
	{
		if (callback != null)
			return;
		callback = Deliver;
		SocialStandIn_RegisterCallback(callback);
	}

	public static void Pump()
	{
		SocialStandIn_Pump();
	}

	// "Class.method": an exception must not cross back into the native library, so it is logged as Unity would.
	static void Deliver(string method, string arg)
	{
		try
		{
			int dot = method.IndexOf('.');
			Type type = Array.Find(receivers, t => t.Name == method.Substring(0, Math.Max(dot, 0)));
			MethodInfo m = type == null ? null : type.GetMethod(method.Substring(dot + 1), BindingFlags.NonPublic | BindingFlags.Static);
			if (m == null)
				Debug.LogError("SocialNetworkingPlugin: no receiver for " + method);
			else
				m.Invoke(null, new object[] { arg });
		}
		catch (TargetInvocationException e)
		{
			Debug.LogException(e.InnerException);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}
}
