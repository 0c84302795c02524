// Stand-in for the device bridges: build settings, first launch, exit prompt, device ids, machine name, cloud support.
using System;
using System.Linq;
using UnityEngine;

/// <summary>The platform bridge; the plug-in namespace's class below adds its UI.</summary>
public class AJavaTools
{
	public static class Properties
	{
		/// <summary>GAME_BUILD_TYPE, else "release".</summary>
		public static string GetBuildType() { return Environment.GetEnvironmentVariable("GAME_BUILD_TYPE") ?? "release"; }

		/// <summary>The build sets no properties here, so the default given.</summary>
		public static string GetProperty(string name, string defaultValue) { return defaultValue; }
	}

	public static class Util
	{
		const string LaunchedKey = "AJavaTools.Launched";

		/// <summary>True until a flag is kept in PlayerPrefs, which this call does.</summary>
		public static bool IsFirstLaunch()
		{
			if (PlayerPrefs.HasKey(LaunchedKey))
				return false;
			PlayerPrefs.SetInt(LaunchedKey, 1);
			return true;
		}
	}
}

namespace Glu.Plugins
{
	public class AJavaTools : global::AJavaTools
	{
		public static class UI
		{
			/// <summary>
			/// The native exit prompt. Nobody answers it here, so it is dismissed at once: the named method is
			/// called back on the named object, as the prompt's "stay" does.
			/// </summary>
			public static void ShowExitPrompt(string objectName, string methodName)
			{
				PluginCalls.Record("AJavaTools.UI.ShowExitPrompt " + objectName + "." + methodName);
				GameObject target = GameObject.Find(objectName);
				if (target)
					target.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}

/// <summary>Device ids, each made once and kept in PlayerPrefs.</summary>
public static class GetUserInfo
{
	public static string GetOpenUDID() { return Kept("GetUserInfo.OpenUDID", () => Guid.NewGuid().ToString("N")); }

	/// <summary>Six bytes of a new Guid, written as a MAC address.</summary>
	public static string GetMacaddress()
	{
		return Kept("GetUserInfo.MacAddress", () => string.Join(":", Guid.NewGuid().ToByteArray().Take(6).Select(b => b.ToString("X2"))));
	}

	static string Kept(string key, Func<string> make)
	{
		if (!PlayerPrefs.HasKey(key))
			PlayerPrefs.SetString(key, make());
		return PlayerPrefs.GetString(key);
	}
}

public static class DeviceNameChecker
{
	public static string GetMachineName() { return Environment.MachineName; }
}

/// <summary>Cloud saves: not supported here.</summary>
public static class PluginICloud
{
	public static bool IsSystemSupport { get { return false; } }
}

// The game imports these namespaces and takes nothing from them; a namespace exists only through a type in it.
namespace ACEFrameworkWeb.Utils
{
	internal static class Namespace { }
}

namespace Zenmetor.Events
{
	internal static class Namespace { }
}

namespace Zenmetor.Data
{
	internal static class Namespace { }
}
