/*
 * Shows the travelled distance as one UI entity. The entity carries a frame sprite, a "DISTANCE"
 * label, a number field and a rotated arm, so all of them move and scale together. The constructor
 * parks it 200 above m_pos. animateIn and animateOut tween it between an offset and m_pos.
 * animateSideways moves m_pos itself, so later tweens start from the new spot. Every update
 * rewrites the number from the game scene's travelled distance.
 */
using System;
using UnityEngine;

public class DistanceMeter : UiEntityBase 
{
	public FSpriteEngine m_spriteEngine;
	public FFontEngine m_fontEngine;
	
	private Vector2 m_pos;
	private float m_scale;
	
	private int textFieldId;
	
	private bool animatingOut;
	
	public bool hasRecordAddOn;
	
	private int recordSpriteId1;
	private int recordSpriteId2;

	
	public DistanceMeter(Vector2 pos, FEntityEngine entityEngine, FSpriteEngine spriteEngine, FFontEngine fontEngine) 
	{
		m_spriteEngine = spriteEngine;
		m_entityEngine = entityEngine;
		m_fontEngine = fontEngine;
		
		m_scale = 0.6f;

		
		// The physical scale is the meter's own 0.6 times the global UI scale, and it is applied
		// once the sprites exist.
		float scale = m_scale * Main.m_globalSizeScale;
		
		m_pos = pos;
		
		m_entityId = m_entityEngine.addEntity(EntityType.UiElement, m_pos);
		
		if (m_entityId >= 0) 
		{
			m_entityEngine.initEntityLogic(m_entityId, this);

			FFrame frame = FrameData.get(SpriteFrame.DISTANCE_METER);

			m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, Vector2.zero, frame);

            int labelId = m_fontEngine.createString("Distance".ToUpper(), m_pos + new Vector2(-80, 25), 0.45f);

            m_entityEngine.addEntitySprite(m_entityId, labelId, m_fontEngine.m_spriteEngine, true);

            m_fontEngine.setStringColor(labelId, ToolBox.getDoubleColor(255,160,2,255));
			
			// Starts empty; update fills it every frame.
			textFieldId = m_fontEngine.createString(string.Empty,  m_pos + frame.offset, 0.85f);

			m_entityEngine.addEntitySprite(m_entityId, textFieldId, m_fontEngine.m_spriteEngine, true);

            m_fontEngine.setStringColor(textFieldId, Colors.highscoreDisplayText);

			FFrame arm1Frame = FrameData.get(SpriteFrame.MENU_SCREEN_ARM_1);

			int arm1Id = m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, new Vector2(0,55), arm1Frame);

			// Turns the arm 90 degrees about z and sorts it at -20 so it falls behind the frame.
			m_spriteEngine.rotateSprite(arm1Id, new Vector3(0,0,90), false);

			m_spriteEngine.setSpriteOrder(arm1Id,-20,false);
			
			m_spriteEngine.setSpriteScale(arm1Id, 0.8f);


			animatingOut = false;
			
			
			// Starts 200 units above its resting spot; animateIn later tweens it from 100 above
			// down to m_pos.
			m_entityEngine.setEntityPosition(m_entityId, m_pos + new Vector2(0,200));
			
			m_entityEngine.setEntityPhysicalScale(m_entityId, scale);
		}
		
		hasRecordAddOn = false;

        
	}

	public void createRecordAddOn() 
	{
		if (hasRecordAddOn == false) 
		{
			hasRecordAddOn = true;
		}
	}
	public void removeRecordAddOn() 
	{
		if (hasRecordAddOn == true) 
		{
			hasRecordAddOn = false;
		}
	}
	/// <summary>
	/// dir 1 moves the meter 50×global scale right after a 0.2 delay, and dir -1 moves it left at
	/// once. m_pos changes before the tween ends, so a later animateIn or animateOut uses the new
	/// spot.
	/// </summary>
	public void animateSideways(int dir) 
	{

		Vector2 dirVect = new Vector2(50,0) * dir * Main.m_globalSizeScale;

		Vector2 fromPos = m_pos;
		Vector2 toPos = m_pos + dirVect;

        m_pos += dirVect;

		m_entityEngine.addEntityTween(m_entityId, TweenProperty.position, TweenStyle.in_out_cubic, fromPos, toPos, 0.125f, dir > 0 ? 0.2f : 0);

	}
	public void animateIn() 
	{
		// Drops an unfinished slide-out so it does not fight the slide-in.
		if (animatingOut == true) 
		{
			m_entityEngine.removeEntityTweens(m_entityId);
		}
		
		animatingOut = false;
		
		Vector2 offVect = new Vector2(0,100) * Main.m_globalSizeScale;
		
		Vector2 fromPos = m_pos + offVect;
		Vector2 toPos = m_pos;

		m_entityEngine.addEntityTween(m_entityId, TweenProperty.position, TweenStyle.in_out_cubic, fromPos, toPos, 0.25f, 0.0f);
	}
	public void animateOut() 
	{
		// Always clears running tweens, so an unfinished slide-in or sideways move is cut off
		// before the meter leaves from m_pos.
		m_entityEngine.removeEntityTweens(m_entityId);
		
		Vector2 offVect = new Vector2(0,200) * Main.m_globalSizeScale;
		
		Vector2 fromPos = m_pos;
		Vector2 toPos = m_pos + offVect;

		m_entityEngine.addEntityTween(m_entityId, TweenProperty.position, TweenStyle.in_quad, fromPos, toPos, 0.25f, 0.0f);
		
		animatingOut = true;
	}	

	public override void update()
	{
		if (textFieldId >= 0) 
        {
			// workaround to increase letter spacing of the distance number
            float charSpacingScaleSave = m_fontEngine.m_charSpacingScale;
            m_fontEngine.m_charSpacingScale = 1.2f;
        	// The distance is rounded up and padded to seven digits: 1234.2 becomes 1235 and shows
        	// as "0001235". The spacing is saved and restored so other strings from this passed-in
        	// font engine keep their normal spacing.
        	m_fontEngine.createString(textFieldId, String.Format("{0:0000000}", (int)Mathf.Ceil(Main.m_gameScene.m_travelledDistance)), 0.9f, FAlign.LEFT, FAlign.CENTER); 
            m_fontEngine.m_charSpacingScale = charSpacingScaleSave;
		}
	}
}
