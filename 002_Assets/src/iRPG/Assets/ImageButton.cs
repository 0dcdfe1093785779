using UnityEngine;

//
// A button with no background.
// Constructor takes a frame for default size, then below you can
// add more images that can be controlled with offsets, scales and also frames.
// The clickable size stays constant even if you add multiple images with different sizes.
// Alternatively, you can increase the clickable area size with scaleTouchAreaBy()
// 
public class ImageButton : UiEntityBase
{
    /// <summary>
    /// The static pressedButton is never read or written in this class.
    /// </summary>
    public static ImageButton pressedButton;

	// sound settings
	public bool disableSound = false;

	// UI engine
	public FSpriteEngine m_spriteEngine;

	// button status
	public bool wasReleased;
	public bool wasPressed;
	public bool wasHit;
	public bool isDown;
	public bool isVisible;
	public int fingerId; // fingerId of touch_press event

	// spriteId for entity image
	public int spriteId;

	// active buttons respond to touch events
	public bool active;

	// this is how to get the button back where it started from
	// when it's pressed or hidden for some reason
	public Vector2 originalPosition;
	/// <summary>
	/// This is the aligned centre. setOffset adds to it, so offsets replace each other rather than
	/// add up.
	/// </summary>
	private Vector2 finalPosition; // position with offset

	// touch area size
	public Vector2 touchSize;

	// alighnment
	public FAlign m_xAlign;
	public FAlign m_yAlign;
	public float m_scale;

    // the touch input must start inside the button to trigger click event – VERY VALID FOR MOST BUTTONS!
    public bool touchNeedsToStartInside;


    // the constructor automatically creates a logic/touch/image entity.
    public ImageButton(FFrame frame, Vector2 position, float scale,
                       FEntityEngine entityEngine, FSpriteEngine spriteEngine,
                       FAlign xAlign, FAlign yAlign,
                       bool flipped)
    {
        initImageButton(frame, position, scale, entityEngine, spriteEngine, xAlign, yAlign, flipped, true);
    } // constructor
    // the constructor automatically creates a logic/touch/image entity.
    public ImageButton(FFrame frame, Vector2 position, float scale,
                       FEntityEngine entityEngine, FSpriteEngine spriteEngine,
                       FAlign xAlign, FAlign yAlign,
                       bool flipped, bool useTween)
    {
        initImageButton(frame, position, scale, entityEngine, spriteEngine, xAlign, yAlign, flipped, useTween);
    } // constructor


