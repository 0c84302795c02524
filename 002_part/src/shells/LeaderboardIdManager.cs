// SHELL: to be written
using UnityEngine;
public class LeaderboardIdManager : MonoBehaviour { }
