/*
 * The hooks an entity's logic object implements: init, update, destroy, and handleTouch with event
 * type, start location and touch id.
 */
using UnityEngine;

public interface IEntityLogic
{
	void init();
	void update();
	void destroy();
	void handleTouch(TouchEventType eventType, bool touchStartedFromInside, int touchId);
}
