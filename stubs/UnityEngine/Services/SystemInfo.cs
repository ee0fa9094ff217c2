// Stand-in for the Unity engine's SystemInfo: not Unity; answers from the machine the program runs on.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string operatingSystem
		{
			get { return OperatingSystem.IsMacOS() ? "Mac OS X " + Environment.OSVersion.Version : RuntimeInformation.OSDescription; }
		}

		public static string deviceModel
		{
			get
			{
				const string dmi = "/sys/class/dmi/id/product_name";
				return File.Exists(dmi) ? File.ReadAllText(dmi).Trim() : RuntimeInformation.OSArchitecture + " " + Environment.MachineName;
			}
		}

		public static DeviceType deviceType
		{
			get { return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android ? DeviceType.Handheld : DeviceType.Desktop; }
		}

		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }

		// The texture size limit of the stand-in's 'device'.
		public static int maxTextureSize { get { return 4096; } }

		// A stable id for this installation, kept in the data folder.
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(EngineHost.DataFolder, "deviceid");
				if (!File.Exists(file))
					File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(file).Trim();
			}
		}
	}
}