    // private init method
    private void initImageButton(FFrame frame, Vector2 position, float scale,
                                      FEntityEngine entityEngine, FSpriteEngine spriteEngine,
                                      FAlign xAlign, FAlign yAlign,
                                      bool flipped, bool useTween)
    {
        m_spriteEngine = spriteEngine;
        m_entityEngine = entityEngine;
        m_xAlign = xAlign;
        m_yAlign = yAlign;
        m_scale = scale;


        // store rect size for later use
        // use a global scale constant to ensure proper sizing
        touchSize = new Vector2(frame.width * Main.m_globalSizeScale, frame.height * Main.m_globalSizeScale);

        // set frame horizontal flipping here
        if (flipped)
        {
            // Only ever sets the flag. With flipped false, a frame that is already flipped stays
            // flipped.
            frame.flipX = true;
        }

        // save original position
        originalPosition = position;

        // automatic alignment
        if (xAlign == FAlign.LEFT)
        {
            // touchSize already includes the global size scale but not the button scale, which is
            // applied as physical scale. The shift is half the scaled size, so position names the
            // chosen edge. Example: a 100 wide frame with a global scale of 2 gives touchSize.x
            // 200; LEFT with scale 0.5 moves the centre 200 * 0.5 * 0.5 = 50 to the right.
            // originalPosition keeps the unshifted anchor for scaleTouchAreaBy.
            position.x += touchSize.x * 0.5f * scale;
        }
        else if (xAlign == FAlign.RIGHT)
        {
            position.x -= touchSize.x * 0.5f * scale;
        }
        if (yAlign == FAlign.TOP)
        {
            position.y -= touchSize.y * 0.5f * scale;
        }
        else if (yAlign == FAlign.BOTTOM)
        {
            position.y += touchSize.y * 0.5f * scale;
        }

        // save adjusted position
        finalPosition = position;

        // get entity id for the new image button
        m_entityId = m_entityEngine.addEntity(EntityType.UiElement, position);

        // check validity
        if (m_entityId >= 0)
        {
            // init the entity with a logic class (this) for event delegation
            m_entityEngine.initEntityLogic(m_entityId, this);

            // create entity sprite based on given frame
            if (spriteEngine != null)
            {
                int tempSpriteId = m_entityEngine.createEntitySprite(m_entityId, spriteEngine, Vector3.zero, frame);
                spriteId = tempSpriteId;
                // The sprite gets the same global scale as the touch rect, so image and touch area
                // match before the button scale is applied.
                spriteEngine.setSpriteScale(tempSpriteId, Main.m_globalSizeScale);
            } // if sprite engine is valid

            // set the touch data
            m_entityEngine.setEntityTouchRect(m_entityId, touchSize, true);

            // set the scale for the entity physical scale
            m_entityEngine.setEntityPhysicalScale(m_entityId, scale);

            // grow from postage size
			if (useTween)
			{
				// The button starts at zero visual scale. The tween then runs from 0.8 to 1 after
				// a random delay of up to 0.2 seconds, so the button stays invisible during that
				// delay.
				m_entityEngine.setEntityVisualScale(m_entityId, 0f);
                m_entityEngine.addEntityTween(m_entityId, TweenProperty.scale, TweenStyle.out_elastic, new Vector2(0.8f, 0), new Vector2(1,0), 0.8f, Random.Range(0f,0.2f));
			}

        } // id is valid


        // buttons are active by default
        active = true;

        // not released yet
        wasReleased = false;

        // visible by default
        isVisible = true;
        
        // needs to start inside
        touchNeedsToStartInside = true;
    } // init method


    // set additional offset from initial button position
    public void setOffset(Vector2 offset)
    {
        m_entityEngine.setEntityPosition(m_entityId, finalPosition + offset);
    } // method


    // set image-OINLY offset
    public void setImageOffset(Vector2 offset)
    {
        m_spriteEngine.setSpritePosition(spriteId, offset, true);
    }


    // set image-OINLY dimensions
    public void setImageDimensions(Vector2 dimensions)
    {
        m_spriteEngine.setSpriteDimensions(spriteId, dimensions.x, dimensions.y);
    }


    // set image-OINLY scale
    public void setImageScale(float scale)
    {
        m_spriteEngine.setSpriteScale(spriteId, scale);
    }


    // set image-only color
    public void setImageColor(Color color)
    {
        m_spriteEngine.setSpriteColor(spriteId, color, true, true);
    }


    // add extra image to button
	public int addImage(FFrame frame, Vector2 offset, Vector2 dimensions)
	{
		// The dimensions are applied after the scale set by the inner call. If that call fails,
		// its negative id is still passed on here.
		int tempImageId = addImage(frame, offset);

		// set image-only dimensions
		m_spriteEngine.setSpriteDimensions(tempImageId, dimensions.x, dimensions.y);

		return tempImageId;
	}
	public int addImage(FFrame frame, Vector2 offset)
    {
        // A scale of 1 here means the global size scale only.
        return addImage(frame, offset, 1f);
	}
	public int addImage(FFrame frame, Vector2 offset, float scale)
    {
		// add extra sprite to entity logic
        int tempImageId = m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, offset, frame);
        
        if(tempImageId >= 0)
        {
            m_spriteEngine.setSpriteScale(tempImageId, Main.m_globalSizeScale * scale);
        }

