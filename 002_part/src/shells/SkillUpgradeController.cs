// SHELL: to be written
using UnityEngine;
public class SkillUpgradeController : MonoBehaviour { }
