/*
 * Shows the player's coin count as a right-aligned number with a coin icon to its left, as a UI
 * entity. The shown value is Options.s_coins minus a fake malus, so coins just spent can be
 * drained back visually one per frame after a delay set by RemoveCoinMalus. update rebuilds the
 * text whenever that difference changes, and if a shop button exists and is pressed, it opens the
 * coin category of the gear shop in the menu or game scene. move and wobble animate the entity
 * through position and scale tweens.
 */
using UnityEngine;


public class CoinCounter : UiEntityBase
{
	public FSpriteEngine m_spriteEngine;
	public FFontEngine m_fontEngine;
	public MenuButton m_button;

	Vector2 m_pos = Vector2.zero;

	float m_scale = 0;
	int m_textSpriteId;
	int m_coinSpriteId;
	bool m_isNoConnectionPopupOpen = false;
	int m_coins;

	FSpriteEngine m_shopSpriteEngine;

	int m_fakeCoinsMalus;
	float m_offsetX = 0;
	float m_afterZoomoffsetX = 0;
	float m_afterZoomoffsetY = 0;
	/// <summary>
	/// Frames left before the malus starts draining; -1 means draining is off.
	/// </summary>
	int m_fakeCoinsMalusRemovalDelay = -1;

	public bool IsNoConnectionPopupOpen
	{
		get
		{
			return m_isNoConnectionPopupOpen;
		}
	}

	public int FakeCoinsMalus
	{
		get
		{
			return m_fakeCoinsMalus;
		}
		set
		{
			m_fakeCoinsMalus = value;
		}
	}

