/*
 * Menu state for choosing a solar system on a star map, with a star counter, a header back button
 * and a shop button that slides in from below. Controller navigation moves a named selection
 * between the back button, the shop button and the map's selected system using this state's
 * mapping table; confirm marks the selected item released. execute ignores all input while a popup
 * is on screen, then goes to the main menu on back, or to the gear shop on the shop button or X.
 * exit destroys every widget that enter built.
 */
using UnityEngine;
using System;

public class SolarSystemsState : State 
{
	private MenuScene m_scene;
	private MenuHeaderBar m_headerBar;
	private StarMap m_starMap;
	private StarCounter m_starCounter;
	private MenuButton m_shopButton;
	
	public SolarSystemsState()
	{
		
	}
	/// <summary>
	/// Key for this state's controller mappings, used for loading, the default selection and each
	/// navigation lookup.
	/// </summary>
	private static string controllerStateName = "SolarSystemsState";
	public override void enter( IStatedObject _parent )
	{
		ControllerMapping.loadControllerMappings(controllerStateName);
		Main.m_shortCutSpriteEngine.clear();
		// Each visit starts from the mapping's default selection.
		ControllerMapping.selectedButton = ControllerMapping.getDefaultButton(controllerStateName);
		m_scene = Main.m_menuScene;
		m_headerBar = new MenuHeaderBar(null, true, m_scene.m_uiEntityEngine, m_scene.m_uiSpriteEngine3, m_scene.m_fontEngineSmall);
		m_starMap = new StarMap(m_scene.m_uiEntityEngine, m_scene.m_uiSpriteEngine, m_scene.m_fontEngineBig);
		m_starCounter = new StarCounter (new Vector2(Screen.width * 0.5f - 30f * Main.m_globalSizeScale, Screen.height * 0.5f - 30f * Main.m_globalSizeScale), m_scene.m_uiEntityEngine, m_scene.m_uiSpriteEngine3, m_scene.m_fontEngineSmall);
		m_shopButton = new MenuButton(FrameData.get(SpriteFrame.MENU1_SHOP_BUTTON),
			new Vector2(0f, 72f) * Main.m_globalSizeScale + new Vector2(-Screen.width * 0.5f + 50f * Main.m_globalSizeScale, -Screen.height * 0.5f - 38f * Main.m_globalSizeScale),
			0.45f,
			m_scene.m_uiEntityEngine, m_scene.m_uiSpriteEngine, FAlign.CENTER, FAlign.CENTER, false);

		if (ControllerMapping.isControllerConnected())
		{
			m_shopButton.setPressedFrame(FrameData.get(SpriteFrame.SHOP_BUTTON_HIGHLIGHTED));
		}
		FFrame frame = FrameData.get(SpriteFrame.CONTROLLER_BUTTON_X);
		Vector2 pos = new Vector2(m_shopButton.touchSize.x / 3 - frame.width, -(m_shopButton.touchSize.y / 3 - frame.height));
		m_shopButton.addControllerShortCut(frame, pos);
		
		// Slides the shop button from 500 units below into its original position over 0.25.
		m_scene.m_uiEntityEngine.addEntityTween(m_shopButton.m_entityId,
		                                        TweenProperty.position, TweenStyle.ease_in_out_back,
		                                        m_shopButton.originalPosition + new Vector2(0f, -500f),
		                                        m_shopButton.originalPosition,
		                                        0.25f,
		                                        0f);
	}

