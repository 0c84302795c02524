using UnityEngine;
using System.Collections.Generic;

public class ObjectManager : MonoBehaviour {
	
    /// <summary>
    /// Static, so the pool is shared and outlives any single ObjectManager instance.
    /// </summary>
    public static List<IObjectEW> ObjectPool = new List<IObjectEW>(); 
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
