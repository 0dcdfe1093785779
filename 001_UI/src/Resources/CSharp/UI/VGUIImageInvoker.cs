/*
 * Sends a configured message to another GameObject, either at once or after a delay, with one
 * typed argument chosen by valueType or none. activateInvoke starts the call, cancelPendingInvoke
 * drops a pending delayed one, and immediatePendingInvoke runs a pending one right away. Every
 * call that runs goes through executeInvoke, which sends the message and clears the shared
 * blocking flag.
 */
using UnityEngine;

[System.Serializable]
public enum VGUIImageInvokerValueType
{
	none,
	integer,
	@string,
	boolean,
	@float
}

[System.Serializable]
public class VGUIImageInvoker : VGUIImage {

    public GameObject invokeObject;
    public string invokeMethod;
    public float invokeTime = 0;					// 0 - no delay, anything above is delay in seconds
    public VGUIImageInvokerValueType valueType = VGUIImageInvokerValueType.none;		// type of value which will be passed as argument to invoked method

    public int intValue;
    public string stringValue;
    public bool booleanValue;
    public float floatValue;

	public virtual bool activateInvoke(bool blocking)
	{
		if(invokeObject == null || invokeMethod == null)
			return false;

		if(invokeTime == 0)		// if invokeTime is 0, invoke straight
			executeInvoke();
		else
		{
            // The call is scheduled by method name, so renaming executeInvoke breaks the delay.
            // When blocking is true, isBlockingButtonPressed reports true until the call runs.
            Invoke("executeInvoke", invokeTime);
			VGUIElement.blockingButtonPressed = blocking;
		}

		return true;
	}

	public virtual void cancelPendingInvoke()
	{
		CancelInvoke("executeInvoke");
	}

	public virtual void immediatePendingInvoke()
	{
        // This acts only when a delayed call is pending, so it never sends a message that was not
        // scheduled.
        if (IsInvoking("executeInvoke"))
        {
            cancelPendingInvoke();
            executeInvoke();
        }
	}

	private void executeInvoke()
	{
        invokeObject.active = true;
		
		if(valueType == VGUIImageInvokerValueType.integer)
			invokeObject.SendMessage(invokeMethod, intValue);
		else if(valueType == VGUIImageInvokerValueType.@string)
			invokeObject.SendMessage(invokeMethod, stringValue);
		else if(valueType == VGUIImageInvokerValueType.boolean)
			invokeObject.SendMessage(invokeMethod, booleanValue);
		else if(valueType == VGUIImageInvokerValueType.@float)
			invokeObject.SendMessage(invokeMethod, floatValue);
		else
			invokeObject.SendMessage(invokeMethod);
		
		VGUIElement.blockingButtonPressed = false;
	}
}
