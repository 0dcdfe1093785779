/*
 * Draws the fuel gauge near the left screen edge. A fill sprite is resized each frame to the
 * flying rabbid's fuel, with a surface line on top, two fuel icons, an arm and a separate refill
 * MenuButton that shows the current refill price. update recomputes the fill and swaps the gray
 * and green icons when fuel reaches or leaves zero. While the gauge is animated in, update also
 * emits bubble particles limited to the filled area. The gauge and the refill button slide in and
 * out separately from 200×global scale to the left, each with its own flags. destroy removes the
 * tagged bubbles and both entities.
 */
using UnityEngine;

public class FuelMeter : UiEntityBase 
{
	private GameScene m_scene;
	
	public FSpriteEngine m_spriteEngine;
	public FFontEngine m_fontEngine;
	public FParticleEngine m_particleEngine;

    public MenuButton m_refillButton;

    public bool refillButtonAnimatingOut;
    public bool refillButtonAnimatedIn;
	
	
	private Vector2 m_pos;
	private float m_scale;
	private float m_fuelToDisplay;

    private bool animatingOut;
    private bool animatedIn;

	private bool m_isShown;


	
	private int m_fillSpriteId;
	private int m_surfaceSpriteId;
    private int m_greenFuelIconSpriteId;
    private int m_grayFuelIconSpriteId;
	
	public FuelMeter(FEntityEngine entityEngine, FSpriteEngine spriteEngine, FFontEngine fontEngine, FParticleEngine particleEngine) 
	{
		
		m_scene = Main.m_gameScene;
		
		m_spriteEngine = spriteEngine;
		m_entityEngine = entityEngine;
		m_fontEngine = fontEngine;
		m_particleEngine = particleEngine;

		FFrame bgFrame = FrameData.get(SpriteFrame.FUEL_BG);
        bgFrame.flipX = true;
		FFrame fgFrame = FrameData.get(SpriteFrame.FUEL_FG);
        fgFrame.flipX = true;
        FFrame arm1Frame = FrameData.get(SpriteFrame.MENU_SCREEN_ARM_1);
        arm1Frame.flipX = true;
		
		float scale = 0.4f * Main.m_globalSizeScale;
		
		m_scale = scale;
		
		// x counts from screen center: a width of 1000, a foreground width of 100 and a scale of
		// 0.4 give -500 + 24 = -476, just inside the left edge.
		m_pos = new Vector2(-Screen.width*0.5f + fgFrame.width * 0.6f * m_scale, 10 * m_scale);
		
		m_entityId = m_entityEngine.addEntity(EntityType.UiElement, m_pos);
		
		if (m_entityId >= 0) 
		{
			m_entityEngine.initEntityLogic(m_entityId, this);
			
			m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, Vector2.zero, bgFrame);


			int fgId = m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, new Vector2(-4,-32), fgFrame);
			
			// The sort orders used here are: fill 90, arm and surface 100, foreground 200, both
			// icons 300 and refill button 400.
			m_spriteEngine.setSpriteOrder(fgId, 200, false);

