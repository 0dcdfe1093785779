/*
 * Moves a horizontal strip of pages between fixed steps of oneStepLength world units. Each frame
 * it either eases the transform toward targetPos or follows the finger during a drag.
 * setCurrentStep is where the step changes: it computes targetPos, refreshes the side buttons and
 * page visibility, can save the step to PlayerPrefs, and fires activateInvoke with the step in
 * intValue unless silent. FingerGestures events drive dragging: DragBegin anchors the strip to the
 * touch, Update tracks it, and the swipe handler turns the distance moved into a step count.
 * Buttons read isDraggingOverMinimumAmount so that a drag is not taken as a click.
 */
using UnityEngine;

[System.Serializable]
public class VGUIScrollingContainer : VGUIImageInvoker {
	public float oneStepLength;					// in world units

	public int maxSteps;						// count from 0 how many steps in the left and right directions the container can move - aka width of wide container
	public int firstActiveStep;
	public float stepSlideSpeed = 0.5f;

	public float scrollerNearEnoughtBias = 0.01f;
	
	public VGUIButton scrollLeftButton;
	public VGUIButton scrollRightButton;

	public bool hideOtherThanCurrentPages = true;

	public GameObject[] pages;

	public bool saveCurrentStepToPrefs = false;
	public string saveCurrentStepPrefsName;

	public bool invokeOnStart = true;

	public Camera cameraRef;

	// below, this is for inProgress move grabbing
	public float stiffness = 0.1f;
	public float fastSwipeTreshold = 0.02f;
	/// <summary>
	/// Page index shown; step n is reached at targetPos -n * oneStepLength, the mirror of each
	/// page's local x of n * oneStepLength.
	/// </summary>
	private int currentStep = 0;
	/// <summary>
	/// Step before the latest change; its page stays active while the strip slides, and Update
	/// hides it once the strip stops.
	/// </summary>
	private int lastStep = 0;
	private float targetPos = 0;
	private bool stopped = false;
	private bool afterEnable = false;
	/// <summary>
	/// OnEnable also calls Start, and Unity runs OnEnable before Start, so the first pass always
	/// sees 0 and is silent; only Unity's own Start call can invoke when invokeOnStart is set.
	/// </summary>
	private int startAmount = 0;
	private int pageCount = 0;
	private System.Collections.Generic.List<GameObject> hiddenPages = new System.Collections.Generic.List<GameObject>();	// hidden by setPageVisible, not only for display

	public bool useGestures = true;


	// gesturing system
	public Vector2 gestureStartAreaTopLeftNormalized = new Vector2(0,0);
	public Vector2 gestureStartAreaBottomRightNormalized = new Vector2(1,1);

	private bool dragging = false;					// true/false if the worldspace container object is beng dragged
	private bool draggedOverMinimumAmount = false;	// true if container was dragged over minimum pixels in horizontal
	private float dragStartX = 0;					// where was the container before drag in X axis
	private float dragAnchorX = 0;					// distance from the object to the touch (finger) when dragging start, so the object maintains the same distance from the touch (finger)
	private float scrollSpeed = 0;					// speed with which the object is being dragged
	private Vector2 dragStartPos;					


	public override void Awake()
	{
		base.Awake();

		if(cameraRef == null)
			cameraRef = Camera.main;
	}

	public virtual void Start()
	{	
		valueType = VGUIImageInvokerValueType.integer;			// bad workaround but works for now

		bool silent = !invokeOnStart || startAmount == 0;

		if(saveCurrentStepToPrefs)
			setCurrentStep(PlayerPrefs.GetInt(saveCurrentStepPrefsName, firstActiveStep), silent);
		else
			setCurrentStep(firstActiveStep, silent);

		// Snaps straight to the target instead of sliding from wherever the strip was left.
		immediatePosition();

		afterEnable = true;

		++startAmount;

		foreach(GameObject page in pages)
		{
			if(page != null)
				pageCount++;
		}

		// Resets the flag FingerGestureOnDragMove sets, in case the object was disabled before the
		// drag ended.
		blockingButtonPressed = false;
	}



