// SHELL: to be written
using UnityEngine;
public class ActionController : IObjectEW { }
