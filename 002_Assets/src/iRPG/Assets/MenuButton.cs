using UnityEngine;


// A button with no background.
// constructor takes a frame as the base. below you can add images that can be 
// controlled with offsets, scales and also frames.
// the clickable size stays constant even if you add multiple
// images with different sizes.
// alternatively, you can increase the clickable size with scaleTouchAreaBy()
// 
public class MenuButton : UiEntityBase
{
	// UI engine
	public FSpriteEngine m_spriteEngine;
	
	// button status
	public bool wasReleased;
	public bool wasPressed;
	public bool isDown;
	public bool isVisible;
	public bool isFlipped;
	public int fingerId; // fingerId of touch_press event
	
	// spriteId for entity image
	public int spriteId;

    // scale background rather than vector
    public bool scaleSpriteOnly = false;
	
	// active buttons respond to touch events
	public bool active;
	
	// this is how to get the button back where it started from
	// when it's pressed or hidden for some reason
	public Vector2 originalPosition;
	public Vector2 finalPosition; // position with offset
	
	// touch area size
	public Vector2 touchSize;
	
	// alighnment
	public FAlign m_xAlign;
	public FAlign m_yAlign;
	public float m_scale;
	
	// the touch input must start inside the button to trigger click event
	public bool touchNeedsToStartInside;
	
	// toggle pressed frame
	public bool usePressedFrame;

	public bool useInactiveFrame;

	// sound settings
	public bool disableSound;
	
	public FFrame pressedFrame;
	public FFrame activeFrame;
	public FFrame inactiveFrame;
	
	// change colors onPressed/Active
	public bool useColors;
	public Color basicColor;
	public Color pressedColor;

	public Color textBasicColor;
	public Color textPressedColor;

	private float m_blinkSpeed = 5f;
	private bool m_blink;
	private bool m_blinkScaledUp;	// the scale tween of this blink's positive half has started

	private HSound m_soundId = HSound.BUTTON;

	/// <summary>
	/// -1 means no text is attached.
	/// </summary>
	public int textSpriteId = -1;

	public FFontEngine m_fontEngine;

	public ImageButton controllerShortcut;

	// override the sound playing the 
	public HSound SoundId
	{
		// Set-only; playSound reads the chosen sound.
		set 
		{
			m_soundId = value;
		}
	}
		
	/// <summary>
	/// Blink(true) only sets the flag; update does the animation, and only while the button is
	/// active. Blink(false) restores the resting look in the same priority order as touch handling:
	/// pressed frame, then colors, then sprite-only scale, then entity scale.
	/// </summary>
	public void Blink( bool p_blink )
	{
		m_blink = p_blink;
		
		if(!m_blink)
		{

			Vector3 a = new Vector3(1, 0, 0);
			
			if(usePressedFrame)
			{
				setFrame(activeFrame, isFlipped);
			}else if( useColors ){
				m_spriteEngine.setSpriteColor( spriteId, basicColor ); 
				
				if( textSpriteId >= 0 )
				{
					m_fontEngine.setStringColor( textSpriteId, textBasicColor );
				}
			}
			else if(scaleSpriteOnly)
			{
				m_spriteEngine.removeTweens( spriteId );
				m_spriteEngine.setSpriteScale( spriteId, Main.m_globalSizeScale );
			}
			else
			{
				m_entityEngine.removeEntityTweens(m_entityId);  
                m_entityEngine.setEntityVisualScale(m_entityId, a.x);
			}
			// Cleared so the next positive half starts a fresh grow tween.
			m_blinkScaledUp = false;
		}
	}


