/*
 * Places a duck trigger on a planet's surface at an angle given in degrees and removes it some
 * frames after it is hit. The constructor casts a ray from outside the planet back toward its
 * centre to find the surface point and normal. It then creates the entity, sprite, trigger
 * collider and a collision handler that points back to this object. The handler uses m_normal to
 * push the rabbid and sets both timers, which update() counts down once per call.
 */
using UnityEngine;

public class SurfaceBouncer : IEntityLogic
{
    public int m_entityId;
    private FEntityEngine m_entityEngine;
    private FSpriteEngine m_spriteEngine;

    public Vector2 m_normal;

    public Planet m_planet;

    public Vector2 m_pos;

    /// <summary>
    /// Set to 30 by the collision handler; no bounce fires while it is above zero.
    /// </summary>
    public int m_bounceAgainTimer;

    /// <summary>
    /// -1 means no removal is pending. When it is set to 30, update() destroys the entity on the
    /// 31st call.
    /// </summary>
    public int m_killCounter;

    public SurfaceBouncer(float posAngle, Planet planet)
    {
        m_entityEngine = Main.m_gameScene.m_gameEntityEngine;
        m_spriteEngine = Main.m_gameScene.m_gameSpriteEngine;

        m_planet = planet;

        Vector2 box = new Vector2(65, 40) * 0.5f;
        float radius = planet.m_planetRadius;

        // Snap position to surface of planet
        Vector2 target = new Vector2(Mathf.Sin(Mathf.Deg2Rad * posAngle), -Mathf.Cos(Mathf.Deg2Rad * posAngle)) * radius * 1.5f;
        Ray ray = new Ray(planet.m_pos + target, -target.normalized);

        RaycastHit rayHit;
        planet.m_planetCollider.Raycast(ray, out rayHit, 1000f);

        Vector2 pos = rayHit.point;

        // Rotate entity to face the middle of the planet.
        posAngle = ToolBox.getAngleFromVector2(rayHit.normal) * Mathf.Rad2Deg - 90f;

        m_normal = rayHit.normal;
        m_pos = pos;

        // Create entity at target position
        m_entityId = m_entityEngine.addEntity(EntityType.SurfaceItem, pos);

        // A negative id means no entity was created, so the sprite, physics body and handler are
        // skipped.
        if (m_entityId >= 0)
        {
            // Link logic
            m_entityEngine.initEntityLogic(m_entityId, this);
            
            // Add mesh
            int bumperSpriteId = m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, new Vector2(0, 15), FrameData.get(SpriteFrame.DUCKIE));
            m_spriteEngine.setSpriteOrder(bumperSpriteId, 100);
            m_spriteEngine.setSpriteScale(bumperSpriteId, 0.3f);

            m_entityEngine.addEntityUnityPhysicsBody(m_entityId, true, false, true, 1.5f);
            // The box is half of 65×40, so 32.5×20, and its depth reuses the half height.
            BoxCollider collider = m_entityEngine.unityPhysicsAddBoxCollider(m_entityId, new Vector3(box.x, box.y, box.y), Main.m_gameScene.physMat_default);
            SurfaceBouncerCollisionHandler bouncerCollisionHandler = m_entityEngine.unityPhysicsAddCollisionHandler(m_entityId, "SurfaceBouncerCollisionHandler") as SurfaceBouncerCollisionHandler;
            bouncerCollisionHandler.bouncer = this;

            // Set rotation to follow planet
            m_entityEngine.unityPhysicsSetBodyRotation(m_entityId, new Vector3(0, 0, posAngle));

            // As a trigger, the rabbid passes through and the handler's OnTriggerEnter applies the
            // bounce.
            collider.isTrigger = true;

            if (Missions.getMissionIdThatHasStringInParam("DUCK", 1) >= 0)
            {
                Missions.AddObjectIndicator(m_entityId);
            }
        }

        m_killCounter = -1;
    }

    public void init()
    {

    }

    public void wobble()
    {
        // Scales up to 1.4 over 0.2 s and mirrors back. A second tween then shrinks the duck to 0
        // after a 0.3 s delay.
        var tweenId = m_entityEngine.addEntityTween(m_entityId, TweenProperty.scale, TweenStyle.ease_out_back, new Vector2(1, 0), new Vector2(1.4f, 0), 0.2f, 0.0f);
        // Mirror this tween
        if (tweenId >= 0)
            m_entityEngine.m_tweener.setTweenMirror(tweenId);
        m_entityEngine.addEntityTween(m_entityId, TweenProperty.scale, TweenStyle.ease_out_back, new Vector2(1, 0), new Vector2(0.0f, 0), 0.2f, 0.3f);
    }

    public void update()
    {
        if (m_bounceAgainTimer > 0)
        {
            m_bounceAgainTimer--;
        }

        if (m_killCounter >= 0)
        {
            if (m_killCounter == 0)
            {
                destroy();
                return;
            }

            m_killCounter--;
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
