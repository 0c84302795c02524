// SHELL: to be written
using UnityEngine;
public class EquipmentUpgradeController : MonoBehaviour { }
