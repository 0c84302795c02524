// SHELL: to be written
using UnityEngine;
public class LobbyController : MonoBehaviour { }
