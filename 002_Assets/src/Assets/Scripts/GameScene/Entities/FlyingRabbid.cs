/*
 * Drives the launched character: it builds a physics body, a hat-wearing mesh, an optional
 * jetpack, a fire emitter and a leash, and it moves them all each tick. The constructor pins the
 * body with a hinge joint. launch or jump destroys that joint, and launch also turns on gravity
 * and sets m_hasBeenLaunched, which enables fuel drain, collision checks, fly sounds and distance
 * tracking in update. boost and setDefaults share one constant force and the m_isBoosting flag:
 * boost sets the flag, update reads it for animations and boost timing, then clears it. Most steps
 * read shared scene state: Main.m_gameScene, Planet.nearestPlanet and the mission tables.
 */
using System;
using System.Linq;
using UnityEngine;

public class FlyingRabbid : IEntityLogic
{
    /// <summary>
    /// Zero means no end point yet, so update snaps the leash end straight to the planet centre the
    /// first time and eases toward it after that.
    /// </summary>
    private Vector3 m_leashEndPosition = Vector3.zero;
    /// <summary>
    /// Multiplied by Time.deltaTime to get the leash lerp factor, e.g. 5 × 0.02 s = 0.1, so the end
    /// covers 10% of the remaining gap per update.
    /// </summary>
    private float m_leashInterpolationSpeed = 5f;
    /// <summary>
    /// Lerp factor per second in AddBlackHoleEffect: at 0.02 s per frame, 2 × 0.02 = 0.04, so the
    /// body moves 4% of the way to the hole per call.
    /// </summary>
    private float m_blackHoleInterpolationSpeed = 2f;
    /// <summary>
    /// Target spin. update flips the sign of its z to match the orbit direction and eases the
    /// rigidbody toward it, and resumeRotation restores it.
    /// </summary>
    private Vector3 m_angularVelocity = Vector3.zero;
    /// <summary>
    /// Distance that must build up in m_notAddedTravelledDistance before it is sent to the
    /// achievement tracker.
    /// </summary>
    private float m_travelledDistanceAddThreshold = 500f;

    /// <summary>
    /// Half the rigidbody speed magnitude, recomputed in update. Travelled distance uses the same
    /// halving.
    /// </summary>
    public float m_speedSpacemiles;
    public Vector2 m_speed;
    public Vector2 m_pos;
    public Vector2 m_oldPos;
    private Vector2 m_currentDirection;
    /// <summary>
    /// Orbit winding sign around the nearest planet from getPolygonWinding. update sets it to 0
    /// when the body did not move.
    /// </summary>
    public int m_rotationalDir;
    public Vector2 m_headPos;
    public Vector2 m_oldHeadPos;
    public bool collisionsActivated;
    public Planet m_currentPlanet;
    public int m_currentLapCount;
    public float m_previousLapAngle;
    public float m_cumulativeLapAngle;
    /// <summary>
    /// Below zero counts as cold and above zero as hot. Burning starts only when the value is
    /// exactly 1.
    /// </summary>
    public float m_temperature;
    public float m_gravityModifier;
    public float m_boostModifier;
    public bool m_frozen;
    public bool m_burning;
    public int m_boostTime;
    private float m_totalWeight;
    /// <summary>
    /// While the absolute z spin is below this and slow rotation is off, update grows the spin by
    /// 2% per tick.
    /// </summary>
    public float m_minAngularVel;
    public float m_fuel;
    /// <summary>
    /// Counts the boost calls that drained the tank to exactly zero. The clamp in boost lands on 0,
    /// and the fuel &gt; 0 check stops further boosts, so each emptying counts once.
    /// </summary>
    private int m_emptiedFuelTimes = 0;
    public bool m_hasBeenLaunched;
    public bool m_isOnGround;
    public bool m_isBoosting;
    public bool m_isOnSlowRotation;
    /// <summary>
    /// Set from outside. update compares it with NeededGroundTimeToLand to decide m_landed.
    /// </summary>
    private float m_onGroundDuration;
    public FEntityEngine m_entityEngine;
    private FSpriteEngine m_spriteEngine;
    public HingeJoint m_armJoint;
    /// <summary>
    /// While nonzero, AddBlackHoleEffect does not move the body. update lowers it by one per tick.
    /// </summary>
    public int m_hitSoundTimer;
    /// <summary>
    /// Counts down once per update after launch. When it goes negative, a fly sound plays and the
    /// timer resets.
    /// </summary>
    public int m_flySoundTimer;
    public int m_bodyEntId;
    private GameObject m_jetpackFx;
    public GameObject m_fireEmitter;
    private GameObject m_rabbidMesh;
    private Transform m_rabbidMeshTransform;
    private GameObject m_rocketPack;
    public Rigidbody m_rigidbody;
    public Transform m_rigidbodyTransform;
    private bool m_inShadow;

    public bool m_landed = false;
    /// <summary>
    /// True when the landing turn heads toward yaw 270 rather than 90.
    /// </summary>
    public bool m_inverseEndAnim;

    private MisseCollisionHandler m_handler;
    /// <summary>
    /// Time.time at launch. update measures the rotation delay from this value.
    /// </summary>
    private double m_launchTime;

    private bool m_hasJetpack = false;

    private LineRenderer m_leash;
    private bool m_isBlackHoleActive;
    private GameDataBank m_gameDataBankInstance;
    private GameObject m_baseGO;
    private Transform m_baseTransform;
    private GameObject m_jetpack;
    /// <summary>
    /// Distance not yet sent to the TravelledMile tracker. CheckUpdateTravelledDistance sends it in
    /// batches.
    /// </summary>
    private float m_notAddedTravelledDistance;
    private float m_angleBeforeThrowOver;
    /// <summary>
    /// Ticks left in the scream animation. While nonzero it keeps the boost animation from
    /// starting.
    /// </summary>
    private int m_screamTime;
    /// <summary>
    /// Set to 14 by jump and lowered by 2 per update. The jump offset is applied only once it goes
    /// negative.
    /// </summary>
    private int m_jumptimer;
    public bool m_jumping;
    private bool m_hasJumpedBeenTriggered;

