/*
 * Builds a star-count badge: the saved star count as right-aligned text with a star sprite just
 * left of it, grouped under one UI entity that pops in with an elastic scale tween.
 */
using UnityEngine;

public class StarCounter : UiEntityBase {
	public FSpriteEngine m_spriteEngine;
	public FFontEngine m_fontEngine;
	private Vector2 m_pos;
	private float m_scale;
	int textSpriteId;
	
	public StarCounter(Vector2 pos, FEntityEngine entityEngine, FSpriteEngine spriteEngine, FFontEngine fontEngine) {
		m_spriteEngine = spriteEngine;
		m_entityEngine = entityEngine;
		m_fontEngine = fontEngine;
		m_scale = 0.5f;
		float localScale = m_scale*Main.m_globalSizeScale;
		
		m_pos = pos;
		m_entityId = m_entityEngine.addEntity(EntityType.UiElement, m_pos);
		// If the entity engine returns a negative id, nothing is built and the counter stays
		// empty.
		if (m_entityId >= 0) {
			string str = Options.stat_starCount.ToString();
			textSpriteId = m_fontEngine.createString(str, m_pos, 1.2f, FAlign.RIGHT, FAlign.CENTER);
			m_entityEngine.addEntitySprite(m_entityId, textSpriteId, m_fontEngine.m_spriteEngine, true);
			m_fontEngine.setStringColor(textSpriteId, Colors.starcount);
		
			// The text is right-aligned on the entity origin, so subtracting its width puts the
			// star left of the first digit, 30 units further out; the width is measured at scale
			// 1.0.
			int starSpriteId = m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, new Vector2(-m_fontEngine.getStringWidth(str, 1.0f) - 30, 4), FrameData.get(SpriteFrame.STAR_BIG));
			m_spriteEngine.setSpriteScale(starSpriteId, 0.8f);
			m_spriteEngine.setSpriteOrder(starSpriteId, 1000);
			
			m_entityEngine.setEntityPosition(m_entityId, m_pos);
			// The badge is scaled to 0.5 times the global size scale, so a global scale of 2
			// renders it at 1.0.
			m_entityEngine.setEntityPhysicalScale(m_entityId, localScale);
			m_entityEngine.addEntityTween(m_entityId, TweenProperty.scale, TweenStyle.out_elastic, new Vector2(0, 1), new Vector2(1, 0), 0.25f, 0);
		}
	}
}
