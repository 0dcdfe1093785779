/*
 * Manages a fixed set of AudioSource channels on one GameObject, with separate limits for one-shot
 * and looping sounds. playSound takes the lowest free slot, starts the clip and returns the slot
 * index, which callers pass to the pause, volume, replace and remove methods. Each slot records
 * whether it is alive, looping or paused, plus its tag, and the two alive counters enforce the
 * limits. update releases one-shot slots whose channel has stopped, and removeSound is the only
 * method that decrements the counters.
 */
using UnityEngine;

public class FSoundEngine
{
    /// <summary>
    /// While set, playSound refuses new sounds unless overrideMute is passed; sounds already
    /// playing continue unless mute was asked to remove them.
    /// </summary>
    public bool m_mute;
    public int m_maxTotalSounds;
    public int m_maxSounds;
    public int m_soundsAlive;
    public int m_maxLoopSounds;
    public int m_loopSoundsAlive;
    public FSound[] m_sounds;

    public FSoundEngine(GameObject audioSourceGameObject, int maxSounds, int maxLoopSounds)
    {
        m_soundsAlive = 0;
        m_loopSoundsAlive = 0;

        m_maxSounds = maxSounds;
        m_maxLoopSounds = maxLoopSounds;
        // One channel per allowed sound. The counters, not the slots, separate the two kinds, so
        // any free slot can host either.
        m_maxTotalSounds = m_maxSounds + m_maxLoopSounds;

        m_sounds = new FSound[m_maxTotalSounds];

        m_mute = false;

        for (int a = 0; a < m_maxTotalSounds; a++)
        {
            // Every channel is added to the same GameObject up front, with playOnAwake off so it
            // stays silent until playSound uses it.
            m_sounds[a].channel = audioSourceGameObject.AddComponent<AudioSource>();
            m_sounds[a].channel.playOnAwake = false;
        }
    }

    public void mute(bool mute, bool removeCurrentSounds)
    {
        m_mute = mute;

        if (mute && removeCurrentSounds)
        {
            removeAllSounds();
        }
    }

    public int playSound(AudioClip clip, float volume = 1f, bool loop = false)
    {
        return playSound(clip, volume, loop, 0, null, false);
    }

    public int playSound(AudioClip clip, float volume, bool loop, string tag)
    {
        return playSound(clip, volume, loop, 0, tag, false);
    }

    public int playSound(AudioClip clip, float volume, bool loop, float delay, string tag, bool overrideMute)
    {
        if (m_mute && !overrideMute)
        {
            return -1;
        }

        // Limits are checked per kind before a slot is searched: with m_maxLoopSounds 2 and two
        // loops alive, a third loop returns -1 even though slots for one-shots remain free.
        if (loop && m_loopSoundsAlive >= m_maxLoopSounds)
        {
            return -1;
        }

        if (!loop && m_soundsAlive >= m_maxSounds)
        {
            return -1;
        }

        int freeSoundSlot = getFreeSoundSlot();

        if (freeSoundSlot < 0)
            return -1;

        m_sounds[freeSoundSlot].alive = true;
        m_sounds[freeSoundSlot].looping = loop;
        m_sounds[freeSoundSlot].tag = tag;
        m_sounds[freeSoundSlot].paused = false;

        m_sounds[freeSoundSlot].channel.loop = loop;
        m_sounds[freeSoundSlot].channel.clip = clip;
        m_sounds[freeSoundSlot].channel.volume = volume;
        // delay is in seconds, and the slot counts as alive at once.
        m_sounds[freeSoundSlot].channel.PlayDelayed(delay);

        if (loop)
        {
            m_loopSoundsAlive++;
        }
        else
        {
            m_soundsAlive++;
        }

        // The returned index is reused once the sound is removed, so an old id can later address a
        // different sound.
        return freeSoundSlot;
    }

    public void pauseSound(int id)
    {
        // Only a channel that is playing is marked paused; the flag keeps update from treating the
        // stopped-looking channel as finished.
        if (m_sounds[id].channel.isPlaying)
        {
            m_sounds[id].channel.Pause();
            m_sounds[id].paused = true;
        }
    }

    public void resumeSound(int id)
    {
        // Plays only when the channel is not already playing; the paused flag is cleared either
        // way.
        if (!m_sounds[id].channel.isPlaying)
        {
            m_sounds[id].channel.Play();
        }
        m_sounds[id].paused = false;
    }

