// SHELL: to be written
using UnityEngine;
public class ItemPackDetailController : MonoBehaviour { }
