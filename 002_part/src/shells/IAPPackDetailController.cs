// SHELL: to be written
using UnityEngine;
public class IAPPackDetailController : MonoBehaviour { }
