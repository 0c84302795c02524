// SHELL: to be written
using UnityEngine;
public class LootObject : MonoBehaviour { }
