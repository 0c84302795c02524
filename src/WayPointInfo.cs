/*
 * Value type pairing a Vector3 position with two int fields, pre and next.
 */
using UnityEngine;

public struct WayPointInfo
{
	public Vector3 currentPos;

	public int pre;

	public int next;
}
