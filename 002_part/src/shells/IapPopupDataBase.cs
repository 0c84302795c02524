// SHELL: to be written
using UnityEngine;
public class IapPopupDataBase : ScriptableObject { }
