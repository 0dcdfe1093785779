/*
 * Runs the startup splash as a menu state. On entry it initializes the MSDK once per process,
 * opens a tracking session and builds a sprite engine on the logo sheet material; each execute
 * call then moves through a small internal step counter. Step 0 fades the logo in and out and
 * moves on after the tick limit or an ended touch; steps 1 and 2 pass straight through; step 3
 * tells the menu scene's state machine to switch to the main menu. exit destroys the sprite
 * engine, records the first menu entry times and sets the static finished flag.
 */
using UnityEngine;
using System;


public class SplashState : State
{	
	private MenuScene m_scene;
	private FSpriteEngine m_vallaraSpriteEngine;
	/// <summary>
	/// Current splash step, 0 to 3; only nextState moves it forward.
	/// </summary>
	int state;
	/// <summary>
	/// Number of execute calls since the current step began; nextState resets it to 0.
	/// </summary>
	int stateTicks;
	/// <summary>
	/// Set whenever a step is entered, so step 0 builds its logo sprite only on its first tick.
	/// </summary>
	bool stateChanged;

    Texture tempTex;
	Texture logoTex;
	
	int vallaraSpriteId;
	int privotroSpriteId;

    // This will be "true" after the SplashState (which includes MSDK stuff) is finished.
    private static bool s_hasFinishedSplashState = false;
    public static bool HasFinishedSplashState { get { return s_hasFinishedSplashState; } }
	
	public SplashState()
	{
		
	}
	
	public override void enter(IStatedObject _parent)
	{
        // Cleared on entry so HasFinishedSplashState reads false while the splash is active; exit
        // sets it again.
        s_hasFinishedSplashState = false;

		m_scene = Main.m_menuScene;
		state = 0;
		stateTicks = 0;
		stateChanged = true;
		
		// Subscribed here and removed in exit, so testABC is called only while this state is
		// active.
		MSDK.testABC += testABC;
		
		//Brand logo
		Material vallaraMaterial = ResourcesDataBank.Instance.UbioftSheetMaterial;
       	logoTex = vallaraMaterial.mainTexture;
        // The engine is sized to the logo texture, so the frame at 0,0 with the texture's width
        // and height spans the whole sheet.
        m_vallaraSpriteEngine = new FSpriteEngine(vallaraMaterial, Main.m_uiCam, 8, 10, logoTex.width,
                                                  logoTex.height, true, true, null);
		initMSDK();
		initCrossPromotion();

		//MSDK Tracking to start the session
		MSDKTracking.isInSession = true;
		// Each splash entry starts a new session with the next session id before the start event
		// is logged.
		MSDKTracking.SessionId++;
		MSDKTracking.logEvent_START_SESSION();
		
	}
	
	
	private void testABC()
	{
		Debug.Log("Mira test ABC is called in Splash state...");
	}
	
	private void nextState()
	{
		state++;
		stateChanged = true;
		stateTicks = 0;
	}
	
	public override void execute()
	{
		m_vallaraSpriteEngine.update();
		
		bool skip = false;
		
		// Any touch that ended this frame skips the logo.
		if (FTouchManager.getFirstTouchId(TouchPhase.Ended) >= 0)
		{
			skip = true;
		}
		
		switch (state)
		{
		case 0:		
			if (stateChanged)
			{
				
				vallaraSpriteId = m_vallaraSpriteEngine.addSprite(Vector2.zero, new FFrame(0, 0, logoTex.width, logoTex.height));
				
				// addSprite can return a negative id; the logo is then not styled, but step 0
				// still runs its timer.
				if (vallaraSpriteId >= 0) 
				{
					m_vallaraSpriteEngine.setSpriteScale(vallaraSpriteId, 0.5f * Main.m_globalSizeScale);
					m_vallaraSpriteEngine.setSpriteAlpha(vallaraSpriteId, 0f);
					// Two alpha tweens: 0 to 1 over 0.5, then a second one with a 2.5 delay back
					// to 0 over 0.5.
					m_vallaraSpriteEngine.addTweenToSprite(vallaraSpriteId, TweenProperty.alpha, TweenStyle.in_quad, Vector2.zero, new Vector2(1f, 0f), 0.5f, 0f);
					m_vallaraSpriteEngine.addTweenToSprite(vallaraSpriteId, TweenProperty.alpha, TweenStyle.in_quad, new Vector2(1f, 0f), Vector2.zero, 0.5f, 2.5f);
			 	}
				
        		stateChanged = false;
			}
			
			// The logo is removed before advancing so it does not stay on screen in later steps.
			if (stateTicks > 150 || skip)
			{
				m_vallaraSpriteEngine.removeSprite(vallaraSpriteId);
				nextState();
				break;	
			}
			
			break;
		case 1:			
			nextState();
			break;
		case 2:		
			nextState();
			break;
		case 3:
			// Step 3 does not advance, so it repeats the change request until the state machine
			// switches away.
			m_scene.m_stateMachine.changeState( m_scene.state_mainMenu );
			stateChanged = false;
			break;
		}
		
		// Counted after the switch, so a step entered through nextState reads 1 on its next call.
		stateTicks++;
	}
	
	public static void initMSDK()
	{
		// Config.mobileSDKInitialized is set only after msdk_Init returns, so later calls skip all
		// of the setup below.
		if (Config.mobileSDKInitialized)
			return;

		MSDK.msdk_InitializationFields fields = new MSDK.msdk_InitializationFields();
		MSDK.InitializationFields_Init(fields);
		fields.minLogLevel = 0;
		fields.mode = MSDK.msdk_Mode.MSDK_MODE_WTF;
		fields.sqliteKey = "SQLITE_KEY_PLACEHOLDER";
		
		// The current Android activity is fetched through the UnityPlayer Java class and handed
		// over as a JNI global reference, so it remains valid after this call.
		AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
		fields.vm = IntPtr.Zero;
		fields.androidActivity = AndroidJNI.NewGlobalRef(currentActivity.GetRawObject ());
		MSDK.msdk_Init(fields);
		FDebug.Log("INIT MSDK..... Finished");

		Config.mobileSDKInitialized = true;

        GameCenterManager.Instance.OnMsdkInitialized();

		// The purchases manager instance is created only when the SDK reports that its IAP manager
		// is not yet initialised.
		if (!MSDK.IAPManager_IsInitialised())
		{
			InAppPurchasesManager.createInstance();
		}
		MSDKTracking.initializeCountryUniqueIdNetworkType();

		GameCircleManager.Instance.OnMsdkInitialized();
	}
	
	private void initCrossPromotion()
	{
	}
	
	public override void exit()
	{
		MSDK.testABC -= testABC;
        m_vallaraSpriteEngine.destroy();
        m_vallaraSpriteEngine = null;

		// Only the first exit records the menu entry and first launch times; later splash runs
		// leave them as they are.
		if (!MSDKTracking.enteredInMenu)
		{
			MSDKTracking.enteredInMenuTime = DateTime.Now;
			MSDKTracking.firstLaunchTime = DateTime.Now;
			MSDKTracking.enteredInMenu = true;
		}
		
		// Pending touches are flushed so the tap that skipped the logo is not read by the next
		// state.
		FTouchManager.flushTouches();

        s_hasFinishedSplashState = true;
	}
}
