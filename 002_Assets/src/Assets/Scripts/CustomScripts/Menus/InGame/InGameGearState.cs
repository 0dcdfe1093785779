/*
 * Runs the in-game gear shop while the game is paused and records tracking data for the visit.
 * enter counts the visit, stamps the shop entry time, adds the result of calculateTotalMenuTime to
 * both menu totals, then builds the shop and a tiled background. execute handles back input,
 * updates the shop and keeps the background in front of the camera; leaving adds shop time, logs
 * events and returns to the game state. exit resets input and tracking fields, removes the shop
 * and destroys the background.
 */
using UnityEngine;

public class InGameGearState : State
{
	
	private GameScene m_scene;
	public GameObject m_menuBg;

    public InGameGearState()
	{
	}

	public override void enter(IStatedObject _parent)
	{

		//on reset le shortcuts
		Main.m_shortCutSpriteEngine.clear();

		MSDKTracking.numStoreVisit++;

		MSDKTracking.enteredTimeInShop = System.DateTime.Now;
        

		Main.timeDifference = MSDKTracking.calculateTotalMenuTime();
		MSDKTracking.menuTime = MSDKTracking.menuTime + Main.timeDifference;
		MSDKTracking.totalMenuTime = MSDKTracking.totalMenuTime + Main.timeDifference;

		m_scene = Main.m_gameScene;
		m_scene.GameChrono.hide();
		AudioStorage.fadetMusicToStopAndPlay(HSound.CHILI_WITHOUTVOCALS_01, 0.2f, string.Empty, true);
		GearShop.createShop(m_scene.m_uiEntityEngine, m_scene.m_uiSpriteEngine, m_scene.m_uiSpriteEngine3, m_scene.m_shopSpriteEngine);

		m_scene.MissionDescriptionBig.animateOut(false);
		m_scene.MissionDescriptionSmall.animateOut(false);

		Tutorial.showTutorialStartImage(false);

		m_scene.m_gameCamera.OnGamePaused();

		generateMenuBg();
	}

	private void generateMenuBg()
	{
		FSpriteEngine backgroundSpriteEngine = new FSpriteEngine(ResourcesDataBank.Instance.MenuBackgroundSheetMaterial, Main.m_mainCam, 0, 30, 1024, 1024, true, false, Shader.Find("Transparent"));

		// BACKGROUND

		int numPieces = 7;
		int spriteId;
		// 7 / 2 = 3 in integer division, so the tiles run from x = -3072 to 3072 in 1024 steps,
		// centred on x = 0.
		float spaceX = -1024 * (numPieces / 2);

		for(int i = 0; i < numPieces; i++)
		{
			spriteId = backgroundSpriteEngine.addSprite(new Vector3(spaceX, 0.0f), new FFrame(0, 0, 1024, 1024));
			backgroundSpriteEngine.setSpriteDimensions(spriteId, 1024.0f, 1024.0f);
			backgroundSpriteEngine.setSpriteColor(spriteId, Color.white);
			
			spaceX += 1024.0f;
		}

		m_menuBg = backgroundSpriteEngine.cloneAsGameObject();
		m_menuBg.name = "Menu Background";

		backgroundSpriteEngine.destroy();
	}
	
	public override void execute()
	{
		// Back is ignored while the header back button is inactive, but the global back flag is
		// still cleared so a press made then is not acted on later.
		if(GearShop.m_headerBar.m_backButton.active)
		{
			// The hardware back key counts only when the tutorial is not blocking, while
			// controller B or a released controller back counts regardless.
			if (GearShop.m_headerBar.m_backButton.wasReleased || ((GearShop.m_headerBar.m_backButton.active) && ((Main.BACK_KEY_PRESSED && !Tutorial.isTutorialBlocking()) || ControllerMapping.isKeyDown("buttonB", true) || ControllerMapping.backControllReleased)))
			{
				Main.BACK_KEY_PRESSED = false;
				// With a popup showing, back is consumed without leaving, and the early return
				// skips the shop and camera update for that frame.
				if(UiNotifications.popupOnScreen)
				{
					ControllerMapping.isControllerBackKeyPressed = false;
					ControllerMapping.backControllReleased = false;
					return;
				}

				// The time since entry is added to three shop totals before the exit events are
				// logged and control goes back to the game state.
				Main.timeDifference = MSDKTracking.calculateTimespentinShop();
				MSDKTracking.timeSpentInShop = MSDKTracking.timeSpentInShop + Main.timeDifference;
				MSDKTracking.shopTime = MSDKTracking.shopTime + Main.timeDifference;
				MSDKTracking.totalShopTime = MSDKTracking.totalShopTime + Main.timeDifference;
            	MSDKTracking.nextPage = StateMachine.getnextState().ToString();
				MSDKTracking.logEvent_SHOP_EXIT();
				MSDKTracking.logEvent_RABBIT_MGMT();
				m_scene.m_stateMachine.changeState(m_scene.state_game);
			}
			else
				Main.BACK_KEY_PRESSED = false;
		}
		else
			Main.BACK_KEY_PRESSED = false;

		// Controller back flags are cleared every frame, so one press is acted on at most once.
		ControllerMapping.backControllReleased = false;
		ControllerMapping.isControllerBackKeyPressed = false;

		GearShop.updateShop();

		

		m_scene.m_gameCamera.GamePausedUpdate(false, true, false);

		m_menuBg.transform.position = Main.m_mainCamTransform.position + new Vector3(0.0f, 0.0f, 900.0f);
	}

	public override void exit()
	{
		// Unity's input axes and the controller mapping are reset before the game resumes.
		Input.ResetInputAxes();
		ControllerMapping.resetInput = true;
		
		ControllerMapping.isControllerBackKeyPressed = false;
		
		MSDKTracking.enteredInMenuTime = System.DateTime.Now;
		// The coin counter for the shop visit starts again from zero.
		MSDKTracking.totalCoinsSpentInShop = 0;
		
		AudioStorage.fadetMusicToStop();

		GearShop.removeShop();
		FTouchManager.flushTouches();

		Object.Destroy(m_menuBg);
	}

}
