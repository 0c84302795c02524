// SHELL: to be written
using UnityEngine;
public class PlayerCardListController : MonoBehaviour { }
