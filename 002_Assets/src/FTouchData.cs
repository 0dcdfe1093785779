using UnityEngine;

public struct FTouchData
{
	public int fingerId; // which finger is currently touching the entity; -1 if nothing is touching.

	// ensure that contact is started from inside this entity
	// will ensure that *drags* stays within the entity limits.
	public bool contactStartedInside;

	// a flag that will say if, at the last frame, the finger was either inside or outside the boundaries of this entity;
	// a touch-end event will be fired no matter where the finger is, and we need to be able to say which property sent the event.
	public bool wasInside;

	// a flag that means this entity cares about touches

	public bool consumeTouches;

	// radius: always equivalent of half the diagonal ( --> radius means a circle and a sqrt(radius*2) side square)
	public float radius; // size of the box, in pixels
	public Vector2 dimensions; // size of the touch area, in inches
}
