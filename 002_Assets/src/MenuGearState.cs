/*
 * Menu state for the gear shop. enter adds the menu time so far to the tracking counters, counts a
 * store visit, hides the title-screen flyer and builds the shop on the menu scene's engines. Each
 * execute updates the shop and, on a back request when no popup is showing, adds the shop time,
 * logs the exit events and returns to the previous state. exit removes the shop, shows the flyer
 * again and restarts menu timing.
 */
using System;
using UnityEngine;

public class MenuGearState : State 
{
	private MenuScene m_scene;
	
	public MenuGearState()
	{
		
	}
	
	public override void enter(IStatedObject _parent)
	{
		MSDKTracking.numStoreVisit++;
		MSDKTracking.enteredTimeInShop = System.DateTime.Now;
		// Menu time up to now goes into both menu counters before time in the shop begins.
		Main.timeDifference = MSDKTracking.calculateTotalMenuTime();
		MSDKTracking.menuTime += Main.timeDifference;
		MSDKTracking.totalMenuTime += Main.timeDifference;
		m_scene = Main.m_menuScene;
		
		m_scene.m_titleScreenFlyingRabbid.hide();
		
		GearShop.createShop(m_scene.m_uiEntityEngine, m_scene.m_uiSpriteEngine, m_scene.m_uiSpriteEngine3, m_scene.m_shopSpriteEngine);
	}
	
	public override void execute()
	{
		if (GearShop.m_headerBar.m_backButton.wasReleased || (GearShop.m_headerBar.m_backButton.active && Main.BACK_KEY_PRESSED) || ControllerMapping.isKeyDown("buttonB", true) || ControllerMapping.backControllReleased)
		{
			Main.BACK_KEY_PRESSED = false;

			// While a popup is on screen, the back press is consumed and its flags cleared, but
			// the shop stays open.
			if (UiNotifications.popupOnScreen)
			{
				ControllerMapping.isControllerBackKeyPressed = false;
				ControllerMapping.backControllReleased = false;
				return;
			}

			ControllerMapping.isControllerBackKeyPressed = false;
			ControllerMapping.backControllReleased = false;
			Main.timeDifference = MSDKTracking.calculateTimespentinShop();
			MSDKTracking.timeSpentInShop += Main.timeDifference;
			MSDKTracking.shopTime += Main.timeDifference;
			MSDKTracking.totalShopTime += Main.timeDifference;
			MSDKTracking.nextPage = StateMachine.getnextState().ToString();
			MSDKTracking.logEvent_SHOP_EXIT();
			MSDKTracking.logEvent_RABBIT_MGMT();

			// Returns to whichever state opened the shop.
			m_scene.m_stateMachine.revertToPreviousState();	
		}

		GearShop.updateShop();
	}
	
	public override void exit()
	{
		Input.ResetInputAxes();
		// Restarts the menu clock that the next calculateTotalMenuTime call measures from.
		MSDKTracking.enteredInMenuTime = System.DateTime.Now;
		MSDKTracking.totalCoinsSpentInShop = 0;
		GearShop.removeShop();
		m_scene.m_titleScreenFlyingRabbid.show();
		FTouchManager.flushTouches();
	}
}
