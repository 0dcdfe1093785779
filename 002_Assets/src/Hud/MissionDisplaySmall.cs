/*
 * Shows the first active mission's short description as a drop-shadow string on one UI entity,
 * which slides between its home position and a point 100 scaled units lower on y. The constructor
 * creates the entity, builds the text, then hides it instantly. Each update copies m_shown into
 * the static showFuelOrb and rebuilds the text when the static refreshPanel is set. On a completed
 * mission it refreshes the text and slides in, and it runs frame countdowns like the big display.
 */
using UnityEngine;

public class MissionDisplaySmall : UiEntityBase
{
    public static bool refreshPanel;
    public static bool refreshCheckpoints;
    public static bool showFuelOrb;

    public FSpriteEngine m_spriteEngine;
    public FFontEngine m_fontEngine;

    private Vector2 m_pos;
    private float m_scale;
    private bool animatingOut;
    private bool animatingIn;
    private int m_showTimer = -1;
    private int m_hideTimer = -1;
    /// <summary>
    /// This holds the last text shown, so refresh redraws only when the description actually
    /// changes.
    /// </summary>
    private string m_currentText = string.Empty;

    public bool m_shown;
    private int m_textSpriteId;

    public MissionDisplaySmall(Vector2 pos, FEntityEngine entityEngine, FSpriteEngine spriteEngine, FFontEngine fontEngine)
    {
        m_spriteEngine = spriteEngine;
        m_entityEngine = entityEngine;
        m_fontEngine = fontEngine;
        m_scale = 0.5f;
        m_pos = pos;
        m_entityId = -1;

        m_entityId = m_entityEngine.addEntity(EntityType.UiElement, m_pos);
        if (m_entityId >= 0)
        {
            m_entityEngine.initEntityLogic(m_entityId, this);
            m_entityEngine.setEntityPosition(m_entityId, m_pos);
            m_entityEngine.setEntityPhysicalScale(m_entityId, m_scale * Main.m_globalSizeScale);
            animatingOut = false;
            animatingIn = false;
        }
        // -1 marks that no text sprite exists yet, so the first refresh creates one.
        m_textSpriteId = -1;

        refresh();
        // m_shown is forced true so that animateOut passes its guard and moves the entity to the
        // hidden position at once.
        m_shown = true;
        animateOut(true);
    }

    public int ShowTimer { set { m_showTimer = value; } }
    public int HideTimer { set { m_hideTimer = value; } }

    public void refresh()
    {
        float s = 0.8f;

        string missionDesc;
        float offset = 0;

        int missionId = Missions.activeMissions[0];
        if (missionId >= 0)
        {
            missionDesc = Missions.getMissionDescription(missionId, true).ToUpper();
        }
        else
        {
            // With no active mission the panel shows an empty string.
            missionDesc = string.Empty;
        }
        
        // The first call creates the string and attaches it to the entity. Later calls update that
        // same sprite id in place.
        if (m_textSpriteId < 0)
        {
            m_textSpriteId = m_fontEngine.createDropShadowString(missionDesc, m_pos + new Vector2(0, offset), s, Colors.missionTextSmall, FAlign.CENTER, FAlign.BOTTOM);
            m_entityEngine.addEntitySprite(m_entityId, m_textSpriteId, m_fontEngine.m_spriteEngine, false);
        }
        else if (m_currentText != missionDesc)
        {
            m_fontEngine.updateDropShadowString(m_textSpriteId, missionDesc, s, Colors.missionTextSmall, FAlign.CENTER, FAlign.BOTTOM);
        }
        m_currentText = missionDesc;

        // Clearing the request flag stops update from rebuilding the text on every frame.
        refreshPanel = false;
    }

    public void animateIn()
    {
        m_hideTimer = -1;
        m_showTimer = -1;

        if (m_shown)
        {
            return;
        }

        // For example, with a home position of (0, 300) and a global scale of 1, the hidden point
        // is (0, 200).
        Vector2 hidden = m_pos - new Vector2(0, 100) * Main.m_globalSizeScale;
        Vector2 visible = m_pos;

        m_entityEngine.setEntityPosition(m_entityId, hidden);
        m_entityEngine.setEntityPosition(m_entityId, hidden);
        if (animatingOut)
        {
            m_entityEngine.removeEntityTweens(m_entityId);
        }
        animatingIn = true;
        animatingOut = false;
        float delay = 0.125f;
        // The panel slides from the hidden point to home over 0.25 s after a 0.125 s delay.
        m_entityEngine.addEntityTween(m_entityId, TweenProperty.position, TweenStyle.linear, hidden, visible, 0.25f, delay);

        m_shown = true;
    }

    public void animateOut(bool instant)
    {
        m_hideTimer = -1;
        m_showTimer = -1;

        if (!m_shown)
        {
            return;
        }

        Vector2 hidden = m_pos - new Vector2(0, 100) * Main.m_globalSizeScale;
        Vector2 visible = m_pos;

        if (animatingIn)
        {
            m_entityEngine.removeEntityTweens(m_entityId);
        }
        animatingIn = false;
        animatingOut = true;
        if (instant)
        {
            m_entityEngine.setEntityPosition(m_entityId, hidden);
        }
        else
        {
            // The panel slides from home to the hidden point over 0.25 s with no delay. m_shown
            // turns false immediately.
            m_entityEngine.addEntityTween(m_entityId, TweenProperty.position, TweenStyle.linear, visible, hidden, 0.25f, 0f);
        }
        m_shown = false;
    }

    public override void update()
    {
        // showFuelOrb follows the panel's logical visibility, which flips as soon as a slide
        // starts.
        showFuelOrb = m_shown;

        if (refreshPanel)
        {
            refresh();
        }
        
        // The text is refreshed before sliding in so the new description is what appears, and the
        // flag is cleared so this happens once per completion.
        if (Missions.s_didCompleteMission)
        {
            refresh();
            animateIn();
            Missions.s_didCompleteMission = false;
        }

        // Countdowns work as in the big display: only the timer matching m_shown decrements, and
        // reaching 0 triggers the slide.
        if (m_shown && m_hideTimer != -1)
        {
            --m_hideTimer;
            if (m_hideTimer <= 0)
            {
                m_hideTimer = -1;
                animateOut(false);
            }
        }
        else if (!m_shown && m_showTimer != -1)
        {
            --m_showTimer;
            if (m_showTimer <= 0)
            {
                m_showTimer = -1;
                animateIn();
            }
        }
    }
}
