// SHELL: to be written
using UnityEngine;
public class PlayerSimple : MonoBehaviour { }
