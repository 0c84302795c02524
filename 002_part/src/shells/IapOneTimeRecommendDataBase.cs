// SHELL: to be written
using UnityEngine;
public class IapOneTimeRecommendDataBase : ScriptableObject { }
