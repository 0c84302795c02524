// SHELL: to be written
using UnityEngine;
public class GangnamPopupController : MonoBehaviour { }
