using UnityEngine;

/// <summary>
/// Keeps a synced object in the same place on every peer. It sits beside a Photon view under a
/// NetworkComponentController: the owner's copy sends its position and rotation through that view
/// now and then, and the other peers' copies move there (eased when lerp is on, else at once) and
/// turn to it.
/// </summary>
public class NetworkSyncController : MonoBehaviour
{
	/// <summary>
	/// The RPC that carries the owner's position and rotation.
	/// </summary>
	public const string SYNC_METHOD = "OnRPCSyncUpdate";

	public float _sendInterval = 0.1f;

	public float _lerpSpeed = 10f;

	bool _isSyncUpdateLerpEnabled;

	NetworkComponentController _controller;

	PhotonView _view;

	bool _hasTarget;

	Vector3 _targetPosition;

	Quaternion _targetRotation;

	float _nextSendTime;

	public bool IsSyncUpdateLerpEnabled
	{
		get { return _isSyncUpdateLerpEnabled; }
		set { _isSyncUpdateLerpEnabled = value; }
	}

	/// <summary>
	/// Runs before the first Update, and again from NetworkComponentController.Reset each time
	/// the controller is bound, so the sync starts over with the new object and view.
	/// </summary>
	public void Start()
	{
		_controller = null;
		for (Transform t = transform; t != null && _controller == null; t = t.parent)
		{
			NetworkComponentController[] found = t.GetComponents<NetworkComponentController>();
			_controller = found.Length > 0 ? found[0] : null;
		}
		PhotonView[] views = GetComponents<PhotonView>();
		_view = views.Length > 0 ? views[0] : null;
		_hasTarget = false;
		_nextSendTime = 0f;
	}

	void Update()
	{
		if (_controller == null || _controller.Observer == null || _view == null || _view.viewID == null
			|| PhotonNetwork.room == null || !NetworkManager.Instance.IsPhotonEnabled)
		{
			return;
		}
		Transform target = _controller.Observer.transform;
		if (_controller.Observer.IsMine)
		{
			if (Time.time >= _nextSendTime)
			{
				_nextSendTime = Time.time + _sendInterval;
				_view.RPC(SYNC_METHOD, PhotonTargets.Others, target.position, target.rotation);
			}
		}
		else if (_hasTarget)
		{
			if (_isSyncUpdateLerpEnabled)
			{
				target.position = Vector3.Lerp(target.position, _targetPosition, Time.deltaTime * _lerpSpeed);
			}
			else
			{
				target.position = _targetPosition;
			}
			target.rotation = _targetRotation;
		}
	}

	[RPC]
	void OnRPCSyncUpdate(Vector3 position, Quaternion rotation)
	{
		_targetPosition = position;
		_targetRotation = rotation;
		_hasTarget = true;
	}
}
