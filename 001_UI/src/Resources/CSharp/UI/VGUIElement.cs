/*
 * Base MonoBehaviour for UI elements: it caches the transform on Awake, turns its whole object
 * hierarchy on or off, and finds descendant elements by name.
 */
using UnityEngine;

[System.Serializable]
public class VGUIElement : MonoBehaviour {

	[System.NonSerialized]
	protected static bool blockingButtonPressed = false;

	protected Transform t;
	protected int runningCoRoutinesAmount = 0;

	public virtual void Awake()
	{
		useGUILayout = false;
		t = this.transform;
	}

	public virtual void activate()
	{
		gameObject.SetActiveRecursively(true);
	}

	public virtual void deactivate()
	{
		gameObject.SetActiveRecursively(false);
	}

	public virtual bool isActive()
	{
		return gameObject.active;
	}

	public virtual void setActive(bool to)
	{
		gameObject.SetActiveRecursively(to);
	}

	public virtual void setActiveIfNot(bool to)
	{
		if(gameObject.active != to)
			gameObject.SetActiveRecursively(to);
	}

	public virtual VGUIElement getChildElement(string name)
	{
		// Passing true includes inactive descendants, and this object itself can match; the first
		// element whose object name matches wins.
		Component[] children = gameObject.GetComponentsInChildren(typeof(VGUIElement), true);

		foreach ( Component child in children)
		{
			if (child.name == name)
				return child as VGUIElement;
		}

		return null;
	}

	public static bool isBlockingButtonPressed()
	{
		return blockingButtonPressed;
	}

	public virtual void onBackButton()
	{
	}

	public virtual void Update()
	{		
	}
}