	public CoinCounter(Vector2 pos, FEntityEngine entityEngine, FSpriteEngine spriteEngine, FFontEngine fontEngine, 
		float delay, FSpriteEngine p_shopSpriteEngine, int p_fakeCoinsMalus = 0)
	{
		m_spriteEngine = spriteEngine;
		m_entityEngine = entityEngine;
		m_fontEngine = fontEngine;

		// the value coin in the player options are still real coin the player can use on the gear shop
		// the fake coins just stores visual information : if lot of fake coins, it means that the player has already used lots of coin just after just after returning to the menu
		m_fakeCoinsMalus = p_fakeCoinsMalus;		

		// Entity scale, later multiplied by the global size scale.
		m_scale = 0.5f;
		m_pos = pos;

		m_shopSpriteEngine = p_shopSpriteEngine;

		// With a controller connected, text and icon are shifted by these extra offsets.
		if (ControllerMapping.isControllerConnected())
		{
			m_afterZoomoffsetY = -10f;
			m_afterZoomoffsetX = -5f;
		}
		else
		{
			m_afterZoomoffsetY = 0f;
			m_afterZoomoffsetX = 0f;
		}

		m_entityId = m_entityEngine.addEntity(EntityType.UiElement, m_pos);
		if (m_entityId >= 0)
		{
			m_entityEngine.initEntityLogic(m_entityId, this);
			m_entityEngine.setEntityPhysicalScale(m_entityId, m_scale * Main.m_globalSizeScale);

			// Must run before the text is built: removeShopButton sets m_offsetX, which the text
			// and icon positions below read.
			if (GearShop.IsShopActive())
			{
				createShopButton(false);
			}
			else
			{
				removeShopButton(false);
			}

			m_coins = Options.s_coins - m_fakeCoinsMalus;
			string tText = m_coins.ToString();
			// Text is right-aligned so its right edge stays fixed as the digit count changes; with
			// m_offsetX 50 and no controller it ends at x -25.
			m_textSpriteId = m_fontEngine.createDropShadowString(tText, m_pos + new Vector2(-75F + m_offsetX + m_afterZoomoffsetX, 0), 1.0f,
					Colors.coinCounterText, FAlign.RIGHT, FAlign.CENTER);

			m_entityEngine.addEntitySprite(m_entityId, m_textSpriteId, m_fontEngine.m_spriteEngine, false);
			
			// Icon sits 100 units left of the text's left edge. Example: offsets 50 and 0 and a
			// text width of 40 put it at -40 - 100 + 50 = -90.
			m_coinSpriteId = m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, new Vector2(-m_fontEngine.getStringWidth(tText, 1.0f) - 100F + m_offsetX + m_afterZoomoffsetX, 4), FrameData.get(SpriteFrame.COIN_BIG));
			m_spriteEngine.setSpriteScale(m_coinSpriteId, 0.8f);
			m_spriteEngine.setSpriteOrder(m_coinSpriteId, 1000, false);
		}
	}

	void createShopButton(bool p_updateOtherUiElements)
	{
		// we don't use that, we only use coins
	}

	void removeShopButton(bool p_updateOtherUiElements)
	{
		// Shifts text and icon 50 units right.
		m_offsetX = 50;
		// Only when the sprites already exist; the constructor passes false because the text is
		// created afterwards.
		if (p_updateOtherUiElements)
		{
			updateCount();
			m_fontEngine.m_spriteEngine.setSpritePosition(m_textSpriteId, new Vector2(-75f + m_offsetX + m_afterZoomoffsetX, 0), true);
		}
	}

	public void activateShopButton(bool _elable, bool _visible)
	{
		if (m_button != null)
		{
			m_button.setActive(_elable, _visible);
		}
	}

	void updateCount()
	{
		m_coins = Options.s_coins - m_fakeCoinsMalus;
		string tText = m_coins.ToString();
		m_fontEngine.updateDropShadowString(m_textSpriteId, tText, 1.0f, Colors.coinCounterText, FAlign.RIGHT, FAlign.CENTER);
		// Re-measures the new string so the icon follows the text's left edge.
		m_spriteEngine.setSpritePosition(m_coinSpriteId, new Vector2(-m_fontEngine.getStringWidth(tText, 1.0f) - 100F + m_offsetX + m_afterZoomoffsetX, 4), true);
	}

	public void wobble()
	{
		Main.m_soundEngine.playSound(AudioStorage.get(HSound.UI_INVALID_01), 1.0f, false);

		// Clearing earlier scale tweens stops repeated wobbles from stacking.
		m_entityEngine.removeEntityTweensWithProperty(m_entityId, TweenProperty.scale);

		// Grows to 1.2 in 0.05 s, then the second tween, delayed 0.05 s, shrinks it back to 1.0.
		m_entityEngine.addEntityTween(m_entityId, TweenProperty.scale, TweenStyle.in_quad, new Vector2(1.0f, 0.0f), new Vector2(1.2f, 0.0f), 0.05f, 0.0f);
		m_entityEngine.addEntityTween(m_entityId, TweenProperty.scale, TweenStyle.out_quad, new Vector2(1.2f, 0.0f), new Vector2(1.0f, 0.0f), 0.05f, 0.05f);
	}

	public void move(Vector2 offset, bool p_enableShopButton)
	{
		if (p_enableShopButton && m_button == null && GearShop.IsShopActive())
		{
			createShopButton(true);
		}
		else if (!p_enableShopButton && m_button != null)
		{
			removeShopButton(true);
		}

		m_entityEngine.removeEntityTweensWithProperty(m_entityId, TweenProperty.position);

		Vector2 origin = (Vector2)m_entityEngine.getEntityPosition(m_entityId);
		// Offset is taken from the construction position, not added to the current one, so
		// repeated calls do not drift.
		Vector2 target = m_pos + offset;

		m_entityEngine.addEntityTween(m_entityId, TweenProperty.position, TweenStyle.ease_in_out_back, origin, target, 0.2f, 0.0f);

		if (m_button != null)
		{
			m_entityEngine.addEntityTween(m_button.m_entityId, TweenProperty.position, TweenStyle.ease_in_out_back, m_button.originalPosition, m_button.originalPosition + offset, 0.2f, 0.0f);
		}
	}

	public override void update()
	{
		if (m_coins != Options.s_coins - m_fakeCoinsMalus)
		{
			updateCount();
		}

		if (m_button != null)
		{
			if (m_button.active)
			{
				// Because && binds tighter than ||, this fires on a button release, on Y held
				// outside the coin category, or on the coinsControllReleased flag.
				if (m_button.wasReleased || (GearShop.m_selectedCategory != GearShop.CATEGORY_COINS && ControllerMapping.isKeyDown("buttonY", true) || ControllerMapping.coinsControllReleased))
				{	
					// Ignored while a notification popup is on screen.
					if(!UiNotifications.popupOnScreen)
					{
						m_button.playSound((ControllerMapping.isKeyDown("buttonY", true) || ControllerMapping.coinsControllReleased));
						// Cleared so one controller press opens the shop only once.
						ControllerMapping.coinsControllReleased = false;

						ControllerMapping.selectedButton = "m_catButtons[2]"; // coin shop
						
						if (Main.m_sceneManager.getCurrentScene() == Main.m_menuScene)
						{						
							// Enters the gear state with the coin category preselected, or
							// switches category if already there.
							if(Main.m_menuScene.m_stateMachine.getCurrentState() != Main.m_menuScene.state_menuGear)
							{
								GearShop.m_selectedCategory = GearShop.CATEGORY_COINS;
								Main.m_menuScene.m_stateMachine.changeState(Main.m_menuScene.state_menuGear);
							}
							else
							{
								GearShop.setActiveCategory(GearShop.CATEGORY_COINS);
							}
						}
						else if (Main.m_sceneManager.getCurrentScene() == Main.m_gameScene)
						{						
							if(Main.m_gameScene.m_stateMachine.getCurrentState() != Main.m_gameScene.state_inGameGear)
							{
								GearShop.m_selectedCategory = GearShop.CATEGORY_COINS;
								Main.m_gameScene.m_stateMachine.changeState(Main.m_gameScene.state_inGameGear);
							}
							else
							{
								GearShop.setActiveCategory(GearShop.CATEGORY_COINS);
							}
						}	
					 }
				}
			}
		}		

		if (m_fakeCoinsMalusRemovalDelay > 0)
		{
			m_fakeCoinsMalusRemovalDelay--;
		}
		// Example: malus 3 and RemoveCoinMalus(2): updates 1 and 2 count the delay to 0, then
		// updates 2, 3 and 4 each drain one coin. The text catches up on the following update.
		if (m_fakeCoinsMalusRemovalDelay == 0 && m_fakeCoinsMalus > 0)
		{
			m_fakeCoinsMalus--;
			Main.m_soundEngine.playSound(AudioStorage.get(HSound.COLLECT_COIN), 0.4f, false);
		}
	}

	public void RemoveCoinMalus(int p_delay)
	{
		// Setting 0 starts draining on the next update; a negative value never drains.
		m_fakeCoinsMalusRemovalDelay = p_delay;
	}

	public override void destroy()
	{
		if (m_button != null)
		{
			// The button is destroyed before the counter's own entity is removed.
			m_button.destroy();
			m_button = null;
		}

		m_entityEngine.removeEntity(m_entityId);
	}
}
