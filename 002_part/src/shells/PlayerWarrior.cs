// SHELL: to be written
using UnityEngine;
public class PlayerWarrior : ActionController { }
