/*
 * Builds one planet as an entity with a prefab model, an optional ring-shaped atmosphere entity
 * and a separate collider object. Once per frame it pulls the flying player body and other
 * gravity-affected entities toward the planets. The constructor loads each prefab once into a
 * static cache keyed by name. It then reads LAUNCHER and G1, G2, … locators from the model's
 * LOCATORS child to place the launch spot and the gravity centers. The static updateGravity walks
 * the scene's planet list and keeps the nearest planet and whether the player was inside a field
 * in static fields, so each call depends on the result of the call before it. The same call also
 * drives the player's temperature and drag.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class Planet : IEntityLogic {

	//-----------------------------------------------------------------
	//----------------------------------------------------------------- static vars
	//-----------------------------------------------------------------

	private static GameScene m_scene;
	/// <summary>
	/// Shared cache of loaded prefabs, filled from slot 0 up to m_planetPrefabCount; each entry is
	/// renamed to the path it was requested by so getPlanetPrefabIndex can find it again.
	/// </summary>
	public static GameObject[] m_planetPrefabs = new GameObject[50];
	/// <summary>
	/// Index into the scene's planet list of the nearest planet with positive gravity;
	/// updateGravity compares its new pick with this value to decide whether to call
	/// didEnterNewGField.
	/// </summary>
	public static int nearestPlanet;
	/// <summary>
	/// Distance from the player to the edge of the nearest planet's gravity reach; negative while
	/// inside it, and reset to a huge value at the start of each updateGravity call.
	/// </summary>
	public static float nearestPlanetDist;
	/// <summary>
	/// Largest half-distance from the nearest planet's surface seen so far; it only grows and is
	/// reported to achievements each time it does.
	/// </summary>
	private static float s_highestDistanceFromNearestPlanet = 0.0f;
	/// <summary>
	/// Result of the previous updateGravity pass, read during the next pass to decide whether
	/// planets whose reach the player is outside may still pull.
	/// </summary>
	public static bool playerInsideGField;
	public static Plane[] planes;
	public static int m_planetPrefabCount;

	//-----------------------------------------------------------------
	//----------------------------------------------------------------- vars
	//-----------------------------------------------------------------

	public int m_entityId;
	public int m_planetAtmoEntityId;
	public FEntityEngine m_entityEngine;
	public string m_name;
	public string m_displayName;
	public Vector2 m_pos;
	/// <summary>
	/// Up to ten gravity centers; slot 0 defaults to the planet position and the rest come from G
	/// locators.
	/// </summary>
	public Vector2[] m_gravityPointLocators = new Vector2[10];
	public GameObject m_planetCollisionObject;
	public Collider m_planetCollider;
	public float m_planetRadius;
	public float m_gravity;
	public float m_gravityReach;
	public int m_ducks;
	public int m_gasTanks;
	public int m_coins;
	public Vector2 m_gasTanksMinMax;
	public int m_gravityPointCount;
	public Vector2 m_murreLocation;
	public float m_gravGrabAdjust;
	public bool m_collisionsEnabled;
	public bool m_touched;
	public bool m_visited;
	public bool m_isSun;
	public bool m_isSatellite;
	private int m_planetId;
	/// <summary>
	/// Decremented on every updateGravity call; gravity from this planet is applied only while it
	/// is at or below zero.
	/// </summary>
	public int m_outOfRangeTimer;
	/// <summary>
	/// Starts at -1 in the constructor so the first setLODLevel call always takes effect.
	/// </summary>
	public int m_curLodLevel;
	public Bounds m_culBounds;
	/// <summary>
	/// Frame counter that times the pulse and sound of negative-gravity planets.
	/// </summary>
	private int soundTimer;

	//-----------------------------------------------------------------
	//----------------------------------------------------------------- constructor / destructor
	//-----------------------------------------------------------------

	public Planet(string name, string displayName, Vector2 pos, string prefab, FEntityEngine entityEngine, float gravity, float gravityReach, float planetRadius, bool isSun, bool isSatellite, int gasTanks, int ducks, int coins, Vector2 gasTanksMinMax, int p_planetId) {
		// A result of -1 means no cached prefab has this name yet, so it is loaded into the next
		// free slot.
		int prefabIndex = getPlanetPrefabIndex(prefab);
		m_planetId = p_planetId;
		if (prefabIndex < 0) {
			m_planetPrefabs[m_planetPrefabCount] = Resources.Load(prefab) as GameObject;
			if (m_planetPrefabs[m_planetPrefabCount] == null) {
				// A missing resource falls back to the Earth planet prefab.
				m_planetPrefabs[m_planetPrefabCount] = Resources.Load("planets/Earth/planet_earth_prefab") as GameObject;
			}
			// The loaded asset is renamed to the requested path, even when it is the fallback, so
			// later planets using the same path reuse this slot.
			m_planetPrefabs[m_planetPrefabCount].name = prefab;
			prefabIndex = m_planetPrefabCount;
			m_planetPrefabCount++;
		}
		m_name = name;
		m_displayName = displayName;
		m_scene = Main.m_gameScene;
		m_pos = pos;
		m_planetRadius = planetRadius;
		m_gravity = gravity;
		m_gravityReach = gravityReach;
		m_entityEngine = entityEngine;
		m_touched = false;
		m_visited = false;
		m_isSun = isSun;
		m_isSatellite = isSatellite;
		m_ducks = ducks;
		m_gasTanks = gasTanks;
		m_coins = coins;
		m_gasTanksMinMax = gasTanksMinMax;
		Vector3 offset = new Vector3(0, 0, 0);
		m_entityId = m_entityEngine.addEntity(EntityType.Planet, (Vector3)m_pos + offset);

		if (m_entityId >= 0) {
			m_entityEngine.initEntityLogic(m_entityId, this);
			// The visual scale 0.12428537 is reused when scaling the collision mesh, so the
			// collider matches the model.
			m_entityEngine.createEntityGameObject(m_entityId, m_planetPrefabs[prefabIndex], 0.12428537f, true);
			m_entityEngine.setEntityPhysicalScale(m_entityId, m_planetRadius);
		}

		if (m_gravityReach > 0) {
			// The atmosphere entity is created without a position; it is placed on the first
			// gravity point once the locators have been read.
			m_planetAtmoEntityId = m_entityEngine.addEntity(EntityType.Planet);
			if (m_planetAtmoEntityId >= 0) {
				float outerRadius = m_gravityReach;
				GameObject torus = m_entityEngine.createEntityGameObject(m_planetAtmoEntityId, null, 1.0f, true);
				if (isSun) {
					// Suns and positive-gravity planets get a ring whose inner radius is 85% of
					// the reach, e.g. reach 400 gives a band from 340 to 400; negative gravity
					// uses 65%.
					createTorus(torus, 48, outerRadius, outerRadius * 0.85f, 0.5f, "InGame/Prefabs/PlanetSunAtmoMaterial");
				} else {
					if (m_gravity >= 0.0f) {
						createTorus(torus, 48, outerRadius, outerRadius * 0.85f, 0.5f, "InGame/Prefabs/PlanetAtmoMaterial");
					} else {
						createTorus(torus, 48, outerRadius, outerRadius * 0.65f, 0.5f, "InGame/Prefabs/PlanetInverseAtmoMaterial");
					}
				}
				m_entityEngine.setEntityRenderer(m_planetAtmoEntityId, torus.GetComponent<Renderer>());
				m_entityEngine.setEntityColor(m_planetAtmoEntityId, Color.white);
				// Negative-gravity rings start invisible and only show during the pulses started
				// in update.
				if (m_gravity < 0.0f) {
					m_entityEngine.setEntityVisualScale(m_planetAtmoEntityId, 0.0f);
					m_entityEngine.setEntityAlpha(m_planetAtmoEntityId, 0.0f);
					soundTimer = 0;
				}
			}
		} else {
			// -1 marks "no atmosphere"; setLODLevel, the locator step and destroy all check for
			// it.
			m_planetAtmoEntityId = -1;
		}

		// The default launch spot is 6 units below the top of the planet surface; a LAUNCHER
		// locator replaces it.
		m_murreLocation = m_pos + new Vector2(0, m_planetRadius - 6.0f);
		m_gravityPointLocators[0] = m_pos + new Vector2(0, 0);
		m_gravityPointCount = 1;

		m_planetCollisionObject = new GameObject("PlanetCollisionObject");
		Transform collisionMesh = m_entityEngine.m_entities[m_entityId].visualData.m_transform.FindChild("COLLISION_MESH");
		GameObject collisionMeshGameObject = null;
		if (collisionMesh != null) {
			collisionMeshGameObject = collisionMesh.gameObject;
		}

		m_curLodLevel = -1;
		// Runs with m_curLodLevel at -1, so LOD2 is switched on and LOD1 off for the new planet.
		setLODLevel(2, false);
		if (collisionMeshGameObject != null) {
			MeshFilter meshFilter = (collisionMeshGameObject.GetComponent(typeof(MeshFilter))) as MeshFilter;
			Mesh mesh = meshFilter.mesh;
			MeshCollider g_mc = m_planetCollisionObject.AddComponent<MeshCollider>();
			m_planetCollider = g_mc;
			g_mc.sharedMesh = mesh;
			// The collision mesh gets the same scale as the model, times the radius, and the same
			// position as the mesh child.
			float s = 0.12428537f * m_planetRadius;
			m_planetCollisionObject.transform.localScale = new Vector3(s, s, s);
			m_planetCollisionObject.transform.position = collisionMesh.transform.position;
			// The model's own collision mesh is hidden; collisions are handled by the separate
			// object built here.
			collisionMeshGameObject.active = false;
			m_planetCollider.material = m_scene.physMat_customPlanet;
		} else {
			SphereCollider c = m_planetCollisionObject.AddComponent<SphereCollider>();
			m_planetCollider = c;
			// Without a COLLISION_MESH the collider is a sphere at 98% of the planet radius,
			// placed at the planet position.
			c.radius = m_planetRadius * 0.98f;
			m_planetCollider.transform.position = m_pos;
			m_planetCollider.material = m_scene.physMat_planet;
		}

		// The prefab must have a LOCATORS child, because its result is dereferenced right away.
		Transform trans_locators = m_entityEngine.m_entities[m_entityId].visualData.m_transform.FindChild("LOCATORS");
		Transform trans_launcher = trans_locators.gameObject.transform.FindChild("LAUNCHER");
		if (trans_launcher != null) {
			m_murreLocation = trans_launcher.position + new Vector3(0, -6.0f, 0);
		}

		// Reads G1, G2, … in order and stops at the first missing one; if G1 exists, it replaces
		// the default center. For example, G1 and G2 present with G3 missing gives a count of 2.
		for (int i = 0; i < 10; i++) {
			Transform trans_g = trans_locators.gameObject.transform.FindChild("G" + (i + 1));
			if (trans_g != null) {
				if (i == 0) {
					m_gravityPointCount = 0;
				}
				m_gravityPointLocators[m_gravityPointCount] = trans_g.position;
				m_gravityPointCount++;
			} else {
				break;
			}
		}

		if (m_planetAtmoEntityId >= 0) {
			m_entityEngine.setEntityPosition(m_planetAtmoEntityId, (Vector3)m_gravityPointLocators[0] + offset);
		}

		// The culling box is centered on the collider bounds with sides of 1.5 × (radius + reach).
		// For example, radius 100 and reach 300 give 600 × 600 × 1.5.
		m_culBounds = m_planetCollider.bounds;
		float grav = m_planetRadius + m_gravityReach;
		m_culBounds = new Bounds(m_culBounds.center, new Vector3(grav, grav, 1.0f) * 1.5f);

		// Set to false first so that setCollisions(true) sees a change and activates the collider
		// object.
		m_collisionsEnabled = false;
		setCollisions(true);
	}

	/// <summary>
	/// Empties the shared prefab cache so that planets created afterwards load their prefabs again.
	/// </summary>
	public static void removePlanetPrefabs () {
		for (int i = 0; i < m_planetPrefabs.Length; i++) {
			m_planetPrefabs[i] = null;
		}
		m_planetPrefabCount = 0;
	}

	//-----------------------------------------------------------------
	//----------------------------------------------------------------- init
	//-----------------------------------------------------------------

	public void createTorus(GameObject g, int points, float outerRadius, float innerRadius, float alpha, string material) {
		// Builds a flat ring mesh from one pair of vertices per step, the outer one at even
		// indices and the inner one at odd indices.
		g.layer = 0;
		MeshFilter filter = g.AddComponent<MeshFilter>();
		MeshRenderer renderer = g.AddComponent<MeshRenderer>();
		renderer.GetComponent<Renderer>().material = Resources.Load(material) as Material;
		Mesh mesh = filter.mesh;
		
		Vector3[] verticles = new Vector3[points * 2];
		Vector2[] uvs = new Vector2[points * 2];
		Color[] colors = new Color[points * 2];
		int[] triangles = new int[points * 6];
		
		// The step is 360/(points-1), so the last vertex pair lands back on the first and closes
		// the ring; 48 points give steps of about 7.66°.
		float stepSize = 360.0f / (points - 1);
		float curAngle = 0.0f;
		float outRadius = outerRadius;
		float inRadius = innerRadius;
		for (int i = 0; i < points; i++) {
			// Angle 0 points along +y, and increasing angles turn toward +x.
			Vector2 dir = new Vector2(Mathf.Sin(curAngle), Mathf.Cos(curAngle));
			Vector2 inLoc = dir * inRadius;
			Vector2 outLoc = dir * outRadius;
			verticles[i * 2] = outLoc;
			verticles[i * 2 + 1] = inLoc;
			uvs[i * 2] = new Vector2(0, 0);
			uvs[i * 2 + 1] = new Vector2(0, 1);
			colors[i * 2] = new Color(1.0f, 1.0f, 1.0f, alpha);
			colors[i * 2 + 1] = new Color(1.0f, 1.0f, 1.0f, alpha);
			curAngle += (stepSize) * (Mathf.PI / 180.0f);
		}
		
		// The mesh has two triangles per step. Alternate triangles swap their vertex order so all
		// of them face the same way, and the last triangle wraps back to vertices 0 and 1.
		int amt = points * 2 - 2;
		for (int i = 0; i < amt; i++) {
			if (i == amt - 1) {
				triangles[i * 3] = 1;
				triangles[i * 3 + 1] = i;
				triangles[i * 3 + 2] = 0;
			} else if (i % 2 == 0) {
				triangles[i * 3] = i + 1;
				triangles[i * 3 + 1] = i;
				triangles[i * 3 + 2] = i + 2;
			} else {
				triangles[i * 3] = i + 2;
				triangles[i * 3 + 1] = i;
				triangles[i * 3 + 2] = i + 1;
			}
		}
		
		mesh.vertices = verticles;
		mesh.uv = uvs;
		mesh.colors = colors;
		mesh.triangles = triangles;
	}

	/// <summary>
	/// Adds a semi-transparent green marker sprite drawn at order 1000, attached to an entity; the
	/// overload below places it at a free position instead.
	/// </summary>
	private static int createDebugSprite (int entityId, Vector2 dimensions) {
		int spriteId = Main.m_gameScene.m_gameEntityEngine.createEntitySprite(entityId, Main.m_gameScene.m_gameSpriteEngine, new Vector2(0, 0), FrameData.get(SpriteFrame.GAME_CRAP));
		Main.m_gameScene.m_gameSpriteEngine.setSpriteOrder(spriteId, 1000);
		Main.m_gameScene.m_gameSpriteEngine.setSpriteColor(spriteId, new Color(0, 1, 0, 0.2f));
		Main.m_gameScene.m_gameSpriteEngine.setSpriteDimensions(spriteId, dimensions.x, dimensions.y);
		return spriteId;
	}

	private static int createDebugSprite (Vector2 pos, Vector2 dimensions) {
		int spriteId = Main.m_gameScene.m_gameSpriteEngine.addSprite(pos, FrameData.get(SpriteFrame.GAME_CRAP));
		Main.m_gameScene.m_gameSpriteEngine.setSpriteOrder(spriteId, 1000);
		Main.m_gameScene.m_gameSpriteEngine.setSpriteColor(spriteId, new Color(0, 1, 0, 0.2f));
		Main.m_gameScene.m_gameSpriteEngine.setSpriteDimensions(spriteId, dimensions.x, dimensions.y);
		return spriteId;
	}

	//-----------------------------------------------------------------
	//----------------------------------------------------------------- getPlanetPrefabIndex
	//-----------------------------------------------------------------

	public int getPlanetPrefabIndex(string prefabName) {
		// Linear scan over all slots, skipping empty ones; the first name match wins.
		for (int i = 0; i < m_planetPrefabs.Length; i ++) {
			if (m_planetPrefabs[i] != null && m_planetPrefabs[i].name.Equals(prefabName)) {
				return i;
			}
		}
		return -1;
	}

	public void OnGameRestarted()
	{
		UpdateAtmosphereMaterial();
	}

	/// <summary>
	/// Swaps the gradient texture on the LOD1 and LOD2 gradient children. The inverse gradient is
	/// used when the SafeGravity mission option is on and this is the scene's current planet;
	/// otherwise the generic gradient is used. Suns are left unchanged.
	/// </summary>
	private void UpdateAtmosphereMaterial() 
	{
		if (!m_isSun)
		{
			if (Missions.HasOption(GameDataBank.MissionOptions.SafeGravity) && m_scene.m_currentPlanet == m_planetId){
				Transform atmos = m_entityEngine.m_entities[m_entityId].visualData.m_transform.FindChild("LOD1/gradient");
				if (atmos != null) {
					atmos.GetComponent<Renderer>().material.mainTexture = Resources.Load("InGame/Textures/planet_inverse_gradient") as Texture;
				}
				atmos = m_entityEngine.m_entities[m_entityId].visualData.m_transform.FindChild("LOD2/gradient 1");
				if (atmos != null) {
					atmos.GetComponent<Renderer>().material.mainTexture = Resources.Load("InGame/Textures/planet_inverse_gradient") as Texture;
				}			
			}
			else{
				Transform atmos = m_entityEngine.m_entities[m_entityId].visualData.m_transform.FindChild("LOD1/gradient");
				if (atmos != null) {
					atmos.GetComponent<Renderer>().material.mainTexture = Resources.Load("Planets/GradientTextures/planet_generic_gradient") as Texture;
				}
				atmos = m_entityEngine.m_entities[m_entityId].visualData.m_transform.FindChild("LOD2/gradient 1");
				if (atmos != null) {
					atmos.GetComponent<Renderer>().material.mainTexture = Resources.Load("Planets/GradientTextures/planet_generic_gradient") as Texture;
				}
			}
		}
	}
	
	//-----------------------------------------------------------------
	//----------------------------------------------------------------- update
	//-----------------------------------------------------------------

	public void init() {
	}

	/// <summary>
	/// For negative-gravity planets, every 40 frames the ring pulses from scale 0.2 to 1 while
	/// fading from alpha 1 to 0 over 0.5 s. A sound plays at 0.8 × d, and only while d is positive;
	/// d is 1 minus ToolBox.getPositionBetween of the player's distance between 300 and 1000.
	/// </summary>
	public void update() {
		if (m_gravity < 0.0f) {
			soundTimer++;
			if (soundTimer % 40 == 0) {
				m_entityEngine.addEntityTween(m_planetAtmoEntityId, TweenProperty.scale, TweenStyle.out_quad, new Vector2(0.2f, 0), new Vector2(1, 0), 0.5f, 0.0f);
				m_entityEngine.addEntityTween(m_planetAtmoEntityId, TweenProperty.alpha, TweenStyle.in_quad, new Vector2(1.0f, 0), new Vector2(0.0f, 0), 0.5f, 0.0f);
				float d = 1.0f - ToolBox.getPositionBetween (m_entityEngine.getDistanceBetweenEntities(m_entityId, m_scene.m_flyingRabbid.m_bodyEntId), 300.0f, 1000.0f);
				if (d > 0) {
					Main.m_soundEngine.playSound(AudioStorage.get(HSound.INVERSE_PLANET_SOUND), d * 0.8f);
				}
			}
		}
	}

	/// <summary>
	/// Sets the named child and its direct children only; deeper descendants are not touched.
	/// </summary>
	public void setChildActive(bool active, string name) {
		Transform on = m_entityEngine.m_entities[m_entityId].visualData.m_transform.FindChild(name);
		if (on != null) {
			on.gameObject.active = active;
			for (int i = 0; i < on.gameObject.transform.GetChildCount(); i++) {
				Transform tran = on.gameObject.transform.GetChild(i);
				tran.gameObject.active = active;
			}
		}
	}

	/// <summary>
	/// With justLevel true, only the level number is recorded and no children change.
	/// updateGravity's culling passes true.
	/// </summary>
	public void setLODLevel(int n, bool justLevel) {
		if (n != m_curLodLevel) {
			if (!justLevel) {
				switch (n) {
				case 1:
					setChildActive(true, "LOD1");
					setChildActive(false, "LOD2");
					if (m_planetAtmoEntityId >= 0) {
						m_entityEngine.setEntityVisualScale(m_planetAtmoEntityId, 1.0f);
					}
					break;
				case 2:
					setChildActive(false, "LOD1");
					setChildActive(true, "LOD2");
					if (m_planetAtmoEntityId >= 0) {
						m_entityEngine.setEntityVisualScale(m_planetAtmoEntityId, 1.0f);
					}
					break;
				case 3:
					setChildActive(false, "LOD1");
					setChildActive(false, "LOD2");
					if (m_planetAtmoEntityId >= 0) {
						m_entityEngine.setEntityVisualScale(m_planetAtmoEntityId, 0.0f);
					}
					break;
				}
			}
			m_curLodLevel = n;
		}
	}

	public void setCollisions(bool on) {
		if (on != m_collisionsEnabled) {
			m_collisionsEnabled = on;
			m_planetCollisionObject.active = m_collisionsEnabled;
		}
	}


	/// <summary>
	/// Must run once per frame after the player exists. First pass: per planet and per gravity
	/// point, it finds the nearest positive-gravity planet, marks atmosphere visits and pushes the
	/// player. It then updates temperature and drag. Second pass: it pulls the scene's registered
	/// gravity entities.
	/// </summary>
	public static void updateGravity() {
		if (Main.m_gameScene.m_flyingRabbid == null) {
			return;
		}
		planes = GeometryUtility.CalculateFrustumPlanes(Main.m_mainCam);
		FEntityEngine entityEngine = Main.m_gameScene.m_gameEntityEngine;
		float gravityModifier = 1.0f;
		ItemManager.Instance.applyItemEffect(ConsumableItemEffectType.Gravity, ref gravityModifier); // ANTI_GRAVITY_SUIT
		float spaceDrag = Main.m_gameScene.m_spaceDrag;
		// Visibility is tested on every fifth global tick only.
		bool shouldCheckCulling = (Main.globalTicks % 5 == 0);
		bool playerIsInsideAtmosphere = false;
		bool nearSun = false;
		
		nearestPlanetDist = 9999999.0f;
		// Starts from the previous nearest planet, so the value stays the same when no
		// positive-gravity point is checked this pass.
		int newNearestPlanet = nearestPlanet;

		SolarSystem curSystem = SolarSystems.systems[Main.selectedSolarSystem];
		// The system counts as left once the player is farther than 70% of its larger dimension
		// from the origin, e.g. 1400 for a 2000 × 1500 system. Out there, drag is tripled and pull
		// doubled.
		float curSystemMaxSize = (Mathf.Max(curSystem.size.x, curSystem.size.y)) * 0.7f;
		Vector2 playerPos = Main.m_gameScene.m_flyingRabbid.m_pos;
		bool outOfSystem = playerPos.magnitude > curSystemMaxSize;
		float outOfSystemAmp = 1.0f;
		if (outOfSystem) {
			spaceDrag *= 3.0f;
			outOfSystemAmp = 2.0f;
		}

		for (int planetIndex = 0; planetIndex < Main.m_gameScene.m_planetCount; planetIndex++) {
			Planet planet = Main.m_gameScene.m_planets[planetIndex];
			planet.m_outOfRangeTimer--;
			if (shouldCheckCulling) {
				bool planetVisible = GeometryUtility.TestPlanesAABB(planes, planet.m_culBounds);
				if (!planetVisible) {
					planet.setLODLevel(3, true);
				} else {
					planet.setLODLevel(2, true);
				}
			}

			if (planet.m_outOfRangeTimer <= 0 && Main.m_gameScene.m_gravityEnabled) {

				float planetRadius = planet.m_planetRadius;
				float gravity = planet.m_gravity;
				float gravityReach = planet.m_gravityReach;
				int flyingRabbidEntityId = Main.m_gameScene.m_flyingRabbid.m_bodyEntId;
				if (flyingRabbidEntityId >= 0) {
					for (int i = 0; i < planet.m_gravityPointCount; i++) {
						Vector2 forceVec = new Vector2(0, 0);
						Vector2 gVec = planet.m_gravityPointLocators[i] - (Vector2)entityEngine.m_entities[flyingRabbidEntityId].position;
						float distance = Mathf.Sqrt(gVec.x * gVec.x + gVec.y * gVec.y);
						float distanceFromPlanet = distance - gravityReach; // which can be negative when close to planets
						bool negativeGravity = false;
					
						// Only positive-gravity planets can become nearest, and each gravity point
						// is compared on its own.
						if (distanceFromPlanet < nearestPlanetDist && gravity > 0) {
							newNearestPlanet = planetIndex;
							nearestPlanetDist = distanceFromPlanet;
							float distanceRemaining = (distance - planetRadius) * 0.5f;
							if (distanceRemaining > s_highestDistanceFromNearestPlanet) 
							{
								s_highestDistanceFromNearestPlanet = distanceRemaining;
								AchievementManager.Instance.TrackField(AchievementManager.TrackingField.FlightAwayFromNearestPlanetMiles, s_highestDistanceFromNearestPlanet);
							}
						}
						if (distance > gravityReach) { // far from gravity field
							// Outside the reach, a planet pulls only if the player was in no field
							// last pass and this is the nearest planet. That pull is weakened, and
							// negative gravity is flipped so the planet attracts. Otherwise,
							// distance is zeroed so no force is applied.
							if (playerInsideGField || nearestPlanet != planetIndex) {
								distance = 0;
								planet.m_outOfRangeTimer = 0;
							} else {
								negativeGravity = true;
								if (gravity < 0) {
									gravity = -gravity;
								}
							}
						} else { // near center of gravity
							// Satellites still become the player's current planet, but they
							// neither count as being in an atmosphere nor add to the visit
							// counter.
							if (!planet.m_isSatellite)
							{
								playerIsInsideAtmosphere = true;
							}
							if (!planet.m_visited && !planet.m_isSatellite) {
								Main.m_gameScene.m_atmoVisitCounter++;
								planet.m_visited = true;
							}
							if (planet.m_isSun) {
								nearSun = true;
							}
							Main.m_gameScene.m_flyingRabbid.m_currentPlanet = planet;
						}

						if (distance > 0) {
						
							// The base amp is 0.85² × 1.3 ≈ 0.94, or (0.85 × 0.7)² × 1.3 ≈ 0.46
							// for the weakened outside pull. It is then scaled by the
							// out-of-system factor and the player's modifier.
							float amp = 0.85f;
							if (negativeGravity) {
								amp *= 0.7f;
							}
							amp = amp * amp * 1.3f * outOfSystemAmp;
							amp *= Main.m_gameScene.m_flyingRabbid.m_gravityModifier;
							// The 70 is split across gravity points, so a two-point planet adds 35
							// per point and keeps the same total.
							float add = 70f / planet.m_gravityPointCount;
							if (!Main.m_gameScene.m_gravityEnabled) {
								add *= 0.5f;
							}
							forceVec = gVec.normalized * amp * add * gravity * gravityModifier;
							entityEngine.unityPhysicsAddForce(flyingRabbidEntityId, forceVec, Vector2.zero, ForceMode.Acceleration);

							// With SafeGravity on the current planet, an opposing force of 1.5 ×
							// dif × the pull is added. dif is 1 minus getPositionBetween of the
							// distance between the planet radius and 380.
							if (Missions.HasOption(GameDataBank.MissionOptions.SafeGravity) && m_scene.m_currentPlanet == planetIndex) {
								float dif = 1.0f - ToolBox.getPositionBetween (distance, planetRadius, 380);
								entityEngine.unityPhysicsAddForce(flyingRabbidEntityId, -forceVec * dif * 1.5f, Vector2.zero, ForceMode.Acceleration);
							}
						}
					}
				}
			}
		}
		
		// Stored here so the next call can read this pass's result.
		playerInsideGField = playerIsInsideAtmosphere;
		if (newNearestPlanet != nearestPlanet) {
			nearestPlanet = newNearestPlanet;
			Main.m_gameScene.m_flyingRabbid.didEnterNewGField();
		}

		// Inside a field, the stay-out counter resets and any cold is cleared. Near a sun,
		// temperature rises by 0.02 × burnSpeed, clamped to [-1, 1]. Otherwise it moves toward 0
		// by 0.02 × atmoMeltSpeed and snaps to 0 below 0.05.
		if (playerInsideGField) {
			Main.m_gameScene.m_maxStayOutTicks = 0;
			if (Main.m_gameScene.m_flyingRabbid.m_temperature < 0) {
				Main.m_gameScene.m_flyingRabbid.m_temperature = 0;
			}
			if (nearSun) {
				Main.m_gameScene.m_flyingRabbid.m_temperature += 0.02f * Config.burnSpeed;
				Main.m_gameScene.m_flyingRabbid.m_temperature = ToolBox.limitBetween(Main.m_gameScene.m_flyingRabbid.m_temperature, -1, 1);
			} else if (Main.m_gameScene.m_flyingRabbid.m_temperature != 0) {
				Main.m_gameScene.m_flyingRabbid.m_temperature += 0.02f * Config.atmoMeltSpeed * - Mathf.Sign(Main.m_gameScene.m_flyingRabbid.m_temperature);
				if (Mathf.Abs(Main.m_gameScene.m_flyingRabbid.m_temperature) < 0.05f) {
					Main.m_gameScene.m_flyingRabbid.m_temperature = 0;
				}
			}
		} else {
			if (Main.m_gameScene.m_gravityEnabled) {
				Main.m_gameScene.m_maxStayOutTicks++;
			}
			// Outside every field, temperature drops by 0.02 × freezeSpeed per call, clamped to
			// [-1, 1].
			Main.m_gameScene.m_flyingRabbid.m_temperature -= 0.02f * Config.freezeSpeed;
			Main.m_gameScene.m_flyingRabbid.m_temperature = ToolBox.limitBetween(Main.m_gameScene.m_flyingRabbid.m_temperature, -1, 1);
		}
		
		// Drag is set only after launch. The out-of-system and no-fuel-or-frozen factors multiply,
		// so both together give nine times the base drag, while cannon suction overrides drag with
		// 4.
		if (Main.m_gameScene.m_flyingRabbid.m_hasBeenLaunched) {
			if (Main.m_gameScene.m_flyingRabbid.m_fuel <= 0 || Main.m_gameScene.m_flyingRabbid.m_frozen) {
				spaceDrag *= 3.0f;
			}
			if (SpaceCannon.cannonSucking) {
				spaceDrag = 4;
			}
			entityEngine.unityPhysicsSetDrag(Main.m_gameScene.m_flyingRabbid.m_bodyEntId, spaceDrag);
		}
		
		// Every planet whose first gravity point is within 110% of its reach pulls each registered
		// gravity entity with a force of gravity × 90, with no falloff by distance.
		const float sunImpactReductionFactor = 90.0f;
		for (int planetIndex2 = 0; planetIndex2 < Main.m_gameScene.m_planetCount; planetIndex2++) {
			Planet planet2 = Main.m_gameScene.m_planets[planetIndex2];
			float gravity = planet2.m_gravity;
			float gravityReach = planet2.m_gravityReach;
			for (int i = 0; i < m_scene.m_entitiesWithGravityCount; i++) {
				int entId = m_scene.m_entitiesWithGravity[i];
				Vector2 gVec = planet2.m_gravityPointLocators[0] - (Vector2)entityEngine.m_entities[entId].position;
				float distance = Mathf.Sqrt(gVec.x * gVec.x + gVec.y * gVec.y);
				float distanceFromPlanet = distance - (gravityReach * 1.1f);
				if (distanceFromPlanet < 0) {
					entityEngine.unityPhysicsAddForce(entId, gVec.normalized * gravity * sunImpactReductionFactor, Vector2.zero, ForceMode.Acceleration);
				}
			}
		}
	}

	/// <summary>
	/// Removes the planet entity, its atmosphere entity if any, and the collider object.
	/// </summary>
	public void destroy() {
		m_entityEngine.removeEntity(m_entityId);
		if (m_planetAtmoEntityId >= 0) {
			m_entityEngine.removeEntity(m_planetAtmoEntityId);
		}
		UnityEngine.Object.Destroy(m_planetCollisionObject);
		m_planetCollisionObject = null;
	}

	//-----------------------------------------------------------------
	//----------------------------------------------------------------- touch events
	//-----------------------------------------------------------------

	public void handleTouch(TouchEventType eventType, bool touchStartedFromInside, int touchId) {
	}	

	//-----------------------------------------------------------------
	//----------------------------------------------------------------- 
	//-----------------------------------------------------------------




}
