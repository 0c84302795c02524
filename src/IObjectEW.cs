/*
 * Base component for networked game objects. It caches its own transform and game object, swaps
 * body materials, and answers ownership questions and sends remote calls through whichever
 * transport is active. All of this goes through the NetworkComponentController assigned to
 * Networkcontroller. IsMine checks PGS before Photon, while the first SendRPC overload checks
 * Photon before PGS; Unity's built-in networking is the fallback in both. The string-addressed
 * SendRPC overload builds a PGS packet and sends it, and for some modes also runs the target
 * method locally through InvokeMethod, which finds a component on this object by name and calls
 * the method by reflection.
 */
using System;
using System.Reflection;
using UnityEngine;

using Zenmetor.Plugins.ASocial;

public class IObjectEW : MonoBehaviour
{
    protected AnimationViewer _aniViewer;
    public AnimationViewer AniViewer {
        get { return _aniViewer; }
        set { _aniViewer = value; }
    }

    private EW_OBJECT_TYPE _objectType;   
    public EW_OBJECT_TYPE ObjectType {
        set { _objectType = value; }
        get { return _objectType; }
    }

    protected NetworkComponentController _networkcontroller;

    public NetworkComponentController Networkcontroller {
        set { _networkcontroller = value; }
        get { return _networkcontroller; }
    }

    /// <summary>
    /// The checks run in order. A missing GameManager or single-player mode counts as owned, and so
    /// does a missing controller. With PGS the controller's ownerID is compared with the local
    /// participant's ID. Otherwise the Photon view decides, or failing that the Unity network view.
    /// </summary>
    public bool IsMine {
        get {
            if (GameManager.Instance == null || GameManager.Instance.SelectedGameMode == GameManager.GameMode.SinglePlay) {
                return true;
            }
            if (this._networkcontroller == null) {
                return true;
            }
            if (PGSNetworkManager.UsingPGS) {
                if (_networkcontroller.ownerID == PGSNetworkManager.Instance.LocalParticipant.ParticipantID) {
                    return true;
                }
                else {
                    return false;
                }
            }
            if (NetworkManager.Instance.IsPhotonEnabled) {
                return this._networkcontroller._thisPhotonViewRPC.isMine;
            }
            return this._networkcontroller._thisNetworkViewRPC.isMine;
        }
    }
    
    /// <summary>
    /// With PGS in use this is true even when no controller is assigned; otherwise it needs a
    /// controller holding at least one of the two views.
    /// </summary>
    public bool IsNetworkSyncEnabled {
        get {
            if (PGSNetworkManager.UsingPGS) {
                return true;
            }
            return this._networkcontroller != null && 
                    (this._networkcontroller._thisPhotonViewRPC != null || this._networkcontroller._thisNetworkViewRPC != null);
        }   
    }
    
    public float Mass; 
    public Material _bodyMaterial;
    public Renderer _bodyRender;

    public Material[] _bodyMaterials;
    public Renderer[] _bodyRenders;

    [HideInInspector]
    public Transform thisTransform;
    [HideInInspector]
    public GameObject thisObject;

    protected bool AniIsOver = false;

    /// <summary>
    /// Overrides should call this base method, or thisTransform and thisObject are never assigned
    /// for subclasses that read them.
    /// </summary>
    protected virtual void Awake()
    {
        thisTransform = transform;
        thisObject = gameObject;
    }    

    // used for swapping colored bodies.
    protected void UpdateRender(Renderer[] renderers)
    {
        // A null argument keeps the renderers already stored in _bodyRenders. Each entry of
        // _bodyRenders gets the material at the same index, so _bodyMaterials needs at least as
        // many entries as _bodyRenders.
        if (renderers != null) {
            _bodyRenders = renderers;
        }

        if (_bodyRender != null && _bodyMaterial != null) {
            _bodyRender.material = _bodyMaterial;
        }

        if (_bodyRenders != null && _bodyMaterials != null && 
            _bodyMaterials.Length > 0 && _bodyRenders.Length > 0) {
            for (int i = 0; i < _bodyRenders.Length; i++) {
                _bodyRenders[i].material = _bodyMaterials[i];
            }
        }
    }

    protected virtual void Start()
    {
    }

    public virtual void Spawn(AttributeList abl, string id)
    { } // Called by Level Controller for Local mode
        
    public virtual void OnNetworkInstance()
    { } // Called by Network Instantisor

