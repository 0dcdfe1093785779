/*
 * Runs one cannon that pulls the flying rabbid in, holds it hidden inside, then fires it out. Each
 * update follows a fixed cycle: the cannon pulls the rabbid when it comes close, snaps it to the
 * centre, and locks it there with a hinge joint. A fixed cannon fires on a countdown; a rotating
 * one fires when the player presses the boost button or buttonA. After a launch, a cooldown runs
 * before the cannon can capture again. A rotating cannon also keeps a looping sound whose volume
 * depends on the rabbid's distance.
 */
using System;
using System.Linq;
using UnityEngine;

public class SpaceCannon : IEntityLogic
{
    /// <summary>
    /// Static, so it is shared by every cannon: the last cannon to set or clear it decides the
    /// value, and each new cannon resets it to false.
    /// </summary>
    public static bool cannonSucking = false;

    public int m_entityId;
    private GameScene m_scene;
    private FEntityEngine m_entityEngine;

    public HingeJoint m_grabber;
    private float m_angle;
    private float m_power;

    private bool m_isRotatingCannon;

    private bool isInsideCannon = false; // Is the rabbid inside the cannon
    private bool wasLaunched = false; // Was the rabbid launched from the cannon
    private bool rePosition = true; // Is te rabbid going to the center of the cannon?
    /// <summary>
    /// Counts update calls. From 15, a fixed cannon fires on the 15th update after capture.
    /// launchCannon resets it to 0, and the cooldown then runs it down to -31 before the cannon can
    /// capture again.
    /// </summary>
    private int launchTimer = 15; // Cannon launch timer

    private bool m_suckit; // cannon is sucking in the rabbid

    private int loopSound = -1;

    public SpaceCannon(Vector2 pos, float angle, float power)
    {
        m_scene = Main.m_gameScene;
        m_entityEngine = m_scene.m_gameEntityEngine;

        // -9999 marks a cannon that spins continuously. It starts at angle 0 and can only be fired
        // by the player.
        if (angle == -9999f)
        {
            m_isRotatingCannon = true;
            m_angle = 0f;
        }
        else
        {
            m_angle = angle;
        }

        m_power = power;

        m_entityId = m_entityEngine.addEntity(EntityType.GenericGameItem, pos);

        // A negative id means the entity was not created, so no game object, child mesh or
        // rotation is set up.
        if (m_entityId >= 0)
        {
            m_entityEngine.initEntityLogic(m_entityId, this);
            m_entityEngine.createEntityGameObject(m_entityId, null, 1f, true);

            var cannon = m_entityEngine.addChildGameObject(m_entityId, m_scene.prefab_cannon, Vector3.zero, "Cannon");
            // Turns the cannon model half a turn (PI radians) around its local Y axis before it is
            // scaled up four times.
            cannon.transform.RotateAroundLocal(new Vector3(0, 1, 0), (float)Math.PI);
            cannon.transform.localScale *= 4.0f;

            // Rotate to current setting
            m_entityEngine.rotateEntity(m_entityId, new Vector3(0, 0, -m_angle));
            m_entityEngine.setEntityPhysicalScale(m_entityId, 1);

            if (loopSound != -1)
            {
                Main.m_soundEngine.removeSound(loopSound);
            }
            loopSound = -1;
        }

        cannonSucking = false;
    }

    public void init()
    {
    }