	// --------------------------------------------------------------------
	// finger gestures
	// --------------------------------------------------------------------
	public virtual void OnEnable()
	{
		Start();
		
		if(useGestures)
		{
			// These handlers and the ones removed in OnDisable are each guarded by useGestures, so
			// the pair stays balanced only if that flag keeps its value between enable and
			// disable.
			FingerGestures.OnSwipe += FingerGestureOnSwipe;
			FingerGestures.OnDragBegin += FingerGestureOnDragBegin;
			FingerGestures.OnDragMove += FingerGestureOnDragMove;
			FingerGestures.OnDragEnd += FingerGestureOnDragEnd;
		}
	}
	
	public virtual void OnDisable()
	{
		if(useGestures)
		{
			FingerGestures.OnSwipe -= FingerGestureOnSwipe;
			FingerGestures.OnDragBegin -= FingerGestureOnDragBegin;
			FingerGestures.OnDragMove -= FingerGestureOnDragMove;
			FingerGestures.OnDragEnd -= FingerGestureOnDragEnd;
		}
	}
	
	
	public virtual void immediatePosition()
	{
		t.position = new Vector3(targetPos, t.position.y, t.position.z);
	}


	public virtual void scrollOneStepLeft()
	{
		if(currentStep > 0)
			setCurrentStep(currentStep - 1, false);
	}


	public virtual void scrollOneStepRight()
	{
		if(currentStep < maxSteps)
			setCurrentStep(currentStep + 1, false);
	}


	public virtual void scrollStepsLeft(int amount)
	{
		// Clamps at step 0; e.g. currentStep 2 and amount 5 give amount 2 and step 0.
		if(amount > currentStep)
			amount = currentStep;

		setCurrentStep(currentStep - amount, false);
	}


	public virtual void scrollStepsRight(int amount)
	{
		// Clamps at maxSteps; e.g. maxSteps 4, currentStep 3 and amount 3 give amount 1 and step
		// 4.
		if(amount + currentStep > maxSteps)
			amount = maxSteps - currentStep;

		setCurrentStep(currentStep + amount, false);
	}


	public virtual void setCurrentStep(int to, bool silent)
	{
		lastStep = currentStep;

		// No range check is done here; the scroll methods clamp before calling.
		currentStep = to;

		// e.g. step 3 with oneStepLength 2 gives targetPos -6, which puts page 3 (local x 6) at
		// world x 0 when the container is not scaled or rotated.
		targetPos = -oneStepLength * (currentStep);

		setSideButtonsVisibility();
		
		if(saveCurrentStepToPrefs)
			PlayerPrefs.SetInt(saveCurrentStepPrefsName, currentStep);
		
		stopped = false;

		hideNonVisiblePages();

		intValue = currentStep;

		if(!silent)
			activateInvoke(true);
	}


	public virtual int getCurrentStep()
	{
		return currentStep;
	}


	private void setSideButtonsVisibility()
	{
		if(scrollLeftButton != null)
		{
			if(currentStep == 0)		// don't use getCurrentSTep!
				scrollLeftButton.deactivate();
			else
				scrollLeftButton.activate();
		}

		if(scrollRightButton != null)
		{
			if(currentStep >= maxSteps) 	// don't use getCurrentSTep!
				scrollRightButton.deactivate();
			else
				scrollRightButton.activate();
		}
	}


	private void hideNonVisiblePages()
	{
		if(!hideOtherThanCurrentPages)
			return;

		for(int i=0;i<pages.Length;i++)
		{
			// The new page and the previous page both stay active so the slide between them shows
			// content; every other page is deactivated.
			if(i == currentStep || i == lastStep)
			{
				if(!pages[i].active)
					pages[i].SetActiveRecursively(true);
			}
			else
				pages[i].SetActiveRecursively(false);
		}
	}


	private void hideLastPage()
	{
		if(!hideOtherThanCurrentPages)
			return;

		if(lastStep != currentStep)
			pages[lastStep].SetActiveRecursively(false);
	}


