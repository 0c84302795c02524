// SHELL: to be written
using UnityEngine;
[System.Serializable] public class IapPopupData { }