    /// <summary>
    /// createBody has to run first: the hinge joint needs m_bodyEntId, and the leash lookup needs
    /// m_rabbidMesh.
    /// </summary>
    public FlyingRabbid(Vector2 pos)
    {
        this.collisionsActivated = false;
        m_hasBeenLaunched = false;
        m_isOnGround = false;
        m_fuel = Options.getPlayerFuel();
        m_entityEngine = Main.m_gameScene.m_gameEntityEngine;
        m_spriteEngine = Main.m_gameScene.m_gameSpriteEngine;
        m_frozen = false;
        m_burning = false;
        m_jumping = false;
        m_landed = false;
        m_screamTime = 0;

        this.createBody(pos, 1.4f);

        // The hinge turns around the z axis within ±40 degrees. It holds the body until
        // breakWorldJoint removes it in launch or jump.
        JointLimits jointLimits = new JointLimits();
        jointLimits.max = 40;

        jointLimits.min = -40;
        m_armJoint = m_entityEngine.unityPhysicsAddHingeJoint(m_bodyEntId, -1, Vector3.zero, new Vector3(0f, 0f, 1f), jointLimits);

        m_temperature = 0f;
        m_gravityModifier = 1f;
        m_boostModifier = 1f;
        m_pos = pos;
        m_oldPos = m_pos;
        m_currentPlanet = null;

        m_entityEngine.playMeshAnimation(m_bodyEntId, "idle");

        // The leash LineRenderer has to sit on the mesh prefab's root object.
        m_leash = m_rabbidMesh.GetComponent<LineRenderer>();
        m_gameDataBankInstance = GameDataBank.Instance;
    }

    /// <summary>
    /// Static, so it is shared by every instance. The Speed achievement is reported only when a new
    /// record for the whole run is set.
    /// </summary>
    private static float s_highestSpeed = 0;

    public Vector2 CurrentDirection
    {
        get
        {
            return m_currentDirection;
        }
    }

    public int EmptiedFuelTimes
    {
        get
        {
            return m_emptiedFuelTimes;
        }
    }

    /// <summary>
    /// Written by outside code. update reads it to decide whether the rabbid has landed.
    /// </summary>
    public float OnGroundDuration
    {
        get { return m_onGroundDuration; }
        set { m_onGroundDuration = value; }
    }

    public double LaunchTime
    {
        get { return m_launchTime; }
    }

    public bool HasJetpack
    {
        get { return m_hasJetpack; }
    }

    /// <summary>
    /// AddBlackHoleEffect sets this, but nothing in this class clears it, so the setter is the only
    /// way to reset it.
    /// </summary>
    public bool IsBlackHoleActive
    {
        get
        {
            return m_isBlackHoleActive;
        }
        set
        {
            m_isBlackHoleActive = value;
        }
    }

    /// <summary>
    /// Builds a translucent green sprite at draw order 1000 with the given size, as an overlay on
    /// the entity.
    /// </summary>
    private int createDebugSprite(int entityId, Vector2 dimensions)
    {
        int spriteId = m_entityEngine.createEntitySprite(entityId, m_spriteEngine, new Vector2(0, 0), FrameData.get(SpriteFrame.GAME_CRAP));
        m_spriteEngine.setSpriteOrder(spriteId, 1000, true);
        m_spriteEngine.setSpriteColor(spriteId, new Color(0f, 1f, 0f, 0.2f), true);
        m_spriteEngine.setSpriteDimensions(spriteId, dimensions.x, dimensions.y);

        return spriteId;
    }

    /// <summary>
    /// Everything below is skipped when addEntity returns a negative id, so no mesh, rigidbody or
    /// joint target exists in that case.
    /// </summary>
    private void createBody(Vector2 pos, float scale)
    {
        m_bodyEntId = m_entityEngine.addEntity(EntityType.FlyerRabbid, pos);

        // The mesh sits at −17.5 on y, half of the 35-unit height, and the fire emitter at +17.5,
        // so they mark the bottom and top of this box.
        Vector3 boxSize = new Vector3(18, 35, 18);

        if (m_bodyEntId >= 0)
        {
            m_entityEngine.initEntityLogic(m_bodyEntId, this);

            m_entityEngine.createEntityGameObject(m_bodyEntId, null, 1, "FlyingRabbid");
            m_rabbidMesh = m_entityEngine.addChildGameObject(m_bodyEntId, Main.m_gameScene.prefab_flyingRabbid, new Vector3(0, -boxSize.y * 0.5f, 0), "RabbidMesh");
            m_rabbidMesh.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
            m_rabbidMeshTransform = m_rabbidMesh.transform;
            // With the NoJetPack mission option, the jetpack is skipped and m_jetpackFx stays
            // null, which boost and setDefaults check before touching it.
            if (!Missions.HasOption(GameDataBank.MissionOptions.NoJetPack))
            {
                this.AddJetpack();
            }
            RabbidItems.addHatToGameObject(m_rabbidMeshTransform, 2.6f);

            m_rabbidMeshTransform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));

            m_entityEngine.addMeshAnimationController(m_bodyEntId, m_rabbidMesh);

            m_baseGO = m_entityEngine.addEntityUnityPhysicsBody(m_bodyEntId, true, false, false, 2);
            m_baseTransform = m_baseGO.transform;
            // The half extents are scaled by the scale argument: with 1.4 the collider is (12.6,
            // 24.5, 12.6).
            m_entityEngine.unityPhysicsAddBoxCollider(m_bodyEntId, boxSize * 0.5f * scale, Main.m_gameScene.physMat_default);

