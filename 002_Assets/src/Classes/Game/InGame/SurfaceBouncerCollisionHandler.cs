/*
 * Applies the bounce when the flying rabbid enters a duck's trigger. It redirects the rabbid with
 * the duck's normal and starts the duck's cooldown and removal timers. It also counts the hit for
 * missions and achievements and plays the feedback.
 */
using UnityEngine;

public class SurfaceBouncerCollisionHandler : MonoBehaviour
{
    public SurfaceBouncer bouncer;

    private int canCollideAgainCounter;

    public void OnTriggerEnter(Collider col)
	{
        if (col.GetComponent<Rigidbody>() == Main.m_gameScene.m_flyingRabbid.m_rigidbody)
        {
            if (bouncer != null && bouncer.m_bounceAgainTimer <= 0)
            {
                Vector3 speed = col.GetComponent<Rigidbody>().velocity;

                // Bounce rabbid that is flying into us away
                Vector3 vec = speed.normalized;
                // Rotates the normal by 90°, so a normal of (0,1) gives a tangent of (-1,0).
                Vector3 tan = new Vector3(-bouncer.m_normal.y, bouncer.m_normal.x, 0); // Normalized tangent
                Vector3 proj = Vector3.Project(vec, tan).normalized; // Project the Vector3 on tangent line

                // Example: normal (0,1) and velocity (1,-1) project onto the tangent as (1,0). The
                // halfway blend is (0.707,0.707), which points 45° off the surface. A velocity
                // along the normal projects to zero, so the result is the normal itself.
                proj = Vector3.Lerp(bouncer.m_normal, proj, 0.5f).normalized;

                // VelocityChange adds 350 straight to the current velocity, ignoring the body's
                // mass.
                col.GetComponent<Rigidbody>().AddForce(proj * 350, ForceMode.VelocityChange);

                bouncer.wobble();

                bouncer.m_bounceAgainTimer = 30;

                bouncer.m_killCounter = 30;

                // In hit-while-burning missions, a hit counts only while the rabbid burns.
                if (Missions.isCurrentMissionTypeHitWhileBurning())
				{
                    if (Main.m_gameScene.m_flyingRabbid.m_burning)
					{
                        Main.m_gameScene.m_duckHitCounter++;
                    }
                }
				else
                    Main.m_gameScene.m_duckHitCounter++;
                AchievementManager.Instance.IncrementTrackingField(AchievementManager.TrackingField.HitDuckCount, 1f);
                MissionDisplaySmall.refreshPanel = true;
                Main.m_soundEngine.playSound(AudioStorage.get(HSound.DUCK_BOUNCE), 1.0f);

                Missions.RemoveObjectIndicator(bouncer.m_entityId);
                FxDataBank.Instance.PlayDuckHitFx();
            }
			
        }

    }

    public void OnTriggerStay(Collider col)
	{
    }

    public void OnTriggerExit(Collider col)
	{
    }
}
