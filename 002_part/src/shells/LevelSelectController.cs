// SHELL: to be written
using UnityEngine;
public class LevelSelectController : MonoBehaviour { }
