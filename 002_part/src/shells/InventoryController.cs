// SHELL: to be written
using UnityEngine;
public class InventoryController : MonoBehaviour { }
