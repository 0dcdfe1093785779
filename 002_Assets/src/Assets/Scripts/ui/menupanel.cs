/*
 * Builds a vertical menu panel from a header sprite, a given number of tile sprites and a footer
 * sprite, all on one UI entity. It then holds up to six buttons placed at offsets from that
 * entity's position. addBasicButton creates each MenuButton and stores its offset beside it in
 * parallel arrays. animateIn reads those offsets to slide the panel and every button in from the
 * left together, and destroy tears down the panel entity and each button.
 */
using UnityEngine;

public class MenuPanel : UiEntityBase
{
    /// <summary>
    /// This caps both parallel arrays. A seventh addBasicButton call indexes past them and throws.
    /// </summary>
    const int MAX_BUTTONS = 6;

    public Vector2 m_pos;
    public float m_scale;

    public FSpriteEngine m_spriteEngine;
    public FFontEngine m_fontEngine;

    public MenuButton[] m_buttons = new MenuButton[MAX_BUTTONS];
    public int m_buttonCount;

    /// <summary>
    /// These are button offsets relative to m_pos, kept so animateIn can move each button along
    /// with the panel.
    /// </summary>
    public Vector2[] m_buttonOffset = new Vector2[MAX_BUTTONS];

    public MenuPanel(Vector2 pos, int rows, FEntityEngine entityEngine, FSpriteEngine spriteEngine, FFontEngine fontEngine)
    {
        m_spriteEngine = spriteEngine;
        m_entityEngine = entityEngine;
        m_fontEngine = fontEngine;

        m_scale = 0.5f;
        float gs = m_scale * Main.m_globalSizeScale;

        //INIT UI
        FFrame headerFrame = FrameData.get(SpriteFrame.MENU_PANEL_HEADER);
        FFrame tileFrame = FrameData.get(SpriteFrame.MENU_PANEL_TILE);
        FFrame footerFrame = FrameData.get(SpriteFrame.MENU_PANEL_FOOTER);

        float th = tileFrame.height * rows;

        // This raises the anchor by half the scaled tile stack. For example, 3 rows of 100-high
        // tiles at gs 0.5 give a rise of 75.
        m_pos = pos + new Vector2(0, th * 0.5f * gs);

        m_entityId = m_entityEngine.addEntity(EntityType.UiElement, m_pos);
        if (m_entityId >= 0)
        {
            // The panel is registered with its entity, but its update does nothing.
            m_entityEngine.initEntityLogic(m_entityId, this);

            // Tile 0 sits at local y 0 and each further tile sits one tile height lower. The
            // header rests just above tile 0 and the footer just below the last tile. These local
            // offsets are multiplied by gs through setEntityPhysicalScale.
            m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, new Vector2(0, tileFrame.height * 0.5f + headerFrame.height * 0.5f), headerFrame);
            for (int a = 0; a < rows; a++)
            {
                m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, new Vector2(0, -a * tileFrame.height), tileFrame);
            }
            m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, new Vector2(0, -(rows - 1) * tileFrame.height - tileFrame.height * 0.5f - footerFrame.height * 0.5f), footerFrame);

            m_entityEngine.setEntityPhysicalScale(m_entityId, gs);
        }
        m_buttonCount = 0;
    }

    public MenuButton addBasicButton(string text, Vector2 pos, float scale, float textScale, float buttonYScale, bool useBadge, int badgeNumber)
    {
        return this.addBasicButton(text, pos, scale, textScale, buttonYScale, useBadge, badgeNumber, Colors.menuButtonBg, Colors.menuGreenTextDark, Colors.menuGreenTextDarkPressed);
    }

    public MenuButton addBasicButton(string text, Vector2 pos, float scale, float textScale, float buttonYScale, bool useBadge, int badgeNumber, Color bgColor, Color textColor, Color textPressedColor)
    {
        // pos is relative to the panel, so the button is placed at m_pos + pos.
        m_buttonOffset[m_buttonCount] = pos;
        m_buttons[m_buttonCount] = new MenuButton(FrameData.get(SpriteFrame.MENU_BASIC_BUTTON_CONTENT), m_pos + pos, m_scale * scale, m_entityEngine, m_spriteEngine, FAlign.CENTER, FAlign.CENTER, false);
        // The pressed background is halfway between bgColor and mid grey, so a white background
        // becomes (0.8, 0.8, 0.8) when pressed.
        m_buttons[m_buttonCount].setColors(bgColor, Color.Lerp(bgColor, new Color(0.6f, 0.6f, 0.6f, 1), 0.5f), textColor, textPressedColor);


        int fs = m_buttons[m_buttonCount].addText(text, new Vector2(0, -5), textScale * Main.m_globalSizeScale, m_fontEngine);
        m_fontEngine.setStringColor(fs, textColor);

        m_buttons[m_buttonCount].setOrder(100);
        m_buttons[m_buttonCount].scaleTouchAreaBy(1.5f);

        int bgImage = m_buttons[m_buttonCount].addImage(FrameData.get(SpriteFrame.MENU_BASIC_BUTTON_BG), Vector2.zero);

        // An order of 90 puts the background image under the button sprite, which has order 100.
        // The badge later goes above both at 200.
        m_spriteEngine.setSpriteOrder(bgImage, 90);

        if (useBadge && badgeNumber > 0)
        {
            FFrame badgeFrame = FrameData.get(SpriteFrame.MENU_BASIC_BUTTON_BG);
            // The badge is offset toward the upper-right corner of the background, 25 units in
            // from each edge, in unscaled frame units.
            Vector2 v = new Vector2(badgeFrame.width * 0.5f - 25, badgeFrame.height * 0.5f - 25) * Main.m_globalSizeScale;

            int badgeImage = m_buttons[m_buttonCount].addImage((badgeNumber > 0) ? FrameData.get(SpriteFrame.MENU_BADGE_ON) : FrameData.get(SpriteFrame.MENU_BADGE_OFF), v);

            // Dividing by scale means a button built at scale 2 gets a badge factor of 0.65 ×
            // global instead of 1.3 × global.
            m_buttons[m_buttonCount].m_spriteEngine.setSpriteScale(badgeImage, 1.3f * Main.m_globalSizeScale / scale);

            m_buttons[m_buttonCount].m_spriteEngine.setSpriteOrder(badgeImage, 200);

            if (badgeNumber > 0)
            {
                // Only one digit is shown, so a count of 12 displays as 9.
                badgeNumber = ToolBox.limitBetween(badgeNumber, 0, 9);
                m_buttons[m_buttonCount].addText(badgeNumber.ToString(), v + new Vector2(-1, 3), 0.6f * Main.m_globalSizeScale / scale, m_fontEngine);
            }
        }

        // buttonYScale stretches only the background and the button sprite. The text and badge
        // keep their size and position.
        m_spriteEngine.scaleSpriteDimensions(bgImage, new Vector2(1, buttonYScale));
        m_spriteEngine.scaleSpriteDimensions(m_buttons[m_buttonCount].spriteId, new Vector2(1, buttonYScale));


        // The count is advanced last, so every earlier step wrote into the same new slot.
        m_buttonCount++;
        return m_buttons[m_buttonCount - 1];
    }

    public override void update()
    {
    }

    public void animateIn()
    {
        float moveTime = 0.125f;

        // The panel and its buttons start 300 × global units to the left and reach their places in
        // 0.125 s with no delay, keeping their relative layout.
        Vector2 oldPos = m_pos + new Vector2(-300, 0) * Main.m_globalSizeScale;
        Vector2 newPos = m_pos;

        m_entityEngine.addEntityTween(m_entityId, TweenProperty.position, TweenStyle.out_quad, oldPos, newPos, moveTime, 0);

        for (int a = 0; a < m_buttonCount; a++)
        {
            m_entityEngine.addEntityTween(m_buttons[a].m_entityId, TweenProperty.position, TweenStyle.out_quad, oldPos + m_buttonOffset[a], newPos + m_buttonOffset[a], moveTime, 0);
        }
    }

    public override void destroy()
    {
        m_entityEngine.removeEntity(m_entityId);
        // Slots are set to null after destroy, but m_buttonCount is left as it is.
        for (int a = 0; a < m_buttonCount; a++)
        {
            m_buttons[a].destroy();
            m_buttons[a] = null;
        }
    }
}