		// return id number
		return tempImageId;
	} // add image


	// add a text to button
	public int addText(string text, Vector2 offset, float scale, FFontEngine fontEngine)
    {
        return addText(text, offset, scale, fontEngine, FAlign.CENTER, FAlign.CENTER);
	} // addText
	public int addText(string text, Vector2 offset, float scale, FFontEngine fontEngine, FAlign xAlign, FAlign yAlign)
    {
        // The text is placed from the entity's current position, so it reflects any move made
        // before this call.
        Vector2 pos = m_entityEngine.m_entities[m_entityId].position + (Vector3)offset;
        int tempImageId = fontEngine.createString(text, pos, scale, xAlign, yAlign);
        
        if (tempImageId >= 0)
        {
            m_entityEngine.addEntitySprite(m_entityId, tempImageId, fontEngine.m_spriteEngine, true);
            // Resets the physical scale to the constructor value after the text is attached.
            m_entityEngine.setEntityPhysicalScale(m_entityId, m_scale);
        }

		return tempImageId;
	} // method


    // swap image frame for animation etc.
    public void setImageFrame(int imageId, FFrame frame)
    {
        m_spriteEngine.setSpriteFrameAndDimensions(imageId, frame);
    }


    // adjust touch rect only.
    public void scaleTouchAreaBy(float amount) 
    {
        scaleTouchAreaBy(amount, true);
    }
	public void scaleTouchAreaBy(float amount, bool reposition)
	{
		// This reads the current touch rect, so repeated calls compound. For example, 2 then 1.5
		// gives 3 times the size, and a size set by setTouchArea becomes the new base.
		touchSize = m_entityEngine.m_entities[m_entityId].touchData.dimensions;
		touchSize *= amount;

        m_entityEngine.setEntityTouchRect(m_entityId, touchSize, true);
        

        if (reposition)
        {
            // Realigns from originalPosition, which drops any setOffset shift. The entity position
            // is written directly, not through setEntityPosition.
            Vector2 p = originalPosition;

            // automatic alignment
            if (m_xAlign == FAlign.LEFT)
            {
                p.x += touchSize.x * 0.5f * m_scale;
            }
            else if (m_xAlign == FAlign.RIGHT)
            {
                p.x -= touchSize.x * 0.5f * m_scale;
            }
            if (m_yAlign == FAlign.TOP)
            {
                p.y -= touchSize.y * 0.5f * m_scale;
            }
            else if (m_yAlign == FAlign.BOTTOM)
            {
                p.y += touchSize.y * 0.5f * m_scale;
            }

            m_entityEngine.m_entities[m_entityId].position = p;

            finalPosition = p;
        }

        
        
    } // scale method
    // override touch area dimensions
    public void setTouchArea(Vector2 dimensions)
    {
        // adjust dimensions
        m_entityEngine.setEntityTouchRect(m_entityId, dimensions, true);
    }


	// init method
	override public void init()
	{
        
	} // init method


	// toggle button status
	// togglingVisuallty = false: just disable
	// togglingVisuallty = true:  disable + set color + sound
	public void setActive(bool setActive, bool showVisually)
	{
        // The tint changes only when the state really flips: inactive gets 0.2 grey, active gets
        // 0.5 grey.
        if (active != setActive && showVisually)
        {
            if (!setActive)
            {
                m_entityEngine.setEntityColor(m_entityId, new Color(0.2f, 0.2f, 0.2f), false);

            }
            else
            {
                m_entityEngine.setEntityColor(m_entityId, new Color(0.5f, 0.5f, 0.5f), false);
            }
        }

        // change status
        active = setActive;

        // stop pressing
        if (!active)
        {
            // Deactivating drops a held press, so no stale isDown survives.
            isDown = false;
        }
	} // toggle method


	// show the button completely, or just hide with zero scale
	public void setVisibility(bool show)
	{
		// something to change?
		if (isVisible != show)
		{
			// menu
			if (show)
			{
				// Showing always restores scale 1, not the constructor scale. Hiding only zeros
				// the visual scale and leaves touch data on, unlike MenuButton.
				m_entityEngine.setEntityVisualScale(m_entityId, 1f);
			}
			// scene
			else
			{
                m_entityEngine.setEntityVisualScale(m_entityId, 0f);
			}

            
			// save status
			isVisible = show;

		} // changed
	} // visibility


    // set scene order
    public void setOrder(int order)
    {
        // Same guard as the constructor, which sets spriteId only when a sprite engine is given.
        if (m_spriteEngine != null)
        {
            m_spriteEngine.setSpriteOrder(spriteId, order, true);
        }
        // this will execute in the given scene
        m_entityEngine.setEntityOrder(m_entityId, order);
    }


    // set rotation
    public void setRotation(float angle)
    {
        m_entityEngine.setEntityRotation(m_entityId, new Vector3(0f, 0f, angle));
    }


    // avoid direct use of position vars
    public void setPosition(Vector2 pos)
    {
        // originalPosition and finalPosition are left untouched, so a later setOffset or
        // scaleTouchAreaBy moves the button back near its constructed place.
        m_entityEngine.setEntityPosition(m_entityId, pos);
    }


	// update method
	override public void update ()
	{
        // reset variables
        wasReleased = false;
        // wasPressed and wasReleased are one-frame flags. handleTouch sets them, and the next
        // update clears them.
        wasPressed  = false;

	} // method


	// change frame and flipping
	public void setFrame(FFrame frame, bool flipX)
	{
        if (flipX)
        {
            // As in the constructor, this never clears flipX.
            frame.flipX = true;
        }
        m_spriteEngine.setSpriteFrameAndDimensions(spriteId, frame);
	} // frame


    // touch event handler
    // NOTE: event type and location are already adjusted to menu viewport, etc.
    override public void handleTouch(TouchEventType eventType, bool touchStartedFromInside, int touchId)
    {
        // only active/inside buttons...
        if (!touchNeedsToStartInside || touchStartedFromInside)
        {
            // we'll need multiple scale setting combos, so let's save some
            Vector3 a = new Vector3(1, 0, 0);
            // Only x is used as the scale factor. Press grows to 1.15 in 0.4 seconds; release
            // shrinks back to 1 in 0.02 seconds.
            Vector3 b = new Vector3(1.15f, 0, 0);

            // only active buttons are visualized
            if (active)
            {
				switch (eventType)
				{
					case TouchEventType.press:
					case TouchEventType.rollIn:
						{
							// NOTE: no check on active here, because this also works for disabling!
							if (active)
							{
                                // remove current scaling tweens
                                m_entityEngine.removeEntityTweens(m_entityId);
                                // set new tween
								m_entityEngine.addEntityTween(m_entityId, TweenProperty.scale, TweenStyle.out_elastic, a, b, 0.4f, 0f);
							}
						} // operation on entity
						break;

					// isDown here still holds the value from earlier events, because this call
					// sets it only further down. A release without a prior press skips the shrink
					// tween, yet wasReleased below is still set.
					case TouchEventType.release:
					case TouchEventType.rollOut:
						{
							// button is active - note: please evaluate eventType instead... oh, whatever...
							if (isDown)
							{
                                // remove current scaling tweens
                                m_entityEngine.removeEntityTweens(m_entityId);

                                // reset status
                                wasPressed = false;
								isDown = false;

								// set new tween
								m_entityEngine.addEntityTween(m_entityId, TweenProperty.scale, TweenStyle.linear, b, a, 0.02f, 0f);
							}
						} // pressed operation on entity
						break;

					// Snaps back to scale 1 without a tween.
					case TouchEventType.releaseOutside:
						{
                            // remove current scaling tweens
                            m_entityEngine.removeEntityTweens(m_entityId);

                            // reset status
                            wasPressed = false;
							isDown = false;

							// set scalings
                            m_entityEngine.setEntityVisualScale(m_entityId, a.x);
						}
						break;
				} // switch

            } // button is active

            // release event
            if (active)
            {
                // RELEASE / ROLLOUT event
                if (eventType == TouchEventType.release)
                {
                    // save touch release
                    wasReleased = true;

                    // visible? play sound!
                    if (isVisible && !disableSound)
                    {
                        Main.m_soundEngine.playSound(AudioStorage.get(HSound.BUTTON), 1f, false);
                    }
                }

                // PRESS / ROLLIN event
                if ((eventType == TouchEventType.press) || (eventType == TouchEventType.rollIn))
                {
                    // save button status
                    isDown = true;
                    wasPressed = true;

                    // save button finger id
                    fingerId = FTouchManager.m_touches[touchId].fingerId;
                } // pressed

                if (isDown)
                {
                    // This class never resets the flag; it only sets it to true.
                    Main.anyButtonPressed = true;
                }
            }
            else
            {
                // An inactive button never holds a press.
                isDown = false;
            }

        }
    } // event handler

} // class
