// SHELL: to be written
using UnityEngine;
public class TowerViewAnimation : MonoBehaviour { }
