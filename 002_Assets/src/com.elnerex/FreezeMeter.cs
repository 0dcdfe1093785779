/*
 * Displays the flying rabbid's temperature as text: the constructor registers a UI entity carrying
 * an empty white string sprite, and each update rewrites that string from the scene or hides it.
 */
using UnityEngine;

public class FreezeMeter : UiEntityBase 
{
	private GameScene m_scene;
	
	public FSpriteEngine m_spriteEngine;
	public FFontEngine m_fontEngine;
	
	private Vector2 m_pos;
	private float m_scale;
	
	private int textSpriteId;
	
	
	public FreezeMeter(Vector2 pos, FEntityEngine entityEngine, FSpriteEngine spriteEngine, FFontEngine fontEngine) 
	{
		
		m_scene = Main.m_gameScene;
		
		m_spriteEngine = spriteEngine;
		m_entityEngine = entityEngine;
		m_fontEngine = fontEngine;
		
		m_scale = 0.5f;
		
		
		// Physical scale is 0.5 times the global factor, so a global factor of 2 gives 1.0.
		float scale = m_scale * Main.m_globalSizeScale;
		
		m_pos = pos;
		
		m_entityId = m_entityEngine.addEntity(EntityType.UiElement, m_pos);
		
		// A negative id means no entity was added, so no text sprite is created or attached.
		if (m_entityId >= 0) 
		{
			m_entityEngine.initEntityLogic(m_entityId, this);

			textSpriteId = m_fontEngine.createString(string.Empty, m_pos, 1.0f);
			
			m_entityEngine.addEntitySprite(m_entityId, textSpriteId, m_fontEngine.m_spriteEngine, true);

			m_fontEngine.setStringColor(textSpriteId, Color.white);
			
			m_entityEngine.setEntityPosition(m_entityId, m_pos);
			
			m_entityEngine.setEntityPhysicalScale(m_entityId, scale);
		}
	}
	
	public override void update() 
	{
		
		float temperature = m_scene.m_flyingRabbid.m_temperature;
		
		
		
		if (textSpriteId >= 0) 
		{
			if (temperature != 0) 
			{
			    // Temperature is scaled by 100 and truncated toward zero, so 0.257 shows as "T:
			    // 25".
			    m_fontEngine.createString(textSpriteId, "T: " + (int)(temperature * 100), 1.0f, FAlign.CENTER, FAlign.CENTER);
			}
			else
			{
				m_fontEngine.m_spriteEngine.setSpriteVisibility(textSpriteId, false, true);
			}
		}
	}
}
