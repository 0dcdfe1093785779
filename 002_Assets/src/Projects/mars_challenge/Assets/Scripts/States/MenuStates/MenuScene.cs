/*
 * Sets up and runs the menu scene. load creates the sprite, font and entity engines and builds a
 * tiled background, then calls initialize, which adds a light, places the camera and picks the
 * first menu state from Main's flags. Each frame, updateLogic steps the state machine, entity
 * engines and font engines and keeps the background on the camera, and updateVisuals refreshes the
 * sprite engines and Main's shared font engines. Both expect load to have run, since the engine
 * fields are null until then. destroy releases what load and initialize created.
 */
using UnityEngine;

public class MenuScene :IScene
{
	
	public FSpriteEngine m_flyingRabbidSpriteEngine;
	public StateMachine m_stateMachine;
	public FEntityEngine m_bgEntityEngine;
	public FEntityEngine m_uiEntityEngine;
	public FSpriteEngine m_uiSpriteEngine;
	public FSpriteEngine m_uiSpriteEngine3;
	public FSpriteEngine m_shopSpriteEngine;
	public FSpriteEngine m_planetSpriteEngine;
	public FSpriteEngine m_titleScreenSpriteEngine;
	public FSpriteEngine m_UIBackgroundSpriteEngine;
	public GameObject prefab_titleScreenRabbid;

	public GameObject m_menuBg;
	
	public GameObject m_sceneLight;
	public TitleScreenFlyingRabbid m_titleScreenFlyingRabbid;
	public FFontEngine m_fontEngineSmall;
	public FFontEngine m_fontEngineBig;
	float m_menuBgXOffset;
	
	/// <summary>
	/// Each scene instance builds its own state objects when constructed; initialize switches the
	/// state machine to one of them.
	/// </summary>
	public IState state_mainMenu=new MainMenuState();
	public IState state_info=new InfoState();
	public IState state_controllerHelp=new MenuControllerHelpState();
	public IState state_missionSelect=new MenuMissionsSelectState();
	public IState state_solarSystemSelect = new SolarSystemsState();
	public IState state_splash=new SplashState();
	public IState state_menuGear= new MenuGearState();

	
	public void showLoadingScreen()
	{
		LoadingScreen.is_ScreenOn=true;
		LoadingScreen.Curr_Progress=0;
	}
	
	public void hideLoadingScreen()
	{
		LoadingScreen.is_ScreenOn=false;
		LoadingScreen.Curr_Progress=0;
	}
	
