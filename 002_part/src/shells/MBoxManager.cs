// SHELL: to be written
using UnityEngine;
public class MBoxManager : MonoBehaviour { }
