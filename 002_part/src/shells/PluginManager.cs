// SHELL: to be written
using UnityEngine;
public class PluginManager : MonoBehaviour { }
