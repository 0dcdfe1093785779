/*
 * Turns mouse presses on this object into one call to activateInvoke. The call is skipped when the
 * button is locked, when it is already pressed, or when its scrolling container is being dragged.
 * Start looks for a VGUIScrollingContainer on the parent or grandparent, and both mouse handlers
 * ask it whether a drag has passed its minimum distance, so a drag does not also click. With
 * invokeOnMouseUp set, the click waits for a mouse-up that follows a mouse-down on this button.
 * With runAnimation set, a successful click plays the Animation and sets pressed, which blocks
 * further clicks until OnEnable or reactivate clears it.
 */
using UnityEngine;

[System.Serializable]
public class VGUIButton : VGUIImageInvoker
{
	public float animationSpeed = 1.0f;

	protected bool locked = false;

	public AudioClip pressSound;
	public AudioClip lockedPressSound;

	public bool invokeOnMouseUp = false;
	
	public VGUIElement lockedElement = null;
	
	
	public bool runAnimation = false;
	
	protected bool pressed = false;
	
	protected bool mouseDownInsideThisButton = false;
	
	protected VGUIScrollingContainer scrollingContainer = null;
	
	
	
	
	public virtual void Start()
	{
		if(transform.parent != null)
		{
			scrollingContainer = transform.parent.gameObject.GetComponent(typeof(VGUIScrollingContainer)) as VGUIScrollingContainer;
			
			// Only two levels are searched, so a button nested deeper inside a container gets no
			// drag check.
			if(scrollingContainer == null && transform.parent.parent != null)
			{
				scrollingContainer = transform.parent.parent.gameObject.GetComponent(typeof(VGUIScrollingContainer)) as VGUIScrollingContainer;
			}
		}
	}
	
	public virtual void setLocked(bool to)
	{
		locked = to;
		
		if(lockedElement != null)
			lockedElement.setActive(to);
	}
	
	public virtual void reactivate()
	{
		pressed = false;
	}
	
	public virtual void setLocked()
	{
		setLocked(true);
	}
	
	public virtual void setUnlocked()
	{
		setLocked(false);
	}
	
	public virtual bool isLocked()
	{
		return locked;
	}
	
	public virtual void OnEnable()
	{
		if(runAnimation)
		{
			foreach (AnimationState state in this.GetComponent<Animation>())
			{
				state.speed = animationSpeed;
			}
			
			this.GetComponent<Animation>().Stop();
			// Sampling the clip at time zero returns the object to its first frame, so a
			// re-enabled button does not keep the pose from its last press.
			this.GetComponent<Animation>().clip.SampleAnimation(this.gameObject, 0);
		}
		
		reactivate();
	}
	
	
	public virtual bool hasScrollingContainer()
	{
		return scrollingContainer != null;
	}
	
	public virtual bool isContainerDragging()
	{
		return (scrollingContainer != null && scrollingContainer.isDraggingOverMinimumAmount());
	}
	
	public virtual void OnMouseDown()
	{
		if(isContainerDragging())
			return;
		
		if(!invokeOnMouseUp)
			clickButton();
		else
			mouseDownInsideThisButton = true;
	}
	
	public virtual void OnMouseUp()
	{
		if(isContainerDragging())
			return;
		
		if(invokeOnMouseUp)
		{
			if(mouseDownInsideThisButton)
				clickButton();
		}
		// The flag is cleared on every mouse-up that passes the drag check, so a later release
		// without a fresh press does not click.
		mouseDownInsideThisButton = false;
	}
	
	protected virtual void playPressSound()
	{
		if(pressSound != null)
		{
		}
	}
	
	public virtual void clickButton()
	{
		if(locked || pressed)
		{
			return;
		}
		
		playPressSound();
		
		if(activateInvoke(true))
		{
			if(runAnimation)
			{
				this.GetComponent<Animation>().Play();
				// pressed is set only here, so without runAnimation the button can be clicked
				// again and again.
				pressed = true;
			}
		}
	}
}