			int arm1Id = m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, new Vector2(-arm1Frame.width*0.5f - bgFrame.width*0.8f, 0), arm1Frame);

			m_spriteEngine.setSpriteOrder(arm1Id,100,false);
			
            FFrame symbolBw = FrameData.get(SpriteFrame.FUEL_SYMBOL);
            symbolBw.flipX = true;
            m_grayFuelIconSpriteId = m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, new Vector2(-8, -220), symbolBw);
			m_spriteEngine.setSpriteOrder(m_grayFuelIconSpriteId, 300, false);

            FFrame symbolGreen = FrameData.get(SpriteFrame.FUEL_SYMBOL_GREEN);
            symbolGreen.flipX = true;
            // Both icons share one spot; green starts hidden, and SwitchFuelIconColor chooses
            // which one shows.
            m_greenFuelIconSpriteId = m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, new Vector2(-8, -220), symbolGreen);
			m_spriteEngine.setSpriteOrder(m_greenFuelIconSpriteId, 300, false);
			m_spriteEngine.setSpriteVisibility(m_greenFuelIconSpriteId, false, true);


			m_fillSpriteId = m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, Vector2.zero, FrameData.get(SpriteFrame.FUEL_FILL));
			
			m_surfaceSpriteId = m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, Vector2.zero, FrameData.get(SpriteFrame.FUEL_SURFACE));
			
			m_spriteEngine.setSpriteOrder(m_surfaceSpriteId, 100, false);
			m_spriteEngine.setSpriteOrder(m_fillSpriteId, 90, false);
			
			m_fuelToDisplay = m_scene.m_flyingRabbid.m_fuel;
			
			// updateMeter sizes the fill before the entity scale is set, and it overwrites
			// m_fuelToDisplay with the same fuel value.
			updateMeter();
			
			m_entityEngine.setEntityPhysicalScale(m_entityId, scale);


            FFrame btnFrame = FrameData.get(SpriteFrame.REFILL_ICON);
            // The refill button sits 25 scaled units right of and 334 below the gauge center, as
            // its own entity outside the gauge.
            Vector2 refillPos = new Vector2(m_pos.x + 25 * m_scale, m_pos.y - 334 * m_scale);
            m_refillButton = new MenuButton(btnFrame, refillPos, 0.5f, m_scene.m_uiEntityEngine, m_scene.m_uiSpriteEngine, FAlign.CENTER, FAlign.CENTER, false);
            // The price is looked up by the scene's refill count, so NbOfRefill must stay a valid
            // index into RefillFuelPrizes.
            m_refillButton.addText(GameDataBank.Instance.PrizesConfiguration.RefillFuelPrizes[m_scene.NbOfRefill].ToString(), new Vector2(30 * m_scale, -5 * m_scale), 1.4f * m_scale, m_fontEngine, FAlign.CENTER, FAlign.CENTER);

            m_refillButton.setPressedFrame(FrameData.get(SpriteFrame.MENU1_REFILL_ICON_CLICKED));
            FFrame ctrllerButtonX = FrameData.get(SpriteFrame.CONTROLLER_BUTTON_X);
            // Puts the controller X badge at the button's right edge and a third of its height
            // down; a 120×90 touch size and a 30×30 badge give (30, 0).
            Vector2 ctrllerButtonPosForBtn = new Vector2((m_refillButton.touchSize.x / 2.0f) - ctrllerButtonX.width, -((m_refillButton.touchSize.y / 3.0f) - ctrllerButtonX.height));
            m_refillButton.addControllerShortCut(ctrllerButtonX, ctrllerButtonPosForBtn);
            m_spriteEngine.setSpriteOrder(m_refillButton.spriteId, 400, false);
			
			animatedIn = false;
			animatingOut = false;
			
            refillButtonAnimatedIn = false;
            refillButtonAnimatingOut = false;
			
			// Both the gauge and the button start 200×global scale left of their resting spots
			// until their animate-in calls.
			m_entityEngine.setEntityPosition(m_entityId, m_pos - new Vector2(200,0) * Main.m_globalSizeScale);
			m_entityEngine.setEntityPosition(m_refillButton.m_entityId, m_refillButton.originalPosition - new Vector2(200,0) * Main.m_globalSizeScale);
		}
	}
	
	public bool IsShown { get { return m_isShown; } }

    /// <summary>
    /// Rebuilds the price label from the current refill count; animateRefillButtonIn calls this so
    /// the button always shows the current price.
    /// </summary>
    public void updateRefillPrize()
    {
        m_refillButton.removeText();
        m_refillButton.addText(GameDataBank.Instance.PrizesConfiguration.RefillFuelPrizes[m_scene.NbOfRefill].ToString(), new Vector2(30 * m_scale, -5 * m_scale), 1.4f * m_scale, m_fontEngine, FAlign.CENTER, FAlign.CENTER);
        m_refillButton.setTextOffset(new Vector2(30 * m_scale, -5 * m_scale));
    }

	public override void update() 
	{
        // Captured before updateMeter overwrites m_fuelToDisplay, so the icon swap can see the
        // change between frames.
        float previousFuel = m_fuelToDisplay;
        
        updateMeter();

        // Icons change only on crossing zero exactly. Fuel going 0.3 → 0 shows the green icon, and
        // 0 → 5 brings back the gray one.
        if ((previousFuel > 0.0f) && (m_fuelToDisplay == 0.0f))
        {
            SwitchFuelIconColor(true);
        }
        else if ((previousFuel == 0.0f) && (m_fuelToDisplay > 0.0f))
        {
            SwitchFuelIconColor(false);
        }
	}
	
	
	public void animateIn() 
	{
		// Returns early only when the gauge is already in and shown; otherwise it restarts the
		// slide from the far-left start after a 0.125 delay.
		if (animatedIn == true && m_isShown == true) return;
		
		if (animatingOut == true) {
			
			m_entityEngine.removeEntityTweens(m_entityId);
		}
		
		animatedIn = true;
		animatingOut = false;
		
		Vector2 from = m_pos - new Vector2(200,0) * Main.m_globalSizeScale;
		Vector2 to = m_pos;
		
		m_entityEngine.setEntityPosition(m_entityId, from);
		m_entityEngine.addEntityTween(m_entityId, TweenProperty.position, TweenStyle.ease_out_back, from, to, 0.25f, 0.125f);

		
		m_isShown = true;
	}
	
	public void animateOut() 
	{
		Vector2 from = m_pos - new Vector2(200,0) * Main.m_globalSizeScale;
		Vector2 to = m_pos;
		
		// Tweens from m_pos out to the far-left spot without clearing earlier tweens. animatedIn
		// stays set, so update still runs the bubble logic.
		m_entityEngine.addEntityTween(m_entityId, TweenProperty.position, TweenStyle.ease_in_back, to, from, 0.25f, 0);
		
		animatingOut = true;
		m_isShown = false;
	}

    public void animateRefillButtonIn() 
    {
        // Refreshes the price first so the button slides in showing the cost of the next refill.
        updateRefillPrize();
		
        if (refillButtonAnimatingOut == true) {
			
			m_entityEngine.removeEntityTweens(m_refillButton.m_entityId);
		}
		
        refillButtonAnimatedIn = true;
        refillButtonAnimatingOut = false;
		
        Vector2 from = m_refillButton.originalPosition - new Vector2(200,0) * Main.m_globalSizeScale;
        Vector2 to = m_refillButton.originalPosition;
		
        m_entityEngine.setEntityPosition(m_refillButton.m_entityId, from);

        m_entityEngine.addEntityTween(m_refillButton.m_entityId, TweenProperty.position, TweenStyle.ease_out_back, from, to, 0.25f, 0.125f);
        m_refillButton.setActive(true, true);
	}

    public void animateRefillButtonOut() 
    {
        // Acts only if the button went in; the button is disabled before it slides out so it
        // cannot be pressed while leaving.
        if (refillButtonAnimatedIn == true)
        {
            m_entityEngine.removeEntityTweens(m_refillButton.m_entityId);
            m_refillButton.setActive(false, true);
		
            refillButtonAnimatedIn = false;
            refillButtonAnimatingOut = true;
		
            Vector2 from = m_refillButton.originalPosition - new Vector2(200,0) * Main.m_globalSizeScale;
            Vector2 to = m_refillButton.originalPosition;
		
            m_entityEngine.setEntityPosition(m_refillButton.m_entityId, to);
            m_entityEngine.addEntityTween(m_refillButton.m_entityId, TweenProperty.position, TweenStyle.ease_in_back, to, from, 0.25f, 0);
        }
	}
	
	public void shake() 
	{
		// Skipped while sliding out. Otherwise it clears running tweens, including a slide-in, and
		// makes a 3-unit leftward tween from m_pos that is marked as a mirror tween.
		if (animatingOut == false) 
		{
			m_entityEngine.removeEntityTweens(m_entityId);
			
			Vector2 from = m_pos;
			Vector2 to = m_pos - new Vector2(3,0) * Main.m_globalSizeScale;
			
			int tweenId = m_entityEngine.addEntityTween(m_entityId, TweenProperty.position, TweenStyle.in_quad, from, to, 0.1f, 0);

			m_entityEngine.m_tweener.setTweenMirror(tweenId);
		}
	}
	
	
	
	private void updateMeter() 
	{
		// The entity's live position, which changes during slides, is used only to place the
		// particle area.
		Vector2 pos = (Vector2) m_entityEngine.getEntityPosition(m_entityId);
		
		
		m_fuelToDisplay = m_scene.m_flyingRabbid.m_fuel;
		
		
		
		FFrame bgFrame = FrameData.get(SpriteFrame.FUEL_BG);
		
		float height = bgFrame.height;

		// The fill height is the background height times the fuel fraction. With a height of 400
		// and a fraction of 0.5, fillHeight is 200.
		float fillHeight = height * ToolBox.getPositionBetween(m_fuelToDisplay, 0, Config.fuelTankSize); 

		// This keeps the fill on the tank bottom: for height 400 and fill 200 the center is -100.
		// The surface then sits at -2, 2 below the fill top.
		Vector2 fillPos = new Vector2(0, -height*0.5f + fillHeight*0.5f);
		Vector2 surfacePos = fillPos + new Vector2(0,fillHeight*0.5f - 2);

		m_spriteEngine.setSpriteDimensions(m_fillSpriteId, bgFrame.width, fillHeight);
		
		m_spriteEngine.setSpritePosition(m_fillSpriteId, fillPos, true);
		
		m_spriteEngine.setSpritePosition(m_surfaceSpriteId, surfacePos, true);


		bool shouldEmitParticles = false;
		
		// Bubbles appear only after animateIn: every 6th global tick while boosting, every 40th
		// otherwise.
		if (animatedIn == true) 
		{
		
			if (m_scene.m_flyingRabbid.m_isBoosting == true) 
			{
				if (Main.globalTicks % 6 == 0) shouldEmitParticles = true;
			}
			else 
			{
				if (Main.globalTicks % 40 == 0) shouldEmitParticles = true;
			}
		}

		if (shouldEmitParticles == true) 
		{
			emitParticles(1, fillHeight * 0.2f, fillHeight, height);
		}

		// The particle area covers the scaled tank width, starts 2 above the fill top and spans
		// fillHeight+4. It uses the live entity position so the area follows the gauge.
		m_particleEngine.setActiveArea(new Rect(pos.x - bgFrame.width * 0.5f * m_scale, pos.y + (fillPos.y + 2 + fillHeight*0.5f) * m_scale, bgFrame.width * m_scale, (fillHeight + 4) * m_scale));

    }

	/// <summary>
	/// Each bubble spawns at a random x across the tank, on its bottom edge, raised at random by up
	/// to yOff (20% of the fill). It rises at 0.2–0.4, four times faster while boosting, and speeds
	/// up through acc.
	/// </summary>
	private void emitParticles(int count, float yOff, float fillHeight, float fillMaxHeight) 
	{
		FFrame bgFrame = FrameData.get(SpriteFrame.FUEL_BG);

		for (int i = 0; i < count; i++) 
		{
			float fade = 1;

			Vector2 vel = new Vector2(0,Random.Range(0.2f, 0.4f));

			if (m_scene.m_flyingRabbid.m_isBoosting == true) vel *= 4;

			Vector2 acc = new Vector2(0,Random.Range(0.005f, 0.010f));
			
			Vector2 off = new Vector2(Random.Range(-bgFrame.width*0.5f, bgFrame.width*0.5f), -fillMaxHeight*0.5f)*m_scale;
			
			off.y += Random.Range(0, yOff * m_scale);
			
			
			int particleId = m_particleEngine.createParticle(FrameData.get(SpriteFrame.BUBBLE_PARTICLE), Random.Range(0.8f, 1.5f) * m_scale, m_pos + off, vel, acc, 99999, 300, 120);
			
			if (particleId >= 0) 
			{
				// The tag lets destroy remove every bubble this meter made.
				m_particleEngine.tagParticle(particleId, "fuelMeterBubble");
				
				int spriteId = m_particleEngine.m_particles[particleId].spriteId;
				
				m_spriteEngine.addTweenToSprite(spriteId, TweenProperty.alpha, TweenStyle.in_quad, new Vector2(0, 1), new Vector2(fade, 0), 0.25f, 0);
			}
			
		}
		
	}

    public override void destroy()
    {
        // Only the bubbles and the two entities are removed; the sprite, font and particle engines
        // passed in are left alone.
        m_particleEngine.removeParticlesWithTag("fuelMeterBubble");

        m_entityEngine.removeEntity(m_entityId);
        m_entityEngine.removeEntity(m_refillButton.m_entityId);
    }

    /// <summary>
    /// true shows the green icon and hides the gray one; false does the reverse.
    /// </summary>
    private void SwitchFuelIconColor(bool p_green)
    {
        if (p_green)
        {
            m_spriteEngine.setSpriteVisibility(m_greenFuelIconSpriteId, true, true);
            m_spriteEngine.setSpriteVisibility(m_grayFuelIconSpriteId, false, true);
        }
        else
        {
            m_spriteEngine.setSpriteVisibility(m_greenFuelIconSpriteId, false, true);
            m_spriteEngine.setSpriteVisibility(m_grayFuelIconSpriteId, true, true);
        }
    }
}