    //methodName must be public and tagged with [RPC]
    public void SendRPC(string methodName, RPCMode mode, params object[] args)
    {
        // Photon takes precedence here. RPCMode values are mapped to PhotonTargets: Server becomes
        // the master client, and any other unlisted value falls back to All.
        if (NetworkManager.Instance.IsPhotonEnabled) {
            PhotonTargets targets;
            switch (mode) {
                case RPCMode.All:
                    targets = PhotonTargets.All;
                    break;
                case RPCMode.AllBuffered:
                    targets = PhotonTargets.AllBuffered;
                    break;
                case RPCMode.Others:
                    targets = PhotonTargets.Others;
                    break;
                case RPCMode.OthersBuffered:
                    targets = PhotonTargets.OthersBuffered;
                    break;
                case RPCMode.Server:
                    targets = PhotonTargets.MasterClient;
                    break;
                default:
                    targets = PhotonTargets.All;
                    break;
                
            }
            this._networkcontroller._thisPhotonViewRPC.RPC(methodName, targets, args);
        }
        else if (PGSNetworkManager.UsingPGS) {
            // With PGS in use this overload sends nothing and only writes an error log; the
            // five-argument overload carries the PGS path.
            Logger.logError(LOG_TYPE.Normal,
                "TODO TODO TODO... IObjectEW.SendMessage() methodName " + methodName + " for gameobject = " + gameObject.name
                );
        }
        else {
            // Fallback to the Unity network view, which takes the RPCMode unchanged.
            this._networkcontroller._thisNetworkViewRPC.RPC(methodName, mode, args);
        }
    }
    
    /// <summary>
    /// Acts only when PGS is in use; otherwise the call does nothing.
    /// </summary>
    public void SendRPC(string gameObjectName, string componentName, string methodName, RPCMode mode, params object[] args)
    {
        
        if (PGSNetworkManager.UsingPGS) {
            
            Packet packet;
            // Methods listed in NetworkSync_Methods get a packet that also carries this object's
            // controller guid, so Networkcontroller must be set before sending them.
            if (PGSNetworkManager.NetworkSync_Methods.Contains(methodName)) {
                packet = Packet.BuildPacketToWriteForNetworkSyncObject(PlayGameServices.ParticipantID,
                    gameObjectName, componentName, methodName, this.Networkcontroller.guid, args);
            }
            else {
                packet = Packet.BuildPacketToWrite(PlayGameServices.ParticipantID,
                    gameObjectName, componentName, methodName, args);
            }
            
            // Only the four named bind, rebind, player-info and revive calls are sent reliably;
            // every other method goes unreliable.
            bool isReliable = false;
            if (methodName == "OnRPCBind" || methodName == "OnRPCRebindEquip" || 
                methodName == "OnRPCGetPlayerInfo" || methodName == "OnRPCRevive"
                ) {
                
                isReliable = true;
            }

            Type type = this.GetType();
            MethodInfo info = type.GetMethod(methodName);
            // All and AllBuffered send the packet and also run the method on this peer, while
            // Others and OthersBuffered only send. Server runs the method locally when this peer
            // is the server and otherwise sends the packet. Any other mode does nothing.
            switch (mode) {
                case RPCMode.All:
                case RPCMode.AllBuffered:
                    packet.SendPacket(isReliable);
                    if (!InvokeMethod(packet)) {
                        Logger.logError(LOG_TYPE.Normal, "IObjectEW.SendMessage() Unable to invoke method " + methodName + " for gameobject = " + gameObjectName 
                               + " ComponentName = " + componentName);
                    }
                    break;
                case RPCMode.Others:
                    packet.SendPacket(isReliable);
                    break;
                case RPCMode.OthersBuffered:
                    packet.SendPacket(isReliable);
                    break;
                case RPCMode.Server:
                    if (PGSNetworkManager.Instance.IsServer) {
                        if (!InvokeMethod(packet)) {
                            Logger.logError(LOG_TYPE.Normal, "IObjectEW.SendMessage() Unable to invoke method " + methodName + " for gameobject = " + gameObjectName 
                                + " ComponentName = " + componentName);
                        }
                    }
                    else {
                        packet.SendPacket(isReliable);
                    }
                    break;
                default:
                    break;
            }
        }
    }
    
    private bool InvokeMethod(Packet packet)
    {
        // The component name must be the type's full name, namespace included, because the lookup
        // is used only when its FullName equals that string exactly.
        MonoBehaviour target = (MonoBehaviour) this.gameObject.GetComponent(packet.GetComponentName());
        Type type = target != null ? target.GetType() : null;
        if (type != null && type.FullName == packet.GetComponentName()) {
            try {
                // Both public and non-public instance methods are reachable. Any exception from
                // the lookup or the call is logged and reported as false rather than rethrown.
                type.InvokeMember(
                    packet.GetMethodName(),
                    BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    Type.DefaultBinder,
                    target,
                    packet.GetParameters());
                return true;
            } catch (Exception e) {
                Logger.log(LOG_TYPE.Normal, e.ToString());
            }
        }
        return false;
    }
    
    public void SendRPCToPlayer(string methodName, PhotonPlayer player, params object[] args)
    {
        // Goes straight to the Photon view without checking which transport is active; the
        // overload below is the Unity network view counterpart.
        this._networkcontroller._thisPhotonViewRPC.RPC(methodName, player, args);
    }
    
    public void SendRPCToPlayer(string methodName, NetworkPlayer player, params object[] args)
    {
        this._networkcontroller._thisNetworkViewRPC.RPC(methodName, player, args);
    }
}
