/*
 * Lays out a horizontal row of up to six menu buttons at offsets from a shared anchor, with no
 * background entity of its own. addBasicButton makes each button either as a framed button with a
 * symbol on top, or as the symbol alone. animateIn and animateOut then slide every button up from,
 * or down to, a point 200 × global units below its place, staggered by index. destroy tears down
 * each stored button.
 */
using UnityEngine;

public class MenuPanelHoriz : UiEntityBase
{
    const int MAX_BUTTONS = 6;

    public Vector2 m_pos;
    public float m_scale;

    public FSpriteEngine m_spriteEngine;
    public FFontEngine m_fontEngine;

    public MenuButton[] m_buttons = new MenuButton[MAX_BUTTONS];
    public int m_buttonCount;

    /// <summary>
    /// Offsets are relative to m_pos and are reused by both animations.
    /// </summary>
    public Vector2[] m_buttonOffset = new Vector2[MAX_BUTTONS];

    public MenuPanelHoriz(Vector2 pos, int cols, FEntityEngine entityEngine, FSpriteEngine spriteEngine, FFontEngine fontEngine)
    {
        m_spriteEngine = spriteEngine;
        m_entityEngine = entityEngine;
        m_fontEngine = fontEngine;

        m_scale = 0.5f;
        m_pos = pos;
        m_buttonCount = 0;
    }

    public MenuButton addBasicButton(string text, Vector2 pos, float scale, float textScale, float buttonYScale, bool useBadge, SpriteFrame symbol, bool p_addBakground = true, FSpriteEngine p_spriteEngine = null, float p_touchScale = 1.2f)
    {
        // An explicit sprite engine overrides the panel's engine for this button's sprites. Text
        // still goes through m_fontEngine.
        FSpriteEngine spriteEngine = (p_spriteEngine == null) ? m_spriteEngine : p_spriteEngine;

        m_buttonOffset[m_buttonCount] = pos;

        if (p_addBakground == true)
        {
            m_buttons[m_buttonCount] = new MenuButton(FrameData.get(SpriteFrame.DEB_BUTTON_1), m_pos + pos, m_scale * scale, m_entityEngine, spriteEngine, FAlign.CENTER, FAlign.CENTER, false);
            m_buttons[m_buttonCount].setPressedFrame(FrameData.get(SpriteFrame.DEB_BUTTON_2));


            // The symbol is drawn 22 × global units above the button centre at order 120, above
            // the button's order of 100.
            int backImage = m_buttons[m_buttonCount].addImage(FrameData.get(symbol), new Vector2(0, 22) * Main.m_globalSizeScale);
            spriteEngine.setSpriteOrder(backImage, 120);
        }
        else
        {
            m_buttons[m_buttonCount] = new MenuButton(FrameData.get(symbol), m_pos + pos, m_scale * scale, m_entityEngine, spriteEngine, FAlign.CENTER, FAlign.CENTER, false);
            // Without a background, the symbol is both the normal and the pressed frame, so
            // pressing does not change the image.
            m_buttons[m_buttonCount].setPressedFrame(FrameData.get(symbol));
        }

        m_buttons[m_buttonCount].setOrder(100);
        m_buttons[m_buttonCount].scaleTouchAreaBy(p_touchScale);

        if (text != string.Empty)
        {
            // The text scale works out to 0.75 × scale × global, so scale 1 at a global scale of 1
            // gives 0.75.
            m_buttons[m_buttonCount].addText(text, Vector2.zero, scale * Main.m_globalSizeScale * 1.5f * 0.5f, m_fontEngine);
        }
        m_buttonCount++;
        return m_buttons[m_buttonCount - 1];
    }

    public override void update()
    {

    }

    public void animateIn()
    {
        float moveTime = 0.15f;

        Vector2 oldPos = m_pos + new Vector2(0, -200) * Main.m_globalSizeScale;
        Vector2 newPos = m_pos;

        for (int a = 0; a < m_buttonCount; a++)
        {
            m_buttons[a].setActive(true);
            // The button is snapped to the tween's start point first, so it already sits there
            // while its staggered delay runs.
            m_entityEngine.setEntityPosition(m_buttons[a].m_entityId, oldPos + m_buttonOffset[a]);
            // The delay grows by 0.05 s per index, so buttons 0, 1 and 2 start at 0.1, 0.15 and
            // 0.2 s.
            m_entityEngine.addEntityTween(m_buttons[a].m_entityId, TweenProperty.position, TweenStyle.ease_in_out_back, oldPos + m_buttonOffset[a], newPos + m_buttonOffset[a], moveTime, 0.1f + a * 0.05f);
        }
    }

    public void animateOut()
    {
        float moveTime = 0.15f;

        Vector2 oldPos = m_pos + new Vector2(0, -200) * Main.m_globalSizeScale;
        Vector2 newPos = m_pos;

        for (int a = 0; a < m_buttonCount; a++)
        {
            m_buttons[a].setActive(false);
            m_entityEngine.setEntityPosition(m_buttons[a].m_entityId, newPos + m_buttonOffset[a]);
            // This reverses animateIn with the same timing, tweening each button from its place
            // down to the off-position.
            m_entityEngine.addEntityTween(m_buttons[a].m_entityId, TweenProperty.position, TweenStyle.ease_in_out_back, newPos + m_buttonOffset[a], oldPos + m_buttonOffset[a], moveTime, 0.1f + a * 0.05f);
        }
    }

    public override void destroy()
    {
        for (int a = 0; a < m_buttonCount; a++)
        {
            // Null checks skip slots that are already cleared, which makes a repeated destroy a
            // no-op for those slots.
            if (m_buttons[a] != null)
            {
                m_buttons[a].destroy();
                m_buttons[a] = null;
            }
        }
    }
}
