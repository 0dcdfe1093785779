/*
 * Jetpack pickup that spins in place, is pulled toward the flying rabbid once the rabbid is
 * launched and near, and on contact gives the rabbid a jetpack and shows the boost button. It
 * registers itself as its entity's logic, and all of its checks happen only while the scene is in
 * its game state.
 */
using UnityEngine;

public class Jetpack : IEntityLogic
{
    public int m_entityId;
    private GameScene m_scene;
    private FEntityEngine m_entityEngine;
    private bool goTowardsMisse;
    private float goTowardMult;
    /// <summary>
    /// Both thresholds are squared distances: 5000 is about 71 units for attraction, and 10 is
    /// about 3.2 units for pickup.
    /// </summary>
    private float s_attractSqrDistance = 5000;
    private float s_pickupSqrDistance = 10;

    public Jetpack(Vector2 pos)
    {
        m_scene = Main.m_gameScene;
        m_entityEngine = Main.m_gameScene.m_gameEntityEngine;

        m_entityId = m_entityEngine.addEntity(EntityType.GenericGameItem, pos);

        if (m_entityId >= 0)
        {
            m_entityEngine.createEntityGameObject(m_entityId, m_scene.prefab_jetpack, 2f, false);
            m_entityEngine.initEntityLogic(m_entityId, this);

            // It is tilted -90 degrees on x, and update then spins it 3 degrees per update around
            // y.
            m_entityEngine.setEntityRotation(m_entityId, new Vector3(-90, 0, 0));
        }
    }

    public void init()
    {

    }

    public void update()
    {
        m_entityEngine.rotateEntity(m_entityId, new Vector3(0, 3, 0));

        checkCollect();
    }

    public void checkCollect()
    {
        if (m_scene.m_stateMachine.getCurrentState() == m_scene.state_game)
        {
            Vector2 distVector = m_entityEngine.m_entities[m_scene.m_flyingRabbid.m_bodyEntId].position - m_entityEngine.m_entities[m_entityId].position;
            float distSqrd = distVector.sqrMagnitude;

            if (distSqrd < s_attractSqrDistance && m_scene.m_flyingRabbid.m_hasBeenLaunched)
            {
                goTowardsMisse = true;
            }

            if (goTowardsMisse)
            {
                float speed = 0.05f;
                // The fraction grows by 0.05 each update, so the item covers 5%, then 10% of the
                // gap measured this update, and reaches the body on the 20th step.
                goTowardMult += speed;

                m_entityEngine.setEntityPosition(m_entityId, (Vector2)m_entityEngine.getEntityPosition(m_entityId) + distVector * goTowardMult);
            }

            // This uses the distance measured before this update's move, so contact registers on
            // the update after the item reaches the body.
            if (distSqrd < s_pickupSqrDistance)
            {
                m_scene.m_flyingRabbid.AddJetpack();
                (m_scene.state_game as GameState).m_boostButton.show();
                destroy();
            }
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
