/*
 * Drives a hovering UFO that pulls a nearby rabbid toward itself and, on close contact, boosts it
 * along its current velocity. Distances are compared as squared lengths, which saves a square
 * root. The pull starts at about 316 units and the hit at about 187 units. A hit spins and tilts
 * the mesh and plays sound and effects. It counts toward missions at most once per UFO. Boosting
 * lasts until the rabbid is more than about 265 units away.
 */
using UnityEngine;

public class Ufo : IEntityLogic
{
    public int m_entityId;
    private GameScene m_scene;
    private FEntityEngine m_entityEngine;

    /// <summary>
    /// The anchor point: every update rebuilds the position from it, so the hover offset never
    /// accumulates.
    /// </summary>
    private Vector2 m_pos;

    private bool m_isBoosting;
    private int m_boostTimer;

    /// <summary>
    /// Limits the mission hit counter to one increment per UFO. The achievement counter is
    /// increased on every hit.
    /// </summary>
    private bool m_wasHitBefore;

    private Transform m_transform;

    private float hoverAngle;

    private float tiltTarget;
    private float currentTilt;

    private float rotPos;
    private float rotSpeed;

    public Ufo(Vector2 pos)
    {
        m_scene = Main.m_gameScene;
        m_entityEngine = Main.m_gameScene.m_gameEntityEngine;

        m_pos = pos;

        m_entityId = m_entityEngine.addEntity(EntityType.Ufo, m_pos);

        if (m_entityId >= 0)
        {
            m_entityEngine.createEntityGameObject(m_entityId, null, 1.0f, false);
            GameObject ufo = m_entityEngine.addChildGameObject(m_entityId, m_scene.prefab_ufo, Vector3.zero, "UfoMesh");
            ufo.transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
            ufo.transform.localRotation = Quaternion.Euler(-90, 180, 0);

            m_entityEngine.initEntityLogic(m_entityId, this);
            m_entityEngine.setEntityOrder(m_entityId, 100);

            m_transform = m_entityEngine.m_entities[m_entityId].visualData.m_transform;

            if (Missions.getMissionIdThatHasStringInParam("UFO", 1) >= 0)
            {
                Missions.AddObjectIndicator(m_entityId);
            }
        }
    }

    public void init()
    {
        
    }
    
    public void update()
    {
        // Squared distances: 35000 is about 187 units and 100000 is about 316 units.
        float boostDistance = 35000f;
        float ufoDistance = 100000f;

        Vector2 ufoToRabbid = (m_entityEngine.getEntityPosition(m_scene.m_flyingRabbid.m_bodyEntId) - m_entityEngine.getEntityPosition(m_entityId));
        float distanceFrom = ufoToRabbid.sqrMagnitude;

        hoverAngle = ToolBox.getCappedAngle(hoverAngle + 3);

        Vector2 hoverOffset = new Vector2(0, Mathf.Cos(hoverAngle * Mathf.Deg2Rad));
        // Bobs the UFO 15 units up and down around the anchor and places it 300 units along Z.
        m_entityEngine.setEntityPosition(m_entityId, (Vector3)(m_pos + hoverOffset * 15) + new Vector3(0, 0, 300));

        // The rotation is rebuilt from identity each update: first a spin of -rotPos around Y,
        // then a roll of the current tilt with a small wobble of up to 4 degrees from the hover.
        m_transform.localRotation = Quaternion.identity;
        m_transform.RotateAroundLocal(new Vector3(0, 1, 0), -rotPos * Mathf.Deg2Rad);
        m_transform.RotateAroundLocal(new Vector3(0, 0, 1), (currentTilt - Mathf.Sin(hoverAngle * Mathf.Deg2Rad) * 4) * Mathf.Deg2Rad);

        rotPos = ToolBox.getCappedAngle(rotPos + rotSpeed);
        // The spin speed loses 5% per update; from 40 it is below 1 after about 72 updates.
        rotSpeed *= 0.95f;

        if (m_isBoosting)
        {
            // The tilt eases toward its target, covering 30% of the gap per update while boosting
            // and 5% otherwise.
            currentTilt += (tiltTarget - currentTilt) * 0.3f;
        }
        else
            currentTilt += (tiltTarget - currentTilt) * 0.05f;

        if (!m_isBoosting)
		{
            Vector2 rabbidVelocity = m_scene.m_flyingRabbid.m_speed;

            if (distanceFrom > boostDistance)
            {
                tiltTarget = 0;
            }
            else
            {
                tiltTarget = ToolBox.getAngleFromVector2(new Vector2(rabbidVelocity.x, rabbidVelocity.y)) * Mathf.Rad2Deg;
                // The target is the rabbid's flight angle in degrees, passed through
                // getRolledValue with -90 and 90.
                tiltTarget = ToolBox.getRolledValue(tiltTarget, -90, 90);
            }
            
            if (distanceFrom < boostDistance)
			{
                // The spin direction follows the sign of the rabbid's horizontal velocity.
                rotSpeed = Mathf.Sign(rabbidVelocity.x) * 40;
                m_isBoosting = true;
                if (!m_wasHitBefore)
                {
                    if (Missions.isCurrentMissionTypeHitWhileBurning())
					{
                        if (m_scene.m_flyingRabbid.m_burning)
						{
                            m_scene.m_ufoHitCounter++;
                            m_wasHitBefore = true;
                        }
                    }
					else
					{
						m_scene.m_ufoHitCounter++;
                        m_wasHitBefore = true;
                    }
                }

                AchievementManager.Instance.IncrementTrackingField(AchievementManager.TrackingField.HitUfoCount, 1f);
                MissionDisplaySmall.refreshPanel = true;

                // The boost branch runs on the following updates. It pushes while the timer is 3,
                // 2 and 1, so the push is applied on three updates.
                m_boostTimer = 3;
                Main.m_soundEngine.playSound(AudioStorage.get(HSound.UFO_SPIN), 1.0f);

                Missions.RemoveObjectIndicator(m_entityId);

                FxDataBank.Instance.PlayUfoHitFx(m_transform);
            }
            else if (distanceFrom < ufoDistance)
			{
                // Inside about 316 units, a small velocity change of 5 per update draws the rabbid
                // toward the UFO.
                Vector3 toUfoForce = (Vector3)(-ufoToRabbid.normalized * 5.0f);
                m_entityEngine.unityPhysicsAddForce(m_scene.m_flyingRabbid.m_bodyEntId, toUfoForce, Vector3.zero, ForceMode.VelocityChange);
            }
        }
		else
		{
            // Pushes the rabbid by 80 along its current direction of travel. Once the timer runs
            // out, boosting ends only after the squared distance exceeds 70000, about 265 units.
            if (m_boostTimer > 0)
			{
                Vector3 vec = (m_scene.m_flyingRabbid.m_rigidbody.velocity.normalized * 80);
                m_entityEngine.unityPhysicsAddForce(m_scene.m_flyingRabbid.m_bodyEntId, vec, Vector3.zero, ForceMode.VelocityChange);
            }
            else if (distanceFrom > boostDistance * 2)
                m_isBoosting = false;

            // The timer keeps counting below zero; it is set to 3 again only when the next hit
            // starts.
            m_boostTimer--;
        }
    }

    public void destroy()
    {
        m_entityEngine.removeEntity(m_entityId);
    }

    public void handleTouch(TouchEventType eventType, bool touchStartedFromInside, int touchId)
    {
    }
}
