// SHELL: to be written
using UnityEngine;
public class DailyBonusManager : MonoBehaviour { }
