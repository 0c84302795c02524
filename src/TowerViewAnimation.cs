using UnityEngine;

/// <summary>
/// The camera's view of the towers, which tower select moves back to its start.
/// </summary>
public class TowerViewAnimation : MonoBehaviour
{
	public Vector3 _startPosition;

	public void ResetPosition()
	{
		transform.localPosition = _startPosition;
	}
}