	public virtual int getAmountOfVisiblePages()
	{
		int amount = 0;

		for(int i=0;i<pages.Length;i++)
			if(pages[i].active)
				++amount;

		return amount;
	}


	public virtual void setPage(GameObject page, int index)
	{
		pages[index] = page;
		pages[index].transform.parent = this.transform;
		pages[index].transform.localPosition = new Vector3(index * oneStepLength, 0, 0);
	}


	public virtual void removePage(GameObject page)
	{
		for(int i=0;i<pages.Length;i++)
		{
			if(page == pages[i])
			{
				Destroy(pages[i]);

				// Builds a shorter array and repacks the remaining pages at consecutive step
				// positions; e.g. removing index 1 of 4 moves old pages 2 and 3 to one and two
				// steps, and maxSteps becomes 2.
				GameObject[] tempPages = new GameObject[pages.Length - 1];

				int k = 0;

				for(int j=0;j<pages.Length;j++)
				{
					if(j != i)
					{
						pages[j].transform.localPosition = new Vector3(k * oneStepLength, 0, 0);
						tempPages[k++] = pages[j];
					}
				}

				pages = tempPages;
				maxSteps = tempPages.Length - 1;

				// If the current step now points past the end, it is pulled back silently.
				if(currentStep > maxSteps)
					setCurrentStep(maxSteps, true);
				if(lastStep > maxSteps)
					lastStep = maxSteps;
				break;
			}
		}
	}


	public virtual void setPageVisible(GameObject page, bool visible, bool reorder)
	{
		int realIndex;

		for(realIndex = 0;realIndex<pages.Length;realIndex++)
		{
			if(page == pages[realIndex])
			{
				if(visible)
					hiddenPages.Remove(page);
				else if(!hiddenPages.Contains(page))
					hiddenPages.Add(page);

				if(page.active == visible)
					break;

				pages[realIndex].SetActiveRecursively(visible);
				break;
			}
		}
		
		int index = 0;
		int realPageIndex = 0;

		// Membership in hiddenPages, not active state, decides what is counted. With reorder,
		// counted pages are packed at consecutive steps, and maxSteps becomes the count minus one;
		// e.g. 5 pages with one hidden give maxSteps 3.
		foreach(GameObject nPage in pages)
		{
			if(!hiddenPages.Contains(nPage))
			{
				if(reorder)
					pages[realPageIndex].transform.localPosition = new Vector3(index * oneStepLength, 0, 0);
					
				++index;
			}

			++realPageIndex;
		}

		maxSteps = index - 1;
	}


	public virtual void removePages()
	{
		// Destroys the page objects but leaves the pages array and maxSteps unchanged.
		if(pages != null)
		{
			foreach(GameObject page in pages)
				Destroy(page);
		}
	}


	public override void Update()
	{
		if(afterEnable)
		{
			setSideButtonsVisibility();
			afterEnable = false;
		}

		if(!stopped && !dragging)
		{
			// Within scrollerNearEnoughtBias of the target the strip counts as arrived, so it
			// stops easing and hides the page it left.
			if(Mathf.Abs(t.position.x - targetPos) <= scrollerNearEnoughtBias)
			{
				stopped = true;
				hideLastPage();

				return;
			}

			float xPos = t.position.x;
			// Exponential ease: each frame covers stepPercent of the remaining gap; e.g.
			// stepSlideSpeed 0.5 at 60 fps gives about 0.0083 per frame.
			float stepPercent = stepSlideSpeed * Time.deltaTime;

			t.position = new Vector3(xPos * (1 - stepPercent) + targetPos * stepPercent, t.position.y, t.position.z);

			// While not dragging, scrollSpeed decays by the stiffness fraction each frame, so an
			// old drag speed fades out.
			scrollSpeed *= 1.0f - stiffness;
		}

		if(dragging)
		{
			float previousX = t.localPosition.x;

			Vector3 touchWorld = GetWorldPos(Input.mousePosition);
			float xPos = touchWorld.x + dragAnchorX;

			t.position = new Vector3(xPos, t.position.y, t.position.z);
			// A leftward move lowers x, so it adds a positive amount; the swipe handler uses only
			// the magnitude.
			scrollSpeed += (previousX - t.localPosition.x) * stiffness;
		}
	}



