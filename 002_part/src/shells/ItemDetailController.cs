// SHELL: to be written
using UnityEngine;
public class ItemDetailController : MonoBehaviour { }
