// SHELL: to be written
using UnityEngine;
public class CameraController : MonoBehaviour { }
