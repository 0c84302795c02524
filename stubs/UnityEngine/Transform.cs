// Stand-in for Unity's Transform: the hierarchy, with position, rotation and scale kept as plain values.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent
		{
			get { return _parent; }
			set
			{
				if (_parent != null)
					_parent._children.Remove(this);
				_parent = value;
				if (value != null)
					value._children.Add(this);
			}
		}

		public void SetParent(Transform p) { parent = p; }

		public Transform root { get { return _parent == null ? this : _parent.root; } }

		public int childCount { get { return _children.Count; } }

		public Transform GetChild(int index) { return _children[index]; }

		public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }

		public Vector3 position
		{
			// Adds the parents' positions only, ignoring parent rotation and scale, unlike Unity;
			// rotation below is likewise just the local rotation.
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent == null ? value : value - _parent.position; }
		}

		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }

		public Vector3 eulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		/// <summary>
		/// The local scale, unlike Unity, which multiplies in the parents' scales.
		/// </summary>
		public Vector3 lossyScale { get { return localScale; } }

		public Vector3 forward { get { return localRotation * Vector3.forward; } }

		public Vector3 right { get { return localRotation * Vector3.right; } }

		public Vector3 up { get { return localRotation * Vector3.up; } }

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		public void Translate(Vector3 translation) { localPosition += translation; }

		public void Translate(float x, float y, float z) { localPosition += new Vector3(x, y, z); }

		public void Rotate(Vector3 eulerAngles) { localRotation = Quaternion.Euler(localRotation.eulerAngles + eulerAngles); }

		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

		public void LookAt(Vector3 worldPosition) { localRotation = Quaternion.LookRotation(worldPosition - position); }

		public void LookAt(Transform target) { LookAt(target.position); }

		public bool IsChildOf(Transform p) { return this == p || (_parent != null && _parent.IsChildOf(p)); }

		public void DetachChildren()
		{
			foreach (Transform t in _children.ToArray())
				t.parent = null;
		}

		/// <summary>A slash-separated path below this transform. On scene and prefab objects a missing child is made, as the prefab would have held it.</summary>
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = current._children.Find(c => c.name == part);
				if (next == null)
				{
					if (!current.gameObject._lenient)
						return null;
					next = Engine.MakeChild(current.gameObject, part).transform;
				}
				current = next;
			}
			return current;
		}

		public Transform FindChild(string name) { return Find(name); }

		internal string Path() { return _parent == null ? name : _parent.Path() + "/" + name; }
	}
}
