// SHELL: to be written
using UnityEngine;
public class StoreUIController : MonoBehaviour { }
