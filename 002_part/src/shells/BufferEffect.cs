// SHELL: to be written
using UnityEngine;
public class BufferEffect : MonoBehaviour { }
