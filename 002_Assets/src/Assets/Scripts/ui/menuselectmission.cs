/*
 * Builds a mission-select menu: a grid of mission buttons, five per row, each with a number image
 * and three stars, plus a chest button whose fill grows with the stars won in the selected solar
 * system. addBasicButton places each button at the running m_autoOffset, advances that offset, and
 * records it so animateIn can slide every button into place. destroy releases the added buttons
 * and the chest.
 */
using System;
using UnityEngine;

public class MenuSelectMission : UiEntityBase
{
    /// <summary>
    /// Capacity of m_buttons and m_buttonOffset; m_buttonCount indexes both.
    /// </summary>
    const int MAX_BUTTONS = 15;
    const int MAX_STAR_NUMBER_PER_MISSION = 3;
    const int MISSION_COUNT_PER_ROW = 5;

    public Vector2 m_pos;
    public float m_scale;

    public FSpriteEngine m_spriteEngine;
    public FFontEngine m_fontEngine;

    public SelectMissionButton[] m_buttons = new SelectMissionButton[MAX_BUTTONS];
    public int m_buttonCount;

    public ImageButton m_chestButton;

    public Vector2[] m_buttonOffset = new Vector2[MAX_BUTTONS];
    /// <summary>
    /// Position of the next button relative to m_pos, advanced after every addBasicButton call.
    /// </summary>
    public Vector2 m_autoOffset = Vector2.zero;

    public Vector2[] m_starPosition = new Vector2[MAX_STAR_NUMBER_PER_MISSION];

    public MenuSelectMission(Vector2 pos, int cols, FEntityEngine entityEngine, FSpriteEngine spriteEngine, FFontEngine fontEngine)
    {
        m_spriteEngine = spriteEngine;
        m_entityEngine = entityEngine;
        m_fontEngine = fontEngine;

        m_scale = 0.5f;
        m_pos = pos;
        m_buttonCount = 0;
    }

    public SelectMissionButton addBasicButton(Vector2 pos, float scale, float buttonYScale, bool useBadge, int badgeNumber, SpriteFrame symbol, int wonStars, bool missionUnlocked)
    {
        // The offset is stored so animateIn can later restart the button from below and tween it
        // back.
        m_buttonOffset[m_buttonCount] = pos + m_autoOffset;

        m_buttons[m_buttonCount] = new SelectMissionButton(FrameData.get(symbol), m_pos + pos + m_autoOffset, m_scale, m_entityEngine, m_spriteEngine, FAlign.CENTER, FAlign.CENTER, false, wonStars);

        if (missionUnlocked)
        {
            // Builds the frame name from the 1-based index, e.g. the third button gives
            // MISSON_BUTTON_NUMBER_3. Enum.Parse throws if no member has that name.
            string missionFrame = "MISSON_BUTTON_NUMBER_" + (m_buttonCount + 1);
            SpriteFrame numberFrame = (SpriteFrame)Enum.Parse(typeof(SpriteFrame), missionFrame);
            FFrame Frame = FrameData.get(numberFrame);

            int backImage = m_buttons[m_buttonCount].addImage(Frame, new Vector2(0, 0));
            // Sprite order layers the number (110) above the button (100), with the stars (120) on
            // top.
            m_spriteEngine.setSpriteOrder(backImage, 110);

            m_buttons[m_buttonCount].setOrder(100);
            m_buttons[m_buttonCount].scaleTouchAreaBy(1.2f);

            m_starPosition[0] = new Vector2(-40, -35);
            m_starPosition[1] = new Vector2(2, -50);
            m_starPosition[2] = new Vector2(40, -35);

            for (int i = 0; i < MAX_STAR_NUMBER_PER_MISSION; i++)
            {
                // Stars below StarsCount use the lit frame, e.g. 2 won stars give on, on, off.
                FFrame starFrame = i < m_buttons[m_buttonCount].StarsCount ? FrameData.get(SpriteFrame.MISSON_BUTTON_STAR_ON)
                    : FrameData.get(SpriteFrame.MISSON_BUTTON_STAR_OFF);
                int starImage = m_buttons[m_buttonCount].addImage(starFrame, m_starPosition[i] * Main.m_globalSizeScale);
                m_spriteEngine.setSpriteOrder(starImage, 120);
            }
        }

        // After buttons 1 to 4 of a row, x moves right by 66 scaled units. After the fifth, x
        // returns to 0.
        if ((m_buttonCount + 1) % MISSION_COUNT_PER_ROW != 0)
        {
            m_autoOffset.x += 66 * Main.m_globalSizeScale;
        }
        else
        {
            m_autoOffset.x = 0;
        }

        // Integer division gives the row count, e.g. after the 4th button 4/5=0 and after the 5th
        // 5/5=1, so y drops by 67 scaled units per completed row.
        m_autoOffset.y = -Mathf.Floor((m_buttonCount + 1) / MISSION_COUNT_PER_ROW) * 67 * Main.m_globalSizeScale;

        m_buttonCount++;
        return m_buttons[m_buttonCount - 1];
    }

