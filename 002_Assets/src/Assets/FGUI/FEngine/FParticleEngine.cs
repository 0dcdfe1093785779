/*
 * Runs a fixed pool of particles, each backed by one sprite in a shared FSpriteEngine. Free pool
 * indices sit on a stack in m_freeList: createParticle pops one and adds a sprite, and
 * removeParticle frees the sprite and pushes the index back. update, called once per step, adds
 * velocity to speed, moves the sprite by speed, and removes particles that pass their step count,
 * their travelled distance or the optional active area. Tags let a group be removed together.
 */
using UnityEngine;

using System;

public class FParticleEngine
{
    private int m_maxParticles;
    private FSpriteEngine m_spriteEngine;

    public FParticle[] m_particles;

    /// <summary>
    /// Stack of free indices; the entries below m_freeCount are free.
    /// </summary>
    private int[] m_freeList;
    private int m_freeCount;
    /// <summary>
    /// A zero width disables area culling in update; setActiveArea stores the area with a negated
    /// height.
    /// </summary>
    private Rect m_activeArea;

    public FParticleEngine(int maxParticles, FSpriteEngine spriteEngine)
    {
        m_maxParticles = maxParticles;
        m_spriteEngine = spriteEngine;

        m_particles = new FParticle[m_maxParticles];

        m_freeList = new int[m_maxParticles];

        m_activeArea = new Rect(0f, 0f, 0f, 0f);

        for (int a = 0; a < m_maxParticles; a++)
        {
            m_freeList[a] = a;
        }

        m_freeCount = m_maxParticles;
    }

    /// <summary>
    /// Pops from the end, so with 3 slots the ids come out 2, 1, 0; returns -1 when every slot is
    /// in use.
    /// </summary>
    private int getFreeParticleId()
    {
        if (m_freeCount > 0)
        {
            m_freeCount--;

            int pId = m_freeList[m_freeCount];

            return pId;
        }

        return -1;
    }

    public int createParticle(FFrame frame, float scale, Vector2 position, Vector2 speed, Vector2 velocity, float lifeDistance, int lifeTime, int order)
    {
        int pId = getFreeParticleId();
        if (pId >= 0)
        {
            m_particles[pId].spriteId = m_spriteEngine.addSprite(position, frame);
            int spriteId = m_particles[pId].spriteId;
            if (spriteId >= 0)
            {
                m_spriteEngine.setSpriteScale(spriteId, scale);

                // An order of 0 leaves the sprite engine's default order.
                if (order != 0)
                {
                    m_spriteEngine.setSpriteOrder(spriteId, order, false);
                }

                m_particles[pId].alive = true;

                m_particles[pId].velocity = velocity;
                m_particles[pId].speed = speed;
                m_particles[pId].lifeTime = lifeTime;
                m_particles[pId].lifeDistance = lifeDistance;
                m_particles[pId].travelledDistance = 0;
                m_particles[pId].alivetime = 0;
                m_particles[pId].tag = string.Empty;

                return pId;
            }

            // If the sprite could not be created, the id goes back on the stack and -1 is
            // returned.
            m_freeList[m_freeCount] = pId;
            m_freeCount++;
        }

        return -1;
    }

    public void tagParticle(int pId, string tag)
    {
        m_particles[pId].tag = tag;
    }

    /// <summary>
    /// The rect is taken as extending downward from y: (0, 100, 200, 50) becomes height -50, so
    /// yMin is 100 and yMax is 50, and update keeps particles with y between 50 and 100.
    /// </summary>
    public void setActiveArea(Rect area)
    {
        area.height *= -1;
        m_activeArea = area;
    }

    public void removeParticle(int pId)
    {
        if (pId >= 0)
        {
            m_particles[pId].alive = false;

            m_spriteEngine.removeSprite(m_particles[pId].spriteId);
            m_freeList[m_freeCount] = pId;
            m_freeCount++;
        }
        else
        {
            FDebug.LogError("Trying to remove dead particle!");
        }
    }

    public void removeParticlesWithTag(string tag)
    {
        for (int a = 0; a < m_maxParticles; a++)
        {
            if (m_particles[a].alive)
            {
                if (m_particles[a].tag.Equals(tag))
                {
                    removeParticle(a);
                }
            }
        }
    }

    public void update()
    {
        for (int a = 0; a < m_maxParticles; a++)
        {
            if (m_particles != null && m_particles[a].alive)
            {
                int spriteId = m_particles[a].spriteId;
                // velocity acts as acceleration: it is added to speed on every update before the
                // move.
                m_particles[a].speed += m_particles[a].velocity;

                m_particles[a].travelledDistance += m_particles[a].speed.magnitude;
                m_spriteEngine.moveSprite(spriteId, m_particles[a].speed, false);

                // lifeTime counts update calls, not seconds.
                m_particles[a].alivetime++;

                if (m_particles[a].alivetime > m_particles[a].lifeTime
                    || m_particles[a].travelledDistance > m_particles[a].lifeDistance)
                {
                    removeParticle(a);
                }
                else
                {
                    if (m_activeArea.width > 0f)
                    {
                        Rect area = m_activeArea;

                        Vector2 p = new Vector2(m_spriteEngine.m_sprites[spriteId].globalPos.x, m_spriteEngine.m_sprites[spriteId].globalPos.y);

                        // The y bounds are compared in reverse because the stored height is
                        // negative.
                        if (p.x < area.xMin || p.x > area.xMax || p.y < area.yMax || p.y > area.yMin)
                        {
                            removeParticle(a);
                        }
                    }
                }
            }
        }
    }

    public void clear()
    {
        for (int a = 0; a < m_maxParticles; a++)
        {
            if (m_particles != null && m_particles[a].alive)
            {
                removeParticle(a);
            }
        }
    }

    public void destroy()
    {
        // Removes every live particle and frees its sprite before the arrays are dropped;
        // afterwards update and clear do nothing because they check m_particles for null.
        clear();

        m_freeList = null;
        m_particles = null;
    }
}
