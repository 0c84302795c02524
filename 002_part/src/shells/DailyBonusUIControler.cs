// SHELL: to be written
using UnityEngine;
public class DailyBonusUIControler : MonoBehaviour { }
