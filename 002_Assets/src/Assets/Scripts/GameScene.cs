/*
 * Runs the in-game scene for the selected solar system: load builds the sprite, entity, font and
 * particle engines on the main, UI and mission-complete cameras, pulls prefabs and physics
 * materials from ResourcesDataBank, adds a scene light, then calls initialize. initialize builds
 * the planets from SolarSystems data and calls restart, which resets every per-throw counter and
 * respawns the rabbids, fuel, coins and locator objects before the state machine enters the intro
 * state. Each frame the owner calls updateLogic for state and simulation and updateVisuals for
 * drawing; destroy tears everything down. load must run first, because every other method uses the
 * engines it creates.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading;

public class GameScene : IScene
{
		/// <summary>
		/// Each state is one instance per scene. updateLogic compares getCurrentState() to
		/// state_game by reference, so transitions must pass these same instances, not new ones.
		/// </summary>
		public IState state_pause = new PauseState ();
		public IState state_game = new GameState ();
		public IState state_admin = new AdminState ();
		public IState state_controllerHelp = new InGameControllerHelpState ();
		public IState state_summary = new SummaryState ();
		public IState state_tutImage = new TutorialImageState ();
		public IState state_inGameGear = new InGameGearState ();
		public IState state_intro = new IntroState();
		public IState state_solarUnlock = new SolarSystemUnlockState();
		
		/// <summary>
		/// Created in load, before initialize, which switches it to state_intro.
		/// </summary>
		public StateMachine m_stateMachine;
		
		public FEntityEngine m_gameEntityEngine;
		public FEntityEngine m_uiEntityEngine;
		public FEntityEngine m_missionCompleteEntityEngine;
		public FFontEngine m_planetNameFontEngine;
		
		public FSpriteEngine m_gameSpriteEngine;
		public FSpriteEngine m_uiSpriteEngine;
		public FSpriteEngine m_uiSpriteEngine3;
		public FSpriteEngine m_inGameShopSpriteEngine;
		public FSpriteEngine m_shopSpriteEngine;
		public FSpriteEngine m_UIBackgroundSpriteEngine;
		public FSpriteEngine m_titleScreenSpriteEngine;
		public FSpriteEngine m_gradientSpriteEngine;
		public FSpriteEngine m_gradientBackgroundSpriteEngine;
		public FSpriteEngine m_hudPlanetsSpriteEngine;
		public FSpriteEngine m_missionCompleteSpriteEngine;
		
		public FParticleEngine m_uiParticleEngine;
		
		public GameObject fxVortexPrefab;
		public GameObject fxFlightPathPrefab;
		public GameObject fxFuelPickupPrefab;
		public GameObject fxCoinPickupPrefab;
		public GameObject fxStarExplosionPrefab;
		public GameObject fxMineExplosionPrefab;
		public GameObject fxFirePrefab;
		public GameObject fxBigDustPrefab;
		public GameObject fxRabbidPlanetHitPrefab;
		public GameObject fxRabbidTrailPrefab;
		
		public GameObject prefab_flyingRabbid;
		public GameObject prefab_hitterRabbid;
		public GameObject prefab_missioncompleteRabbid;
		public GameObject prefab_ufo;
		public GameObject prefab_cow;
		public GameObject prefab_mine;
		public GameObject prefab_jetpack;
		public GameObject prefab_cannon;
		public GameObject prefab_sausage;
		public GameObject prefab_triangle;
		public GameObject prefab_toiletPaper;
		public GameObject prefab_toilet;
		private MissionDisplayBig m_missionDisplayBig;
		private MissionDisplaySmall m_missionDisplaySmall;
		
		public PhysicMaterial physMat_default;
		public PhysicMaterial physMat_planet;
		public PhysicMaterial physMat_customPlanet;
		
		public float m_spaceDrag;
		
		/// <summary>
		/// -1 means no overlay exists; createDarkOverlay and removeDarkOverlay use the sign to keep
		/// at most one.
		/// </summary>
		public int m_overlaySpriteId = -1;
		
		/// <summary>
		/// Allocated with 40 slots in initialize, and only the first m_planetCount are filled, so a
		/// solar system may hold at most 40 planets.
		/// </summary>
		public Planet[] m_planets;
		
		public int m_planetCount;
		/// <summary>
		/// Index of the planet the batter stands on. initialize sets it to the system's
		/// startPlanet, and the rabbid placement and the duck spawn angles read it.
		/// </summary>
		public int m_currentPlanet;
		
		public FlyingRabbid m_flyingRabbid;
		public BatterRabbid m_batterRabbid;
		public Vector2 m_batterLocation;
		
		public Material m_characterMat;
		
		public bool m_throwOver;
		public bool m_forceThrowOver;
		public bool m_throwCanEnd;
		
		public bool m_gravityEnabled;
		public bool m_lastMissionSucceeded;
		
		public GameCamera m_gameCamera;
		
		public GameObject m_sceneLight;
		
		/// <summary>
		/// Allocated with 10 slots in initialize, which also resets the count.
		/// </summary>
		public Vector2[] m_gravityPointLocators;
		public int m_gravityPointCount;
		
		public float m_extraBatBoost;
		
		public bool m_resetFromFreeze = false;
		public int m_swipeHelpTimer = 0;
		
		/// <summary>
		/// One font-engine string id per planet, with -1 meaning no string. It is sized in load
		/// after initialize has set m_planetCount.
		/// </summary>
		public int[] m_planetNameSprites;
		public bool m_planetNamesShown = false;
		
		/// <summary>
		/// Fixed 100 slots; restart resets only the count, not the contents.
		/// </summary>
		public int[] m_entitiesWithGravity = new int[100];
		public int m_entitiesWithGravityCount = 0;
		
		private int m_nbOfRefill = 0;
		
		//record
		public float m_travelledDistance;
		/// <summary>
		/// These distance and coin figures are zeroed at the end of restart.
		/// </summary>
		public int m_travelledDistanceCoinsEarned;
		public int m_lastDistanceEarnedCoins;
		public int m_missionCoinsEarned;
		public int m_lastThrowDir;
		public float m_oldExp;
		public bool m_wasNewRecord;
		
		//end summary event sponsor
		public int m_collectedGasTanks = 0;
		/// <summary>
		/// restart resets these counters, but starts m_planetTouchCounter and m_atmoVisitCounter at
		/// 1, matching the start planet being marked touched and visited there.
		/// </summary>
		public int m_collectedCoins = 0;
		public int m_maxStayOutTicks = 0;
		public int m_maxBurnTicks = 0;
		public int m_planetTouchCounter = 0;
		public int m_atmoVisitCounter = 0;
		public int m_duckHitCounter = 0;
		public int m_cowHitCounter = 0;
		public int m_ufoHitCounter = 0;
		public int m_mineHitCounter = 0;
		public int m_starHitCounter = 0;
		public int m_ticksFromThrowStart = 0;
		public int m_pushableObjectCount = 0;
		public int m_pushableObjectsLandedOnTargetPlanet = 0;
		public bool m_triangleCompleted = false;
		
		public MissionDisplayBig MissionDescriptionBig { get { return m_missionDisplayBig; } }
		public MissionDisplaySmall MissionDescriptionSmall { get { return m_missionDisplaySmall; } }
		
		public int NbOfRefill 
		{
			// Reads are capped at 4 while the stored value is not: after storing 6, the getter
			// returns 4. restart sets the field back to 0.
			get { return Math.Min(4, m_nbOfRefill); } /// hack to max to 5 rabbids in win screen
			set { m_nbOfRefill = value; }
		}
		
		/// <summary>
		/// Samples per control point for the Path curve: a 4-point polyline is drawn with 80
		/// Casteljau points.
		/// </summary>
		private int m_pathCurveDefinitionFactor = 20;
		
		private GameObject m_path;
		
		#region PUBLIC FUNCTIONS
		
		/// <summary>
		/// Instantiated lazily by the first restart and reused by later restarts; destroy removes
		/// it.
		/// </summary>
		private Chrono m_chrono;
		public Chrono GameChrono { get { return m_chrono; } }
			
		#region MAIN FUNCTIONS
		/// <summary>
		/// Both toggles reset the static progress to 0, so the next display starts from empty.
		/// </summary>
		public void showLoadingScreen ()
		{
				LoadingScreen.is_ScreenOn = true;
				LoadingScreen.Curr_Progress = 0.0f;
		}

		public void hideLoadingScreen ()
		{
				LoadingScreen.is_ScreenOn = false;
				LoadingScreen.Curr_Progress = 0.0f;
		}
		
		ResourcesDataBank m_resourcesDataBankInstance;
		
		/// <summary>
		/// The order matters. Engines are built before initialize because initialize uses
		/// m_gameEntityEngine and m_gameCamera, and restart uses the UI engines and
		/// m_uiSpriteEngine.
		/// </summary>
		public void load ()
		{
			m_resourcesDataBankInstance = ResourcesDataBank.Instance;
			
				// Restores Time.timeScale to 1 if the game was left paused, so the new scene
				// starts running.
				resumeGame ();
				
				Main.loadSpacePrefabForSelectedSystem ();				
		
				Main.m_shortCutSpriteEngine.clear ();
				
				// Cleared so that the recreate calls in restart do not call destroy on rabbids
				// left over from an earlier scene.
				m_flyingRabbid = null;
				m_batterRabbid = null;
					
				m_stateMachine = new StateMachine ();
				
				m_gameEntityEngine = new FEntityEngine (300, Main.m_mainCam, 0);
				m_gameCamera = new GameCamera (Main.m_mainCam);
				
				m_gameSpriteEngine = new FSpriteEngine (ResourcesDataBank.Instance.SpriteSheetMaterial, Main.m_mainCam, 0, 600, 1024, 512, false, true, null);
				m_inGameShopSpriteEngine = new FSpriteEngine (ResourcesDataBank.Instance.InGameShopSheetMaterial, Main.m_uiCam, 8, 200, 1024, 1024, false, true, null);
				m_shopSpriteEngine = new FSpriteEngine (ResourcesDataBank.Instance.ShopSheetMaterial, Main.m_uiCam, 8, 200, 1992, 1418, false, true, null);
				m_UIBackgroundSpriteEngine = new FSpriteEngine (ResourcesDataBank.Instance.UiBackgroundSheetMaterial, Main.m_uiCam, 8, 100, 1024, 128, false, true, new Vector3(0.0f, 0.0f, 0.1f), null);
				m_uiEntityEngine = new FEntityEngine (100, Main.m_uiCam, 8);
				// UI tweens are set to a fixed step of 0.016666668 s, one sixtieth of a second;
				// the mission-complete engine below gets the same setting.
				m_uiEntityEngine.m_tweener.useFixedTimestep(true);
				m_uiEntityEngine.m_tweener.setTweenerTimestep(0.016666668f);
				
				// Needs m_uiEntityEngine to exist already, so it cannot move above the engine's
				// creation.
				UiNotifications.setEntityEngine(m_uiEntityEngine);
				
				m_uiSpriteEngine = new FSpriteEngine (ResourcesDataBank.Instance.MenuSheetMaterial, Main.m_uiCam, 8, 200, 1024, 1024, false, true, null);
				m_uiSpriteEngine3 = new FSpriteEngine (ResourcesDataBank.Instance.MenuSheet3Material, Main.m_uiCam, 8, 100, 2048, 2048, false, true, null);
				m_titleScreenSpriteEngine = new FSpriteEngine (ResourcesDataBank.Instance.TitleScreenSheetMaterial, Main.m_uiCam, 8, 100, 2048, 2048, false, true, null);
				m_missionCompleteSpriteEngine = new FSpriteEngine (ResourcesDataBank.Instance.MissionCompleteSheetMaterial, Main.m_missionCompleteCam, 10, 100, 512,512, false, true, null);
				m_missionCompleteEntityEngine = new FEntityEngine (100, Main.m_missionCompleteCam, 10);
				m_missionCompleteEntityEngine.m_tweener.useFixedTimestep(true);
				m_missionCompleteEntityEngine.m_tweener.setTweenerTimestep(0.016666668f);
				
				// The particle engine draws into m_uiSpriteEngine, so it must be created after
				// that engine.
				m_uiParticleEngine = new FParticleEngine (50, m_uiSpriteEngine);
				
				m_hudPlanetsSpriteEngine = new FSpriteEngine (ResourcesDataBank.Instance.SolarSystemUnlockSheetMaterial, Main.m_uiCam, 8, 5, 1024, 1024, false, false, null);

				// On devices whose graphics device name contains this text, both gradient engines
				// get the shader found under "Chrono"; elsewhere they get null.
				if (SystemInfo.graphicsDeviceName.Contains("NVIDIA Tegra"))
				{
					m_gradientSpriteEngine = new FSpriteEngine (ResourcesDataBank.Instance.GradientMaterial, Main.m_uiCam, 8, 200, 128,128, false, true, Shader.Find("Chrono"));
					m_gradientBackgroundSpriteEngine = new FSpriteEngine (ResourcesDataBank.Instance.GradientBackgroundMaterial, Main.m_uiCam, 8, 200, 128,128, false, true, Shader.Find("Chrono"));
				} else
				{
					m_gradientSpriteEngine = new FSpriteEngine (ResourcesDataBank.Instance.GradientMaterial, Main.m_uiCam, 8, 200, 128, 128, false, true, null);
					m_gradientBackgroundSpriteEngine = new FSpriteEngine (ResourcesDataBank.Instance.GradientBackgroundMaterial, Main.m_uiCam, 8, 200, 128, 128, false, true, null);
				}
				m_planetNameFontEngine = new FFontEngine(ResourcesDataBank.Instance.BillyFontMaterial, 500, Main.m_uiCam, 8, true, new FCrop(0, 0, 0, 0), ResourcesDataBank.Instance.BillyFontProperties, new Vector3(0.0f, 0.0f, 0.1f), Shader.Find("Font_bg"), true, 1.0f);
				m_planetNameFontEngine.m_charSpacingScale = 1.0f;
				
				m_planetNameFontEngine.setGlobalScale(0.6f);
				
				//prefabs
				fxFlightPathPrefab = m_resourcesDataBankInstance.FxFlightPathPrefab; 
				fxFuelPickupPrefab = m_resourcesDataBankInstance.FxFuelPickupPrefab;
				fxCoinPickupPrefab = m_resourcesDataBankInstance.FxCoinPickupPrefab;
				fxVortexPrefab = m_resourcesDataBankInstance.FxVortexPrefab;
				fxStarExplosionPrefab = m_resourcesDataBankInstance.fxStarExplosionPrefab;
				fxMineExplosionPrefab = m_resourcesDataBankInstance.FxMineExplosionPrefab;
				fxFirePrefab = m_resourcesDataBankInstance.FxFirePrefab;
				fxBigDustPrefab = m_resourcesDataBankInstance.FxBigDustPrefab;
				fxRabbidTrailPrefab = m_resourcesDataBankInstance.FxRabbidTrailPrefab;
				fxRabbidPlanetHitPrefab = m_resourcesDataBankInstance.FxRabbidPlanetHitPrefab;
				
				prefab_flyingRabbid = m_resourcesDataBankInstance.Prefab_flyingRabbid; 
				prefab_hitterRabbid = m_resourcesDataBankInstance.Prefab_hitterRabbid;
				prefab_missioncompleteRabbid = m_resourcesDataBankInstance.Prefab_missioncompleteRabbid;
				prefab_ufo = m_resourcesDataBankInstance.Prefab_ufo;
				prefab_cow = m_resourcesDataBankInstance.Prefab_cow;
				prefab_mine = m_resourcesDataBankInstance.Prefab_mine;
				prefab_jetpack = m_resourcesDataBankInstance.Prefab_jetpack;
				prefab_cannon = m_resourcesDataBankInstance.Prefab_cannon;
				prefab_sausage = m_resourcesDataBankInstance.Prefab_sausage;
				prefab_triangle = m_resourcesDataBankInstance.Prefab_triangle;
				prefab_toiletPaper = m_resourcesDataBankInstance.Prefab_toiletPaper;
				prefab_toilet = m_resourcesDataBankInstance.Prefab_toilet;
				
				m_characterMat = m_resourcesDataBankInstance.CharacterMat;
				// Resets the material's _Color to opaque white on every load.
				m_characterMat.SetColor("_Color", new Color(1,1,1,1));
			
				physMat_default = m_resourcesDataBankInstance.PhysMat_default;
				physMat_planet = m_resourcesDataBankInstance.PhysMat_planet;
				physMat_customPlanet = m_resourcesDataBankInstance.PhysMat_customPlanet;
				
				Tutorial.loadTutResources ();

				FDebug.Log ("GameScene loaded.");
				// Starts as a far directional light; setSun can later turn it into a point light.
				m_sceneLight = new GameObject("SUN");
				m_sceneLight.AddComponent<Light>();
				m_sceneLight.GetComponent<Light>().range = 20000.0f;
				m_sceneLight.GetComponent<Light>().type = LightType.Directional;
				
				m_sceneLight.GetComponent<Light>().color = ToolBox.getColor(255, 245, 198, 255);
				
				m_sceneLight.transform.position = new Vector3(-10000, 10000, 0);
				m_sceneLight.transform.rotation = Quaternion.Euler(new Vector3(10, 40, 50));
				m_sceneLight.GetComponent<Light>().intensity = 0.4f;

				initialize ();
				
				// Sized only now because initialize sets m_planetCount. Each slot starts at 0
				// until createPlanetNames fills it.
				m_planetNameSprites = new int[m_planetCount];
				m_planetNamesShown = false;
		}
		
		public void createPlanetNames()
		{
			// The flag stops repeated calls from creating a second set of strings;
			// removePlanetNames clears it so the names can be built again.
			if(m_planetNamesShown == false)
			{
				for (int i = 0; i < m_planetCount; i++)
				{
					m_planetNameSprites[i] = -1;
					m_planetNameSprites[i] = m_planetNameFontEngine.createString(m_planets[i].m_displayName, Vector2.zero, 0.4f * Main.m_globalSizeScale, FAlign.LEFT, FAlign.CENTER);
					m_planetNameFontEngine.setStringColor(m_planetNameSprites[i], Colors.missionDesc);
					m_planetNameFontEngine.setStringAlpha(m_planetNameSprites[i], 0.6f);
				}
				m_planetNamesShown = true;
			}
		}
		
		/// <summary>
		/// Must run every frame while the names are shown, because the main camera moves and each
		/// label follows its planet on screen.
		/// </summary>
		public void updatePlanetNames()
		{
			if(m_planetNamesShown == true)
			{
				for (int i = 0; i < m_planetCount; i++)
				{
					if(m_planetNameSprites[i] >= 0)
					{
						// Anchors the label at the planet centre plus its radius on both axes, up
						// and right of the planet.
						Vector3 pos = m_planets[i].m_pos + new Vector2(m_planets[i].m_planetRadius * 1.0f, m_planets[i].m_planetRadius * 1.0f);
						// The point is projected through the main camera. The negated main-camera
						// z is added to the depth before ScreenToWorldPoint maps it into UI-camera
						// space.
						Vector3 screenPos = Main.m_mainCam.WorldToScreenPoint(pos) + new Vector3(0.0f, 0.0f, -Main.m_mainCamTransform.position.z);
						Vector2 uiPos = Main.m_uiCam.ScreenToWorldPoint(screenPos);
						m_planetNameFontEngine.setStringPosition(m_planetNameSprites[i], uiPos);
					}
				}
			}
		}
		
		/// <summary>
		/// Removes each live string and resets its slot to -1, so a later updatePlanetNames skips
		/// it.
		/// </summary>
		public void removePlanetNames()
		{
			if(m_planetNamesShown == true)
			{
				for (int i = 0; i < m_planetCount; i++)
				{
					if(m_planetNameSprites[i] >= 0)
					{
						m_planetNameFontEngine.removeStringWithAnchor(m_planetNameSprites[i]);
						m_planetNameSprites[i] = -1;
					}
				}
				m_planetNamesShown = false;
			}
		}
		
		/// <summary>
		/// Turns the light into a point light 250 units toward the camera (negative z) from pos,
		/// with higher intensity and a shorter range than load's directional setup.
		/// </summary>
		private void setSun(Vector2 pos)
		{
			m_sceneLight.GetComponent<Light>().type = LightType.Point;
			m_sceneLight.transform.position = (Vector3)pos + new Vector3(0.0f, 0.0f, -250.0f);
			m_sceneLight.GetComponent<Light>().intensity = 2.5f;
			m_sceneLight.GetComponent<Light>().range = 5000.0f;
		}
		
		/// <summary>
		/// Builds the planets from SolarSystems.systems[Main.selectedSolarSystem], then calls
		/// restart and enters the intro state. restart needs m_planets filled and m_currentPlanet
		/// set, so it runs last.
		/// </summary>
		public void initialize ()
		{
			m_gravityPointLocators = new Vector2[10];
			m_gravityPointCount = 0;
			
			// World gravity points down the y axis at 400 units per second squared.
			Physics.gravity = new Vector3(0,-400,0);
			
			Physics.solverIterationCount = 20;
			
			m_planets = new Planet[40];
			SpaceVisuals.create (m_gameEntityEngine, Main.prefab_space, null, 0.0f, 0.0f);
			
			m_gameCamera.positionSpaceMesh();
			
			m_spaceDrag = 0.06f;
			
			int idx = Main.selectedSolarSystem;
			
			// Clears planet prefabs left over from an earlier system before new Planet objects are
			// built.
			Planet.removePlanetPrefabs();
			
			m_planetCount = SolarSystems.systems[idx].planetCount;
			m_currentPlanet = SolarSystems.systems[idx].startPlanet;
			
			for (int i = 0; i < m_planetCount; i++)
			{
				SolarSystemPlanet solarSystemPlanet = SolarSystems.systems[idx].planet[i];
				
				// A planet with no type falls back to "Earth".
				if(solarSystemPlanet.type == null)
				{
					solarSystemPlanet.type = "Earth";
				}
				
				bool isSun = false;
				if(solarSystemPlanet.type.Equals("Sun"))
				{
					isSun = true;
				}
				
				bool isSatellite = false;
				if(solarSystemPlanet.type.Equals("Satellite"))
				{
					isSatellite = true;
				}
				
				// For type "Sun" this gives "planets/Sun/planet_sun_prefab"; the folder keeps the
				// type's case and the file name uses it in lower case.
				string prefabName = "planets/" + solarSystemPlanet.type + "/planet_" + solarSystemPlanet.type.ToLower() + "_prefab";
				
				m_planets[i] = new Planet(solarSystemPlanet.name, solarSystemPlanet.displayName, solarSystemPlanet.pos, prefabName, m_gameEntityEngine, solarSystemPlanet.gravity, solarSystemPlanet.gReach, solarSystemPlanet.size, isSun, isSatellite, solarSystemPlanet.gasTanks, solarSystemPlanet.ducks, solarSystemPlanet.coins, solarSystemPlanet.gasTanksMinMaxDist, i);
			}
					
			restart();
			
			m_stateMachine.changeState (state_intro);
		}
			
		/// <summary>
		/// Destroys any previous batter, then places the new one 25 units left of and 1 unit above
		/// the current planet's m_murreLocation.
		/// </summary>
		public void recreateBatterRabbid ()
		{
			if (m_batterRabbid != null)
			{
				m_batterRabbid.destroy();
			}
			
			m_batterLocation = m_planets[m_currentPlanet].m_murreLocation;
			m_batterRabbid = new BatterRabbid (m_batterLocation + new Vector2(-25,1) );
		}
		
		/// <summary>
		/// Same pattern as the batter: the flying rabbid starts 18 units right of and 25 units
		/// above m_murreLocation.
		/// </summary>
		public void recreateFlyingRabbid ()
		{
			if (m_flyingRabbid != null)
			{
				m_flyingRabbid.destroy();
			}
			
			m_batterLocation = m_planets[m_currentPlanet].m_murreLocation;
			m_flyingRabbid = new FlyingRabbid (m_batterLocation + new Vector2(18, 25));
		}
			
		/// <summary>
		/// Resets all per-throw state and respawns the level: rabbids, fuel, coins, mission
		/// indicators, locator objects and surface ducks. initialize calls it, and it can be called
		/// again to retry.
		/// </summary>
		public void restart ()
		{
				ItemManager.Instance.OnGameStarting();

				// Must be checked before m_lastMissionSucceeded is cleared below. Race mode turns
				// on only after a success once every mission is complete and a race is available.
				if (m_lastMissionSucceeded && Missions.getCompletedCount() == Missions.missionCount && Racing.raceAvailable)
				{
						Racing.raceModeOn = true;
				}

				//reset mission success data

				m_lastMissionSucceeded = false;
				m_forceThrowOver = false;
				m_throwOver = false;

				m_entitiesWithGravityCount = 0;

				m_collectedGasTanks = 0;
				m_collectedCoins = 0;
				m_maxStayOutTicks = 0;
				m_maxBurnTicks = 0;
				m_atmoVisitCounter = 1;
				m_duckHitCounter = 0;
				m_cowHitCounter = 0;
				m_ufoHitCounter = 0;
				m_mineHitCounter = 0;
				m_starHitCounter = 0;
				m_planetTouchCounter = 1;
				m_ticksFromThrowStart = 0;
				m_pushableObjectsLandedOnTargetPlanet = 0;
				m_pushableObjectCount = 0;
				m_triangleCompleted = false;
				m_nbOfRefill = 0;
				m_extraBatBoost = Options.getExtraBatBoost ();
				
				//clear visited planets
				for (int i = 0; i < m_planetCount; i++)
				{
					// The start planet counts as already visited and touched; every other planet
					// is reset.
					if (i == SolarSystems.systems [Main.selectedSolarSystem].startPlanet)
					{
						m_planets[i].m_visited = true;
						m_planets [i].m_touched = true;
					} else
					{
						m_planets[i].m_touched = false;
						m_planets[i].m_visited = false;
					}
				}
				
				Planet.nearestPlanet = -1;
				
				m_swipeHelpTimer = Config.swipeHelperDisplayTime;
				
				Missions.ResetObjectIndicators();
				
				Missions.updateActiveMissions();
				
				Mission missionData = new Mission();
				
				// A negative active mission id leaves missionData as a default Mission, so the
				// mission-type checks below fail.
				int missionId = Missions.activeMissions[0];
				if(missionId >= 0)
				{
					missionData = Missions.missions[missionId];
				}
				
				Racing.stopRace();
				
				m_gravityEnabled = false;
				
				recreateBatterRabbid();
				recreateFlyingRabbid();
				
				//delete entities
				m_gameEntityEngine.clear (EntityType.GasTank);
				m_gameEntityEngine.clear (EntityType.Vortex);
				m_gameEntityEngine.clear (EntityType.SurfaceItem);
				m_gameEntityEngine.clear (EntityType.Coin);
				m_gameEntityEngine.clear (EntityType.Ufo);
				m_gameEntityEngine.clear (EntityType.Mine);
				m_gameEntityEngine.clear (EntityType.RaceCheckpoint);
				m_gameEntityEngine.clear (EntityType.GenericGameItem);
				m_gameEntityEngine.clear (EntityType.Pushable);
				
				for(int i = 0; i < m_planetCount; i ++)
				{
						createGasTanks (m_planets[i].m_gasTanks, i);
						
						// The integer overload excludes its maximum, so each planet gets 1 or 2
						// coin clusters.
						createCoins(UnityEngine.Random.Range(1, 3), i);
				}
						
				Racing.load (Missions.GetCurrentMissionParameters().MissionType == MissionType.RACE);
						
				Racing.init();
						
				Timer.reset ();
				
				// Instantiated only on the first restart; later restarts just call Reset on the
				// same chrono.
				if (m_chrono == null) {
						m_chrono = GameObject.Instantiate (m_resourcesDataBankInstance.ChronoPrefab).GetComponent<Chrono> ();
						m_chrono.hide ();
				}
				m_chrono.Reset();

				for (int i = 0; i < Main.m_gameScene.m_planetCount; i++)
				{
						// Planets get an indicator sized to twice their radius when their display
						// name matches the current mission planet, or when they are suns in a
						// BURN_SECS mission.
						if(Main.m_gameScene.m_planets[i].m_displayName.Equals(Missions.CurrentMissionPlanetName) || ((missionData.type == MissionType.BURN_SECS) && Main.m_gameScene.m_planets[i].m_isSun))
						{
								Missions.AddObjectIndicator(Main.m_gameScene.m_planets[i].m_entityId, Main.m_gameScene.m_planets[i].m_planetRadius * 2);
						}
				}
					
				if (m_path != null)
				{
						GameObject.Destroy(m_path);
						m_path = null;
				}
				
				SolarSystem sys = SolarSystems.systems[Main.selectedSolarSystem];
				for (int i = 0; i < sys.locatorCount; i++)
				{
						Vector2 pos = sys.locators[i].pos;
						Vector2 size = sys.locators[i].size;
						
						// A locator with an empty mission list always spawns. Otherwise it spawns
						// only when Main.selectedMission is in its list.
						if (sys.locators[i].m_missionIds.Count > 0)
						{
							if (!sys.locators[i].m_missionIds.Contains(Main.selectedMission))
							{
								continue;
							}
						}
						
						if (sys.locators[i].name.Equals("CoinField"))
						{
								int count = sys.locators[i].count;
								
								float angleI = 0.0f;
								// Coins are spaced evenly on a circle, starting straight above
								// pos. With count 4 and size.x 200, they land at pos+(0,100),
								// (100,0), (0,-100) and (-100,0).
								float angleInc = 360.0f / count;
								
								float distance = size.x * 0.5f; //hack !!!
								
								Vector2 center = Vector2.zero;
								
								for (int j = 0; j < count; j++)
								{
										Vector2 offset = new Vector2(Mathf.Sin(angleI * Mathf.Deg2Rad), Mathf.Cos(angleI * Mathf.Deg2Rad)) * distance;
										new Coin (pos + center + offset);
										angleI += angleInc;
								}
						}
						else if (sys.locators[i].name.Equals("Ufo"))
						{
							Vector2 offset = Vector2.zero;
							new Ufo(pos + offset);
						}
						else if (sys.locators[i].name.Equals("Cow"))
						{
							Vector2 offset = Vector2.zero;
							new Cow(pos + offset);
						}
						else if (sys.locators[i].name.Equals("Mine"))
						{
							Vector2 offset = Vector2.zero;
							new Mine(pos + offset);
						}
						else if (sys.locators[i].name.Equals("Cannon"))
						{
							Vector2 offset = Vector2.zero;
							new SpaceCannon(offset + pos, sys.locators[i].angle, sys.locators[i].power);
						}
						else if (sys.locators[i].name.Equals("CoinBubble"))
						{
							Vector2 offset = Vector2.zero;
							new CoinBubble(offset + pos, sys.locators[i].count);
						}
						else if (sys.locators[i].name.Equals("CoinLine"))
						{
							this.createCoinLine(sys.locators[i].count, sys.locators[i].polylinePoints);
						}
						else if (sys.locators[i].name.Equals("Triangle"))
						{
							//MISSION SPECIFIC
							if (missionData.type == MissionType.TRIANGLE)
							{
								// Spawns only in TRIANGLE missions whose first parameter names
								// this locator; the locator's angle is negated.
								if (missionData.param [0].Equals (sys.locators [i].missionName))
								{
									new PTriangle (pos, -sys.locators [i].angle);
								}
							}
						}
						else if (sys.locators[i].name.Equals("Jetpack"))
						{
							new Jetpack (pos);
						}
						else if (sys.locators[i].name.Equals("Path"))
						{
							this.CreatePath(sys.locators[i].polylinePoints);
						}
						else if (sys.locators[i].name.Equals("Pushable"))
						{
							new Pushable(pos);
						}
				}
					
				for(int i = 0; i < m_planetCount; i ++)
				{
						// Every planet is told about the restart and has collisions turned back on
						// before its ducks are placed.
						m_planets[i].OnGameRestarted();
						m_planets[i].setCollisions(true);
					
						for(int j = 0; j < m_planets[i].m_ducks; j ++)
						{
								float angle = UnityEngine.Random.Range(0.0f, 360.0f); //don't spawn on gravity side
							
								if(i == m_currentPlanet)
								{
									// On the planet the batter stands on, the integer Random.Range
									// gives whole degrees from -160 to 159.
									angle = UnityEngine.Random.Range(-160, 160);
								}
							
								new SurfaceBouncer(angle, m_planets[i]);
						}
				}
				
				// Distance records are cleared here rather than with the counters above.
				m_travelledDistance = 0;
				m_travelledDistanceCoinsEarned = 0;
				m_lastDistanceEarnedCoins = 0;
				
				m_wasNewRecord = false;

				Tutorial.init (m_uiEntityEngine);
				m_resetFromFreeze = false;
				
				// Both mission displays are created on the first restart and only refreshed
				// afterwards, so their UI entities are not duplicated.
				if (m_missionDisplayBig == null)
				{
						m_missionDisplayBig = new MissionDisplayBig(new Vector2(0.0f, 65.0f) * Main.m_globalSizeScale, m_uiEntityEngine, m_uiSpriteEngine, Main.m_fontEngineSmall);
				}
				else
				{
						m_missionDisplayBig.refresh();
				}
				
				if (m_missionDisplaySmall == null)
				{
						m_missionDisplaySmall = new MissionDisplaySmall(new Vector2(0.0f, -Screen.height * 0.5f) + new Vector2(0.0f, 2.0f) * Main.m_globalSizeScale, m_uiEntityEngine, m_uiSpriteEngine, Main.m_fontEngineSmall);
				}
				else
				{
						m_missionDisplaySmall.refresh();
				}
		}

		/// <summary>
		/// Samples the polyline at t = i/amount. With amount 4 the samples are 0, 0.25, 0.5 and
		/// 0.75, so no coin is placed at t = 1. An amount of 0 spawns nothing.
		/// </summary>
		public void createCoinLine(int amount, Vector2[] points)
		{
			float step = 1.0f / (float)amount;
			
			for (int i = 0; i < amount; i++)
			{
				Vector2 pos = ToolBox.findPointOnVectorLine(step * i, points);
				new Coin (pos);
			}
		}
		
		/// <summary>
		/// Replaces any existing path object and draws the polyline as a Casteljau curve through a
		/// LineRenderer. restart also destroys the path before the locators are read.
		/// </summary>
		private void CreatePath(Vector2[] p_points)
		{
				if (m_path != null)
				{
						GameObject.Destroy(m_path);
				}
				
				m_path = (GameObject) GameObject.Instantiate(m_resourcesDataBankInstance.PathPrefab);
				
				List<Vector3> points = new List<Vector3>();
				for (int i = 0; i < p_points.Length; i++)
				{
						points.Add(new Vector3(p_points[i].x, p_points[i].y, 0));
				}
				
				// The sample count grows with the input: 5 control points give 100 curve points.
				List<Vector3> casteljauPoints = ToolBox.GetCasteljauPoints(p_points.Length * m_pathCurveDefinitionFactor, points);
				
				LineRenderer lineRend = m_path.GetComponent<LineRenderer>();
				
				// The vertex count must be set before SetPosition fills each index.
				lineRend.SetVertexCount(casteljauPoints.Count);
				
				for (int i = 0; i < casteljauPoints.Count; i ++)
				{
					lineRend.SetPosition(i, casteljauPoints[i]);
				}
		}	
			
		/// <summary>
		/// Spawns nothing when the mission has infinite fuel, no jetpack or no fuel orbs.
		/// </summary>
		public void createGasTanks (int amount, int planet)
		{
				if (Missions.HasOption(GameDataBank.MissionOptions.InfiniteFuel) || Missions.HasOption(GameDataBank.MissionOptions.NoJetPack) || Missions.HasOption(GameDataBank.MissionOptions.NoFuelOrbs))
				{
						return;
				}
				
				float min = m_planets[planet].m_planetRadius;
				float max = m_planets[planet].m_gravityReach - min;
				
				// m_gasTanksMinMax holds percentages of the band between the planet surface and
				// the gravity reach. With radius 100, reach 500 and (20,80), the 400-unit band
				// gives (80,320), and adding the radius gives distances of 180 to 420.
				Vector2 minmax = m_planets[planet].m_gasTanksMinMax * max / 100;
				
				minmax.x += min;
				minmax.y += min;
				
				float minD = minmax.x;
				float maxD = minmax.y;
				
				for (int i = 0; i < amount; i++)
				{
						float angle = UnityEngine.Random.Range(0, 360) * Mathf.Deg2Rad;
						float distance = UnityEngine.Random.Range(minD, maxD);
						// The offset is built around the origin from a whole-degree angle (0 to
						// 359) and handed to GasTank together with the planet.
						Vector2 pos = new Vector2(Mathf.Sin(angle), Mathf.Cos(angle)) * distance;
						new GasTank (pos, m_planets [planet]);
				}
		}

		/// <summary>
		/// Places `amount` coin clusters around the planet, with the total capped by the planet's
		/// m_coins.
		/// </summary>
		public void createCoins (int amount, int planet)
		{
				if (Missions.HasOption(GameDataBank.MissionOptions.NoRandomCoins))
				{
						return;
				}
			
				float min = m_planets[planet].m_planetRadius;
				float minD = min;
				
				float max = m_planets[planet].m_gravityReach;
				
				int maxCoins = m_planets[planet].m_coins;
				
				int coinsSpawned = 0;
				
				for (int i = 0; i < amount; i++)
				{
						float startAngle = UnityEngine.Random.Range(0, 360) * Mathf.Deg2Rad;
						// The distance starts 30% of the way from the surface to the gravity reach
						// and ends at 1.2 times the reach: with radius 100 and reach 500 that is
						// 220 to 600.
						float distance = UnityEngine.Random.Range(minD + (max - minD) * 0.3f, max * 1.2f);
						
						int clusterAmount = 3;
						
						// A single cluster holds 3 to 6 coins; with two or more clusters each
						// holds 3 or 4.
						if (amount < 2)
						{
							clusterAmount += UnityEngine.Random.Range(0, 4);
						} else
						{
							clusterAmount += UnityEngine.Random.Range(0, 2);
						}
						
						for(int j = 0; j < clusterAmount; j ++)
						{
								if(coinsSpawned < maxCoins)
								{
									Vector2 pos = new Vector2(Mathf.Sin(startAngle), Mathf.Cos(startAngle)) * distance;
									new Coin (pos, m_planets[planet]);
									// Advancing by 60/distance radians keeps the arc length
									// between coins at about 60 units at any distance.
									startAngle += (60 / distance);
									
									coinsSpawned ++;
								}
						}
				}
		}
		
		public void createDarkOverlay ()
		{
				if (m_overlaySpriteId < 0)
				{
						// A single black sprite at 80% alpha, stretched to 999999 units and
						// ordered at 1000, so it dims the whole game view. The id is kept only
						// when addSprite returns a valid one.
						m_overlaySpriteId = m_gameSpriteEngine.addSprite(new Vector3 (0.0f, 0.0f, -200.0f), FrameData.get(SpriteFrame.GAME_CRAP));
						if (m_overlaySpriteId >= 0)
						{
								m_gameSpriteEngine.setSpriteDimensions (m_overlaySpriteId, 999999.0f, 999999.0f);
								m_gameSpriteEngine.setSpriteOrder (m_overlaySpriteId, 1000, false);
								m_gameSpriteEngine.setSpriteColor (m_overlaySpriteId, new Color (0.0f, 0.0f, 0.0f, 0.8f));
						}
				}
		}
		
		public void removeDarkOverlay ()
		{
				if(m_overlaySpriteId >= 0)
				{
						m_gameSpriteEngine.removeSprite(m_overlaySpriteId);
						m_overlaySpriteId = -1;
				}
		}
		
		/// <summary>
		/// The caller owns the returned object; this overload never destroys it.
		/// </summary>
		public static GameObject createSingleShotParticleEffect (Vector2 pos, GameObject prefab)
		{
				GameObject particle = GameObject.Instantiate (prefab, pos, Quaternion.identity) as GameObject;
				return particle;
		}
		
		public static GameObject createSingleShotParticleEffect (Vector2 pos, GameObject prefab, float destroyAfterSecs)
		{
				GameObject particle = GameObject.Instantiate (prefab, pos, Quaternion.identity) as GameObject;
				// Unity destroys the effect after the given number of seconds.
				GameObject.Destroy (particle, destroyAfterSecs);
				return particle;
		}
		
		#endregion
		
		#region UPDATE
		
		/// <summary>
		/// The state machine and both UI entity engines update even while paused, so menus keep
		/// animating; the game entities, particles, gravity and racing update only when not paused.
		/// </summary>
		public void updateLogic ()
		{
				m_stateMachine.update (true);
			
				//update entities with cached flags
				m_uiEntityEngine.update();
				m_missionCompleteEntityEngine.update();
				
				if (!Main.gamePaused)
				{
						m_gameEntityEngine.update();
						m_uiParticleEngine.update();
						Planet.updateGravity();
						Racing.update();
						
						// The race timer runs only once the flying rabbid is launched, the game
						// state is active and the mission has not yet succeeded. m_flyingRabbid
						// must not be null, which restart ensures.
						if (m_flyingRabbid.m_hasBeenLaunched && m_stateMachine.getCurrentState () == state_game && !m_lastMissionSucceeded)
						{
								Timer.update ();
						}
				}
		}
		
		/// <summary>
		/// Pausing sets Time.timeScale to 0; the flag makes repeated calls no-ops. resumeGame
		/// reverses it.
		/// </summary>
		public void pauseGame ()
		{
				if (!Main.gamePaused)
				{
						Main.gamePaused = true;
						Time.timeScale = 0.0f;
						FDebug.Log ("Game paused");
				}
		}
		
		public void resumeGame ()
		{
				if (Main.gamePaused)
				{
						Main.gamePaused = false;
						Time.timeScale = 1.0f;
						FDebug.Log ("Game resumed");
				}
		}
		
		public void updateVisuals ()
		{
				//sprites
					m_gameSpriteEngine.update(!Main.gamePaused);
					
					m_uiSpriteEngine3.update();
					m_missionCompleteSpriteEngine.update();
					m_inGameShopSpriteEngine.update();
					m_shopSpriteEngine.update();
					m_UIBackgroundSpriteEngine.update();
					m_uiSpriteEngine.update();
					m_gradientSpriteEngine.update();
					m_gradientBackgroundSpriteEngine.update();
					m_hudPlanetsSpriteEngine.update();
					m_titleScreenSpriteEngine.update();
				
					Main.m_fontEngineSmall.update();
					Main.m_fontEngineBig.update();
					m_planetNameFontEngine.update();
				
				//tut
				Tutorial.updateVisuals ();
		}
		
		#endregion
		
		#region DESTROY
		
		/// <summary>
		/// Tears down in dependency order. Objects that draw through the engines (displays,
		/// overlay, planets, particles, tutorial) go before the engines themselves.
		/// </summary>
		public void destroy ()
		{
				UiNotifications.removePopupNotification();
			
				m_chrono.enabled = false; // its Update would still run this frame, on the engines destroyed below
				GameObject.Destroy (m_chrono.gameObject);
				m_chrono = null;
				
				m_missionDisplayBig.destroy();
				m_missionDisplayBig = null;
				m_missionDisplaySmall.destroy();
				m_missionDisplaySmall = null;
				
				GameObject.Destroy (m_sceneLight);
			
				m_stateMachine.destroy ();
				
				// Restores Time.timeScale to 1 so later scenes do not start frozen.
				resumeGame ();
				
				// Needs m_gameSpriteEngine alive, so it runs before that engine is destroyed.
				removeDarkOverlay ();
	
				for(int i = 0; i < m_planetCount; i++)
				{
						m_planets[i].destroy();
				}
				
				m_uiParticleEngine.destroy();
				
				Tutorial.destroy ();

				m_gameEntityEngine.destroy();
				m_uiEntityEngine.destroy();
				m_missionCompleteEntityEngine.destroy();
				
				m_gameSpriteEngine.destroy();
				m_uiSpriteEngine.destroy();
				m_uiSpriteEngine3.destroy();
				m_missionCompleteSpriteEngine.destroy();
				m_gradientSpriteEngine.destroy();
				m_gradientBackgroundSpriteEngine.destroy();
				m_inGameShopSpriteEngine.destroy();
				m_shopSpriteEngine.destroy();
				m_UIBackgroundSpriteEngine.destroy();
				m_titleScreenSpriteEngine.destroy();
				m_hudPlanetsSpriteEngine.destroy();
				m_planetNameFontEngine.destroy();
				
				// The shared font engines on Main are only cleared here, not destroyed.
				Main.m_fontEngineSmall.clear();
				Main.m_fontEngineBig.clear();
		
				fxVortexPrefab = null;
				fxFuelPickupPrefab = null;
				fxCoinPickupPrefab = null;
				fxFlightPathPrefab = null;
				fxStarExplosionPrefab = null;
				fxMineExplosionPrefab = null;
				fxFirePrefab = null;
				fxBigDustPrefab = null;
				fxRabbidTrailPrefab = null;
				fxRabbidPlanetHitPrefab = null;
				
				prefab_flyingRabbid = null; 
				prefab_hitterRabbid = null;
				prefab_ufo = null;
				prefab_cow = null;
				prefab_mine = null;
				prefab_cannon = null;
				prefab_sausage = null;
				prefab_triangle = null;
				prefab_toiletPaper = null;
				prefab_toilet = null;
				
				// Music is silenced unless the scene is closing from the game end.
				if (!Main.CameFromGameEnd)
				{
						AudioStorage.setMusicVolume(0.0f);
				}
				
				m_gameCamera = null;
				
				Main.prefab_space = null;
				
				if (m_path != null)
				{
						GameObject.Destroy(m_path);
						m_path = null;
				}
		}
		
		#endregion
		
		#endregion
}
