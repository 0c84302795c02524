// SHELL: to be written
using UnityEngine;
public class EquipBase : IObjectEW { public virtual void Init() { } public virtual void AddToTarget(ref float[] target, ref float baseDefence) { } }
