// Stand-in for Photon PUN 1.x's PhotonPlayer: a player in the room, with its actor ID, name and custom properties.
using System.Collections;

public class PhotonPlayer
{
	/// <summary>The actor number in the room (1 for the room's creator, then in order of joining); -1 outside a room.</summary>
	public int ID { get; internal set; }

	public bool isLocal { get; private set; }

	public string name { get; internal set; }

	public Hashtable customProperties { get; private set; }

	internal PhotonPlayer(int id, bool isLocal, string name)
	{
		ID = id;
		this.isLocal = isLocal;
		this.name = name;
		customProperties = new Hashtable();
	}

	/// <summary>Merges the properties into this player's; in a room the others get them too.</summary>
	public void SetCustomProperties(Hashtable properties)
	{
		foreach (DictionaryEntry e in properties)
			customProperties[e.Key] = e.Value;
		PhotonNetwork.SendPlayerProperties(this, properties);
	}

	public override string ToString() { return "#" + ID + " '" + name + "'"; }
}
