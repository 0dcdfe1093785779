/*
 * Spawns a race checkpoint: an entity with an area sprite, a toilet model (final checkpoint) or
 * toilet-paper model, and a mission indicator. Each frame, update checks the player's distance.
 * Within 300 units it grants fuel, asks Racing for the next checkpoint, plays the collect tween,
 * animation and sound, and then removes the entity after a countdown.
 */
using UnityEngine;

//-----------------------------------------------------------------
//----------------------------------------------------------------- RaceCheckpoint
//-----------------------------------------------------------------

public class RaceCheckpoint : IEntityLogic {
	
	//-----------------------------------------------------------------
	//----------------------------------------------------------------- vars
	//-----------------------------------------------------------------

	public int m_entityId;
	private GameScene m_scene;
	private FEntityEngine m_entityEngine;
	private FSpriteEngine m_spriteEngine;
	private ObjectIndicator m_objectIndicator;
	/// <summary>
	/// -1 means not yet collected; once collected, it counts the frames left until removal.
	/// </summary>
	private int destroyTimer = -1;

	//-----------------------------------------------------------------
	//----------------------------------------------------------------- constructor / destructor
	//-----------------------------------------------------------------
	
	public RaceCheckpoint(Vector2 pos, bool finalCheckpoint) {
		m_scene = Main.m_gameScene;
		m_entityEngine = m_scene.m_gameEntityEngine;
		m_spriteEngine = m_scene.m_gameSpriteEngine;
		
		m_entityId = m_entityEngine.addEntity(EntityType.RaceCheckpoint, pos);
		if (m_entityId >= 0) {
			m_entityEngine.initEntityLogic(m_entityId, this);
			m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, Vector2.zero, FrameData.get(SpriteFrame.RACE_CHECKPOINT_AREA));
			// The final checkpoint uses the toilet prefab and the others use toilet paper; the
			// model and the physical scale are both 1.5.
			GameObject toilet = m_entityEngine.createEntityGameObject(m_entityId, finalCheckpoint ? m_scene.prefab_toilet : m_scene.prefab_toiletPaper, 1.5f, true);
			m_entityEngine.addMeshAnimationController(m_entityId, toilet);
			m_entityEngine.setEntityPhysicalScale(m_entityId, 1.5f);
			Missions.AddObjectIndicator(m_entityId, 1);
		}
	}
	
	//-----------------------------------------------------------------
	//----------------------------------------------------------------- update
	//-----------------------------------------------------------------
	
	public void init() {
	}

	public void update() {
		if (destroyTimer < 0) {
			float d = m_entityEngine.getDistanceBetweenEntities(m_entityId, m_scene.m_flyingRabbid.m_bodyEntId);
			// Collection happens once, because destroyTimer is set here and the distance check is
			// skipped from then on.
			if (d < 300) {
				// Adds 8 fuel, clamped between 0 and the tank size.
				m_scene.m_flyingRabbid.m_fuel += 8.0f;
				m_scene.m_flyingRabbid.m_fuel = ToolBox.limitBetween(m_scene.m_flyingRabbid.m_fuel, 0, Config.fuelTankSize);
				Racing.createNextCheckpoint();
				MissionDisplaySmall.refreshCheckpoints = true;
				m_entityEngine.addEntityTween(m_entityId, TweenProperty.scale, TweenStyle.ease_in_out_back, new Vector2(1.0f, 0), new Vector2(0, 0), 0.25f, 0.0f);
				m_entityEngine.playMeshAnimation(m_entityId, "collect");
				destroyTimer = 40;
				// Random.Range with ints excludes the upper bound, so one of the four sounds
				// starting at CAT_FLY01 is picked.
				Main.m_soundEngine.playSound(AudioStorage.get(HSound.CAT_FLY01 + Random.Range(0, 4)));
				Missions.RemoveObjectIndicator(m_entityId);
			}
		} else {
			// The countdown runs from 40 down to 0, so the entity is removed on the 41st update
			// after collection.
			if (destroyTimer == 0) {
				destroy();
			} else {
				destroyTimer--;
			}
		}
	}
	
	public void destroy() {
		m_entityEngine.removeEntity(m_entityId);
	}


	
	//-----------------------------------------------------------------
	//----------------------------------------------------------------- touch events
	//-----------------------------------------------------------------

	public void handleTouch(TouchEventType eventType, bool touchStartedFromInside, int touchId) {
	}
	

	
}