            m_handler = m_entityEngine.unityPhysicsAddCollisionHandler(m_bodyEntId, "MisseCollisionHandler") as MisseCollisionHandler;
            m_handler.m_rabbid = this;

            m_rigidbody = m_entityEngine.m_entities[m_bodyEntId].unityPhysicsData.physicsObject.GetComponent<Rigidbody>();
            // Collisions stay off until activateCollisions finds the body clear of the current
            // planet or is forced.
            m_rigidbody.detectCollisions = false;
            m_entityEngine.unityPhysicsSetDrag(m_bodyEntId, 0.05f);
            m_entityEngine.unityPhysicsSetAngularDrag(m_bodyEntId, 0.01f);


            m_entityEngine.unityPhysicsSetCollisionMode(m_bodyEntId, CollisionDetectionMode.ContinuousDynamic);

            // Caps the spin at 6 rad/s. The slow-rotation and minimum-spin logic in update work
            // within this cap.
            m_rigidbody.SetMaxAngularVelocity(6f);
            m_rigidbodyTransform = m_rigidbody.transform;
            m_entityEngine.addChildGameObject(m_bodyEntId, Main.m_gameScene.fxRabbidTrailPrefab, new Vector2(0, 0), "Trail");

            m_fireEmitter = m_entityEngine.addChildGameObject(m_bodyEntId, Main.m_gameScene.fxFirePrefab, new Vector2(0, boxSize.y * 0.5f), "FireEmitter");
            m_fireEmitter.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
            // The fire effect starts off. update turns it on when burning begins.
            ToolBox.setParticleSystemsActiveWithChildren(m_fireEmitter, false);

            // This sets the scene-wide character material back to opaque white, so it affects
            // every object that shares that material.
            Main.m_gameScene.m_characterMat.SetColor("_Color", new Color(1f, 1f, 1f, 1f));