	public void setHighlight( bool p_blink )
	{
        // Always switches the button into color mode, with 0.5 and 0.8 greys for both image and
        // text. After that, presses and blinks tint instead of scaling unless a pressed frame is
        // set.
        setColors( new Color( 0.5f, 0.5f, 0.5f, 1.0f ), new Color( 0.8f, 0.8f, 0.8f, 1.0f ), new Color( 0.5f, 0.5f, 0.5f, 1.0f ), new Color( 0.8f, 0.8f, 0.8f, 1.0f ));

		if( p_blink )
		{
			m_spriteEngine.setSpriteColor( spriteId, pressedColor ); 
			
			if( textSpriteId >= 0 )
			{
				m_fontEngine.setStringColor( textSpriteId, textPressedColor );
			}
		}
		else
		{
			m_spriteEngine.setSpriteColor( spriteId, basicColor ); 
		}
		
		// also set that text to blink with the other colors
		if( !p_blink && textSpriteId >= 0 )
		{
			m_fontEngine.setStringColor( textSpriteId, textBasicColor );
		}
	}
	
	
	// the constructor automatically creates a logic/touch/image entity.
	public MenuButton(FFrame frame, Vector2 position, float scale,
	                  FEntityEngine entityEngine, FSpriteEngine spriteEngine,
	                  FAlign xAlign, FAlign yAlign,
	                  bool flipped = false)
	{
		initImageButton(frame, position, scale, entityEngine, spriteEngine, xAlign, yAlign, flipped);
	} // constructor
	
	
	// private init method
	private void initImageButton(FFrame frame, Vector2 position, float scale,
	                             FEntityEngine entityEngine, FSpriteEngine spriteEngine,
	                             FAlign xAlign, FAlign yAlign,
	                             bool flipped)
	{
		m_spriteEngine = spriteEngine;
		m_entityEngine = entityEngine;
		m_xAlign = xAlign;
		m_yAlign = yAlign;
		m_scale = scale;
		
		// no text yet
		textSpriteId = -1;

		
		// store rect size for later use
		// use a global scale constant to ensure proper sizing
		touchSize = new Vector2(frame.width, frame.height) * Main.m_globalSizeScale;		
		
		// save base frame
		activeFrame = frame;
		
		// set frame horizontal flipping here
		if (flipped)
		{
			frame.flipX = true;
			// Remembered so every later setFrame call flips the new frame too.
			isFlipped = true;
		}
		
		// save original position
		originalPosition = position;
		
		// automatic alignment - also react to the scale change!
		if (xAlign == FAlign.LEFT)
		{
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
				int tempSpriteId = m_entityEngine.createEntitySprite(m_entityId, spriteEngine, Vector3.zero, frame);
				// There is no null check here, so spriteEngine must not be null.
				spriteId = tempSpriteId;
				spriteEngine.setSpriteScale(tempSpriteId, Main.m_globalSizeScale);
			
			// set the touch data
			m_entityEngine.setEntityTouchRect(m_entityId, touchSize, true);
			
			// set the scale for the entity physical scale
			m_entityEngine.setEntityPhysicalScale(m_entityId, scale);
		} // id is valid
		
		
		// buttons are active by default
		active = true;
		
		// not released yet
		wasReleased = false;
		
		// visible by default
		isVisible = true;
		
		// needs to start inside
		touchNeedsToStartInside = true;
		
		// frame toggle
		usePressedFrame = false;
		
		// color toggle
		useInactiveFrame = false;
		// Color mode stays off until setColors is called.
		useColors = false;
	} // init method

	// if the manager buttons need colors they use this
	public void setColors( Color basic, Color pressed, Color textBasic, Color textPressed )
	{
		useColors 		= true;
		basicColor 		= basic;
		pressedColor 	= pressed;
		
		textBasicColor	= textBasic;		
		textPressedColor= textPressed;
		
		m_spriteEngine.setSpriteColor( spriteId, basicColor ); 
		
		if(textSpriteId >= 0)
		{
			// Guarded because setTextColor does not check for missing text itself.
			setTextColor( textBasicColor ); 	
		}
	}
	
	// toggle frame when button is pressed - call this to enable and also set frame for pressed result
	public void setPressedFrame(FFrame frame)
	{	
		// A pressed frame takes priority over colors and scaling in press, release and blink
		// handling.
		usePressedFrame = true;
		pressedFrame = frame;
	}


