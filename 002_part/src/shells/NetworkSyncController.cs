// SHELL: to be written
using UnityEngine;
public class NetworkSyncController : MonoBehaviour { }
