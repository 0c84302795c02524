// SHELL: to be written
using UnityEngine;
public class PGSNetworkManager : MonoBehaviour { }
