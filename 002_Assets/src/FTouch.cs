/*
 * A snapshot of one touch: finger id, position, delta, phase and whether it was consumed.
 */
using UnityEngine;

public struct FTouch
{
	public int fingerId;
	public Vector2 position;
	public Vector2 deltaPosition;
	public TouchPhase phase;
	public bool wasConsumed;
}