	// --------------------------------------------------------------------
	// finger gestures
	// --------------------------------------------------------------------
    public virtual void FingerGestureOnSwipe(int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
    {
        if(fingerIndex != 0)
			return;
		
		float length = Mathf.Abs(dragStartX - transform.position.x);					// dragStartX is returned to the original position before drag
		// A short but fast swipe still moves one step: e.g. oneStepLength 2, a move of 0.6 and
		// |scrollSpeed| 0.05 above the 0.02 threshold give length 2, where rounding 0.3 alone
		// would give 0.
		if(length < oneStepLength && Mathf.Abs(scrollSpeed) > fastSwipeTreshold)
			length = oneStepLength;
		
		float amount = Mathf.Round(length / oneStepLength);
		
		// A left swipe pulls the content left and brings the pages on the right into view, so it
		// advances the step.
		if(direction == FingerGestures.SwipeDirection.Left)
			scrollStepsRight((int) amount);
		else if(direction == FingerGestures.SwipeDirection.Right)
			scrollStepsLeft((int) amount);
	}
	
	public virtual void FingerGestureOnDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
    {
        if(fingerIndex != 0)
			return;
		
		// The start point is scaled by screen size and must lie inside the configured rectangle;
		// e.g. on a 1000-pixel-wide screen with a left bound of 0.2, a drag starting at x 150
		// (0.15) is ignored.
		Vector2 normalizedStartPos = new Vector2(startPos.x / Screen.width, startPos.y / Screen.height);
		
		if(normalizedStartPos.x < gestureStartAreaTopLeftNormalized.x || normalizedStartPos.y < gestureStartAreaTopLeftNormalized.y
		|| normalizedStartPos.x > gestureStartAreaBottomRightNormalized.x || normalizedStartPos.y > gestureStartAreaBottomRightNormalized.y)
			return;
		
		Vector3 touchWorld = GetWorldPos(fingerPos);
		dragAnchorX = transform.position.x - touchWorld.x;
		
		dragStartX = transform.position.x;
		dragging = true;
		stopped = false;
		dragStartPos = startPos;
		scrollSpeed = 0;
    }
	
	public virtual void FingerGestureOnDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
    {
        if(fingerIndex != 0 || !dragging)
			return;
		
		float amount = (fingerPos - dragStartPos).magnitude;
		
		// The threshold is 7% of screen width, measured straight from the drag start, e.g. 56
		// pixels on an 800-pixel screen; once it is passed, buttons inside stop clicking until the
		// drag ends.
		if(amount > (Screen.width * 0.07f))
		{
			draggedOverMinimumAmount = true;
			blockingButtonPressed = true;
		}
    }
	
	public virtual void FingerGestureOnDragEnd(int fingerIndex, Vector2 fingerPos)
    {
		if(fingerIndex != 0)
			return;
		
		// After release, Update eases toward targetPos, which the swipe handler may already have
		// moved.
		dragging = false;
		blockingButtonPressed = false;
		draggedOverMinimumAmount = false;
    }
	
	
	public virtual Vector3 GetWorldPos(Vector2 screenPos)
	{
		Ray objectRay = cameraRef.ScreenPointToRay(screenPos);
		// Intersects the camera ray with the plane z = 0: distance is the point along the ray
		// where z reaches zero.
		float distance = -objectRay.origin.z / objectRay.direction.z;
	
		return objectRay.GetPoint(distance);
	}
	
	
	
	public virtual bool isDragging()
    {
        return dragging;
    }
	
	
	
	public virtual bool isDraggingOverMinimumAmount()
    {
        return draggedOverMinimumAmount;
    }
}
