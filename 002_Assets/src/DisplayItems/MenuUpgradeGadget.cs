/*
 * Builds and animates one shop upgrade panel, a ROCKET or ARM layout, from sprites and texts
 * attached to one UI entity: a background, a buy button, total and current level texts, a price,
 * an item image and a row of level pips. The constructor creates the entity and the fixed parts,
 * then calls updateInfo, which removes and recreates the changing parts whenever level or price
 * data changes. ROCKET mirrors the layout by flipping the background, moving texts and image to
 * the other side and sliding in from the opposite edge. OnPoweredUp lazily creates a second entity
 * for a fading label and reuses it on later calls; destroy removes the button, the main entity and
 * that label entity if it exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuUpgradeGadget : UiEntityBase
{
    /// <summary>
    /// A value of -1 means no item image exists yet; updateInfo checks it to decide whether to
    /// remove the old image and animate the new one's scale.
    /// </summary>
    public int m_imageId = -1;
    public FSpriteEngine m_spriteEngine;
    public FFontEngine m_fontEngine;

    private Vector2 m_pos;
    /// <summary>
    /// Pip sprite ids, removed and rebuilt on every updateInfo call.
    /// </summary>
    private List<int> m_levelSpriteIds = new List<int>();
    private int m_valTextId;
    private int m_prizeTextId;
    private UpgradeGadgetCategory m_cat;
    private Color s_upgradeTextColor = Color.white;
    public MenuButton m_button;
    private int m_powerUpEntityId = -1;
    /// <summary>
    /// Measured once in the constructor; updateInfo uses it to place the current-level text left of
    /// the total text.
    /// </summary>
    private float m_totalLevelTextWidth;

    public MenuUpgradeGadget(UpgradeGadgetCategory cat, Vector2 pos, FEntityEngine entityEngine, FSpriteEngine spriteEngine, FFontEngine fontEngine, float p_currentGlobalLevel, float p_maxGlobalLevel, int prize, int p_currentLevel, int p_maxLevel)
    {
        m_spriteEngine = spriteEngine;
        m_entityEngine = entityEngine;
        m_fontEngine = fontEngine;
        m_pos = pos;
        m_valTextId = -1;
        m_prizeTextId = -1;
        m_imageId = -1;
        // Panel scale, applied to the entity and the button together with Main.m_globalSizeScale.
        float s = 0.50f;

        m_cat = cat;
        m_entityId = m_entityEngine.addEntity(EntityType.UiElement, m_pos);

        // A negative id means no entity was made, and the whole panel is skipped.
        if (m_entityId >= 0)
        {
            FFrame backgroundFrame = FrameData.get(SpriteFrame.SHOP_UPGRADE_BACKGROUND);
            backgroundFrame.flipX = cat == UpgradeGadgetCategory.ROCKET;
            m_entityEngine.createEntitySprite(m_entityId, spriteEngine, new Vector2(backgroundFrame.flipX ? 0 : 0, 65), backgroundFrame);

            FFrame buttonFrame = FrameData.get(SpriteFrame.SHOP_BUY_UPGRADE_BUTTON);
            // With global scale 1 and a non-ROCKET panel, the button sits at m_pos + (40, -155) *
            // 0.5 = m_pos + (20, -77.5).
            Vector2 butPos = m_pos + new Vector2(backgroundFrame.flipX ? -40 : 40, -155) * s * Main.m_globalSizeScale;
            m_button = new MenuButton(buttonFrame, butPos, s, m_entityEngine, m_spriteEngine, FAlign.CENTER, FAlign.CENTER, false);
            m_button.setOrder(-10);
            m_button.disableSound = true;

            m_button.setPressedFrame(FrameData.get(SpriteFrame.SHOP_BUY_UPGRADE_BUTTON_CLICKED));
            m_button.addShadowText(Strings.get(StringID.SHOP_UPGRADE_BUY_BUTTON), new Vector2(0, 55) * Main.m_globalSizeScale * 0.5f, 1.2f * Main.m_globalSizeScale, Main.m_fontEngineBig, FAlign.CENTER, FAlign.CENTER, s_upgradeTextColor);

            m_totalLevelTextWidth = m_fontEngine.getStringWidth(Strings.get(StringID.SHOP_UPGRADES_LEVEL_TOTAL).Replace("%x", ((int)p_maxGlobalLevel).ToString()), 0.5f * 0.9f);
            // The text is centred at 52 - width/2 (ROCKET) or 29 - width/2, so its right edge
            // lands at x 52 or 29.
            int totalLevelId = m_fontEngine.createString(Strings.get(StringID.SHOP_UPGRADES_LEVEL_TOTAL).Replace("%x", ((int)p_maxGlobalLevel).ToString()), m_pos + new Vector2(m_cat == UpgradeGadgetCategory.ROCKET ? 52 - m_totalLevelTextWidth / 2 : 29 - m_totalLevelTextWidth / 2, 180), 0.5f * 0.9f, FAlign.CENTER, FAlign.CENTER);
            m_entityEngine.addEntitySprite(m_entityId, totalLevelId, m_fontEngine.m_spriteEngine, true);
            m_fontEngine.setStringColor(totalLevelId, Colors.UPG_level_count_text_total);

            // Must run after m_totalLevelTextWidth is set, because updateInfo positions its text
            // from it.
            updateInfo(p_currentGlobalLevel, p_maxGlobalLevel, prize, p_currentLevel, p_maxLevel);

            m_entityEngine.setEntityPosition(m_entityId, m_pos);
            m_entityEngine.setEntityPhysicalScale(m_entityId, s * Main.m_globalSizeScale);
            // Arm panels start 300 units to the left and ROCKET panels 300 to the right. The
            // button is its own entity, so it gets a matching tween.
            float offset = -300 * Main.m_globalSizeScale;
            if (cat == UpgradeGadgetCategory.ROCKET)
            {
                offset *= -1;
            }
            m_entityEngine.addEntityTween(m_entityId, TweenProperty.position, TweenStyle.ease_out_back, m_pos + new Vector2(offset, 0), m_pos, 0.25f, 0f);
            m_button.m_entityEngine.addEntityTween(m_button.m_entityId, TweenProperty.position, TweenStyle.ease_out_back, butPos + new Vector2(offset, 0), butPos, 0.25f, 0f);
        }
    }

    /// <summary>
    /// Reads the rocket item level, or the bat level for ARM, clamps it to 0..8 and offsets the
    /// first frame by it; level 3 gives SHOP_JETPACK_1 + 3, and level 12 clamps to 8.
    /// </summary>
    public FFrame getButtonNextItemFrame()
    {
        int level = RabbidItems.getRocketItemLevel(false);
        if (m_cat == UpgradeGadgetCategory.ARM)
        {
            level = RabbidItems.getBatItemLevel(false);
        }

        level = ToolBox.limitBetween(level, 0, 8);
        FFrame r = new FFrame(0, 0, 0, 0);
        if (level < 9)
        {
            r = FrameData.get(SpriteFrame.SHOP_JETPACK_1 + level);
            if (m_cat == UpgradeGadgetCategory.ARM)
            {
                r = FrameData.get(SpriteFrame.SHOP_BAT_1 + level);
            }
        }
        return r;
    }

    public void updateInfo(float p_currentGlobalLevel, float p_maxGlobalLevel, int prize, int p_currentLevel, int p_maxLevel)
    {
        // Caps the global level so the text and the frame name below use at most the maximum.
        if (p_currentGlobalLevel > p_maxGlobalLevel)
        {
            p_currentGlobalLevel = p_maxGlobalLevel;
        }
        
        if (m_imageId >= 0)
        {
            m_spriteEngine.removeSprite(m_imageId);
        }
        if (m_valTextId >= 0)
        {
            m_fontEngine.removeStringWithAnchor(m_valTextId);
        }
        if (m_prizeTextId >= 0)
        {
            m_fontEngine.removeStringWithAnchor(m_prizeTextId);
        }

        // Clears the old pips, because the pip count and states may have changed.
        foreach(int id in m_levelSpriteIds)
        {
            m_spriteEngine.removeSprite(id);
        }
        m_levelSpriteIds.Clear();

        float w = m_fontEngine.getStringWidth(Strings.get(StringID.SHOP_UPGRADES_LEVEL).Replace("%x", ((int)p_currentGlobalLevel).ToString()), 0.5f * 0.9f);
        // The text centre is 52 - totalWidth - w/2, so its right edge meets the total text's left
        // edge; with totalWidth 40 and w 30 the centre is at -3 and the edge at 12.
        m_valTextId = m_fontEngine.createString(Strings.get(StringID.SHOP_UPGRADES_LEVEL).Replace("%x", ((int)p_currentGlobalLevel).ToString()), m_pos + new Vector2(m_cat == UpgradeGadgetCategory.ROCKET ? 52 - m_totalLevelTextWidth - w / 2 : 29 - m_totalLevelTextWidth - w / 2, 180), 0.5f * 0.9f, FAlign.CENTER, FAlign.CENTER);
        m_entityEngine.addEntitySprite(m_entityId, m_valTextId, m_fontEngine.m_spriteEngine, true);
        m_fontEngine.setStringColor(m_valTextId, Colors.UPG_level_count_text);
        m_prizeTextId = m_fontEngine.createDropShadowString(prize.ToString(), m_pos + new Vector2(m_cat == UpgradeGadgetCategory.ROCKET ? -35 : 45, -175), 0.8f, Colors.UPG_prize_text, FAlign.CENTER, FAlign.CENTER);
        m_entityEngine.addEntitySprite(m_entityId, m_prizeTextId, m_fontEngine.m_spriteEngine, false);

        float oldS;

        // Stays true on the first call, when no earlier image exists and the scale is set without
        // animation.
        bool init = true;
        if (m_imageId > -1)
        {
            oldS = m_spriteEngine.m_sprites[m_imageId].scale;
            init = false;
        }
        else
        {
            oldS = 0;
        }

        // The frame is looked up by name from the integer global level; for an ARM panel, level
        // 2.7 gives "SHOP_BAT_2".
        m_imageId = m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, new Vector2(m_cat == UpgradeGadgetCategory.ROCKET ? -40 : 40, 50), FrameData.get(EnumUtils.Str2Enum<SpriteFrame>((m_cat == UpgradeGadgetCategory.ROCKET ? "SHOP_JETPACK_" : "SHOP_BAT_") + ((int)p_currentGlobalLevel).ToString())));
        m_spriteEngine.setSpriteOrder(m_imageId, 1000, true);
        // Scales the frame's base scale by 0.7 at level 0 up to 1.0 at the maximum; level 2 of 4
        // gives 0.85.
        float newS = m_spriteEngine.m_sprites[m_imageId].scale * Mathf.Lerp(0.7f, 1, p_currentLevel / (float)p_maxLevel);
        if (!init)
        {
            // Overshoots to 1.3 times the target in 0.05 s, then the second tween, delayed 0.05 s,
            // settles back to the target.
            m_spriteEngine.addTweenToSprite(m_imageId, TweenProperty.scale, TweenStyle.out_quad, new Vector3(oldS, oldS, oldS), new Vector3(newS, newS, newS) * 1.3f, 0.05f, 0);
            m_spriteEngine.addTweenToSprite(m_imageId, TweenProperty.scale, TweenStyle.in_quad, new Vector3(newS, newS, newS) * 1.3f, new Vector3(newS, newS, newS), 0.05f, 0.05f);
        }
        else
        {
            m_spriteEngine.setSpriteScale(m_imageId, newS);
        }

        float levelPosX = 0;

        // Draws one pip per level, lit for levels up to p_currentLevel, 22 units apart. With max 4
        // and current 2 on an arm panel, x = 2.5 and 24.5 are lit and 46.5 and 68.5 are off.
        for (int i = 1; i <= p_maxLevel; ++i)
        {
            FFrame lvlFrame;
            if (p_currentLevel >= i)
            {
                lvlFrame = FrameData.get(SpriteFrame.SHOP_UPGRADE_LEVEL_ON);
            }
            else
            {
                lvlFrame = FrameData.get(SpriteFrame.SHOP_UPGRADE_LEVEL_OFF);
            }
            int imageId = m_entityEngine.createEntitySprite(m_entityId, m_spriteEngine, new Vector2((m_cat == UpgradeGadgetCategory.ROCKET ? -82.5f : 2.5f) + levelPosX, -40), lvlFrame);
            m_levelSpriteIds.Add(imageId);
            m_spriteEngine.setSpriteOrder(imageId, 1100, true);
            levelPosX += 22;

        }
    }

    /// <summary>
    /// Shows a short label over the item image, creating its entity only on the first call.
    /// </summary>
    public void OnPoweredUp()
    {
        if (m_powerUpEntityId == -1)
        {
            // The label is placed at the item image's global plus local position.
            m_powerUpEntityId = m_entityEngine.addEntity(EntityType.UiElement, m_spriteEngine.m_sprites[m_imageId].globalPos + m_spriteEngine.m_sprites[m_imageId].localPos);
            int txtId = m_fontEngine.createDropShadowString(Strings.get(StringID.SHOP_POWERUP), m_spriteEngine.m_sprites[m_imageId].globalPos + m_spriteEngine.m_sprites[m_imageId].localPos, 0.8f, ToolBox.getDoubleColor(233, 32, 249, 255), FAlign.CENTER, FAlign.CENTER);
            m_entityEngine.addEntitySprite(m_powerUpEntityId, txtId, m_fontEngine.m_spriteEngine, false);
        }
        else
        {
            // On repeat calls, existing tweens are removed so the new animation starts fresh.
            m_entityEngine.removeEntityTweens(m_powerUpEntityId);
        }

        float t = 0.1f;
        float end = 1f;
        float scale = 1f;

        // Fades in over 0.1 s, fades out starting at 0.9 s, and scales elastically from 0 over 1
        // s. The label ends at alpha 0 but stays for reuse.
        m_entityEngine.addEntityTween(m_powerUpEntityId, TweenProperty.alpha, TweenStyle.linear, new Vector2(0, 0), new Vector2(1, 1), t, 0f);
        m_entityEngine.addEntityTween(m_powerUpEntityId, TweenProperty.alpha, TweenStyle.linear, new Vector2(1, 1), new Vector2(0, 0), t, end - t);
        m_entityEngine.addEntityTween(m_powerUpEntityId, TweenProperty.scale, TweenStyle.out_elastic, new Vector3(0, 0, 0), new Vector3(scale, scale, scale) * Main.m_globalSizeScale, end, 0f);
    }

    /// <summary>
    /// Hides by alpha only; sprites and the entity stay in place.
    /// </summary>
    public void hide()
    {
        entityEngine.setEntityAlpha(entityId, 0);
        m_button.setVisibility(false);
    }
    public void show()
    {
        entityEngine.setEntityAlpha(entityId, 1);
        m_button.setVisibility(true);
    }

    /// <summary>
    /// Per-frame work is empty; all motion comes from tweens held by the engines.
    /// </summary>
    public override void update()
    {
    }

    /// <summary>
    /// The power-up entity is removed only if OnPoweredUp created it.
    /// </summary>
    public override void destroy()
    {
        m_button.destroy();
        m_entityEngine.removeEntity(m_entityId);

        if (m_powerUpEntityId > -1)
        {
            m_entityEngine.removeEntity(m_powerUpEntityId);
        }
    }
}
