// SHELL: to be written
using UnityEngine;
public class ParticleManager : MonoBehaviour { }
