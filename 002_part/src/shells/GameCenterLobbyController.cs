// SHELL: to be written
using UnityEngine;
public class GameCenterLobbyController : MonoBehaviour { }
