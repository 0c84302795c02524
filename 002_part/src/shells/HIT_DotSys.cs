// SHELL: to be written
using UnityEngine;
public class HIT_DotSys { }
