// Stand-in for Photon PUN 1.x's PhotonView, PhotonViewID, PhotonTargets and PhotonMessageInfo: a view id on a
// GameObject, and RPCs to the [RPC] methods of that GameObject on every peer in the room.
using System.Linq;
using UnityEngine;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered }

/// <summary>Handed to an [RPC] method whose last parameter asks for it.</summary>
public class PhotonMessageInfo
{
	public PhotonPlayer sender { get; private set; }

	internal PhotonMessageInfo(PhotonPlayer sender) { this.sender = sender; }
}

/// <summary>A view's number, the same on every peer, and the player who owns it (none: the room's, run by the master client).</summary>
public class PhotonViewID
{
	internal int ID { get; private set; }

	internal PhotonPlayer owner { get; private set; }

	public PhotonViewID(int id, PhotonPlayer owner)
	{
		ID = id;
		this.owner = owner;
	}

	public override string ToString() { return "View " + ID; }
}

public class PhotonView : MonoBehaviour
{
	public PhotonViewID viewID { get; set; }

	public PhotonPlayer owner { get { return viewID?.owner; } }

	public bool isMine { get { return owner == null ? PhotonNetwork.isMasterClient : owner.isLocal; } }

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.Rpc(this, methodName, target, null, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		PhotonNetwork.Rpc(this, methodName, PhotonTargets.Others, targetPlayer, parameters);
	}

	internal static PhotonView Find(int id)
	{
		return FindObjectsOfType<PhotonView>().FirstOrDefault(v => v.viewID != null && v.viewID.ID == id);
	}

	internal void Receive(string methodName, object[] parameters, PhotonPlayer sender)
	{
		if (!NetworkView.CallRpc(gameObject, methodName, parameters, new PhotonMessageInfo(sender)))
			Debug.LogError("PhotonView " + viewID + " on " + name + " has no [RPC] method " + methodName + " for " + parameters.Length + " arguments");
	}
}
