// SHELL: to be written
using UnityEngine;
public class GameObjectPool : MonoBehaviour { }