    public void pauseAllSounds()
    {
        for (int a = 0; a < m_maxTotalSounds; a++)
        {
            if (m_sounds[a].alive)
            {
                pauseSound(a);
            }
        }
    }

    public void resumeAllSounds()
    {
        for (int a = 0; a < m_maxTotalSounds; a++)
        {
            if (m_sounds[a].alive)
            {
                resumeSound(a);
            }
        }
    }

    public void setSoundVolume(int id, float volume)
    {
        m_sounds[id].channel.volume = volume;
    }

    public void setSoundVolumesWithTag(string tag, float volume)
    {
        for (int a = 0; a < m_maxTotalSounds; a++)
        {
            if (m_sounds[a].alive)
            {
                // Untagged sounds never match, even when tag is null.
                if (m_sounds[a].tag != null && m_sounds[a].tag.Equals(tag))
                {
                    setSoundVolume(a, volume);
                }
            }
        }
    }

    /// <summary>
    /// Restarts the slot with a new clip, keeping its loop mode and volume; a free slot is left
    /// untouched.
    /// </summary>
    public void replaceSound(int id, AudioClip clip)
    {
        if (m_sounds[id].alive)
        {
            m_sounds[id].channel.Stop();
            m_sounds[id].channel.loop = m_sounds[id].looping;
            m_sounds[id].channel.clip = clip;
            m_sounds[id].channel.Play();
        }
    }

    public AudioClip getAudioClip(int id)
    {
        if (m_sounds[id].alive)
        {
            return m_sounds[id].channel.clip;
        }

        return null;
    }

    /// <summary>
    /// Only alive slots are changed, so removing the same id twice does not change the counters
    /// again; the clip is cleared so the channel no longer holds it.
    /// </summary>
    public void removeSound(int id)
    {
        if (m_sounds[id].alive)
        {
            m_sounds[id].channel.Stop();

            if (m_sounds[id].looping)
            {
                m_loopSoundsAlive--;
            }
            else
            {
                m_soundsAlive--;
            }

            m_sounds[id].channel.clip = null;

            m_sounds[id].alive = false;
        }
    }

    public void removeAllSounds()
    {
        for (int a = 0; a < m_maxTotalSounds; a++)
        {
            removeSound(a);
        }
    }

    /// <summary>
    /// Keeps only sounds whose tag equals tag; untagged sounds are removed too.
    /// </summary>
    public void removeAllSoundsWithoutTag(string tag)
    {
        for (int a = 0; a < m_maxTotalSounds; a++)
        {
            if (m_sounds[a].alive)
            {
                if (m_sounds[a].tag != null)
                {
                    if (!m_sounds[a].tag.Equals(tag))
                    {
                        removeSound(a);
                    }
                }
                else
                {
                    removeSound(a);
                }
            }
        }
    }

    public void removeAllSoundsWithTag(string tag)
    {
        for (int a = 0; a < m_maxTotalSounds; a++)
        {
            if (m_sounds[a].alive)
            {
                if (m_sounds[a].tag != null && m_sounds[a].tag.Equals(tag))
                {
                    removeSound(a);
                }
            }
        }
    }

    public bool isSoundPlayingWithTag(string tag)
    {
        for (int a = 0; a < m_maxTotalSounds; a++)
        {
            if (m_sounds[a].alive)
            {
                if (m_sounds[a].tag != null && m_sounds[a].tag.Equals(tag))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void update()
    {
        int numberOfAliveSounds = 0;

        for (int a = 0; a < m_maxTotalSounds; a++)
        {
            if (m_sounds[a].alive)
            {
                numberOfAliveSounds++;

                // A paused AudioSource reports isPlaying as false, so the paused flag is what
                // keeps paused one-shots alive; looping sounds leave only through an explicit
                // remove.
                if (!m_sounds[a].channel.isPlaying && !m_sounds[a].looping && !m_sounds[a].paused)
                {
                    removeSound(a);
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// Linear search from slot 0, so the lowest free index is used.
    /// </summary>
    private int getFreeSoundSlot()
    {
        for (int a = 0; a < m_maxTotalSounds; a++)
        {
            if (!m_sounds[a].alive)
            {
                return a;
            }
        }

        return -1;
    }

    /// <summary>
    /// Drops the channel references only; the AudioSource components stay on their GameObject, and
    /// the alive flags and counters are unchanged.
    /// </summary>
    public void destroy()
    {
        for (int a = 0; a < m_maxTotalSounds; a++)
        {
            m_sounds[a].channel = null;
        }
    }
}
