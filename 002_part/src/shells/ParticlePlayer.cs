// SHELL: to be written
using UnityEngine;
public class ParticlePlayer : MonoBehaviour { }
