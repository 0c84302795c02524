// SHELL: to be written
using UnityEngine;
public class PGSLobbyController : MonoBehaviour { }
