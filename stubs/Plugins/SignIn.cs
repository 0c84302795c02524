// Stand-in for the sign-in, leaderboard and multiplayer plug-ins: one local player, named by GAME_PLAYER_ID and GAME_PLAYER_NAME.
using System;
using System.Collections.Generic;

/// <summary>The player on this machine, from the environment (defaults "local_player" and "Player").</summary>
internal static class LocalPlayer
{
	internal static string Id { get { return Environment.GetEnvironmentVariable("GAME_PLAYER_ID") ?? "local_player"; } }
	internal static string Name { get { return Environment.GetEnvironmentVariable("GAME_PLAYER_NAME") ?? "Player"; } }
}

/// <summary>The social plug-in, also reached through the plug-in namespaces below.</summary>
public class ASocial
{
	/// <summary>Sign-in of the local player; leaderboards and achievements record the call.</summary>
	public class PlayGameServices
	{
		public static bool IsSignedIn { get; private set; }

		public static bool IsPlayServicesSupportedOnDevice() { return true; }

		public static void SignIn()
		{
			IsSignedIn = true;
			PluginCalls.Record("PlayGameServices.SignIn " + LocalPlayer.Id);
		}

		/// <summary>The prompt is answered by signing the local player in.</summary>
		public static void DisplaySignInPrompt()
		{
			PluginCalls.Record("PlayGameServices.DisplaySignInPrompt");
			SignIn();
		}

		public static void SignOut()
		{
			IsSignedIn = false;
			PluginCalls.Record("PlayGameServices.SignOut");
		}

		/// <summary>The local player's id; null when signed out.</summary>
		public static string GetPlayerID() { return IsSignedIn ? LocalPlayer.Id : null; }

		/// <summary>The local player's name; null when signed out.</summary>
		public static string GetDisplayName() { return IsSignedIn ? LocalPlayer.Name : null; }

		public static void ShowLeaderboards() { PluginCalls.Record("PlayGameServices.ShowLeaderboards"); }

		public static void ShowAchievements() { PluginCalls.Record("PlayGameServices.ShowAchievements"); }
	}
}

namespace Glu.Plugins
{
	public class ASocial : global::ASocial
	{
	}
}

namespace Zenmetor.Plugins.ASocial
{
	/// <summary>The same sign-in, with the real-time room the game's multiplayer would use: there is none here.</summary>
	public class PlayGameServices : global::ASocial.PlayGameServices
	{
		public class Participant
		{
			public string DisplayName { get; set; }
			public bool IsRoomCreator { get; set; }
			public string ParticipantID { get; set; }
		}

		/// <summary>The local player's id in a room.</summary>
		public static string ParticipantID { get { return GetPlayerID(); } }

		/// <summary>Empty: no room is ever joined.</summary>
		public static IList<Participant> Participants { get { return Array.Empty<Participant>(); } }
	}

	/// <summary>A message for the other players of a room: a method to call on a named object's component.</summary>
	public class Packet
	{
		readonly string _sender;
		readonly string _gameObjectName;
		readonly string _componentName;
		readonly string _methodName;
		readonly string _objectGuid;
		readonly object[] _parameters;

		Packet(string sender, string gameObjectName, string componentName, string methodName, string objectGuid, object[] parameters)
		{
			_sender = sender;
			_gameObjectName = gameObjectName;
			_componentName = componentName;
			_methodName = methodName;
			_objectGuid = objectGuid;
			_parameters = parameters;
		}

		public static Packet BuildPacketToWrite(string sender, string gameObjectName, string componentName, string methodName, params object[] parameters)
		{
			return new Packet(sender, gameObjectName, componentName, methodName, null, parameters);
		}

		/// <summary>A packet for the synced object with the given guid.</summary>
		public static Packet BuildPacketToWriteForNetworkSyncObject(string sender, string gameObjectName, string componentName, string methodName,
			string objectGuid, params object[] parameters)
		{
			return new Packet(sender, gameObjectName, componentName, methodName, objectGuid, parameters);
		}

		public string GetComponentName() { return _componentName; }

		public string GetMethodName() { return _methodName; }

		public object[] GetParameters() { return _parameters; }

		/// <summary>Records the packet: with no room there is nobody to send it to.</summary>
		public void SendPacket(bool reliable)
		{
			PluginCalls.Record("Packet.SendPacket from " + _sender + " to " + _gameObjectName + (_objectGuid == null ? "" : "#" + _objectGuid) + "/"
				+ _componentName + "." + _methodName + (reliable ? " (reliable)" : "") + ": no room");
		}
	}
}

/// <summary>The other platform's game service: the local player's alias.</summary>
public static class GameCenterBinding
{
	public static string playerAlias() { return LocalPlayer.Name; }
}

/// <summary>The other platform's matchmaking: never connected here.</summary>
public static class GameCenterMultiplayerManager
{
	public static bool IsConnneted { get { return false; } }
}
