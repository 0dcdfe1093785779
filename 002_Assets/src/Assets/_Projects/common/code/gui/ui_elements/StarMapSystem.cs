/*
 * Builds one selectable world tile on the star map: a background icon with a child planet icon,
 * the system's name, a star tally and, for worlds not yet earned, a lock overlay. The constructor
 * registers a UI entity with the entity engine and attaches its sprites and texts to it, so
 * setPosition and destroy act on the whole tile through that entity. A world is locked when the
 * saved star total is below the system's needed count, unless demo mode is on; id 12 is handled as
 * a final world that has no SolarSystem entry. Touch events update isDown and wasReleased, and
 * update clears wasReleased on every call. setHighlightedWorld recolours and rescales the name
 * only while a controller is connected.
 */
using UnityEngine;

public class StarMapSystem : UiEntityBase {
	FSpriteEngine m_spriteEngine;
	FSpriteEngine m_iconSpriteEngine;
	FFontEngine m_planetNameFontEngine;
	FFontEngine m_starsFontEngine;
	
	public bool canScroll;
	
	public int m_lockBgSpriteId = -1;
	public int m_lockFgSpriteId = -1;
	public int m_textLastWorldSpriteId = -1;

	int nameTextId = -1;
	
	public Vector2 m_offset;
	
	public bool isDown;
	public bool wasReleased;
	
	bool m_isLocked;
	/// <summary>
	/// Static, so it is shared by every tile; each constructor overwrites it, and it holds the
	/// value set by the tile built most recently.
	/// </summary>
	static bool m_isLastWorld;
	
	SolarSystem m_system;
	int m_bgSpriteId;
	/// <summary>
	/// Half the global size scale; used for the background sprite, the text offsets and the touch
	/// rectangle.
	/// </summary>
	float m_scale;
	
