// SHELL: to be written
using UnityEngine;
public class MultiSummaryController : MonoBehaviour { }