	private void handleController()
	{
		MenuButton mb = null;
		// Up and down share one else-if chain, so at most one vertical move happens per frame,
		// with up winning.
		if (ControllerMapping.isKeyDown("dpad_up", true))
		{
			handleKey("up");
		}
		else if (ControllerMapping.isKeyDown("dpad_down", true))
		{
			handleKey("down");
		}

		// Left and right move the selection only while the star map is not the selected item.
		if (!ControllerMapping.selectedButton.Equals("m_selectedSystem"))
		{
			if (ControllerMapping.isKeyDown("dpad_right", true))
			{
				handleKey("right");
			}
			else if (ControllerMapping.isKeyDown("dpad_left", true))
			{
				handleKey("left");
			}
		}

		if (ControllerMapping.isKeyDown("buttonA", true))
		{
			Debug.Log(""+"ControllerMapping.selectedButton "+ ControllerMapping.selectedButton);
			// The map case marks its currently selected system as released; other names go through
			// getMenuButton, and names it does not know do nothing.
			if (ControllerMapping.selectedButton.Equals("m_selectedSystem"))
			{
				m_starMap.systems[m_starMap.m_selectedSystem].wasReleased = true;
			}
			else
			{
				mb = getMenuButton(ControllerMapping.selectedButton);
				if (mb != null)
				{
					mb.playSound(ControllerMapping.isKeyDown("buttonA", true));
					mb.wasReleased = true;
				}
			}
		}
		return;
	}

	private void handleKey(string direction)
	{
		MenuButton mb = null;
		// An empty result leaves the selection and highlights unchanged.
		string newSelection = ControllerMapping.getID(controllerStateName, ControllerMapping.selectedButton, direction);
		if (newSelection != string.Empty)
		{
			Main.m_soundEngine.playSound(AudioStorage.get(HSound.ITEM_UPGRADE_1), 1.0f, false);
			// The new item is highlighted first and the old one dimmed second (buttons scale to
			// 0.6 or 0.5; the map toggles its world highlight); the name is replaced last because
			// the old one is needed for dimming.
			mb = getMenuButton(newSelection);
			if (mb != null)
			{
				mb.setScale(0.6f);
				mb.setHighligtedBackground(true);
			}
			else if (newSelection.Equals("m_selectedSystem"))
			{
				m_starMap.systems[m_starMap.m_selectedSystem].setHighlightedWorld(true);
			}

			mb = getMenuButton(ControllerMapping.selectedButton);
			if (mb != null)
			{
				mb.setScale(0.5f);
				mb.setHighligtedBackground(false);
			}
			else if (ControllerMapping.selectedButton.Equals("m_selectedSystem"))
			{
				m_starMap.systems[m_starMap.m_selectedSystem].setHighlightedWorld(false);
			}
			ControllerMapping.selectedButton = newSelection;
			Debug.Log(""+"mb " + ControllerMapping.selectedButton);
		}
	}

	/// <summary>
	/// Maps mapping names to this state's buttons; the star map name and any unknown name give
	/// null.
	/// </summary>
	private MenuButton getMenuButton(string buttonName)
	{
		switch (buttonName)
		{
			case "m_shopButton":
				return m_shopButton;
			case "m_backButton":
				return m_headerBar.m_backButton;
			default:
				return null;
		}
	}

	public override void execute()
	{
		// While a popup is showing, nothing below runs, including the resetInput clear at the end.
		if (UiNotifications.popupOnScreen)
			return;
		handleController();
		if ( m_headerBar.m_backButton.wasReleased || Main.BACK_KEY_PRESSED || ControllerMapping.isKeyDown( "buttonB", true ))
		{
			Main.BACK_KEY_PRESSED = false;
			m_scene.m_stateMachine.changeState( m_scene.state_mainMenu );
		}
		else if (m_shopButton.wasReleased || ( m_shopButton.isVisible && ControllerMapping.isKeyDown( "buttonX", true )))
		{
			m_shopButton.playSound(ControllerMapping.isKeyDown( "buttonX", true ));
			m_scene.m_stateMachine.changeState(m_scene.state_menuGear);
		}
		ControllerMapping.resetInput = false;
	}

	public override void exit()
	{
		ControllerMapping.resetInput = true;
		m_headerBar.destroy();
		m_starMap.destroy();
		m_starCounter.destroy();
		m_shopButton.destroy();
		
		// Touches and input axes are flushed so the press that left this screen does not reach the
		// next state.
		FTouchManager.flushTouches();
		Input.ResetInputAxes();
		ControllerMapping.resetInput = true;
	}
}
