using UnityEngine;

/// <summary>
/// Loads the game's scenes and keeps the main scene's name and its load operations. HideAll hides
/// the home scene's avatars.
/// </summary>
public class SceneManager : MonoBehaviour
{
	public static SceneManager _instance;

	public string mainScene;

	public AsyncOperation[] LoadStatus;

	public GameObject[] _avatars;

	void Awake()
	{
		_instance = this;
	}

	public void LoadScene(string sceneName)
	{
		mainScene = sceneName;
		LoadStatus = new AsyncOperation[] { Application.LoadLevelAsync(sceneName) };
	}

	public void HideAll()
	{
		foreach (GameObject avatar in _avatars)
		{
			avatar.SetActive(false);
		}
	}
}
