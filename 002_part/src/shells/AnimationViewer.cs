// SHELL: to be written
using UnityEngine;
public class AnimationViewer : MonoBehaviour { }
