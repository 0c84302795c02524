// SHELL: to be written
using UnityEngine;
public class GCUI : MonoBehaviour { }
