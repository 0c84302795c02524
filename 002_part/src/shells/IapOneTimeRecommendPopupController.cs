// SHELL: to be written
using UnityEngine;
public class IapOneTimeRecommendPopupController : MonoBehaviour { }
