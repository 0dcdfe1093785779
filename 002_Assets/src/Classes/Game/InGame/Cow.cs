using UnityEngine;

/// <summary>
/// A cow floating in space: the flying rabbid hits it.
/// An entity of the game entity engine carrying GameScene.prefab_cow, tumbling slowly where its locator put it. When
/// the rabbid comes near (a distance check, as Ufo and Mine do) the rabbid bounces off it, the cow is kicked away with
/// a moo, and the first hit of each cow counts in GameScene.m_cowHitCounter (only while burning in a HIT_BURNING
/// mission, as for UFOs and mines).
/// </summary>
public class Cow : BasicEntity
{
	private const float HIT_DISTANCE = 70f;
	private const float BOUNCE_SPEED = 300f;
	private const int BOUNCE_COOLDOWN = 15;

	private GameScene m_scene;
	private FEntityEngine m_entityEngine;
	private Transform m_transform;
	private Vector2 m_pos;
	private Vector2 m_kickVelocity;
	private float m_floatAngle;
	private bool m_wasHitBefore;
	private int m_bounceTimer;

	public Cow(Vector2 p_position)
	{
		m_scene = Main.m_gameScene;
		m_entityEngine = m_scene.m_gameEntityEngine;
		m_pos = p_position;
		m_floatAngle = Random.Range(0f, 360f);

		m_entityId = m_entityEngine.addEntity(EntityType.GenericGameItem, m_pos);
		if (m_entityId >= 0)
		{
			m_entityEngine.createEntityGameObject(m_entityId, null, 1f, false);
			GameObject cow = m_entityEngine.addChildGameObject(m_entityId, m_scene.prefab_cow, Vector3.zero, "CowMesh");
			cow.transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
			cow.transform.localRotation = Quaternion.Euler(-90, 180, 0);
			m_transform = m_entityEngine.m_entities[m_entityId].visualData.m_transform;

			m_entityEngine.initEntityLogic(m_entityId, this);
			m_entityEngine.setEntityOrder(m_entityId, 100);

			if (Missions.getMissionIdThatHasStringInParam("COW", 1) >= 0)
			{
				Missions.AddObjectIndicator(m_entityId);
			}
		}
	}

	public override void update()
	{
		m_floatAngle = ToolBox.getCappedAngle(m_floatAngle + 2f);
		m_pos += m_kickVelocity * Time.deltaTime;
		m_kickVelocity *= 0.98f;
		m_entityEngine.setEntityPosition(m_entityId, m_pos + new Vector2(0f, Mathf.Sin(m_floatAngle * Mathf.Deg2Rad) * 8f));
		m_transform.RotateAroundLocal(new Vector3(0, 0, 1), (m_wasHitBefore ? 4f : 0.5f) * Mathf.Deg2Rad);

		if (m_bounceTimer > 0)
		{
			m_bounceTimer--;
			return;
		}

		FlyingRabbid rabbid = m_scene.m_flyingRabbid;
		if (rabbid == null || !rabbid.m_hasBeenLaunched)
		{
			return;
		}
		Vector2 fromCow = (Vector2)(m_entityEngine.getEntityPosition(rabbid.m_bodyEntId) - m_entityEngine.getEntityPosition(m_entityId));
		if (fromCow.sqrMagnitude < HIT_DISTANCE * HIT_DISTANCE)
		{
			hit(fromCow);
		}
	}

	/// <summary>
	/// The rabbid runs into the cow: it bounces off, the cow is kicked the other way.
	/// </summary>
	public void hit(Vector2 p_fromCow)
	{
		FlyingRabbid rabbid = m_scene.m_flyingRabbid;
		Vector2 away = p_fromCow.sqrMagnitude > 0.001f ? p_fromCow.normalized : Vector2.up;

		// bounce: the velocity into the cow is reflected, and the rabbid is pushed away
		Vector2 velocity = rabbid.m_rigidbody.velocity;
		float into = Vector2.Dot(velocity, away);
		Vector2 change = away * BOUNCE_SPEED;
		if (into < 0f)
		{
			change -= 2f * into * away;
		}
		m_entityEngine.unityPhysicsAddForce(rabbid.m_bodyEntId, change, Vector3.zero, ForceMode.VelocityChange);
		rabbid.scream();

		m_kickVelocity = -away * BOUNCE_SPEED * 0.5f + velocity * 0.3f;
		m_bounceTimer = BOUNCE_COOLDOWN;

		Main.m_soundEngine.playSound(AudioStorage.get(HSound.COW_KICK_01), 1f, false);
		Main.m_soundEngine.playSound(AudioStorage.get(HSound.SFX_COW_MOO_01), 0.8f, false);
		FxDataBank.Instance.PlayCowHitFx();

		if (!m_wasHitBefore)
		{
			if (!Missions.isCurrentMissionTypeHitWhileBurning() || rabbid.m_burning)
			{
				m_scene.m_cowHitCounter++;
				m_wasHitBefore = true;
				Missions.RemoveObjectIndicator(m_entityId);
				AchievementManager.Instance.IncrementTrackingField(AchievementManager.TrackingField.HitCowCount, 1f);
			}
		}
		MissionDisplaySmall.refreshPanel = true;
	}

	public override void destroy()
	{
		if (m_entityId >= 0 && m_entityEngine.m_entities[m_entityId].alive && m_entityEngine.m_entities[m_entityId].logicObject == this)
		{
			Missions.RemoveObjectIndicator(m_entityId);
			m_entityEngine.removeEntity(m_entityId);
		}
	}
}
