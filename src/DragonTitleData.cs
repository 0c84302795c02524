using System;
using UnityEngine;

/// <summary>
/// A title the player earns by reaching its level. Its badge is a prefab named after it, blank
/// here as missing art is.
/// </summary>
[Serializable]
public class DragonTitleData
{
	public string _id;

	public string _nameId;

	public string _levelId;

	public GameObject PicPrefab
	{
		get { return Resources.Load(_id + "_pic") as GameObject; }
	}
}
