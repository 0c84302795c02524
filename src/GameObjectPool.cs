using UnityEngine;

/// <summary>
/// Hands out the combat's spawned objects (enemies, network components) from their prefabs.
/// </summary>
public class GameObjectPool : MonoBehaviour
{
	static GameObjectPool _instance;

	public static GameObjectPool Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	public GameObject AcquireLocal(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		return AcquireLocal(prefab, position, rotation, false);
	}

	/// <summary>
	/// A new copy of the prefab; destroyedByOther marks an object another peer removes, which changes
	/// nothing here.
	/// </summary>
	public GameObject AcquireLocal(GameObject prefab, Vector3 position, Quaternion rotation, bool destroyedByOther)
	{
		return (GameObject)Instantiate(prefab, position, rotation);
	}
}
