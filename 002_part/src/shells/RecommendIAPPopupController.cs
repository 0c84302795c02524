// SHELL: to be written
using UnityEngine;
public class RecommendIAPPopupController : MonoBehaviour { }