	public StarMapSystem (int id, Vector2 offset, FEntityEngine entityEngine, FSpriteEngine spriteEngine, FSpriteEngine iconSpriteEngine, FFontEngine fontEngine) {
		m_spriteEngine = spriteEngine;
		m_iconSpriteEngine = iconSpriteEngine;
		m_entityEngine = entityEngine;
		m_planetNameFontEngine = fontEngine;
		m_starsFontEngine = Main.m_menuScene.m_fontEngineSmall;
		m_offset = offset;
		
		m_scale = Main.m_globalSizeScale*0.5f;
		
		// Unscaled touch area; its height also places the texts, e.g. the name at offset +
		// (0,-200)*m_scale and the tally at (15,-245)*m_scale.
		Vector2 touchRect = new Vector2(170,220);

		if (id == 12){
			m_isLocked = true;
			m_isLastWorld = true;
		} else {
			// Id 12 never reaches this lookup, so m_system stays null for it; every later read of
			// m_system sits behind !m_isLastWorld.
			m_system = SolarSystems.systems[id];
			
			// Example: with 30 stars saved and 35 needed, the world is locked outside demo mode.
			m_isLocked = !Main.IsDemoModeEnabled() && (Options.stat_starCount < m_system.neededStarCount);
			m_isLastWorld = false;
			if (id == 11) {
				// Only the tile with id 11 publishes its unlock state globally.
				Main.s_isLastLevelUnlocked = !m_isLocked;
			}
		}
		
		m_entityId = m_entityEngine.addEntity(EntityType.UiElement, offset);
		// A negative id means the entity could not be added; the tile then gets no sprites, texts
		// or touch rectangle.
		if (m_entityId >= 0) {
			m_entityEngine.initEntityLogic(m_entityId, this);
			// Invisible parent sprite offset to the left; the planet icon is attached to it, and
			// the scale is set on this parent.
			m_bgSpriteId = m_entityEngine.createEntitySprite(m_entityId, m_iconSpriteEngine, new Vector2(-75,0), FrameData.get(SpriteFrame.EMPTY));
			m_iconSpriteEngine.setSpriteOrder(m_bgSpriteId, -130);
			
			
			if (m_isLocked) {
				m_iconSpriteEngine.setSpriteColor(m_bgSpriteId, Color.black);
			}
			
			
			int planetSpriteId ;
			if(m_isLastWorld)
			{
				planetSpriteId = m_iconSpriteEngine.addSprite(new Vector2(80,0) + offset,FrameData.get(SpriteFrame.SOLAR_SYSTEM_ICON_13));
			}
			else if (id == 10) {
				// The icon frame is chosen by offset from the first icon frame, e.g. id 3 uses
				// SOLAR_SYSTEM_ICON_0 + 3.
				planetSpriteId = m_iconSpriteEngine.addSprite(new Vector2(80,0) + offset, FrameData.get(SpriteFrame.SOLAR_SYSTEM_ICON_0 + id));
			} else {
				planetSpriteId = m_iconSpriteEngine.addSprite(new Vector2(80,0) + offset, FrameData.get(SpriteFrame.SOLAR_SYSTEM_ICON_0 + id));
			}
			m_iconSpriteEngine.setSpriteOrder(planetSpriteId, -100);
			m_iconSpriteEngine.addChildToSprite(m_bgSpriteId, planetSpriteId);
			m_iconSpriteEngine.setSpriteScale(m_bgSpriteId, m_scale);

			if (!m_isLastWorld) {
				nameTextId = m_planetNameFontEngine.createDropShadowString(m_system.name.ToUpper(), offset + new Vector2(0,-touchRect.y+20)*m_scale, 1.0f*Main.m_globalSizeScale/2, Colors.solarSystemName, FAlign.CENTER, FAlign.CENTER);
				m_entityEngine.addEntitySprite(m_entityId, nameTextId, m_planetNameFontEngine.m_spriteEngine, false);
			
				if (!m_isLocked) {
					int starsCount = 0;
					// Example: 5 missions at 3 stars each gives 15 indices; the loop sums one
					// saved int per index, keyed with id+1, and Unity returns 0 for keys never
					// saved.
					int maxStarsInSystem = m_system.missionCount*Missions.MaxWonStarsPerMission;

					for (int i = 0; i < maxStarsInSystem; ++i)
					{
						// get mapping between  missions and stars for the current system
						starsCount += PlayerPrefs.GetInt( Missions.getMissionIdString(id+1,i));
					}

					// Example text: "7 / 15".
					string starCountString = (starsCount) + " / " + (maxStarsInSystem);

					int starText = m_starsFontEngine.createString(starCountString, offset + new Vector2(15,-touchRect.y-25)*m_scale, 0.7f*Main.m_globalSizeScale/2, FAlign.CENTER, FAlign.CENTER);
					m_entityEngine.addEntitySprite(m_entityId, starText, m_starsFontEngine.m_spriteEngine, true);
					m_starsFontEngine.setStringColor(starText, Colors.solarSystemStars);
					// Puts the star icon half the measured text width plus 10 to the left of the
					// centre, so it sits just before the centred string.
					int starSprite = m_entityEngine.createEntitySprite(m_entityId, Main.m_menuScene.m_uiSpriteEngine3, new Vector2(-m_starsFontEngine.getStringWidth(starCountString, 0.7f)/2 - 10, -touchRect.y-20)*m_scale, FrameData.get(SpriteFrame.STAR_BIG));
					Main.m_menuScene.m_uiSpriteEngine3.setSpriteScale(starSprite, 0.5f*Main.m_globalSizeScale/2);
				} else {
					// If locked, display how many stars are needed
					string starCountString = (m_system.neededStarCount) + " " + Strings.get(StringID.REQUIRED);

					int starText = m_starsFontEngine.createString(starCountString, offset + new Vector2(15,-touchRect.y-25)*m_scale, 0.7f*Main.m_globalSizeScale/2, FAlign.CENTER, FAlign.CENTER);
					m_entityEngine.addEntitySprite(m_entityId, starText, m_starsFontEngine.m_spriteEngine, true);
					m_starsFontEngine.setStringColor(starText, Colors.solarSystemStars);
					int starSprite = m_entityEngine.createEntitySprite(m_entityId, Main.m_menuScene.m_uiSpriteEngine3, new Vector2(-m_starsFontEngine.getStringWidth(starCountString, 0.7f)/2 - 10, -touchRect.y-20)*m_scale, FrameData.get(SpriteFrame.STAR_BIG));
					Main.m_menuScene.m_uiSpriteEngine3.setSpriteScale(starSprite, 0.5f*Main.m_globalSizeScale/2);
				
					// The lock front and back sit 40 units apart with draw orders 100 and 50;
					// their ids are kept in the public fields.
					Vector2 posAdd = new Vector2(0,-20);
					int fgSpriteId = m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, posAdd, FrameData.get(SpriteFrame.SOLAR_SYSTEM_LOCK_FRONT));
					m_spriteEngine.setSpriteScale(fgSpriteId, 0.7f);
					m_spriteEngine.setSpriteOrder(fgSpriteId, 100);
				
					m_lockFgSpriteId = fgSpriteId;
					
					int bgSpriteId = m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, posAdd + new Vector2(0,40), FrameData.get(SpriteFrame.SOLAR_SYSTEM_LOCK_BACK));
					m_spriteEngine.setSpriteScale(bgSpriteId, 0.7f);
					m_spriteEngine.setSpriteOrder(bgSpriteId, 50);
				
					m_lockBgSpriteId = bgSpriteId;
				}
			}
			m_entityEngine.setEntityOrder(m_entityId, -30);
			// Example: with m_scale 1 the touch area is 170 by 220; with 0.5 it is 85 by 110.
			m_entityEngine.setEntityTouchRect(m_entityId, touchRect*m_scale, true);
			
		}
	}
	
	public bool IsLocked {
		
		get { return m_isLocked; }
	}
	
	public void setPosition(Vector2 pos) {
		m_entityEngine.setEntityPosition(m_entityId, pos + m_offset);
	}

	/// <summary>
	/// Reads six hex digits as red, green and blue and returns an opaque colour; a shorter string
	/// makes Substring throw, and non-hex digits make byte.Parse throw.
	/// </summary>
	private Color HexToColor(string hex)
	{
	    byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
	    byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
	    byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
	    return new Color32(r,g,b, 255);
	}
	
	public void setHighlightedWorld(bool highlighted) {
		// Without a controller the call changes nothing, canScroll included.
		if (!ControllerMapping.isControllerConnected()) {
			return;
		}
		if (highlighted) {
			canScroll = true;
			// The final world never creates a name, so only canScroll changes for it.
			if (nameTextId >= 0) {
				m_planetNameFontEngine.setStringColor(nameTextId, HexToColor("CC00FF"));
				m_planetNameFontEngine.setStringScale(nameTextId, 1.2f);
			}
		} else {
			canScroll = false;
			if (nameTextId >= 0) {
				m_planetNameFontEngine.setStringColor(nameTextId, HexToColor("FFFFFF"));
				m_planetNameFontEngine.setStringScale(nameTextId, 1);
			}
		}
	}
	
	public override void update() {
		wasReleased = false;
	}
	
	public override void destroy() {
		m_entityEngine.removeEntity(m_entityId);
	}
	
	public void releaseTouch () {
		// Runs a release-outside as if it had begun inside, which clears isDown and wasReleased,
		// then resets the entity's touch data so the next event is not taken as part of the same
		// contact.
		handleTouch(TouchEventType.releaseOutside, true, -1);
		m_entityEngine.m_entities[m_entityId].touchData.contactStartedInside = false;
		m_entityEngine.m_entities[m_entityId].touchData.fingerId = -1;
	}
	
	public override void handleTouch(TouchEventType eventType, bool touchStartedFromInside, int touchId) {
		// While a popup is shown, every touch is dropped and isDown and wasReleased keep their
		// values.
		if (UiNotifications.popupOnScreen) {
			return;
		}
		
		if (touchStartedFromInside) {
			switch (eventType) {
				case TouchEventType.press:
				case TouchEventType.rollIn: {
					isDown = true;
					} break;

				case TouchEventType.release:
				case TouchEventType.rollOut: {
					// A release counts as a tap only if a press or roll-in set isDown first; a
					// roll-out clears isDown without flagging a tap.
					if (isDown) {
						isDown = false;
						if (eventType == TouchEventType.release) {
							wasReleased = true;
						}
					}
					} break;

				case TouchEventType.releaseOutside: {
					if (isDown) {
						isDown = false;
					}
					wasReleased = false;
					} break;
			}
		}
	}
}
