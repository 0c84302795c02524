// SHELL: to be written
using UnityEngine;
public class MBoxFlyCardController : MonoBehaviour { }