	// use a separate frame while the button is inactive - call this to enable and also set the frame
	public void setInActiveFrame(FFrame frame)
	{
			// setActive uses this frame instead of the grey tint.
			useInactiveFrame = true;
			inactiveFrame = frame;
	}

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
		int tempImageId = addImage(frame, offset);
		
		// set image-only dimensions
		m_spriteEngine.setSpriteDimensions(tempImageId, dimensions.x, dimensions.y);
		
		return tempImageId;
	}
	public int addImage(FFrame frame, Vector2 offset)
	{
		return addImage(frame, offset, 1f, -1);
	}

	// control shortcuts
	public int addControllerShortCut(FFrame frame, Vector3 offset, float scale = -1)
	{
		// A scale of -1 means use m_scale. Example: m_scale 0.5 with a global scale of 2 gives a
		// shortcut sprite scale of 0.5 * 2 * 3 = 3.
		if(scale == -1)
			scale = m_scale;

		// add extra sprite to entity logic
		Vector3 pos = m_entityEngine.m_entities[m_entityId].position + offset; 
		// Shortcut sprites live in their own sprite engine and are placed from the entity's
		// current position.
		int tempImageId = Main.m_shortCutSpriteEngine.addSprite(pos, frame);
		
		if(tempImageId >= 0)
		{
			Main.m_shortCutSpriteEngine.setSpriteScale(tempImageId, scale * Main.m_globalSizeScale * 3);
			m_entityEngine.addEntitySprite(m_entityId, tempImageId, Main.m_shortCutSpriteEngine, true);
		}
		
		// return id number
		return tempImageId;
	}

	public void setPosition(Vector2 pos)
	{
		m_entityEngine.setEntityPosition( m_entityId, pos );
		originalPosition = pos;
		// Resets both anchors, so a later setOffset starts from pos and scaleTouchAreaBy realigns
		// from pos. With LEFT alignment, that realignment shifts the button by half its scaled
		// width again.
		finalPosition    = pos;
	}
	
	public void setScale( float scale )
	{
		// A value of exactly 0.6f or 0.5f leaves the physical scale unchanged. The compare is
		// exact, so nearby values still apply. m_scale is never updated here.
		if( scale == 0.6f || scale == 0.5f )
		{
			return;
		}
		m_entityEngine.setEntityPhysicalScale( m_entityId, scale );
	}	
	
	public void setColor( Color col )
	{
		m_entityEngine.setEntityColor( m_entityId, col, true );
	}	
	
	
	// add extra image to button
	public int addImage(FFrame frame, Vector2 offset, float scale, int order = -1)
	{
		// add extra sprite to entity logic
		int tempImageId = m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, offset , frame);
		if (tempImageId >= 0)
		{
			m_spriteEngine.setSpriteScale(tempImageId, Main.m_globalSizeScale * scale);
			
			// An order of -1 keeps the order the sprite was created with.
			if (order != -1)
			{
				m_spriteEngine.setSpriteOrder(tempImageId, order, true);
			}
		}
		
		// return id number
		return tempImageId;
	} // add image
	
	public void removeText()
	{
		// there is text...
		if( textSpriteId >= 0)
		{
			m_fontEngine.removeStringWithAnchor( textSpriteId );
			// Only the id is cleared; m_fontEngine keeps the last font engine.
			textSpriteId = -1;
		}
	}
	// add a text to button
	public int addText(string text, Vector2 offset, float scale, FFontEngine fontEngine)
	{
		return addText(text, offset, scale, fontEngine, FAlign.CENTER, FAlign.CENTER);
	} // addText
	
	
	public int addText(string text, Vector2 offset, float scale, FFontEngine fontEngine, FAlign xAlign, FAlign yAlign)
	{		
		Vector2 pos = m_entityEngine.m_entities[m_entityId].position + (Vector3)offset;
		int tempImageId = -1;

		tempImageId = fontEngine.createString(text, pos, scale, xAlign, yAlign);


		if (tempImageId >= 0)
		{
			m_entityEngine.addEntitySprite(m_entityId, tempImageId, fontEngine.m_spriteEngine, true);
			textSpriteId = tempImageId;
			m_fontEngine = fontEngine;
			
		}
		
		// Returns textSpriteId, so on failure the caller gets the previous text id, which is -1
		// only if no text was added. A second successful call replaces the tracked id while the
		// earlier text stays attached.
		return textSpriteId;
	} // method
	

	public int addShadowText(string text, Vector2 offset, float scale, FFontEngine fontEngine, Color p_color)
	{
		return addShadowText(text, offset, scale, fontEngine, FAlign.CENTER, FAlign.CENTER, p_color);
	} // addText
	
	
	public int addShadowText(string text, Vector2 offset, float scale, FFontEngine fontEngine, FAlign xAlign, FAlign yAlign, Color p_color)
	{		
		Vector2 spawnPosition = m_entityEngine.m_entities[m_entityId].position + (Vector3)offset;
		int tempImageId = -1;
		
		tempImageId = fontEngine.createDropShadowString( text, spawnPosition, scale, p_color, xAlign, yAlign);
		if (tempImageId >= 0)
		{
			m_entityEngine.addEntitySprite(m_entityId, tempImageId, fontEngine.m_spriteEngine, false);
			// Unlike addText, this reapplies m_scale as physical scale after attaching the text.
			m_entityEngine.setEntityPhysicalScale(m_entityId, m_scale);
			textSpriteId = tempImageId;
			m_fontEngine = fontEngine;
		}
		
		return textSpriteId;
	} // method
	

	public void setTextColor(Color color)
	{
		// Needs a text added first, since only addText and addShadowText set m_fontEngine.
		m_fontEngine.setStringColor(textSpriteId, color);
	}

	public void setTextOffset(Vector2 p_offset)
	{	
		m_fontEngine.m_spriteEngine.setSpritePosition( textSpriteId, p_offset, true );
	}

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
		// Each call multiplies the current touch rect, so calls compound as in ImageButton.
		touchSize = m_entityEngine.m_entities[m_entityId].touchData.dimensions;
		touchSize *= amount;
		
		m_entityEngine.setEntityTouchRect(m_entityId, touchSize, true);	
		
		// reposition button 
		if(reposition)
		{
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
	public void setActive(bool setActive, bool showVisually = true)
	{
		// Unlike ImageButton, visuals are applied on every call, even when the state does not
		// change.
		if (showVisually)
		{
			
			
			if (useInactiveFrame)
			{
				if (setActive)
				{
					setFrame(activeFrame, isFlipped);
				}else{
					setFrame(inactiveFrame, isFlipped);
				}
			} else
			{
				if (!setActive)
				{
					m_entityEngine.setEntityColor(m_entityId, new Color(0.2f, 0.2f, 0.2f), false);
					
				}
				else
				{
					m_entityEngine.setEntityColor(m_entityId, new Color(0.5f, 0.5f, 0.5f), false);
				}
			} // insist on setting colors...		
			
			
		}
		
		// change status
		active = setActive;
		
		// stop pressing
		if (!active)
		{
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
				// Restores the scale saved when hiding, or the constructor scale if the button was
				// never hidden.
				m_entityEngine.setEntityVisualScale(m_entityId, m_scale);
			}
			// scene
			else
			{
				if (scaleSpriteOnly)
				{
					m_spriteEngine.removeTweens(spriteId);
					m_spriteEngine.setSpriteScale(spriteId, Main.m_globalSizeScale);
				}
				else
				{
					// Only scale tweens are stopped, so the scale read below is frozen wherever
					// the tween was. Example: hidden mid-press at 1.1, the button comes back at
					// 1.1.
					m_entityEngine.removeEntityTweensWithProperty(m_entityId, TweenProperty.scale);
				}
				
				// save base scale to be able to reset it later...
				m_scale = m_entityEngine.m_entities[m_entityId].visualData.scale;		
				
				// m_scale now holds the visual scale from before hiding. addShadowText, the
				// addControllerShortCut default and scaleTouchAreaBy alignment all read it
				// afterwards.
				m_entityEngine.setEntityVisualScale(m_entityId, 0f);
			}
			
			// save status
			isVisible = show;
			
		} // changed
		
		// Runs on every call, so touch data is off exactly while the button is hidden.
		m_entityEngine.m_entities[m_entityId].hasTouchData = isVisible;
	} // visibility
	
	
	// set scene order
	public void setOrder(int order)
	{
		// No null check here, unlike ImageButton.setOrder.
		m_spriteEngine.setSpriteOrder(spriteId, order, true);
		
		
		// this will execute in the given scene
		m_entityEngine.setEntityOrder(m_entityId, order);
	}
	
	
	// set rotation
	public void setRotation(float angle)
	{
		m_entityEngine.setEntityRotation(m_entityId, new Vector3(0, 0, angle));
	}
	
	public void setHighligtedBackground( bool highlight )
	{
		if( usePressedFrame && highlight )
		{
			setFrame( pressedFrame, isFlipped );
		}
		else
		{
			setFrame( activeFrame, isFlipped );			
		}
	}
	
	
	// update method
	override public void update ()
	{
		// reset variables
		wasReleased = false;
		wasPressed  = false;
		
		// change colors or sizes.
		if(m_blink && active)
		{
			
			// we'll need multiple scale setting combos, so let's save some
			Vector3 a = new Vector3(1, 0, 0);
			// With m_blinkSpeed 5, the sine below has a period of about 1.26 seconds, so each half
			// lasts about 0.63 seconds. Real time keeps the blink running when Time.timeScale is
			// 0.
			Vector3 b = new Vector3(1.15f, 0, 0);
			
			// check for sine being > 0
			if(Mathf.Sin( Time.realtimeSinceStartup * m_blinkSpeed ) > 0)
			{
				// this button changes frame
				if(usePressedFrame)
				{
					setFrame(pressedFrame, isFlipped);
				}else if( useColors )
				{
					m_spriteEngine.setSpriteColor( spriteId, pressedColor );
					
					if( textSpriteId >= 0 )
					{
						m_fontEngine.setStringColor( textSpriteId, textPressedColor );
					}
				}else if(!m_blinkScaledUp){
					// Starts the grow tween once per positive half instead of restarting it every
					// frame.
					m_blinkScaledUp = true;
					if(!scaleSpriteOnly)
					{
						m_entityEngine.removeEntityTweensWithProperty(m_entityId, TweenProperty.scale);
						
						// set new tween
						m_entityEngine.addEntityTween(m_entityId, TweenProperty.scale, TweenStyle.out_elastic, a, b, 0.4f, 0);
					}else{
						
						m_spriteEngine.removeTweens( spriteId );
						
						// set new tween
						m_spriteEngine.addTweenToSprite( spriteId, TweenProperty.scale, TweenStyle.out_elastic, Vector3.one * Main.m_globalSizeScale, Vector3.one * Main.m_globalSizeScale * 1.20f, 0.4f, 0.0f ); 						
					}
				} // setting sprite properties 
			}
			else // sine inactive...
			{
				if(usePressedFrame)
				{
					setFrame(activeFrame, isFlipped);
				}else if( useColors )
				{
					m_spriteEngine.setSpriteColor( spriteId, basicColor );
					
					if( textSpriteId >= 0 )
					{
						m_fontEngine.setStringColor( textSpriteId, textBasicColor );
					}
				}
				else
				{
					// The negative half snaps back every frame and re-arms the next grow tween.
					m_blinkScaledUp = false;
					if(!scaleSpriteOnly)
					{
						m_entityEngine.removeEntityTweens(m_entityId);  
						m_entityEngine.setEntityVisualScale(m_entityId, a.x);
					}else{
						m_spriteEngine.removeTweens( spriteId ); 
						m_spriteEngine.setSpriteScale( spriteId, Main.m_globalSizeScale );
					}
				}				
			}
			
		}
	} // method
	
	// change frame and flipping
	public void setFrame(FFrame frame, bool flipX)
	{
		if (flipX)
		{
			frame.flipX = true;
		}
		// Only the frame changes and the sprite dimensions stay as they were, unlike
		// ImageButton.setFrame.
		m_spriteEngine.setSpriteFrame(spriteId, frame);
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
							// this button changes frame
							if(usePressedFrame)
							{
								setFrame(pressedFrame, isFlipped);
							}else if( useColors )
							{
								m_spriteEngine.setSpriteColor( spriteId, pressedColor );
								
								if( textSpriteId >= 0 )
								{
									m_fontEngine.setStringColor( textSpriteId, textPressedColor );
								}
							}
							else
							{
								// Entity mode grows to 1.15; sprite-only mode grows to 1.2 times
								// the global size scale.
								if (!scaleSpriteOnly)
								{
									m_entityEngine.removeEntityTweensWithProperty(m_entityId, TweenProperty.scale);
									
									// set new tween
									m_entityEngine.addEntityTween(m_entityId, TweenProperty.scale, TweenStyle.out_elastic, a, b, 0.4f, 0f);
								}
								else
								{
									
									m_spriteEngine.removeTweens( spriteId );
									
									// set new tween
									m_spriteEngine.addTweenToSprite( spriteId, TweenProperty.scale, TweenStyle.out_elastic, Vector3.one * Main.m_globalSizeScale, Vector3.one * Main.m_globalSizeScale * 1.20f, 0.4f, 0.0f ); 
								}
							} // setting sprite properties 	                                
						} // operation on entity
					}
						break;
						
					// Only a held press is undone, so a release or roll-out without one leaves the
					// visuals alone.
					case TouchEventType.release:
					case TouchEventType.rollOut:
					{
						// button is active - note: please evaluate eventType instead... oh, whatever...
						if (isDown)
						{
							// reset status
							wasPressed = false;
							isDown = false;
							
							// this button changes frame
							if(usePressedFrame)
							{
								setFrame(activeFrame, isFlipped);
							}else if( useColors )
							{
								m_spriteEngine.setSpriteColor( spriteId, basicColor );
								
								if( textSpriteId >= 0 )
								{
									m_fontEngine.setStringColor( textSpriteId, textBasicColor );
								}
							}
							else
							{
								if(!scaleSpriteOnly)
								{
									m_entityEngine.removeEntityTweensWithProperty(m_entityId, TweenProperty.scale);
									
									// set new tween
									m_entityEngine.addEntityTween(m_entityId, TweenProperty.scale, TweenStyle.linear, b, a, 0.02f,0);
								}else{
									m_spriteEngine.removeTweens( spriteId ); 
									
									m_spriteEngine.setSpriteScale( spriteId, Main.m_globalSizeScale );
								}
							} // setting sprite properties  
						}
					}
						break;
						
					case TouchEventType.releaseOutside:
					{
						// reset status
						wasPressed = false;
						isDown = false;
						
						// this button changes frame
						if(usePressedFrame)
						{
							setFrame(activeFrame, isFlipped);
						}else if( useColors )
						{
							m_spriteEngine.setSpriteColor( spriteId, basicColor );
							
							if( textSpriteId >= 0 )
							{
								m_fontEngine.setStringColor( textSpriteId, textBasicColor );
							}
						}
						else
						{
							// remove current scaling tweens
							m_entityEngine.removeEntityTweens(m_entityId);
							
							// set scalings
							m_entityEngine.setEntityVisualScale(m_entityId, a.x);
						}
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
					playSound();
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
					Main.anyButtonPressed = true;
				}
			}
			else
			{
				isDown = false;
			}
			
		} // start condition...
	} // event handler

	// method for playing the sound when activated for manger buttons
	public void playSound( bool condition = true )
	{
		// condition lets callers suppress the sound without touching disableSound.
		if(isVisible && !disableSound && condition)
		{
			Main.m_soundEngine.playSound(AudioStorage.get(m_soundId), 1f, false, "DoNotRemoveWhenPaused");
		}
	}
    
} // class