	public void  load()
	{
		m_flyingRabbidSpriteEngine=new FSpriteEngine(ResourcesDataBank.Instance.SpriteSheetMaterial,Main.m_mainCam,8,600,1024,512,true,true);
		m_stateMachine=new StateMachine();
		m_bgEntityEngine=new FEntityEngine(50,Main.m_mainCam,0);
		m_uiEntityEngine=new FEntityEngine(200,Main.m_uiCam,8);
		// Shares the UI entity engine with UiNotifications; destroy tears that engine down when
		// the scene exits.
		UiNotifications.setEntityEngine(m_uiEntityEngine);

		m_uiSpriteEngine=new FSpriteEngine(ResourcesDataBank.Instance.MenuSheetMaterial,Main.m_uiCam,8,400,1024,1024 ,false,true);
		m_planetSpriteEngine=new FSpriteEngine(ResourcesDataBank.Instance.SolarSystemSheetMaterial,Main.m_uiCam,8,100,1500 ,2145,false,true);
		m_uiSpriteEngine3=new FSpriteEngine(ResourcesDataBank.Instance.MenuSheet3Material,Main.m_uiCam,8,100,2048 ,2048,false,true);
		m_titleScreenSpriteEngine=new FSpriteEngine(ResourcesDataBank.Instance.TitleScreenSheetMaterial,Main.m_uiCam,8,100,2048 ,2048,false,true);
		m_shopSpriteEngine=new FSpriteEngine(ResourcesDataBank.Instance.ShopSheetMaterial,Main.m_uiCam,8,100,1992 ,1418,false,true);
		// This is the only engine given an extra Vector3 offset, 0.1 along z.
		m_UIBackgroundSpriteEngine=new FSpriteEngine(ResourcesDataBank.Instance.UiBackgroundSheetMaterial,Main.m_uiCam,8,500,1024 ,128,false,true, new Vector3(0,0,0.1f));


		RabbidItems.loadRocketPackPrefab(RabbidItems.getRocketItemLevel(true)); // Need this before loading screen
		RabbidItems.loadBatPrefab(RabbidItems.getBatItemLevel(true)); // Need this before loading screen
		RabbidItems.loadHatPrefab(RabbidItems.getPlayerSelectedHat()); // Need this before loading screen

		RabbidItems.loadUpgradeScreenRabbit();

		m_fontEngineSmall=new FFontEngine(ResourcesDataBank.Instance.BillyFontMaterial,800,Main.m_uiCam,8,false,new FCrop(0,0,0,0),ResourcesDataBank.Instance.BillyFontProperties,Shader.Find("Font_bg"));
		m_fontEngineSmall.m_charSpacingScale=1f;
		m_fontEngineSmall.setGlobalScale(0.6f);
		
		m_fontEngineBig=new FFontEngine(ResourcesDataBank.Instance.RabbidsGoHomeFontMaterial,800,Main.m_uiCam,8,false,new FCrop(0,0,0,0),ResourcesDataBank.Instance.RabbidsGoHomeFontProperties,Shader.Find("Font_bg"));
		m_fontEngineBig.m_charSpacingScale=1;
		m_fontEngineBig.setGlobalScale(0.75f);

		prefab_titleScreenRabbid= Resources.Load("InGame/Characters/UpgradeRabbit/rabbid_titlescreenPrefab") as GameObject;

        generateMenuBg();
        m_titleScreenFlyingRabbid=new TitleScreenFlyingRabbid(Vector2.zero);
        FDebug.Log("Menuscene loaded");
		// initialize runs at the end of load, after m_menuBg exists, because it calls
		// updateMenuBg.
		initialize();
	}
	
	private void generateMenuBg()
	{
        FSpriteEngine spriteEngine = new FSpriteEngine(ResourcesDataBank.Instance.MenuBackgroundSheetMaterial, Main.m_mainCam, 0, 30, 1024, 1024, true, false);
		const int NUM_BG_TILES=7; // Must be odd number
		// Integer division gives 7/2 = 3, so the first tile sits at -3072 and the seven tiles run
		// to +3072 in steps of 1024, centred on x = 0. With an even count such as 6, they would
		// end at 2048 and sit off-centre.
		float xPos=-(1024*(NUM_BG_TILES/2));
		
		for(int i=0;i<NUM_BG_TILES;i++)
		{
			int ind=spriteEngine.addSprite(new Vector2(xPos,0),new FFrame(0,0,1024,1024));
			spriteEngine.setSpriteDimensions(ind,1024,1024);
			spriteEngine.setSpriteColor(ind,Color.white);
			xPos+=1024*1;
		}
		
		// Only the returned GameObject is kept; the temporary engine is destroyed right after, and
		// destroy removes m_menuBg.
		m_menuBg=spriteEngine.cloneAsGameObject();
		m_menuBg.name="Menu Background";
        spriteEngine.destroy();
	}
	
	/**
	 * Setting the x-position offset of menu background.
	 * @param xOffset
	 */
	public void setMenuBgXOffset(float xOffset)
	{
		// Takes effect at the next updateMenuBg, which runs on every updateLogic.
		m_menuBgXOffset=xOffset;
	}
	
	private void updateMenuBg()
	{
		// Keeps the background fixed relative to the camera: the camera position plus the x
		// offset, 900 further along z.
		m_menuBg.transform.position=(Main.m_mainCamTransform.position + new Vector3(m_menuBgXOffset,0,900));
	}
	
