/*
 * Floating mine that spins until the flying rabbid's body comes within 100 units, then explodes.
 * On explosion it shrinks away, knocks the rabbid outward, plays the blast and a scream, updates
 * the hit counters and achievement tracking, and removes itself 30 updates later. m_removeTimer
 * holds the state: -1 means armed, a positive value is the countdown, and reaching 0 calls
 * destroy().
 */
using UnityEngine;

public class Mine : IEntityLogic
{
    public int m_entityId;
    private GameScene m_scene;
    private FEntityEngine m_entityEngine;
    private float m_angle;
    private int m_removeTimer;
    private GameObject m_explosion;
    private GameObject m_mineGo;
    private Transform m_transform;

    public Mine(Vector2 pos)
    {
        m_scene = Main.m_gameScene;
        m_entityEngine = m_scene.m_gameEntityEngine;
        m_entityId = m_entityEngine.addEntity(EntityType.Mine, pos);

        if (m_entityId >= 0)
        {
            m_entityEngine.initEntityLogic(m_entityId, this);
            m_mineGo = m_entityEngine.createEntityGameObject(m_entityId, m_scene.prefab_mine, 2.5f, true);
            m_transform = m_mineGo.transform;
            m_entityEngine.setEntityPhysicalScale(m_entityId, 1);

            // An indicator is added only when the mission lookup for "MINE" returns a valid id.
            if (Missions.getMissionIdThatHasStringInParam("MINE", 1) >= 0)
            {
                Missions.AddObjectIndicator(m_entityId, 1);
            }
        }

        m_removeTimer = -1;
    }

    public void init()
    {

    }

    public void update()
    {
        if (m_removeTimer < 0)
        {
            m_transform.RotateAroundLocal(new Vector3(1, 1, 0), 0.03f);

            float distance = m_entityEngine.getDistanceBetweenEntities(m_entityId, m_scene.m_flyingRabbid.m_bodyEntId);

            if (distance < 100)
            {
                m_removeTimer = 30;
                // Scale tweens from 1 to 0 over 0.1 with ease_in_back, hiding the mine while the
                // removal countdown runs.
                m_entityEngine.addEntityTween(m_entityId, TweenProperty.scale, TweenStyle.ease_in_back, new Vector2(1, 0), new Vector2(0, 0), 0.1f, 0);

                Vector3 minePos = m_entityEngine.getEntityPosition(m_entityId);

                // dirBetween points from the rabbid to the mine, so the negated impulse pushes the
                // rabbid away at 12 times the offset; a hit at 80 units pushes harder than one at
                // 20.
                Vector3 dirBetween = minePos - m_entityEngine.getEntityPosition(m_scene.m_flyingRabbid.m_bodyEntId);

                m_scene.m_flyingRabbid.addImpulse(-dirBetween * 12.0f);
                m_scene.m_flyingRabbid.m_rigidbody.angularVelocity *= 3;
                m_explosion = GameScene.createSingleShotParticleEffect(minePos, m_scene.fxMineExplosionPrefab);
                Main.m_soundEngine.playSound(AudioStorage.get(HSound.EXPLOSION), 0.8f, false);

                m_scene.m_flyingRabbid.scream();

                Missions.RemoveObjectIndicator(m_entityId);

                // In hit-while-burning missions only hits taken while burning count; in every
                // other mission each hit counts.
                if (Missions.isCurrentMissionTypeHitWhileBurning())
                {
                    if (m_scene.m_flyingRabbid.m_burning)
                    {
                        m_scene.m_mineHitCounter++;
                    }
                }
                else
                {
                    m_scene.m_mineHitCounter++;
                }

                AchievementManager.Instance.IncrementTrackingField(AchievementManager.TrackingField.HitMineCount, 1, false);
            }
        }
        else
        {
            m_removeTimer--;

            // Set to 30 on trigger, the timer reaches 0 on the 30th update afterwards.
            if (m_removeTimer == 0)
            {
                destroy();
            }
        }
    }

    public void destroy()
    {
        m_entityEngine.removeEntity(m_entityId);

        // The explosion object is removed together with the mine if it is still referenced, so it
        // lasts at most the 30-update delay.
        if (m_explosion != null)
        {
            Object.Destroy(m_explosion);
            m_explosion = null;
        }
    }

    public void handleTouch(TouchEventType eventType, bool touchStartedFromInside, int touchId)
    {

    }
}
