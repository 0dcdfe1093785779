/*
 * Fuel pickup that circles a planet at a fixed radius, homes in on the flying rabbid once it is
 * launched and close, and on contact adds fuel, counts the pickup and removes itself. The
 * constructor registers an entity and hands this object to it as its logic. Each update rebuilds
 * the position from m_angle and m_rad around the planet's current position, so the tank follows a
 * moving planet. Once homing starts it never stops, and it keeps the collection check running even
 * outside the game state.
 */
using UnityEngine;

public class GasTank : IEntityLogic
{
    public static bool bigTanks;
    public int m_entityId;
    private GameScene m_scene;
    private FEntityEngine m_entityEngine;
    private FSpriteEngine m_spriteEngine;
    private bool goTowardsMisse;
    private float goTowardMult;
    private Planet m_planet;
    private bool m_inShadow;
    private float m_angle;
    private float m_rad;
    private float m_rotSpeed;

    public GasTank(Vector2 pos, Planet planet)
    {
        
        m_scene = Main.m_gameScene;
        m_entityEngine = Main.m_gameScene.m_gameEntityEngine;
        m_spriteEngine = Main.m_gameScene.m_gameSpriteEngine;

        Vector2 startPos = pos + planet.m_pos;
        // pos is an offset from the planet centre; its angle in degrees and its length become the
        // orbit parameters, so the tank starts at planet.m_pos + pos.
        m_angle = ToolBox.getCappedAngle(ToolBox.getAngleFromVector2(pos) * Mathf.Rad2Deg);
        m_rad = pos.magnitude;
        m_planet = planet;
        m_rotSpeed = UnityEngine.Random.Range(1.0f, 2.0f);
        // The speed factor lies in [1, 2] with a random sign, giving 0.2 to 0.4 degrees per update
        // in either direction.
        m_rotSpeed *= (UnityEngine.Random.Range(0, 100) < 50) ? -1 : 1;
        m_entityId = m_entityEngine.addEntity(EntityType.GasTank, startPos);
        
        // A negative id means no entity was added, so the sprite, ordering and scale setup is
        // skipped.
        if (m_entityId >= 0)
        {
            int spriteId = m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, new Vector2(0, 0), FrameData.get(SpriteFrame.GAS_CANISTER));
            m_spriteEngine.setSpriteScale(spriteId, 0.2f);
            m_spriteEngine.setSpriteOrder(spriteId, 100, true);
            m_entityEngine.initEntityLogic(m_entityId, this);
            m_entityEngine.setEntityOrder(m_entityId, 100);
            setTankSize();
        }

        goTowardsMisse = false;
        goTowardMult = 0;
    }

    public void init() 
    { 
    
    }

    private void setTankSize()
    {
        // The base physical scale is 1.4, which item effects may change through the ref argument
        // before it is applied.
        float tankScale = 1.4f;

        ItemManager.Instance.applyItemEffect(ConsumableItemEffectType.FuelOrbSize, ref tankScale);

        m_entityEngine.setEntityPhysicalScale(m_entityId, tankScale);
    }

    public void update() 
    {
        // Until launch the scale is reapplied every update, so item effects that change before
        // launch show on the tank.
        if (!m_scene.m_flyingRabbid.m_hasBeenLaunched)
        {
            setTankSize();
        }
        
        m_angle = ToolBox.getCappedAngle(m_angle + 0.2f * m_rotSpeed);

        // Orbiting only happens at LOD levels below 3; a homing tank keeps moving whatever the
        // LOD.
        if (m_planet.m_curLodLevel < 3 || goTowardsMisse)
        {
            if (goTowardsMisse == false)
            {
                Vector2 newPos = m_planet.m_pos + ToolBox.getVector2FromAngle(m_angle * Mathf.Deg2Rad) * m_rad;
                m_entityEngine.setEntityPosition(m_entityId, newPos);
            }
            else
            {
                // objective that the pickup goes towards the rabbit

                float speed = 0.05f;
                // The step fraction grows by 0.05 per update: the tank covers 5% of the gap, then
                // 10%, and on the 20th update it lands on the rabbid's position.
                goTowardMult += speed;

                Vector2 dir = m_scene.m_flyingRabbid.m_pos - (Vector2)m_entityEngine.getEntityPosition(m_entityId);
                m_entityEngine.setEntityPosition(m_entityId, (Vector2)m_entityEngine.getEntityPosition(m_entityId) + dir * goTowardMult);
            }

            if (m_scene.m_stateMachine.getCurrentState() == m_scene.state_game || goTowardsMisse)
            {
                Vector2 distVector = m_entityEngine.m_entities[m_scene.m_flyingRabbid.m_bodyEntId].position - m_entityEngine.m_entities[m_entityId].position;
                float distSqrd = distVector.sqrMagnitude;

                // 8000 is a squared distance, about 89 units; homing only starts after launch.
                if (distSqrd < 8000 && m_scene.m_flyingRabbid.m_hasBeenLaunched)
                {
                    goTowardsMisse = true;
                }

                // Gas tank collection
                if (distSqrd < 1700)
                {
                    float fuelValue = 6f;
                    
                    ItemManager.Instance.applyItemEffect(ConsumableItemEffectType.FuelOrbFuelQuantity, ref fuelValue);
                    m_scene.m_flyingRabbid.m_fuel += fuelValue;
                    // Fuel is clamped to 0..Config.fuelTankSize, so any surplus from a nearly full
                    // tank is lost.
                    m_scene.m_flyingRabbid.m_fuel = ToolBox.limitBetween(m_scene.m_flyingRabbid.m_fuel, 0, Config.fuelTankSize);
                    m_scene.m_collectedGasTanks++;

                    MissionDisplaySmall.refreshPanel = true;
                    GameScene.createSingleShotParticleEffect(m_entityEngine.getEntityPosition(m_entityId), Main.m_gameScene.fxFuelPickupPrefab, 1f);

                    destroy();

                    // The sound uses no tank state, so playing it after destroy() is harmless.
                    Main.m_soundEngine.playSound(AudioStorage.get(HSound.COLLECT_ORB), 1f, false);
                }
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