	public void initialize()
	{
		m_sceneLight= new GameObject("SUN");
		m_sceneLight.AddComponent<Light>();
		m_sceneLight.GetComponent<Light>().range=20000;
		m_sceneLight.GetComponent<Light>().type=LightType.Directional;
		m_sceneLight.GetComponent<Light>().color=ToolBox.getColor(255,245,198);
		m_sceneLight.transform.position=new Vector3(-10000,10000,0);
		m_sceneLight.transform.rotation=Quaternion.Euler(new Vector3(10,40,50));
		m_sceneLight.GetComponent<Light>().intensity=0.4f;
		
		
		/**
		 * Setting the main camera position.
		 */
		Main.m_mainCamTransform.position=new Vector3(200,600,500);
		Main.UpdateCameraFarClipPlane(500);
		updateMenuBg();
		
		// Coming from the game end keeps the current sounds, shows the info state and skips the
		// first music below; this flag is not reset here.
		if(Main.CameFromGameEnd == true)
		{
			m_stateMachine.changeState(state_info);
		}
		else if(Main.cameFromSplash == true)
		{ 
			Main.m_soundEngine.removeAllSounds();
			m_stateMachine.changeState(state_splash);
			// cameFromSplash and cameFromGameScene are cleared once used, so a later return to the
			// menu takes the default path.
			Main.cameFromSplash =false;
		}
		else
		{
			Main.m_soundEngine.removeAllSounds();
			if(Main.cameFromGameScene == true)
			{
				m_stateMachine.changeState(state_missionSelect);
				Main.cameFromGameScene =false;
			}
			else
			{
				// The solar system selection is the default state when no flag is set.
				m_stateMachine.changeState(state_solarSystemSelect);
			}
		}
		
		if(Main.CameFromGameEnd == false)
		{
			AudioStorage.playFirstMusic(HSound. BIGBANG_MAIN_FULLMIX,HSound.CHILI_WITHOUTVOCALS_01, 1.0f,"firstMusic");
		}
		
	}
	
	/// <summary>
	/// Runs once per logic tick; the scene's own font engines are updated here, while Main's shared
	/// ones are updated in updateVisuals.
	/// </summary>
	public void  updateLogic()
	{
		
			m_stateMachine.update(true);	
	
		
		m_uiEntityEngine.update();
		updateMenuBg();

		m_bgEntityEngine.update();
		
		m_fontEngineSmall.update();
		m_fontEngineBig.update();

	}
	
	public void  updateVisuals()
	{
		
		m_uiSpriteEngine.update();	
		m_uiSpriteEngine3.update();
		m_titleScreenSpriteEngine.update();
		m_shopSpriteEngine.update();
		m_UIBackgroundSpriteEngine.update();
		m_planetSpriteEngine.update();
		
		Main.m_fontEngineSmall.update();
		Main.m_fontEngineBig.update();
		
		m_flyingRabbidSpriteEngine.update();



    }
	
	public  void destroy()
	{
		GameObject.Destroy(m_sceneLight);
		GameObject.Destroy(m_menuBg);
		m_stateMachine.destroy();		
		m_bgEntityEngine.destroy();
		m_uiEntityEngine.destroy();
		m_uiSpriteEngine.destroy();		
		m_uiSpriteEngine3.destroy();
		m_shopSpriteEngine.destroy();	
		m_UIBackgroundSpriteEngine.destroy();
		m_planetSpriteEngine.destroy();
		m_titleScreenSpriteEngine.destroy();

		// Main's font engines are only cleared, not destroyed, so they remain usable after this
		// scene; the scene's own font engines are destroyed below.
		Main.m_fontEngineSmall.clear();
		Main.m_fontEngineBig.clear();
		
		m_fontEngineSmall.destroy();
		m_fontEngineBig.destroy();
		
		m_flyingRabbidSpriteEngine.destroy();
        m_titleScreenFlyingRabbid.destroy();


    }
}; // class
