// SHELL: to be written
using UnityEngine;
public class FlurryManager : MonoBehaviour { }
