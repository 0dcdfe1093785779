/*
 * Shows a large centred panel on one UI entity that holds either the first active mission's number
 * and description or a mission-failed notice, and fades it by tweening the entity's alpha. refresh
 * replaces the entity and rebuilds its text on every call. Callers set ShowTimer or HideTimer as
 * frame counts, and update counts down the one that matches the current visibility, then calls
 * animateIn or animateOut. refresh also updates the public statics missionFailed and
 * showHandReset.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class MissionDisplayBig : UiEntityBase
{
    public FSpriteEngine m_spriteEngine;
    public FFontEngine m_fontEngine;

    private Vector2 m_pos;
    private float m_scale;
    private bool animatingOut;
    private bool animatingIn;
    /// <summary>
    /// -1 means no countdown is pending. Any other value is decremented once per update call.
    /// </summary>
    private int m_showTimer = -1;
    private int m_hideTimer = -1;
    private bool m_shown;
    private bool m_isMissionFailed;

    /// <summary>
    /// Increments each time refresh builds the failed notice. showHandReset is true only until the
    /// next refresh clears it.
    /// </summary>
    public static int missionFailed = 0;
    public static bool showHandReset = false;

    public MissionDisplayBig(Vector2 pos, FEntityEngine entityEngine, FSpriteEngine spriteEngine, FFontEngine fontEngine)
    {
        m_spriteEngine = spriteEngine;
        m_entityEngine = entityEngine;
        m_fontEngine = fontEngine;
        m_scale = 0.5f;
        m_pos = pos;
        m_entityId = -1;
        m_shown = false;
        refresh();
    }

    public bool Shown { get { return m_shown; } }
    public bool IsMissionFailed { get { return m_isMissionFailed; } set { m_isMissionFailed = value; } }
    public int ShowTimer { set { m_showTimer = value; } }
    public int HideTimer { set { m_hideTimer = value; } }

    public void refresh()
    {
        // Removing the old entity first means a rebuild replaces the previous panel instead of
        // stacking new text onto it.
        if (m_entityId >= 0)
        {
            m_entityEngine.removeEntity(m_entityId);
        }

        m_entityId = m_entityEngine.addEntity(EntityType.UiElement, m_pos);

        if (m_entityId >= 0)
        {
            m_entityEngine.initEntityLogic(m_entityId, this);
            m_entityEngine.setEntityPosition(m_entityId, m_pos);
            m_entityEngine.setEntityPhysicalScale(m_entityId, m_scale * Main.m_globalSizeScale);
            animatingOut = false;
            animatingIn = false;
        }
        showHandReset = false;

        // Only the first active mission is shown. A negative id means no mission is active.
        int missionId = Missions.activeMissions[0];
        if (missionId >= 0 && !m_isMissionFailed)
        {
            // Runs of whitespace collapse to one space after upper-casing, so "Reach  the\nmoon"
            // becomes "REACH THE MOON".
            string missionDesc = Regex.Replace(Missions.getMissionDescription(missionId, false).ToUpper(), @"\s+", " ");
            // The counter is one-based. For example, selectedMission 2 in a solar system with 10
            // missions gives "3/10".
            string missionNumText = ((Main.selectedMission + 1).ToString() + "/" + GameDataBank.Instance.MissionsConfiguration.SolarSystems[Main.selectedSolarSystem].Missions.Count).ToUpper();

            float s = 0.8f * 1.5f;
            // The description's width at scale 1.2 places the counter at the description's left
            // edge, 50 units above it.
            float w = m_fontEngine.getStringWidth(missionDesc, s);

            int missionNumId = m_fontEngine.createString(missionNumText, m_pos + new Vector2(-w * 0.5f, 50), 0.75f, FAlign.LEFT, FAlign.CENTER);
            m_entityEngine.addEntitySprite(m_entityId, missionNumId, m_fontEngine.m_spriteEngine, true);
            m_fontEngine.setStringColor(missionNumId, Colors.missionTextSmall);

            int id = m_fontEngine.createString(missionDesc, m_pos, s, FAlign.CENTER, FAlign.CENTER);
            m_entityEngine.addEntitySprite(m_entityId, id, m_fontEngine.m_spriteEngine, true);
            m_fontEngine.setStringColor(id, Colors.missionTextBig);
        }
        else if (m_isMissionFailed)
        {
            string missionFailedText = Strings.get(StringID.MISSION_FAILED).ToUpper();
            float s = 1.5f;
            int id = m_fontEngine.createDropShadowString(missionFailedText, new Vector2(0, 20), s, ToolBox.getDoubleColor(221, 0, 254, 255), FAlign.CENTER, FAlign.CENTER);
            m_entityEngine.addEntitySprite(m_entityId, id, m_fontEngine.m_spriteEngine, false);

            // Clearing the flag here makes the failed notice a one-time rebuild, and the next
            // refresh shows the mission text again.
            m_isMissionFailed = false;
            ++missionFailed;
            showHandReset = true;
        }
        else
        {
            string missionFailedText = Strings.get(StringID.MISSION_FAILED).ToUpper();
            float s = 1.5f;
            int id = m_fontEngine.createString(missionFailedText, new Vector2(0, 20), s, FAlign.CENTER, FAlign.CENTER);
            m_entityEngine.addEntitySprite(m_entityId, id, m_fontEngine.m_spriteEngine, true);
            m_fontEngine.setStringColor(id, Colors.missionTextBig);
        }

        // On the first refresh, or any refresh while hidden, m_shown is set true so that
        // animateOut gets past its guard and drops the alpha to 0 at once. A refresh while shown
        // leaves the panel visible.
        if (m_shown == false)
        {
            m_shown = true;
            animateOut(true);
        }
    }

    /// <summary>
    /// Pending timers are cancelled, and the call does nothing if the panel is already shown. The
    /// alpha is reset to 0, and the tween's x component then rises from 0 to 1 over 0.125 s after a
    /// 0.125 s delay.
    /// </summary>
    public void animateIn()
    {
        m_hideTimer = -1;
        m_showTimer = -1;

        if (m_shown)
        {
            return;
        }

        Vector2 visible = new Vector2(0, 0);
        Vector2 hidden = new Vector2(1, 0);

        m_entityEngine.setEntityAlpha(m_entityId, 0);
        // A running fade-out is removed so it cannot fight the new fade-in.
        if (animatingOut)
        {
            m_entityEngine.removeEntityTweens(m_entityId);
        }
        animatingOut = false;
        animatingIn = true;
        float delay = 0.125f;
        m_entityEngine.addEntityTween(m_entityId, TweenProperty.alpha, TweenStyle.linear, visible, hidden, 0.125f, delay);

        m_shown = true;
    }

    /// <summary>
    /// An instant hide sets alpha 0 directly. Otherwise alpha tweens from 1 to 0 over 0.125 s with
    /// no delay. m_shown turns false straight away in both cases.
    /// </summary>
    public void animateOut(bool instant)
    {
        m_hideTimer = -1;
        m_showTimer = -1;

        if (!m_shown)
        {
            return;
        }

        Vector2 visible = new Vector2(0, 0);
        Vector2 hidden = new Vector2(1, 0);

        if (animatingIn)
        {
            m_entityEngine.removeEntityTweens(m_entityId);
        }
        animatingIn = false;
        animatingOut = true;
        if (instant)
        {
            m_entityEngine.setEntityAlpha(m_entityId, 0);
        }
        else
        {
            m_entityEngine.addEntityTween(m_entityId, TweenProperty.alpha, TweenStyle.linear, hidden, visible, 0.125f, 0f);
        }
        m_shown = false;
    }

    /// <summary>
    /// Only the countdown matching the current state runs. For example, with the panel shown and
    /// HideTimer = 60, the 60th update starts the fade-out. A timer set to 0 or below, other than
    /// -1, fires on the next update.
    /// </summary>
    public override void update()
    {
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
