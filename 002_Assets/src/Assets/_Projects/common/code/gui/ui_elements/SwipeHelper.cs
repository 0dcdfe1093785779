/*
 * Plays a looping swipe hint: an arrow entity slides 180 scaled units across its position, fading
 * in and out, and reverses direction on each pass. The constructor builds the hidden arrow, and
 * update drives the loop with a frame countdown.
 */
using UnityEngine;


public class SwipeHelper : UiEntityBase {
	const int animDelay = 40;
	public  FSpriteEngine  m_spriteEngine;
	public  FFontEngine    m_fontEngine;
	private Vector2        m_pos;
	private float          m_scale;
	private int            textSpriteId;
	private int            m_arrowEntId;
	private int            animDir = -1;
	private int            animTimer;
	private int            m_headSpriteId;
	private int            m_bodySpriteId;
	
	public SwipeHelper (Vector2 pos, FEntityEngine entityEngine, FSpriteEngine spriteEngine, FFontEngine fontEngine) {
		m_spriteEngine = spriteEngine;
		m_entityEngine = entityEngine;
		m_fontEngine = fontEngine;
		m_scale = 0.6f;
		float localScale = m_scale*Main.m_globalSizeScale;
		
		m_pos = pos;
		m_arrowEntId = m_entityEngine.addEntity(EntityType.UiElement, m_pos);
		
		if (m_arrowEntId >= 0) {
			m_entityEngine.initEntityLogic(m_arrowEntId, this);
			
			Vector2 posOffset = new Vector2(0, 0);
			
			// The head sits at the entity origin and the body 45 units behind it, both at half
			// scale and mirrored horizontally.
			m_headSpriteId = m_entityEngine.createEntitySprite(m_arrowEntId, m_spriteEngine, Vector3.zero, FrameData.get(SpriteFrame.SWIPEHELP_ARROW_HEAD));
			m_spriteEngine.setSpriteScale(m_headSpriteId, 0.5f);
			m_bodySpriteId = m_entityEngine.createEntitySprite(m_arrowEntId, m_spriteEngine, new Vector2(-45, 0), FrameData.get(SpriteFrame.SWIPEHELP_ARROW));
			m_spriteEngine.setSpriteScale(m_bodySpriteId, 0.5f);
		
			
			m_entityEngine.setEntityPosition(m_arrowEntId, m_pos + posOffset);
			m_entityEngine.setEntityPhysicalScale(m_arrowEntId, localScale);
			// The arrow starts invisible; only the alpha tweens in update reveal it.
			m_entityEngine.setEntityAlpha(m_arrowEntId, 0);
			
			animTimer = 0;
			// With the timer at 0, the first update starts a sweep at once.
			animDir = 1;
			
			m_spriteEngine.flipSprite(m_headSpriteId, true, false);
			m_spriteEngine.flipSprite(m_bodySpriteId, true, false);
		}
	}
	

	public override void update() {

		// Each sweep tweens the position from 90 scaled units on one side to 90 on the other over
		// 0.25, fades in over 0.1, and fades out with a second tween given 0.15 as its last
		// argument. With animDir 1 the first sweep runs from x-90 to x+90 and the next one back
		// again.
		if(animTimer <= 0)
		{
			m_spriteEngine.flipSprite(m_headSpriteId, true, false);
			m_spriteEngine.flipSprite(m_bodySpriteId, true, false);
			m_entityEngine.addEntityTween(m_arrowEntId, TweenProperty.position, TweenStyle.linear, m_pos + new Vector2(-90,0)*Main.m_globalSizeScale*animDir, m_pos + new Vector2(90,0)*Main.m_globalSizeScale*animDir, 0.25f, 0);
			m_entityEngine.addEntityTween(m_arrowEntId, TweenProperty.alpha, TweenStyle.linear, new Vector2(0,0), new Vector2(1,0), 0.1f, 0);
			m_entityEngine.addEntityTween(m_arrowEntId, TweenProperty.alpha, TweenStyle.linear, new Vector2(1,0), new Vector2(0,0), 0.1f, 0.15f);

			animDir *= -1;
			// The countdown then runs for 40 frames, so a new sweep starts every 41 updates.
			animTimer = animDelay;
		}
		else
		{
			animTimer--;
		}
	}
	
	public override void destroy() {
		m_entityEngine.removeEntity(m_arrowEntId);
	}
}
