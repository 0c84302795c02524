// Stand-in for Unity's legacy networking (Network, NetworkView and their types): no peers here, since the game's
// co-op goes through Photon. Starting a server or connecting fails, and an RPC runs only its local part.
using System;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	public enum RPCMode { Server, Others, OthersBuffered, All, AllBuffered }

	public enum NetworkConnectionError { NoError, ConnectionFailed, CreateSocketOrThreadFailure, NATPunchthroughFailed }

	public enum NetworkDisconnection { LostConnection, Disconnected }

	public enum ConnectionTesterStatus
	{
		Error, Undetermined, PublicIPIsConnectable, PublicIPPortBlocked, PublicIPNoServerStarted,
		LimitedNATPunchthroughPortRestricted, LimitedNATPunchthroughSymmetric, NATpunchthroughFullCone, NATpunchthroughAddressRestrictedCone
	}

	/// <summary>The local player, the only one there is.</summary>
	public struct NetworkPlayer
	{
		public string guid { get { return Network.Guid; } }
		public string ipAddress { get { return "127.0.0.1"; } }
		public int port { get { return 0; } }
		public string externalIP { get { return "127.0.0.1"; } }
		public int externalPort { get { return 0; } }
	}

	public struct NetworkViewID
	{
		readonly int _id;

		internal NetworkViewID(int id) { _id = id; }

		public override string ToString() { return "ViewID " + _id; }
	}

	public struct NetworkMessageInfo
	{
		public NetworkPlayer sender { get { return Network.player; } }
	}

	public static class Network
	{
		internal static readonly string Guid = System.Guid.NewGuid().ToString("N");
		static int _lastViewID;

		public static NetworkPlayer player { get { return new NetworkPlayer(); } }

		public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }

		public static int maxConnections { get; set; }

		public static bool isMessageQueueRunning { get; set; } = true;

		public static bool HavePublicAddress() { return false; }

		/// <summary>There is no connection tester to ask.</summary>
		public static ConnectionTesterStatus TestConnection() { return ConnectionTesterStatus.Error; }

		public static ConnectionTesterStatus TestConnectionNAT() { return ConnectionTesterStatus.Error; }

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) { return NetworkConnectionError.CreateSocketOrThreadFailure; }

		public static NetworkConnectionError Connect(string guid) { return NetworkConnectionError.ConnectionFailed; }

		public static NetworkViewID AllocateViewID() { return new NetworkViewID(++_lastViewID); }

		public static int GetLastPing(NetworkPlayer player) { return -1; }

		public static int GetAveragePing(NetworkPlayer player) { return -1; }

		public static void SetSendingEnabled(int group, bool enabled) { }
	}

	public class NetworkView : Behaviour
	{
		public NetworkViewID viewID { get; set; }

		/// <summary>Every view is the local player's: there is no one else.</summary>
		public bool isMine { get { return true; } }

		/// <summary>Runs the [RPC] method here for All and AllBuffered; no one else is there to get it.</summary>
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			if ((mode == RPCMode.All || mode == RPCMode.AllBuffered) && !CallRpc(gameObject, name, args, new NetworkMessageInfo()))
				Debug.LogError("NetworkView " + viewID + " on " + gameObject.name + " has no [RPC] method " + name);
		}

		/// <summary>An RPC to one player: there is no other player to get it.</summary>
		public void RPC(string name, NetworkPlayer target, params object[] args) { }

		/// <summary>
		/// Calls the [RPC] method of that name on the object's behaviours that takes the arguments (converted to its
		/// parameter types), with the message info when its last parameter asks for it. False when there is none.
		/// </summary>
		internal static bool CallRpc(GameObject go, string method, object[] args, object info)
		{
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
				for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						ParameterInfo[] ps = m.GetParameters();
						bool withInfo = ps.Length == args.Length + 1 && ps[args.Length].ParameterType == info.GetType();
						if (m.Name != method || !m.IsDefined(typeof(RPC), false) || ps.Length != args.Length && !withInfo)
							continue;
						object[] call = new object[ps.Length];
						for (int i = 0; i < args.Length; i++)
						{
							Type want = ps[i].ParameterType;
							call[i] = args[i] is IConvertible && !want.IsInstanceOfType(args[i]) ? Convert.ChangeType(args[i], want, CultureInfo.InvariantCulture) : args[i];
						}
						if (withInfo)
							call[args.Length] = info;
						try
						{
							m.Invoke(mb, call);
						}
						catch (TargetInvocationException e)
						{
							Debug.LogException(e.InnerException);
						}
						return true;
					}
			return false;
		}
	}
}
