/*
 * Builds a centred menu button from the basic button frame and adds a tinted text label, a
 * background image and two side pieces placed just outside the background's left and right edges.
 * All of these parts are added through one MenuButton. The wrapper holds that button and destroys
 * it.
 */
using UnityEngine;

public class MetalButton
{
    public MenuButton m_button;

    public MetalButton(string text, Vector2 pos, float scale, FEntityEngine entityEngine, FSpriteEngine spriteEngine, FFontEngine fontEngine)
    {
        // This is the vertical factor for the two scaleSpriteDimensions calls at the end. At 1,
        // those calls leave the heights as they are.
        float s = 1;

        m_button = new MenuButton(FrameData.get(SpriteFrame.MENU_BASIC_BUTTON_CONTENT), pos, scale, entityEngine, spriteEngine, FAlign.CENTER, FAlign.CENTER, false);
        // The pressed background colour is the normal background blended halfway toward a 0.6
        // grey.
        m_button.setColors(Colors.menuButtonBg, Color.Lerp(Colors.menuButtonBg, new Color(0.6f, 0.6f, 0.6f, 1), 0.5f), Colors.menuGreenTextDark, Colors.menuGreenTextDarkPressed);
        int textId = m_button.addText(text, new Vector2(0, -5), 1.25f * Main.m_globalSizeScale, fontEngine);
        fontEngine.setStringColor(textId, Colors.menuGreenTextDark);
        fontEngine.m_spriteEngine.setSpriteAlpha(textId, 1);
        m_button.setOrder(100);
        // The touch area grows to 1.5 times the button's size, so taps slightly outside the
        // visible edge still count.
        m_button.scaleTouchAreaBy(1.5f);

        FFrame contentFrame = FrameData.get(SpriteFrame.MENU_BASIC_BUTTON_BG);
        int contentId = m_button.addImage(contentFrame, Vector2.zero);
        spriteEngine.setSpriteOrder(contentId, 90, false);

        FFrame sideFrame = FrameData.get(SpriteFrame.MENU_BUTTON_SEPARATE_SIDE);
        // The offset is half the background width plus 2, scaled globally. For example, a width of
        // 100 at scale 1 puts the left piece at x = -52 and the right piece at +52.
        int sideId = m_button.addImage(sideFrame, new Vector2(-contentFrame.width * 0.5f - 2, 0) * Main.m_globalSizeScale);
        spriteEngine.setSpriteOrder(sideId, -20, false);
        spriteEngine.setSpriteScale(sideId, 1.6f * Main.m_globalSizeScale);
        // flipX is set only after the left piece is added, so the right-hand piece added next uses
        // the mirrored frame.
        sideFrame.flipX = true;
        sideId = m_button.addImage(sideFrame, new Vector2(contentFrame.width * 0.5f + 2, 0) * Main.m_globalSizeScale);
        spriteEngine.setSpriteOrder(sideId, -20, false);
        spriteEngine.setSpriteScale(sideId, 1.6f * Main.m_globalSizeScale);

        spriteEngine.scaleSpriteDimensions(contentId, new Vector2(1, s));
        spriteEngine.scaleSpriteDimensions(m_button.spriteId, new Vector2(1, s));
    }

    /// <summary>
    /// The label and images were all added through m_button, so destroying it is the only cleanup
    /// needed.
    /// </summary>
    public void destroy()
    {
        m_button.destroy();
    }
}
