/*
 * Builds a menu title bar that slides down to the top of the screen, plus an optional back button
 * that slides in from the left edge. The bar is one UI entity holding two mirrored halves of the
 * header frame and a green title string. The back button is a separate MenuButton with its own
 * entity. The constructor sets everything up and plays the panel-move sound, and destroy removes
 * whichever of the two parts were actually created.
 */
using UnityEngine;

public class MenuHeaderBar : UiEntityBase
{
    public bool m_hasBackButton;
    public MenuButton m_backButton;
    public FSpriteEngine m_spriteEngine;
    public FFontEngine m_fontEngine;

    public MenuHeaderBar(string title, bool hasBackButton, FEntityEngine entityEngine, FSpriteEngine spriteEngine, FFontEngine fontEngine)
    {
        m_spriteEngine = spriteEngine;
        m_entityEngine = entityEngine;
        m_fontEngine = fontEngine;

        m_hasBackButton = hasBackButton;
        // -1 marks "no bar entity", both when the title is null and when addEntity fails, and
        // destroy checks for it.
        m_entityId = -1;

        //INIT UI
        float c_scale = 0.5f * Main.m_globalSizeScale;

        FFrame frame = FrameData.get(SpriteFrame.MENU_HEADER_BAR);
        // c_scale is half the global size scale. With a 100-high frame and a global scale of 1,
        // the bar starts at y = Screen.height/2 + 25 and comes to rest at Screen.height/2 - 14.
        Vector2 panelPos = new Vector2(0, Screen.height * 0.5f + frame.height * 0.5f * c_scale);
        Vector2 panelDestPos = new Vector2(0, Screen.height * 0.5f - frame.height * 0.28f * c_scale);
        // With a null title no bar is created, but panelDestPos is still used to place the back
        // button.
        if (title != null)
        {
            m_entityId = m_entityEngine.addEntity(EntityType.UiElement, panelPos);

            if (m_entityId >= 0)
            {
                int header1 = m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, new Vector2(-frame.width * 0.5f, 0), frame);

                // header1 is created before the flip, so the left half stays unflipped and the
                // right half mirrors it into a bar twice the frame's width.
                frame.flipX = true;
                int header2 = m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, new Vector2(frame.width * 0.5f, 0), frame);

                m_spriteEngine.setSpriteOrder(header1, 100);
                m_spriteEngine.setSpriteOrder(header2, 100);

                Vector2 textPos = new Vector2(0, -16);

                int fontSprite = m_fontEngine.createString(title, panelPos + textPos, 1.4f, FAlign.CENTER, FAlign.CENTER);
                m_entityEngine.addEntitySprite(m_entityId, fontSprite, m_fontEngine.m_spriteEngine, true);
                m_fontEngine.setStringColor(fontSprite, Colors.menuGreenText);

                m_entityEngine.setEntityPhysicalScale(m_entityId, c_scale);

                // The fifth argument is the tween time (0.25) and the sixth is the delay (0.2).
                // The back button uses the same values so both parts move together.
                m_entityEngine.addEntityTween(m_entityId, TweenProperty.position, TweenStyle.ease_in_out_back, panelPos, panelDestPos, 0.25f, 0.2f);
            }
        }
        if (m_hasBackButton)
        {
            FFrame bframe = FrameData.get(SpriteFrame.MENU_BACK);

            float ry = panelDestPos.y + -8 * c_scale;
            // The button starts one scaled half-width past the left edge and ends with its centre
            // 0.4 scaled widths inside it.
            Vector2 startPos = new Vector2(-Screen.width * 0.5f - bframe.width * 0.5f * c_scale, ry);
            Vector2 endPos = new Vector2(-Screen.width * 0.5f + bframe.width * 0.4f * c_scale, ry);

            m_backButton = new MenuButton(bframe, startPos, 0.5f, m_entityEngine, m_spriteEngine, FAlign.CENTER, FAlign.CENTER, false);

            // The connection is checked only once, here, so the pressed frame stays the same for
            // the life of the button.
            if (ControllerMapping.isControllerConnected())
            {
                m_backButton.setPressedFrame(FrameData.get(SpriteFrame.BUTTON_CONTAINER_HIGHLIGHTED));
            }
            else
            {
                m_backButton.setPressedFrame(FrameData.get(SpriteFrame.MENU_BACK_PRESSED));
            }

            m_backButton.setOrder(100);

            int backImage = m_backButton.addImage(FrameData.get(SpriteFrame.SYMBOL_BACK), Vector2.zero);

            FFrame controllerButton = FrameData.get(SpriteFrame.CONTROLLER_BUTTON_B);

            // This uses the touch size before scaleTouchAreaBy(1.5) below, so the B-button hint
            // sits in the lower-right corner of the original area.
            Vector2 controllerButtonPosition = new Vector2(m_backButton.touchSize.x / 2 - controllerButton.width,
                -(m_backButton.touchSize.y / 2 - controllerButton.height));

            m_backButton.addControllerShortCut(controllerButton, controllerButtonPosition, -1);

            m_spriteEngine.setSpriteOrder(backImage, 200);
            m_backButton.scaleTouchAreaBy(1.5f);

            m_backButton.SoundId = HSound.PANEL_MOVE;
            m_backButton.m_entityEngine.addEntityTween(m_backButton.m_entityId, TweenProperty.position, TweenStyle.ease_in_out_back, startPos, endPos, 0.25f, 0.2f);
        }

        Main.m_soundEngine.playSound(AudioStorage.get(HSound.PANEL_MOVE));
    }

    public override void destroy()
    {
        // Removal follows what the constructor actually created.
        if (m_entityId >= 0)
        {
            m_entityEngine.removeEntity(m_entityId);
        }
        if (m_hasBackButton)
        {
            m_backButton.destroy();
        }
    }
}
