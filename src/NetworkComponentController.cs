/*
 * Links a networked object's sync views to the game object it mirrors and receives that object's
 * hit and round RPCs. Awake caches the child sync controllers; Start deactivates the sync object
 * of whichever network backend is not in use. A Bind method then parents this under the observer,
 * sets the back-reference, assigns view IDs when given, restarts each sync controller, and finally
 * calls the observer's OnNetworkInstance.
 */
using UnityEngine;

[AddComponentMenu ("Network Sync/Component Controller")]
public class NetworkComponentController : MonoBehaviour
{
	// 同步物件資訊
	protected Transform	   			_transform;

	// 同步活動資訊
	public GameObject      _photonSyncCom;
	public GameObject      _networkSyncCom;

    public PhotonView _thisPhotonViewRPC;
    public PhotonView _thisPhotonViewReliable;
    public PhotonView _thisPhotonViewUnreliable;

    public NetworkView _thisNetworkViewRPC;
    public NetworkView _thisNetworkViewReliable;
    public NetworkView _thisNetworkViewUnreliable;

    private NetworkSyncController[] syncControllers;

    private static int instanceCount = 0;

    public string ownerID;
    public string guid;

    private IObjectEW _observer;
    public IObjectEW Observer{ get {return _observer;} }

    public bool lerpEnabled = false;

    /// <summary>
    /// A hit on a copy of another peer's character (a player, or the master client's enemy), sent
    /// to its owner, who takes it from the sender's player; and the owner's hit points sent back
    /// to the copies. The RPC view beside this controller takes them for the observer.
    /// </summary>
    public const string HIT_METHOD = "OnRPCHit";
    /// <summary>
    /// RPCs are matched by name, so these constants must equal the method names below.
    /// </summary>
    public const string HIT_POINTS_METHOD = "OnRPCHitPoints";

    [RPC]
    void OnRPCHit(float damage, PhotonMessageInfo info)
    {
        // The attacker is the player whose RPC view is owned by the sending peer; with no match
        // Find yields null and the damage is taken with a null attacker. The observer must be an
        // ActionController, or the cast throws.
        ActionController attacker = CombatController.Instance.PlayerControllers.Find(p => p.Networkcontroller._thisPhotonViewRPC.owner == info.sender);
        ((ActionController)_observer).TakeDamage(damage, attacker);
    }

    [RPC]
    void OnRPCHitPoints(float hp)
    {
        ((ActionController)_observer).SetHitPoints(hp, null);
    }

    /// <summary>
    /// The master client's PvP round clock ran out: the round ends here too.
    /// </summary>
    public const string ROUND_OVER_METHOD = "OnRPCRoundOver";

    [RPC]
    void OnRPCRoundOver()
    {
        // The round is timed out before the next one starts, in that order.
        CombatController.Instance.roundTimeUp();
        CombatController.Instance.onNextRound();
    }

    /// 重置網路物件的Message
    public void Reset(){
        foreach(NetworkSyncController controller in this.syncControllers)
        {
            // Calling Start again restarts each sync controller for the newly bound views.
            controller.Start();      
        }
    }

    /// <summary>
    /// Reports the RPC view ID of whichever backend is active.
    /// </summary>
    public string strViewID
    {
        get
        {
            if (NetworkManager.Instance.IsPhotonEnabled)
            {	
                return this._thisPhotonViewRPC.viewID.ToString();
            }
            else
            {	
                return this._thisNetworkViewRPC.viewID.ToString();
            }
        }
    }

    void Awake()
    {
        _transform = transform;
        // Collected before Start deactivates either sync object, so it holds the controllers under
        // both that were active then; Reset and lerp changes reach all of them.
        this.syncControllers = GetComponentsInChildren<NetworkSyncController>();
    }

    void Start()
    {
        if (NetworkManager.Instance.IsPhotonEnabled)
        {	// 關閉Unity 同步指令碼元件
            _networkSyncCom.SetActive(false);
        }
        else
        {	// 關閉Photon 同步指令碼元件    
            _photonSyncCom.SetActive(false);
        }
    }

    public void SetSyncUpdateLerpEnabled(bool isEnabled)
    {
        foreach (NetworkSyncController controller in this.syncControllers)
        {
            controller.IsSyncUpdateLerpEnabled = isEnabled;
        }

        // Recorded so the current setting can be read back.
        this.lerpEnabled = isEnabled;
    }

    public void BindNetworkViewByPhoton(IObjectEW observer, PhotonViewID reliable_ID, PhotonViewID UnReliable_ID, PhotonViewID RPC_ID)
    {
        this._observer = observer;

        this._transform.parent = observer.gameObject.transform;

        observer.Networkcontroller = this;

        this._thisPhotonViewReliable.viewID = reliable_ID;
        this._thisPhotonViewUnreliable.viewID = UnReliable_ID;
        this._thisPhotonViewRPC.viewID = RPC_ID;

        // Reset runs after the view IDs are set, and OnNetworkInstance last, so the observer sees
        // a fully bound controller.
        this.Reset();

        this._observer.OnNetworkInstance();
    }

    public void BindNetworkViewByUnity(IObjectEW observer, NetworkViewID reliable_ID, NetworkViewID UnReliable_ID, NetworkViewID RPC_ID)
    {

        this._observer = observer;

        this._transform.parent = observer.gameObject.transform;

        observer.Networkcontroller = this;

        this._thisNetworkViewReliable.viewID = reliable_ID;
        this._thisNetworkViewUnreliable.viewID = UnReliable_ID;
        this._thisNetworkViewRPC.viewID = RPC_ID;

        this.Reset();

        this._observer.OnNetworkInstance();
    }

    /// <summary>
    /// Binds without touching view IDs, keeping whichever IDs the views already hold.
    /// </summary>
    public void BindNetworkObject(IObjectEW observer)
    {
        this._observer = observer;

        this._transform.parent = observer.gameObject.transform;

        observer.Networkcontroller = this;

        this.Reset();

        this._observer.OnNetworkInstance();
    }
}
