// SHELL: to be written
using UnityEngine;
public class IAPRecommendManager : MonoBehaviour { }
