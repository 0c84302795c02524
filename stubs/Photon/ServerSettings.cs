// Stand-in for Photon PUN 1.x's ServerSettings, ConnectionState and PeerState: where the room server is, and the
// connection's state as the game reads it.

/// <summary>The room server's address (stubs/Server listens on 127.0.0.1:5055 by default).</summary>
public class ServerSettings
{
	public string ServerAddress = "127.0.0.1";
	public int ServerPort = 5055;
	public string AppID = "local";
}

public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting }

public enum PeerState { Disconnected, Connecting, ConnectedToMaster, Joining, Joined, Disconnecting }
