/*
 * Shows the title-screen rabbid, which tweens into place. A large invisible button lets the player
 * poke it. After playAnimation attaches an animation controller, the rabbid loops a wait clip
 * whenever nothing is playing. Releasing the button while no popup is shown plays the "bwa" clip.
 */
using UnityEngine;

public class TitleScreenRabbid : IEntityLogic
{
    private FEntityEngine m_entityEngine;

    private int m_entityId;

    private GameObject m_mesh;

    private Vector3 m_pos;
    
    private MenuButton m_rabbidButton;

    private bool m_isAnimationStarted;
    private bool m_isBwaing;

    public TitleScreenRabbid(Vector3 pos)
    {
        m_pos = pos;

        m_isAnimationStarted = false;

        m_entityEngine = Main.m_menuScene.m_bgEntityEngine;

        // The rabbid spawns 50 units right of and 200 units above its resting point, then tweens
        // down to it.
        Vector3 startPos = m_pos + new Vector3(50, 200, 0);
        m_entityId = m_entityEngine.addEntity(EntityType.TitleScreenRabbid, startPos);

        if (m_entityId >= 0)
        {
            m_entityEngine.initEntityLogic(m_entityId, this);

            // Create a new entity and add the rabbid mesh to it
            m_entityEngine.createEntityGameObject(m_entityId, null, 1f, "TitleScreenRabbid", false);

            m_mesh = m_entityEngine.addChildGameObject(m_entityId, Main.m_menuScene.prefab_titleScreenRabbid, Vector3.zero, "RabbidMesh");
            m_mesh.transform.rotation = Quaternion.Euler(new Vector3(0, 180, -25));
            m_entityEngine.addEntityTween(m_entityId, TweenProperty.position, TweenStyle.ease_in_out_back, startPos, m_pos, 0.2f, 0.15f);
        }

        Vector2 orPos = new Vector2(Screen.width / 2, Screen.height / 2);
        // An empty-frame button gives the rabbid an invisible touch target centred on the screen.
        m_rabbidButton = new MenuButton(FrameData.get(SpriteFrame.EMPTY),
                                           orPos,
                                           1.0f,
                                           Main.m_menuScene.m_uiEntityEngine,
                                           Main.m_menuScene.m_uiSpriteEngine,
                                           FAlign.CENTER,
                                           FAlign.CENTER,
                                           false);

        // The touch area covers 75% of the screen width and the full height. Order -100 is passed
        // to setOrder.
        m_rabbidButton.setTouchArea(new Vector2(Screen.width * 0.75f, Screen.height));
        m_rabbidButton.setOrder(-100);
    }

    public void init()
    {
    }

    public void update()
    {
        // Until playAnimation has run, no controller exists and the idle loop stays off.
        if (m_isAnimationStarted && !m_entityEngine.isMeshAnimPlaying(m_entityId))
        {
            m_entityEngine.playMeshAnimation(m_entityId, "rabbid_titlescreen_wait");
        }

        if (!UiNotifications.popupOnScreen)
        {
            // Play animations that reacts to player's rabbid button presses
            if (m_rabbidButton.wasReleased)
            {
                // The voice plays only when the bwa clip is not already current, so repeated taps
                // restart the animation without stacking the sound.
                if(m_entityEngine.getMeshAnimCurrentClip(m_entityId) != "rabbid_titlescreen_bwa")
                {
                    Main.m_soundEngine.playSound(AudioStorage.get(HSound.VOX_RAB_BWA_98FR), 1.0f);
                }
                m_entityEngine.playMeshAnimation(m_entityId, "rabbid_titlescreen_bwa");
            }
        }
    }

    public void playAnimation()
    {
        // Initiate animations; the bwa animation is played when player presses the rabbid
        m_entityEngine.addMeshAnimationController(m_entityId, m_mesh);
        // Lets update start looping the wait clip as soon as no animation is playing.
        m_isAnimationStarted = true;
    }

    public void destroy()
    {
        m_entityEngine.removeEntity(m_entityId);
        m_rabbidButton.destroy();
    }

    public void handleTouch(TouchEventType eventType, bool touchStartedFromInside, int touchId)
    {
    }
}
