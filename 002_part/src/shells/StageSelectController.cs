// SHELL: to be written
using UnityEngine;
public class StageSelectController : MonoBehaviour { }