            m_entityEngine.setEntityPhysicalScale(m_bodyEntId, scale);
            m_rotationalDir = 0;
        }
    }

    public GameObject Jetpack
    {
        get { return m_jetpack; }
    }

    /// <summary>
    /// Attaches a rocket pack to the mesh and picks the particle object that boost will toggle.
    /// </summary>
    public void AddJetpack()
    {
        // When an earlier jetpack exists and its effect was swapped for the upgraded one, the old
        // jetpack object is destroyed first.
        if (m_hasJetpack && m_jetpackFx != m_jetpack.transform.FindChild("FX").gameObject)
        {
            UnityEngine.Object.Destroy(m_jetpack);
        }
        m_jetpack = RabbidItems.addRocketPackToGameObject(m_rabbidMeshTransform, 2.67f);
        m_hasJetpack = true;
        m_jetpackFx = m_jetpack.transform.FindChild("FX").gameObject;
        // With the JetpackPower item active, the pack's own FX is switched off and the upgraded
        // effect takes its place as m_jetpackFx.
        if (ItemManager.Instance.IsEffectActive(ConsumableItemEffectType.JetpackPower))
        {
            ToolBox.setParticleSystemsActiveWithChildren(m_jetpackFx, false);
            m_jetpackFx = FxDataBank.Instance.GetUpgradedJetpackFx(m_jetpack.transform);
        }
        // The chosen effect starts off. Only boost turns it on.
        ToolBox.setParticleSystemsActiveWithChildren(m_jetpackFx, false);
    }

    public void init()
    {
    }
    public Vector3 AngularVelocity
    {
        get
        {
            return m_angularVelocity;
        }
        set
        {
            m_angularVelocity = value;
        }
    }

    /// <summary>
    /// Runs once until resumeRotation: it scales the current z spin by the jetpack modifier and the
    /// item effect. While slow rotation is on, update skips both the minimum-spin growth and the
    /// spin easing.
    /// </summary>
    public void setSlowRotation()
    {
        if (!m_isOnSlowRotation)
        {
            float v = m_rigidbody.angularVelocity.z * m_gameDataBankInstance.JetpackConfiguration.JetPackAngularVelocityModifier;
            ItemManager.Instance.applyItemEffect(ConsumableItemEffectType.BoostingAngularVelocity, ref v);
            m_rigidbody.angularVelocity = new Vector3(m_rigidbody.angularVelocity.x, m_rigidbody.angularVelocity.y, v);
            m_isOnSlowRotation = true;
        }
    }

    /// <summary>
    /// Restores the m_angularVelocity target, not the spin from before slowing.
    /// </summary>
    public void resumeRotation()
    {
        if (m_isOnSlowRotation)
        {
            m_isOnSlowRotation = false;
            m_rigidbody.angularVelocity = m_angularVelocity;
        }
    }

    /// <summary>
    /// Fills the tank to Config.fuelTankSize. The finger id is not used.
    /// </summary>
    public void refillFuel(int fingerId)
    {
        m_fuel = Config.fuelTankSize;
    }

    /// <summary>
    /// The level ratio is min(player level, the solar system's max) / max level. Force = min +
    /// range × ratio, multiplied by 1 + angle/180 × bonus. Example: level 3 of 5 with force 10..20
    /// gives 16, and a 90° angle with bonus 0.5 gives 16 × 1.25 = 20.
    /// </summary>
    public float GetPlayerJetPackForce()
    {
        float jetPackForceRatio = Mathf.Min(Options.getPlayerRocketLevel(), (float)m_gameDataBankInstance.MissionsConfiguration.SolarSystems[Main.selectedSolarSystem].MaxJetpackLevel) / m_gameDataBankInstance.JetpackConfiguration.JetPackMaxLevel;
        float jetPackForceRange = m_gameDataBankInstance.JetpackConfiguration.JetPackForceMax - m_gameDataBankInstance.JetpackConfiguration.JetPackForceMin;
        // The angle is between the travel direction and the body's up axis. It is 0 when the body
        // points along its travel, so the bonus grows as the body turns away from it.
        return (m_gameDataBankInstance.JetpackConfiguration.JetPackForceMin + (jetPackForceRange * jetPackForceRatio))  *
               (1f +  Vector2.Angle(-m_currentDirection, new Vector2(-m_rigidbodyTransform.up.x,  -m_rigidbodyTransform.up.y)) / 180 * m_gameDataBankInstance.JetpackConfiguration.JetPackMaxAngleReactivityBonus);
    }

    /// <summary>
    /// Thrust is only possible with gravity enabled and fuel above zero. Otherwise actualBoostForce
    /// stays 0 and no force is set.
    /// </summary>
    public void boost(int fingerId)
    {
        float actualBoostForce = 0;
        if (Main.m_gameScene.m_gravityEnabled)
        {
            if (m_fuel > 0f)
            {
                actualBoostForce = GetPlayerJetPackForce();

                actualBoostForce *=  m_boostModifier;

                ItemManager.Instance.applyItemEffect(ConsumableItemEffectType.JetpackPower, ref actualBoostForce);
                if (!Missions.HasOption(GameDataBank.MissionOptions.InfiniteFuel))
                {
                    float consomationRatio = Options.a_boostConsumption;
                    // In solar system 0, mission 3, each boost uses 1.5 times the usual fuel.
                    if (Main.selectedSolarSystem == 0 && Main.selectedMission == 3)
                    {
                        consomationRatio *= 1.5f;
                    }
                    // The clamp keeps fuel at or above zero, so the exact == 0 test below can
                    // catch the moment the tank empties.
                    m_fuel = ToolBox.limitBetween(m_fuel - consomationRatio, 0f, 9999f);
                }
                if (m_jetpackFx != null)
                {
                    // While burning, the jetpack effect is kept off even during a boost.
                    if (!this.m_burning)
                    {
                        ToolBox.setParticleSystemsActiveWithChildren(m_jetpackFx, true);
                    }
                    else
                    {
                        ToolBox.setParticleSystemsActiveWithChildren(m_jetpackFx, false);
                    }
                }
                if (m_fuel == 0f)
                {
                    m_emptiedFuelTimes++;
                    FxDataBank.Instance.PlayEmptyJetpackFx();
                    Main.m_soundEngine.playSound(AudioStorage.get(HSound.SFX_JETPACK_EMPTY_02), 0.7f, false);
                    AchievementManager.Instance.TrackField(AchievementManager.TrackingField.FartInARowCount, 1, true);
                    if (Missions.IsMissionTypeActive(MissionType.EMPTY_FUEL_GAUGES))
                    {
                        MissionDisplaySmall.refreshPanel = true;
                    }
                }
                m_isBoosting = true;
                if (m_hasJetpack && !ItemManager.Instance.isActive(ConsumableItemId.BLACK_HOLE))
                {
                    AchievementManager.Instance.ResetTimerTracker(AchievementManager.TrackingField.FlightWithoutBoostDuration);
                }
            }
            // This runs even when the tank is empty, so a boost attempt still refreshes a
            // USE_BOOST mission panel.
            int missionId = Missions.activeMissions[0];
            if (missionId >= 0 && Missions.missions[missionId].type == MissionType.USE_BOOST)
            {
                MissionDisplaySmall.refreshPanel = true;
            }
        }


        // Adds up to 60% more force when the body faces away from its travel direction. The
        // direction angle + 270 gives the rotation the body would have facing along its speed.
        // Example: a 180° gap gives difference 1 and a force × 1.6, and a 90° gap gives × 1.3.
        if (actualBoostForce > 0)
        {
            Vector2 currentSpeed = new Vector2(m_speed.x, m_speed.y).normalized;
            float rotationDirectionAngle = ToolBox.getCappedAngle((ToolBox.getAngleFromVector2(currentSpeed) * Mathf.Rad2Deg) + 270);
            float difference = Mathf.Abs(Mathf.DeltaAngle(m_rigidbodyTransform.rotation.eulerAngles.z, rotationDirectionAngle)) / (180);
            float bonusBoost = actualBoostForce * 0.6f * difference;
            // Thrust goes along (0,1,0) on the true-flag constant force slot, which setDefaults
            // clears each time it runs.
            m_entityEngine.unityPhysicsSetConstantForce(m_bodyEntId, new Vector3(0, 1f, 0) * (actualBoostForce + bonusBoost), true);
        }
    }

    /// <summary>
    /// Zeroes both constant force slots. The jetpack effect is turned off only if no boost has run
    /// since update last cleared m_isBoosting.
    /// </summary>
    public void setDefaults()
    {
        if (!m_isBoosting && m_jetpackFx != null)
        {
            ToolBox.setParticleSystemsActiveWithChildren(m_jetpackFx, false);
        }
        m_entityEngine.unityPhysicsSetConstantForce(m_bodyEntId, Vector3.zero, false);
        m_entityEngine.unityPhysicsSetConstantForce(m_bodyEntId, Vector3.zero, true);
    }

    /// <summary>
    /// Starts lap counting from scratch for the nearest planet. Planet.nearestPlanet must be a
    /// valid index here because it is used without a check.
    /// </summary>
    public void didEnterNewGField()
    {
        m_currentLapCount = 0;
        AchievementManager.Instance.TrackField(AchievementManager.TrackingField.MakedLapsInARowAroundPlanetCount, 0, true);

        Vector2 planetRelativePos = m_pos - Main.m_gameScene.m_planets[Planet.nearestPlanet].m_pos;
        m_previousLapAngle = ToolBox.getAngleFromVector2(planetRelativePos) * Mathf.Rad2Deg;
        m_cumulativeLapAngle = 0f;

        MissionDisplaySmall.refreshPanel = true;
    }

    /// <summary>
    /// Adds up the signed angle the rabbid sweeps around the nearest planet, and counts a lap each
    /// time the total reaches ±360.
    /// </summary>
    private void updateCurrentPlanetLapCount()
    {
        if (Planet.nearestPlanet >= 0)
        {
            Vector2 planetRelativePos = m_pos - Main.m_gameScene.m_planets[Planet.nearestPlanet].m_pos;


            float newLapAngle = ToolBox.getAngleFromVector2(planetRelativePos) * Mathf.Rad2Deg;

            // DeltaAngle takes the short way round, so crossing ±180 does not count as a jump.
            // Example: previous 170 and new −175 add −15. Moving backwards cancels earlier
            // progress.
            m_cumulativeLapAngle += Mathf.DeltaAngle(newLapAngle, m_previousLapAngle);
            m_previousLapAngle = newLapAngle;
            if (Mathf.Abs(m_cumulativeLapAngle) >= 360)
            {
                ++m_currentLapCount;
                MissionDisplaySmall.refreshPanel = true;
                FDebug.Log("Laps: " + m_currentLapCount);
                AchievementManager.Instance.IncrementTrackingField(AchievementManager.TrackingField.MakedLapsInARowAroundPlanetCount, 1, true);
                m_cumulativeLapAngle = 0f;
            }
        }
    }

    /// <summary>
    /// ForceMode.Force, so the result depends on mass, unlike addForce below which uses
    /// Acceleration.
    /// </summary>
    public void applyForce(Vector2 force)
    {
        m_entityEngine.unityPhysicsAddForce(m_bodyEntId, force, Vector2.zero, ForceMode.Force);
    }

    /// <summary>
    /// Moves the body part of the way to the hole on each call and marks the black hole as active.
    /// </summary>
    public void AddBlackHoleEffect(Vector2 p_blackHolePosition)
    {
        Vector2 position = Vector2.Lerp(m_pos, p_blackHolePosition, Time.deltaTime * m_blackHoleInterpolationSpeed);

        // In SPEED missions it also pushes along the current speed at 0.6 times that speed,
        // ignoring mass.
        if (Missions.missions[Main.selectedMission].type == MissionType.SPEED)
        {
            m_rigidbody.AddForce(m_speed * 0.6f, ForceMode.Acceleration);
        }

        if (m_rabbidMesh.active)
        {
            // The move is skipped when the target lies inside the nearest planet collider's
            // axis-aligned bounds, which are looser than the collider itself, or while the
            // hit-sound timer is running.
            if (!Main.m_gameScene.m_planets[Planet.nearestPlanet].m_planetCollider.bounds.Contains(position) && m_hitSoundTimer == 0)
            {
                m_entityEngine.unityPhysicsSetBodyPosition(m_bodyEntId, position);
            }
        }
        m_isBlackHoleActive = true;
    }

    public void applyImpulse(Vector2 force)
    {
        m_entityEngine.unityPhysicsAddForce(m_bodyEntId, force, Vector2.zero, ForceMode.Impulse);
    }

    /// <summary>
    /// Also controls the m_rabbidMesh.active check that gates black-hole movement.
    /// </summary>
    public void setVisibility(bool visible)
    {
        m_rabbidMesh.SetActiveRecursively(visible);
    }

    /// <summary>
    /// Sends travelled distance to the achievement tracker in 500-unit batches. destroy forces a
    /// final send so no leftover is lost.
    /// </summary>
    private void CheckUpdateTravelledDistance(bool p_force = false)
    {
        if (p_force || m_notAddedTravelledDistance >= m_travelledDistanceAddThreshold)
        {
          AchievementManager.Instance.IncrementTrackingField(AchievementManager.TrackingField.TravelledMile, m_notAddedTravelledDistance, false);
          m_notAddedTravelledDistance = 0;
        }
    }

    /// <summary>
    /// Per-tick step: fuel drain, landing turn, spin limits, temperature effects, laps, speed,
    /// orbit spin, sounds, distance, jump motion, animations and leash.
    /// </summary>
    public void update()
    {

        if (m_hasBeenLaunched)
        {
            // After launch, idle drain takes fuel every tick, clamped at zero.
            m_fuel = ToolBox.limitBetween(m_fuel - Options.a_boostIdleConsumption, 0f, 9999f);


            if (!m_isOnGround && !m_landed)
            {
                // While airborne, the mesh spins a little around its local y axis each tick.
                m_rabbidMeshTransform.RotateAroundLocal(new Vector3(0, 1f, 0), 0.04f);
            }
            // Landing needs ground contact for at least the configured time. Leaving the ground
            // sets m_landed back to false right away.
            if (m_isOnGround && m_onGroundDuration >= m_gameDataBankInstance.FlyingRabbitConfiguration.NeededGroundTimeToLand)
            {
                m_landed = true;
            }
            else
            {
                m_landed = false;
            }
            // Once landed, the mesh turns toward whichever of yaw 90 or 270 is closer, with 90
            // winning a tie, by a step proportional to the remaining difference. Example: yaw 120
            // gives differences −30 and 150, so it heads toward 90.
            if (m_landed)
            {
                m_angleBeforeThrowOver = m_rabbidMeshTransform.localRotation.eulerAngles.y;
                float angle90Diff = Mathf.DeltaAngle(m_angleBeforeThrowOver, 90);
                float angle270Diff = Mathf.DeltaAngle(m_angleBeforeThrowOver, 270);
                
                float finalAngle;
                float comparableAngle;
                float angle90DiffAbs = Mathf.Abs(angle90Diff);
                float angle270DiffAbs = Mathf.Abs(angle270Diff);

                if (angle270DiffAbs < angle90DiffAbs)
                {
                    m_inverseEndAnim = true;
                    finalAngle = (angle270Diff);
                    comparableAngle = angle270DiffAbs;
                }
                else
                {
                    m_inverseEndAnim = false;
                    finalAngle = (angle90Diff);
                    comparableAngle = angle90DiffAbs;
                }
                if (comparableAngle > 180)
                {
                    finalAngle = ToolBox.getCappedAngle(finalAngle - 180);
                }

                m_rabbidMeshTransform.RotateAroundLocal(new Vector3(0, 1f, 0), finalAngle * 0.2f * (Mathf.Deg2Rad * 10));
            }
        }

        // Only pushes spin that is already nonzero: 1.0 becomes 1.02, but zero stays zero.
        if (!m_isOnSlowRotation)
        {
            if (Mathf.Abs(m_rigidbody.angularVelocity.z) < m_minAngularVel)
            {
                m_rigidbody.angularVelocity *= 1.02f;
            }
        }

        // Extra gravity applies only while cold and frozen. Any temperature at or above zero
        // clears the frozen state.
        if (m_temperature < 0f)
        {
            if (this.m_frozen)
            {
                m_gravityModifier = 1f + Config.maxGravityModifier;
            }
            else
            {
                m_gravityModifier = 1f;
            }
        }
        else
        {
            m_frozen = false;
            m_gravityModifier = 1f;
        }

        // Burning starts only at exactly 1 and then lasts while the temperature stays above zero.
        // It raises the boost multiplier and counts ticks in m_maxBurnTicks, which drops to 0 once
        // the temperature is no longer positive.
        if (m_temperature > 0f)
        {
            if (m_temperature == 1f && !this.m_burning)
            {
                ToolBox.setParticleSystemsActiveWithChildren(m_fireEmitter, true);
                Main.m_soundEngine.playSound(AudioStorage.get(HSound.FLAMES_PHASE_1), 1f, false, "FlameStart");
                m_burning = true;
                AchievementManager.Instance.StartTimerTracker(AchievementManager.TrackingField.BurnDuration);
            }
            if (m_burning)
            {
                // The looping flame sound starts only after the tagged start clip has finished.
                if (!Main.m_soundEngine.isSoundPlayingWithTag("FlameLoop") && !Main.m_soundEngine.isSoundPlayingWithTag("FlameStart"))
                {
                    Main.m_soundEngine.playSound(AudioStorage.get(HSound.FLAMES_PHASE_2), 1f, true, "FlameLoop");
                }
                m_boostModifier = 1f + Config.maxBoostModifier;
                Main.m_gameScene.m_maxBurnTicks++;
                if (Missions.missions[Main.selectedMission].type == MissionType.BURN_SECS)
                {
                    MissionDisplaySmall.refreshPanel = true;
                }
            }
            else
            {
                m_boostModifier = 1f;
            }
        }
        else
        {
            m_boostModifier = 1f;
            if (m_burning)
            {
                ToolBox.setParticleSystemsActiveWithChildren(m_fireEmitter, false);
                Main.m_soundEngine.removeAllSoundsWithTag("FlameLoop");
                m_burning = false;
                AchievementManager.Instance.StopTimerTracker(AchievementManager.TrackingField.BurnDuration);
            }
            Main.m_gameScene.m_maxBurnTicks = 0;
        }

        // Touching the ground cancels cold but leaves heat alone.
        if (m_isOnGround && m_temperature < 0f)
        {
            m_temperature = 0f;
        }


        if (!Main.m_gameScene.m_throwOver)
        {
            updateCurrentPlanetLapCount();
        }


        // The conversion drops the z component of the rigidbody velocity.
        this.m_speed = m_rigidbody.velocity;
        this.m_speedSpacemiles = (m_speed.magnitude / 2);

        if (m_speedSpacemiles > s_highestSpeed)
        {
          s_highestSpeed = m_speedSpacemiles;
          AchievementManager.Instance.TrackField(AchievementManager.TrackingField.Speed, m_speedSpacemiles, true);
        }

        // m_oldPos must be saved before m_pos is updated, because the winding and the travelled
        // distance below use the difference between them.
        m_oldPos = m_pos;
        m_pos = this.getRotationalCenter();
        m_headPos = m_entityEngine.m_entities[m_bodyEntId].position;
        m_oldHeadPos = m_entityEngine.m_entities[m_bodyEntId].lastPosition;
        if (Planet.nearestPlanet >= 0)
        {
            // Adds a push near the planet while there is fuel and the rabbid is not frozen, within
            // a band of nearestPlanetDist from −0.7 × gravity range up to 3 × the radius.
            if (m_fuel > 0f && !m_frozen)
            {

                float planetRadius = Main.m_gameScene.m_planets[Planet.nearestPlanet].m_planetRadius;
                float gravityRange = Main.m_gameScene.m_planets[Planet.nearestPlanet].m_gravityReach - planetRadius;
                
                
                if (Planet.nearestPlanetDist > -gravityRange * 0.7f && Planet.nearestPlanetDist < planetRadius * 3)
                {
                    //apply a bonus force up on fast launches when just above the planet
                    Vector2 velocity = m_rigidbody.velocity.normalized;
                    Vector2 dirToPlanet = (Main.m_gameScene.m_planets[Planet.nearestPlanet].m_pos - (Vector2)m_rigidbodyTransform.position).normalized;
                    float angleDiff = Vector3.Angle(velocity, dirToPlanet);
                    // When the velocity is within 45° of heading straight at the planet, the
                    // tangent component of the velocity is normalized and scaled by 0.8 × radius,
                    // which steers the body sideways. A velocity pointing exactly at the centre
                    // projects to zero and adds nothing.
                    if (angleDiff < 45)
                    {
                        Vector2 dirPerpendicularToPlanet = new Vector2(dirToPlanet.y, -dirToPlanet.x);
                        Vector2 dir = Vector3.Project(velocity, dirPerpendicularToPlanet).normalized;
                        Vector2 forceToAdd = dir * Main.m_gameScene.m_planets[Planet.nearestPlanet].m_planetRadius * 0.8f;

                        m_rigidbody.AddForce(forceToAdd, ForceMode.Acceleration);
                    }
                }
            }

            m_rotationalDir = 0;
            if (m_pos != m_oldPos)
            {
                // The winding of planet, new position and old position gives the orbit direction.
                // The target spin keeps its size but takes the opposite sign.
                m_rotationalDir = ToolBox.getPolygonWinding(Main.m_gameScene.m_planets[Planet.nearestPlanet].m_pos, m_pos, m_oldPos);
                this.m_angularVelocity.z = -m_rotationalDir * Mathf.Abs(m_angularVelocity.z);

                // Easing toward the target spin waits for both configured delays after launch, and
                // is skipped on the ground or during slow rotation.
                if (!m_isOnSlowRotation && !m_isOnGround && (Time.time - m_launchTime) > m_gameDataBankInstance.RabbitReleasePhaseConfiguration.FlyingRabbitBeginRotationDelay + m_gameDataBankInstance.RabbitReleasePhaseConfiguration.FlyingRabbitMaxRotationSpeedDelay)
                { 
                    m_rigidbody.angularVelocity = Vector3.Lerp(m_rigidbody.angularVelocity, m_angularVelocity, Time.deltaTime * m_gameDataBankInstance.FlyingRabbitConfiguration.AngularVelocityChangeSpeed);
                }
            }
        }
        if (m_hitSoundTimer > 0)
        {
            m_hitSoundTimer--;
        }
        if (m_hasBeenLaunched)
        {


            // Called on every launched tick. It returns at once after collisions are on.
            this.activateCollisions(false);

            if (m_flySoundTimer < 0)
            {
                if (!m_isOnGround && !Main.m_gameScene.m_throwOver)
                {
                    // Random.Range(0, 4) with ints gives offsets 0..3, so one of four clips after
                    // CAT_FLY01 plays, at a volume of 0.3 to 0.5.
                    Main.m_soundEngine.playSound(AudioStorage.get(HSound.CAT_FLY01 + UnityEngine.Random.Range(0, 4)), UnityEngine.Random.Range(0.3f, 0.5f));
                }
                // The next fly sound comes 240 to 1039 ticks later.
                m_flySoundTimer = 240 + UnityEngine.Random.Range(0, 800);
            }
            else
            {
                m_flySoundTimer--;
            }
            if (!Main.m_gameScene.m_throwOver)
            {
                // The direction is the displacement in this tick. Distance uses half its length,
                // the same scale as m_speedSpacemiles.
                m_currentDirection = m_pos - m_oldPos;

                float travelledDistanceInMiles = Mathf.Abs(m_currentDirection.magnitude * 0.5f);

                Main.m_gameScene.m_travelledDistance += travelledDistanceInMiles;
                m_notAddedTravelledDistance += travelledDistanceInMiles;
                CheckUpdateTravelledDistance();
            }
            // The scene's bat boost pushes along the speed and fades by 1% per tick. Example: 1.0
            // falls to about 0.37 after 100 ticks and is snapped to 0 once below 0.001.
            if (Main.m_gameScene.m_extraBatBoost > 0f)
            {
                m_rigidbody.AddForce(m_speed * Main.m_gameScene.m_extraBatBoost, ForceMode.Acceleration);
                Main.m_gameScene.m_extraBatBoost *= 0.99f;
                if (Mathf.Abs(Main.m_gameScene.m_extraBatBoost) < 0.001f)
                {
                    Main.m_gameScene.m_extraBatBoost = 0f;
                }
            }
        }

        string animName = m_entityEngine.getMeshAnimCurrentClip(m_bodyEntId);
        bool isBoosting = animName.Equals("boost") || animName.Equals("flight-boost");

        // The jump timer starts at 14 and loses 2 per tick. Seven ticks pass before it goes
        // negative. Then each tick nudges the body 2 left and 4 × cos(−timer × 4°) up from where
        // it is, and at −16, fifteen ticks after the start, motion is zeroed and the jump ends.
        if (m_jumping)
        {
            m_jumptimer-=2;
            if (m_jumptimer < 0)
            {
                float rotation = Mathf.Cos(-m_jumptimer * 4 * Mathf.Deg2Rad);
                m_baseGO.GetComponent<Rigidbody>().position = m_baseTransform.position + new Vector3(-2,rotation * 4,0);
            }
        
            if(m_jumptimer<-15)
            {
                m_baseGO.GetComponent<Rigidbody>().velocity = Vector3.zero;
                m_baseGO.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                m_jumping = false;
            }
        }
        else if (!m_entityEngine.isMeshAnimPlaying(m_bodyEntId) && !m_isOnGround)
        {
            m_entityEngine.playMeshAnimation(m_bodyEntId, "flight");
        }

        // m_isBoosting here reflects boost calls made since the last update. The boost clip starts
        // only if no boost clip is already playing and no scream is running.
        if (m_isBoosting)
        {
            if (!isBoosting && m_screamTime == 0)
            {
                m_entityEngine.playMeshAnimation(m_bodyEntId, "boost", "flight-boost");
            }
        }
        else if (animName.Equals("boost"))
        {
            m_entityEngine.playMeshAnimation(m_bodyEntId, "flight", "boost-flight");
        }

        // Counts consecutive boosting ticks. When boosting stops, the count resets and the mission
        // panel refreshes.
        if (m_isBoosting)
        {
            m_boostTime++;
        }
        else if (m_boostTime > 0)
        {
            m_boostTime = 0;
            MissionDisplaySmall.refreshPanel = true;
        }
        
        if (m_screamTime > 0)
        {
            m_screamTime--;
            if (m_screamTime == 0)
            {
                    m_entityEngine.playMeshAnimation(m_bodyEntId, "flight", "scream-flight");
            }
        }

        // Cleared every tick, so boost has to be called again before the next update to keep the
        // boost state.
        m_isBoosting = false;


        // The leash runs from the rabbid to a point that chases the nearest planet's centre, so it
        // lags smoothly when the nearest planet changes.
        if (m_hasBeenLaunched && Planet.nearestPlanet != -1)
        {
            m_leash.SetPosition(0, m_pos);
            var planetPosition = (Vector3) Main.m_gameScene.m_planets[Planet.nearestPlanet].m_pos;
            if (m_leashEndPosition == Vector3.zero)
            {
                m_leashEndPosition = planetPosition;
            }
            else
            {
                m_leashEndPosition = Vector3.Lerp(m_leashEndPosition, planetPosition, Time.deltaTime * m_leashInterpolationSpeed);
            }
            m_leash.SetPosition(1, m_leashEndPosition);
        }
    }

    /// <summary>
    /// Set by jump and never cleared in this class.
    /// </summary>
    public bool HasJumpedBeenTriggered
    {
        get
        {
            return m_hasJumpedBeenTriggered;
        }
    }

    /// <summary>
    /// Starts the jump animation and timer and frees the body from the hinge. The motion itself
    /// plays out in update.
    /// </summary>
    public void jump()
    {
        m_entityEngine.playMeshAnimation(m_bodyEntId, "jump");
        m_jumptimer = 14;
        m_jumping = true;
        m_hasJumpedBeenTriggered = true;
        this.breakWorldJoint();
    }

    /// <summary>
    /// Keeps the scream clip for 30 updates, after which update switches back to flight.
    /// </summary>
    public void scream()
    {
        m_entityEngine.playMeshAnimation(m_bodyEntId, "scream", "flight-scream");
        m_screamTime = 30;
    }
   
    /// <summary>
    /// Distance is flushed before the entity is removed. The collision handler is destroyed and its
    /// reference dropped first, then any looping flame sound is stopped.
    /// </summary>
    public void destroy()
    {
        CheckUpdateTravelledDistance(true);
        UnityEngine.Object.DestroyImmediate(m_handler);
        m_handler = null;

        this.m_entityEngine.removeEntity(m_bodyEntId);
        Main.m_soundEngine.removeAllSoundsWithTag("FlameLoop");
    }

    /// <summary>
    /// Casts a ray along +z from z = −500 at the body's xy against the scene's current planet
    /// collider. A miss leaves the default hit distance of 0, so collisions turn on once the body
    /// is no longer over that planet, or when forced.
    /// </summary>
    public void activateCollisions(bool forced)
    {
        if (!this.collisionsActivated)
        {
            Vector2 position = m_entityEngine.m_entities[m_bodyEntId].position;

            Ray ray = new Ray(new Vector3(position.x, position.y, -500f), new Vector3(0f, 0f, 1f));
            RaycastHit raycastHit;
            Main.m_gameScene.m_planets[Main.m_gameScene.m_currentPlanet].m_planetCollider.Raycast(ray, out raycastHit, 700f);

            if (raycastHit.distance == 0f || forced)
            {
                m_rigidbody.detectCollisions = true;
                this.collisionsActivated = true;
            }
        }
    }

    /// <summary>
    /// The null check makes repeated calls harmless, since launch and jump can both call this.
    /// </summary>
    public void breakWorldJoint()
    {
        if (m_armJoint != null)
        {
            UnityEngine.Object.DestroyImmediate(this.m_armJoint);
            this.m_armJoint = null;
        }
    }

    /// <summary>
    /// Race mode starts with a full tank. Otherwise the player's fuel level is used.
    /// </summary>
    public void launch()
    {
        if(Racing.raceModeOn)
            m_fuel = Config.fuelTankSize;
        else
            m_fuel = Options.getPlayerFuel();
        Main.m_gameScene.m_gravityEnabled = true;
        // The hit animation side follows the sign of the scene's last throw direction.
        m_entityEngine.playMeshAnimation(m_bodyEntId, Main.m_gameScene.m_lastThrowDir > 0 ? "hitRight" : "hitLeft");
        this.breakWorldJoint();
        m_hasBeenLaunched = true;

        // The first fly sound comes sooner than later ones: 60 to 259 ticks after launch.
        m_flySoundTimer = 60 + UnityEngine.Random.Range(0, 200);
        m_launchTime = Time.time;
    }

    public void addForce(Vector3 force)
    {
        m_entityEngine.unityPhysicsAddForce(m_bodyEntId, force, Vector3.zero, ForceMode.Acceleration);
    }

    public void addImpulse(Vector3 force)
    {
        m_entityEngine.unityPhysicsAddForce(m_bodyEntId, force, Vector3.zero, ForceMode.Impulse);
    }

    public void stopMovement()
    {
        m_entityEngine.unityPhysicsResetVelocity(m_bodyEntId);
    }

    /// <summary>
    /// Changes only the linear drag of the body entity, not the angular drag.
    /// </summary>
    public void setDragToWholeCat(float drag)
    {
        this.m_entityEngine.unityPhysicsSetDrag(this.m_bodyEntId, drag);
    }

    /// <summary>
    /// Used as m_pos, so laps, winding, distance and the leash all use the rigidbody's position.
    /// </summary>
    private Vector2 getRotationalCenter()
    {
        return m_rigidbody.position;
    }

    public void handleTouch(TouchEventType eventType, bool touchStartedFromInside, int touchId)
    {
    }

    /// <summary>
    /// Returns the main camera's screen position for m_pos. The conversion to Vector2 drops the
    /// depth.
    /// </summary>
    public Vector2 GetScreenPosition()
    {
        return Camera.main.WorldToScreenPoint(m_pos);
    }
}
