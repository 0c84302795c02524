// SHELL: to be written
using UnityEngine;
public class OptionsController : MonoBehaviour { }