    public void addChestButton()
    {
        // Places the chest 237 scaled units right of m_pos, near the bottom of the screen.
        Vector2 v = new Vector2(m_pos.x + 237 * Main.m_globalSizeScale,
            (-Screen.height + FrameData.get(SpriteFrame.CLOSED_CHEST).height) / 2 + 6 * Main.m_globalSizeScale);

        int chestWonStars = 0;
        for (var missionNumber = 0; missionNumber < Missions.missionCount; missionNumber++)
        {
            chestWonStars += Missions.GetWonStars(Main.selectedSolarSystem, missionNumber);
        }

        // The chest shows open only once every mission has its maximum stars.
        if (chestWonStars >= (Missions.missionCount * Missions.MaxWonStarsPerMission))
        {
            FFrame openedChestFrame = FrameData.get(SpriteFrame.OPENED_CHEST);
            m_chestButton = new ImageButton(openedChestFrame, v, 0.5f, m_entityEngine, Main.m_menuScene.m_uiSpriteEngine3, FAlign.CENTER, FAlign.CENTER, false);
        }
        else
        {
            FFrame closedChestFrame = FrameData.get(SpriteFrame.CLOSED_CHEST);
            m_chestButton = new ImageButton(closedChestFrame, v, 0.5f, m_entityEngine, Main.m_menuScene.m_uiSpriteEngine3, FAlign.CENTER, FAlign.CENTER, false);

            // The fill width is proportional to the stars won, e.g. width 120, 15 possible stars
            // and 6 won give 48.
            int inProgressWonStars = Mathf.CeilToInt(closedChestFrame.width / (Missions.missionCount * Missions.MaxWonStarsPerMission) * chestWonStars);
            FFrame frame = FrameData.getPartial(SpriteFrame.CLOSED_CHEST_IN_PROGRESS, inProgressWonStars, (int)(FrameData.get(SpriteFrame.CLOSED_CHEST_IN_PROGRESS).height));

            // Shifts the partial image by half the width difference, e.g. 48 against 120 gives -36
            // before scaling.
            var deltaX = (frame.width - closedChestFrame.width) / 2 * Main.m_globalSizeScale;
            Vector2 pos = new Vector2(deltaX, 0);
            int chestImageId = m_chestButton.addImage(frame, pos);

            m_spriteEngine.setSpriteOrder(chestImageId, 210);
        }

        // The chest sits at order 200, under the progress fill at 210.
        m_spriteEngine.setSpriteOrder(m_chestButton.spriteId, 200);
    }

    public override void update()
    {
    }

    public void animateIn()
    {
        float moveTime = 0.15f;

        // Buttons start 200 scaled units below their final place.
        Vector2 oldPos = m_pos + new Vector2(0, -200) * Main.m_globalSizeScale;
        Vector2 newPos = m_pos;

        for (int a = 0; a < m_buttonCount; a++)
        {
            m_entityEngine.setEntityPosition(m_buttons[a].m_entityId, oldPos + m_buttonOffset[a]);
            // Delays are staggered by button index, e.g. the fourth button (a=3) starts after
            // 0.25s, then moves for 0.15s.
            m_entityEngine.addEntityTween(m_buttons[a].m_entityId, TweenProperty.position, TweenStyle.ease_in_out_back, oldPos + m_buttonOffset[a], newPos + m_buttonOffset[a], moveTime, 0.1f + a * 0.05f);
        }
    }

    public override void destroy()
    {
        for (int a = 0; a < m_buttonCount; a++)
        {
            m_buttons[a].destroy();
            m_buttons[a] = null;
        }

        // The chest exists only if addChestButton was called.
        if (m_chestButton != null)
        {
            m_chestButton.destroy();
            m_chestButton = null;
        }
    }
}
