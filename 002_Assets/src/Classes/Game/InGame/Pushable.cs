using UnityEngine;

/// <summary>
/// An object floating in space for a PUSH mission (a sausage, or the toilet paper or toilet the mission's param[1]
/// names): the flying rabbid pushes it by running into it (both are physics bodies, the object a little lighter), and
/// the planets pull it (GameScene.m_entitiesWithGravity). Each counts in GameScene.m_pushableObjectCount; once it has
/// rested a short time on the mission's target planet (param[2]) it counts once in m_pushableObjectsLandedOnTargetPlanet.
/// </summary>
public class Pushable : BasicEntity
{
	private const float MASS = 1.6f;
	private const float SURFACE_MARGIN = 40f;
	private const int REST_TICKS = 15;

	public Rigidbody m_rigidbody;
	private GameScene m_scene;
	private FEntityEngine m_entityEngine;
	private Planet m_targetPlanet;
	private int m_restTicks;
	private bool m_landed;

	public Pushable(Vector2 p_position)
	{
		m_scene = Main.m_gameScene;
		m_entityEngine = m_scene.m_gameEntityEngine;
		GameObject prefab = m_scene.prefab_sausage;
		int missionId = Missions.activeMissions[0];
		if (missionId >= 0 && Missions.missions[missionId].type == MissionType.PUSH && Missions.missions[missionId].param.Length > 2)
		{
			string[] param = Missions.missions[missionId].param;
			prefab = param[1].Equals("TOILETPAPER") ? m_scene.prefab_toiletPaper : (param[1].Equals("TOILET") ? m_scene.prefab_toilet : prefab);
			for (int i = 0; i < m_scene.m_planetCount; i++)
			{
				if (m_scene.m_planets[i].m_name.Equals(param[2]))
				{
					m_targetPlanet = m_scene.m_planets[i];
				}
			}
		}

		m_entityId = m_entityEngine.addEntity(EntityType.Pushable, p_position);
		if (m_entityId >= 0)
		{
			m_entityEngine.createEntityGameObject(m_entityId, prefab, 2.5f, false);
			m_entityEngine.addEntityUnityPhysicsBody(m_entityId, true, false, false, MASS);
			m_entityEngine.unityPhysicsAddBoxCollider(m_entityId, new Vector3(16f, 10f, 12f), m_scene.physMat_default);
			m_entityEngine.unityPhysicsSetDrag(m_entityId, m_scene.m_spaceDrag);
			m_rigidbody = m_entityEngine.m_entities[m_entityId].unityPhysicsData.m_rigidBody;
			m_entityEngine.initEntityLogic(m_entityId, this);
			m_entityEngine.setEntityOrder(m_entityId, 100);

			if (m_scene.m_entitiesWithGravityCount < m_scene.m_entitiesWithGravity.Length)
			{
				m_scene.m_entitiesWithGravity[m_scene.m_entitiesWithGravityCount++] = m_entityId;
			}
			m_scene.m_pushableObjectCount++;
			Missions.AddObjectIndicator(m_entityId);
		}
	}

	public override void update()
	{
		if (m_landed || m_targetPlanet == null)
		{
			return;
		}
		float distance = ((Vector2)m_entityEngine.getEntityPosition(m_entityId) - m_targetPlanet.m_pos).magnitude;
		m_restTicks = distance < m_targetPlanet.m_planetRadius + SURFACE_MARGIN ? m_restTicks + 1 : 0;
		if (m_restTicks >= REST_TICKS)
		{
			m_landed = true;
			m_scene.m_pushableObjectsLandedOnTargetPlanet++;
			Missions.RemoveObjectIndicator(m_entityId);
			MissionDisplaySmall.refreshPanel = true;
			FDebug.Log("Pushable on " + m_targetPlanet.m_name + ": " + m_scene.m_pushableObjectsLandedOnTargetPlanet + " of " + m_scene.m_pushableObjectCount);
		}
	}

	public override void destroy()
	{
		if (m_entityId >= 0 && m_entityEngine.m_entities[m_entityId].alive && m_entityEngine.m_entities[m_entityId].logicObject == this)
		{
			for (int i = 0; i < m_scene.m_entitiesWithGravityCount; i++)
			{
				if (m_scene.m_entitiesWithGravity[i] == m_entityId)
				{
					m_scene.m_entitiesWithGravity[i] = m_scene.m_entitiesWithGravity[--m_scene.m_entitiesWithGravityCount];
					break;
				}
			}
			Missions.RemoveObjectIndicator(m_entityId);
			m_entityEngine.removeEntity(m_entityId);
		}
	}
}
