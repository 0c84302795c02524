// SHELL: to be written
using UnityEngine;
public class DotManager : MonoBehaviour { }
