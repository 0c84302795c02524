using UnityEngine;

/// <summary>
/// The combat's cameras: the world camera, the UI camera and the split-screen device camera.
/// </summary>
public class CameraController : MonoBehaviour
{
	static CameraController _instance;

	public Camera MainCamera;

	public Camera uiCam;

	public Camera apCam;

	public static CameraController Inst()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}
}
