// SHELL: to be written
using UnityEngine;
public class ItemMissionCardController : MonoBehaviour { }