    public void update()
    {
        if (m_isRotatingCannon)
        {
            // Set sound for moving
            float loopVolume = 1 - ToolBox.getPositionBetween(m_entityEngine.getDistanceBetweenEntities(m_entityId, m_scene.m_flyingRabbid.m_bodyEntId), 200, 800);
            // Volume falls with distance between 200 and 800 units. The loop is started only when
            // the volume is above zero, and at 70% of it.
            if (loopSound < 0)
            {
                if (loopVolume > 0)
                {
                    loopSound = Main.m_soundEngine.playSound(AudioStorage.get(HSound.CANNON_LOOP), loopVolume * 0.7f, true);
                }
            }
            else
            {
                // Forcing the volume to zero while sounds are off sends an already playing loop
                // down the removal path below.
                if (!Options.pref_soundsOn)
                {
                    loopVolume = 0;
                }

                if (loopVolume == 0)
                {
                    Main.m_soundEngine.removeSound(loopSound);
                    loopSound = -1;
                }
                else
                    Main.m_soundEngine.setSoundVolume(loopSound, loopVolume);
            }

            // Rotation
            m_angle = ToolBox.getCappedAngle(m_angle + 3);
            // The angle grows by 3 degrees per update and is applied negated on Z, the same sign
            // convention the constructor uses.
            m_entityEngine.setEntityRotation(m_entityId, new Vector3(0, 0, -m_angle));
        }

        if (!isInsideCannon)
        {
            // Look for rabbid near cannon to put in
            float distanceToRabbid = m_entityEngine.getDistanceBetweenEntities(m_entityId, m_scene.m_flyingRabbid.m_bodyEntId);
            // Once pulling has started, m_suckit keeps it going even after the rabbid leaves the
            // 200-unit radius.
            if (distanceToRabbid < 200 || m_suckit)
			{
                if (rePosition)
                {
                    m_suckit = true;
                    cannonSucking = true;

                    // Within 50 units the rabbid is placed exactly at the cannon. Clearing
                    // rePosition makes the next update take the hooking branch.
                    if (distanceToRabbid < 50)
                    {
                        rePosition = false;
                        m_scene.m_flyingRabbid.m_rigidbody.position = m_entityEngine.getEntityPosition(m_entityId);
                    }
                    else
                    {
                        // the rb should go to the cannon
                        Vector3 toCannonForce;
                        Vector2 entityDif = m_entityEngine.getEntityPosition(m_scene.m_flyingRabbid.m_bodyEntId) - m_entityEngine.getEntityPosition(m_entityId);
                        // Adds a velocity change of 100 toward the cannon on every update, so the
                        // pull builds up frame after frame until the rabbid is within 50 units.
                        toCannonForce = -entityDif.normalized*100.0f;
                        m_entityEngine.unityPhysicsAddForce(m_scene.m_flyingRabbid.m_bodyEntId, toCannonForce, Vector3.zero, ForceMode.VelocityChange);
                    }
                }
                else
                {
                    // Reached on the update after the snap: pulling stops, and both the local flag
                    // and the shared flag are cleared.
                    m_suckit = false;
                    cannonSucking = false;

                    // Hook rabbid inside
                    if (m_grabber == null)
                    {
                        // Create a rotational joint at cannon's position and fix rabbid to it
                        JointLimits limits = new JointLimits();
                        // Both limits at zero stop the hinge from turning, so the rabbid is held
                        // rigidly in place.
                        limits.max = 0;
                        limits.min = 0;
                        // The joint is added to the rabbid's body; -1 is passed as the
                        // other-entity argument.
                        m_grabber = m_entityEngine.unityPhysicsAddHingeJoint(m_scene.m_flyingRabbid.m_bodyEntId, -1, Vector3.zero, new Vector3(0, 0, 1), limits);

                        isInsideCannon = true;
                        m_scene.m_flyingRabbid.setVisibility(false);
                    }
                }
            }
        }
		else if (!wasLaunched)
		{
			// If the cannon is moving and the player pressed the brake button, fire the cannon
			if (m_isRotatingCannon)
            {
                // Firing input is read only while the scene's state machine is in the game state.
                if (m_scene.m_stateMachine.getCurrentState() == m_scene.state_game)
                {
                    GameState gameState = m_scene.state_game as GameState;
                    if (gameState.m_boostButton.m_button.wasPressed || ControllerMapping.isKeyDown("buttonA"))
					{
                        launchCannon();
                    }
                }
            }
            else
            {
                // Otherwise, the cannon has a timer and eventually will fire
                launchTimer--;
                // The equality test fires exactly once; after the launch, wasLaunched moves
                // control to the cooldown branch.
                if (launchTimer == 0)
                {
                    launchCannon();
                }
            }
        }
		else
		{
			launchTimer--;
            // Starting from 0, this is reached on the 31st update after the launch. Capture is
            // then re-armed with a fresh 15-update timer.
            if (launchTimer < -30)
            {
                isInsideCannon = false;
                rePosition = true;
                
                launchTimer = 15;
                wasLaunched = false;
            }
        }
    }

    public void launchCannon()
    {
        // Delete the joint
        UnityEngine.Object.DestroyImmediate(m_grabber);
        // Clearing the reference lets the hooking branch create a new joint on the next capture.
        m_grabber = null;
        m_scene.m_flyingRabbid.setVisibility(true);

        // Sent rabbid flying out of cannon
        Vector3 force = (Vector3)ToolBox.getVector2FromAngle((-m_angle + 90.0f) * Mathf.Deg2Rad) * 1000.0f * m_power;
        m_entityEngine.unityPhysicsAddForce(m_scene.m_flyingRabbid.m_bodyEntId, force, Vector3.zero, ForceMode.Impulse);
        // Spins the rabbid at its minimum angular speed. The sign is chosen at random, with about
        // even odds for each direction.
        m_scene.m_flyingRabbid.m_rigidbody.angularVelocity = new Vector3(0, 0, m_scene.m_flyingRabbid.m_minAngularVel * (UnityEngine.Random.Range(0, 100) < 50 ? -1 : 1));

        var direction = force.normalized;
        // The explosion effect is placed 120 units out along the launch direction, shown at half
        // scale, and destroyed after 2 seconds.
        var effect = GameObject.Instantiate(m_scene.fxMineExplosionPrefab, m_entityEngine.getEntityPosition(m_entityId) + direction * 120f, Quaternion.identity) as GameObject;
        effect.transform.localScale *= 0.5f;
        GameObject.Destroy(effect, 2.0f);

        wasLaunched = true;
        launchTimer = 0;

        Main.m_soundEngine.playSound(AudioStorage.get(HSound.CANNON_FIRE), 1.0f);
    }

    public void destroy()
    {
        // Stops the looping sound before the entity is removed, so it does not keep playing.
        if (loopSound != -1)
        {
            Main.m_soundEngine.removeSound(loopSound);
            loopSound = -1;
        }
        m_entityEngine.removeEntity(m_entityId);
    }

    public void handleTouch(TouchEventType eventType, bool touchStartedFromInside, int touchId)
    {
    }
}
