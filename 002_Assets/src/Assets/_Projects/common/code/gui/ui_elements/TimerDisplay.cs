/*
 * Shows the race time as a text string attached to a UI entity and slides that entity in and out
 * with position tweens. The constructor creates the entity and the first string; update calls
 * refresh on every call so the text follows Timer.TimerValue. animateOut starts a countdown that
 * later strips the entity's sprites, and animatingOut stops refresh from creating a new string in
 * the meantime. update starts animateIn after a delay once m_shown is false.
 */
using UnityEngine;

public class TimerDisplay : UiEntityBase {
	public static bool refreshPanel;
	public static bool refreshCheckpoints;
	
	public FSpriteEngine m_spriteEngine;
	public FFontEngine m_fontEngine;
	private Vector2 m_pos;
	private float m_scale;
	/// <summary>
	/// -1 when idle; animateOut sets it to 30, and update counts it down and removes the sprites
	/// when it reaches 0.
	/// </summary>
	int m_destroyTimer;
	bool animatingOut;
	public bool m_shown;
	/// <summary>
	/// Counts down from 10 update calls before animateIn runs; it only matters once m_shown has
	/// been set false, since it starts true.
	/// </summary>
	private int m_showDelay;

	private int m_textSpriteId;
	
	public TimerDisplay (Vector2 pos, FEntityEngine entityEngine, FSpriteEngine spriteEngine, FFontEngine fontEngine) {
		m_spriteEngine = spriteEngine;
		m_entityEngine = entityEngine;
		m_fontEngine = fontEngine;
		m_scale = 0.5f;
		m_pos = pos;
		
		m_entityId = -1;
		m_destroyTimer = -1;
		m_shown = true;
		m_showDelay = 10;
		
		m_entityId = m_entityEngine.addEntity(EntityType.UiElement, m_pos);
		if (m_entityId >= 0) {
			m_entityEngine.initEntityLogic(m_entityId, this);
			m_entityEngine.setEntityPosition(m_entityId, m_pos);
			m_entityEngine.setEntityPhysicalScale(m_entityId, m_scale*Main.m_globalSizeScale);
			animatingOut = false;
		}
		m_showDelay = 10;
		m_destroyTimer = -1;
		m_textSpriteId = -1;
		
		refresh();
	}
	
	public void refresh () {
		float scale = 0.8f;
		string str;
		float yOffset = 0;

		scale = 1.1f;
		str = ToolBox.getTimeStringFromSeconds(Timer.TimerValue);
		yOffset = 5;

		// A new string is created only when none exists and no out-animation is running; otherwise
		// the existing string is rewritten by its id.
		if (m_textSpriteId < 0 && !animatingOut){
			  
			m_textSpriteId = m_fontEngine.createString(str, m_pos + new Vector2(0, yOffset), scale, FAlign.CENTER, FAlign.BOTTOM);
			m_entityEngine.addEntitySprite(m_entityId, m_textSpriteId, m_fontEngine.m_spriteEngine, true);
			m_fontEngine.setStringColor(m_textSpriteId, Colors.raceTime);
			m_fontEngine.setStringAlpha(m_textSpriteId, 0.9f);
		}else{
			m_fontEngine.createString(m_textSpriteId, str, scale, FAlign.CENTER, FAlign.BOTTOM);
		}
		refreshPanel = false;
	}

	public void animateIn () {
		
		// Example: with a global size scale of 2, the hidden position is 200 units below the shown
		// one.
		Vector2 posHidden = m_pos - new Vector2(0, 100)*Main.m_globalSizeScale;
		Vector2 posShown = m_pos;
		
		m_entityEngine.setEntityPosition(m_entityId, posHidden);
		m_entityEngine.setEntityPosition(m_entityId, posHidden);
		
		if (animatingOut) {
			// Drops the out-tween so only the new in-tween moves the entity.
			m_entityEngine.removeEntityTweens(m_entityId);
		}
		animatingOut = false;
		float delay = 0.125f;
		
		// Slides for 0.25 after a 0.125 delay.
		m_entityEngine.addEntityTween(m_entityId, TweenProperty.position, TweenStyle.linear, (posHidden), (posShown), 0.25f, delay);

		m_shown = true;
	}


	public void animateOut (bool instant) {
		
		Vector2 posHidden = m_pos - new Vector2(0, 100)*Main.m_globalSizeScale;
		Vector2 posShown = m_pos;
		
		if (instant == true) {
			m_entityEngine.setEntityPosition(m_entityId, posHidden);
		} else {
			m_entityEngine.addEntityTween(m_entityId, TweenProperty.position, TweenStyle.linear, posShown, posHidden, 0.25f, 0);
		}
		
		
		animatingOut = true;
		// The sprites are removed 30 update calls later, whether or not the slide was instant.
		m_destroyTimer = 30;
	}
	
	public override void update () {
		if (!m_shown) {
			if (m_showDelay <= 0) {
				animateIn();
			} else {
				m_showDelay--;
			}
		}
		
		refresh();
		if (Missions.s_didCompleteMission) {
			refresh();
		}
		
		if (m_destroyTimer >= 0) {
			// At 0 the sprites go and the string id is reset; the next decrement leaves the timer
			// at -1, which ends the countdown.
			if (m_destroyTimer == 0) {
				m_entityEngine.removeAllEntitySprites(m_entityId);
				m_textSpriteId = -1;
			}
			m_destroyTimer--;
		}
	}
}
