using UnityEngine;

/// <summary>
/// Build settings and the version check. This is a live build without asset bundles. No version
/// server is reached: the check finishes at once and finds the running version current.
/// </summary>
public class AppManager : MonoBehaviour
{
	public static bool _isStageBuild = false;

	static AppManager _instance;

	bool _downloadVersionInfoFinish;

	public static AppManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	public bool BundlesEnabled
	{
		get { return false; }
	}

	public bool DownloadVersionInfoFinish
	{
		get { return _downloadVersionInfoFinish; }
	}

	public bool RestartNeeded
	{
		get { return false; }
	}

	public void ForceDownloadVersionInfo()
	{
		_downloadVersionInfoFinish = true;
	}

	public bool IsVersionDownloadSuccess()
	{
		return _downloadVersionInfoFinish;
	}

	/// <summary>
	/// Drops every object, the kept managers too, and loads the boot scene again.
	/// </summary>
	public void Restart()
	{
		foreach (GameObject go in FindObjectsOfType<GameObject>())
		{
			if (go.transform.parent == null)
			{
				Destroy(go);
			}
		}
		Application.LoadLevel(0);
	}
}
