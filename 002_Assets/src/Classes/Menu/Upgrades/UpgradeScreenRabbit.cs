using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Upgeade screen rabbit.
/// </summary>
public class UpgradeScreenRabbit : IEntityLogic
{
    /// <summary>
    /// The entity id of this script.
    /// </summary>
    private int m_entityId;

    /// <summary>
    /// The entity engine to use for entity creation.
    /// </summary>
    private FEntityEngine m_entityEngine;

    /// <summary>
    /// The position of the rabbid.
    /// </summary>
    private Vector3 m_pos;

    private Vector3 m_targetPos;

    /// <summary>
    /// Whether the rabbid should play a transition moving off of screen.
    /// </summary>
    private bool useTransition = false;

    /// <summary>
    /// The rocket pack item game object.
    /// </summary>
    private GameObject m_rocketPackItem;

    /// <summary>
    /// The bat item game object.
    /// </summary>
    private GameObject m_batItem;

    /// <summary>
    /// The rabbid mesh of the rabbit.
    /// </summary>
    private GameObject m_rabbidMesh;

    /// <summary>
    /// The rab rotation button.
    /// </summary>
    private ImageButton m_rabbidRotButton;

    private int m_bwaCounter;

    private GameObject m_hatGameObject;

    private bool willScream;

    /// <summary>
    /// The animation play timer, because sometimes rabbid stops for like 1 frame because of the animation play/stop flow
    /// </summary>
    private int animPlayTimer;

    private Quaternion m_baseRotation = Quaternion.Euler(new Vector3(0f, 230f, 0f));
    private float m_rabbitScale = 1.5f;

    /// <summary>
    /// Initializes a new instance of the <see cref="UpgradeScreenRabbit"/> class witha given entity engine.
    /// </summary>
    /// <param name="entityEngine">Entity engine that will spawn the entity.</param>
    public UpgradeScreenRabbit(FEntityEngine entityEngine, FEntityEngine uiEntityEngine, bool useTransition)
    {
        m_entityEngine = entityEngine;

        Vector3 positionOutsideTheScreen = new Vector3(20, -400, 700);

        m_pos = positionOutsideTheScreen;
        m_targetPos = m_pos + new Vector3(0, 300, -200);

        if (!useTransition)
        {
            m_pos = m_targetPos;
        }

        m_entityId = m_entityEngine.addEntity(EntityType.UiElement, Main.m_mainCamTransform.position + m_pos);

        if (m_entityId >= 0)
        {
            m_entityEngine.initEntityLogic(m_entityId, this);

            m_rabbidMesh = m_entityEngine.createEntityGameObject(m_entityId, RabbidItems.upgradeScreenRabbitPrefab, 1f, false);

            // NEW ITEMS
            m_rocketPackItem = RabbidItems.addRocketPackToGameObject(m_rabbidMesh.transform, 2.76f);
            m_batItem = RabbidItems.addBatToGameObject(m_rabbidMesh.transform, 2.76f);
            m_hatGameObject = RabbidItems.addHatToGameObject(m_rabbidMesh.transform, 2.76f);

            m_rabbidMesh.transform.rotation = Quaternion.Euler(new Vector3(0, 230, 0));
            m_rabbidMesh.transform.RotateAroundLocal(new Vector3(1, 0, 0), -15f * Mathf.Deg2Rad);

            m_entityEngine.setEntityPhysicalScale(m_entityId, m_rabbitScale);
            m_entityEngine.addMeshAnimationController(m_entityId, m_rabbidMesh);
        }

        m_rabbidRotButton = new ImageButton(new FFrame(0, 0, 0, 0), Vector2.zero, 1.0f, uiEntityEngine, null, FAlign.CENTER, FAlign.CENTER, false);
        m_rabbidRotButton.setTouchArea(new Vector2(Screen.width, Screen.height));
        m_rabbidRotButton.setVisibility(false);
        m_rabbidRotButton.setOrder(-100);
    }

    public int BwaCounter
    {
        get
        {
            return m_bwaCounter;
        }
        set
        {
            m_bwaCounter = value;
        }
    }

    public void UpdateHat(bool p_previewMode = false)
    {
        if (m_hatGameObject != null)
        {
            UnityEngine.Object.Destroy(m_hatGameObject);
        }

        m_hatGameObject = RabbidItems.addHatToGameObject(m_rabbidMesh.transform, 2.76f);

        if (p_previewMode)
        {
            foreach (Material mat in m_hatGameObject.GetComponent<Renderer>().materials)
            {
                mat.color = ToolBox.getDoubleColor(60, 60, 60, 255);
            }
        }
    }

    public void MoveTo(Vector3 p_position)
    {
        m_targetPos = p_position;
    }

    public void init()
    {
    }

    public void switchRocketPackItem()
    {
        UnityEngine.Object.Destroy(m_rocketPackItem);
        m_rabbidMesh.transform.rotation = Quaternion.identity;
        m_entityEngine.setEntityPhysicalScale(m_entityId, 1f);
        m_rocketPackItem = RabbidItems.addRocketPackToGameObject(m_rabbidMesh.transform, 2.5f);
        rotateToBase(Vector2.zero);
        m_entityEngine.setEntityPhysicalScale(m_entityId, m_rabbitScale);

        if (!m_entityEngine.isMeshAnimPlaying(m_entityId) || !m_entityEngine.getMeshAnimCurrentClip(m_entityId).Equals("showRocket"))
		{
            m_entityEngine.playMeshAnimation(m_entityId, "showRocket");
        }
    }

    public void switchBatItem()
    {
        UnityEngine.Object.Destroy(m_batItem);
        m_rabbidMesh.transform.rotation = Quaternion.identity;
        m_entityEngine.setEntityPhysicalScale(m_entityId, 1f);
        m_batItem = RabbidItems.addBatToGameObject(m_rabbidMesh.transform, 2.5f);
        rotateToBase(Vector2.zero);
        m_entityEngine.setEntityPhysicalScale(m_entityId, m_rabbitScale);

        if (!m_entityEngine.isMeshAnimPlaying(m_entityId) || !m_entityEngine.getMeshAnimCurrentClip(m_entityId).Equals("showBat"))
		{
            m_entityEngine.playMeshAnimation(m_entityId, "showBat");
        }
    }

    public void rotateToBase(Vector2 offset)
	{
        m_rabbidMesh.transform.rotation = m_baseRotation;
        m_rabbidMesh.transform.RotateAroundLocal(new Vector3(1, 0, 0), -15f * Mathf.Deg2Rad);
        m_rabbidMesh.transform.RotateAroundLocal(new Vector3(0, 1, 0), offset.x * Mathf.Deg2Rad);
        m_rabbidMesh.transform.RotateAroundLocal(new Vector3(1, 0, 0), offset.y * Mathf.Deg2Rad);
    }

    public void update()
    {
        if (UiNotifications.popupOnScreen && UiNotifications.popupType != PopupType.TextWhileActionNotCompleted)
        {
            return;
        }

        m_pos -= (m_pos - m_targetPos) * 0.2f;

        m_entityEngine.setEntityPosition(m_entityId, Main.m_mainCamTransform.position + m_pos);

        if (!m_entityEngine.isMeshAnimPlaying(m_entityId))
		{
            if (animPlayTimer < 0)
			{

                string animName = "idle" + UnityEngine.Random.Range(1, 6);

                if (!animName.Equals(m_entityEngine.getMeshAnimCurrentClip(m_entityId)))
				{
                    m_entityEngine.playMeshAnimation(m_entityId, animName);
                    animPlayTimer = 10;
                }
            }
        }

        animPlayTimer--;

        // Make rabbit scream when pressing it
        if (m_rabbidRotButton.wasPressed)
		{
            willScream = true;
        }

        if (m_rabbidRotButton.wasReleased && willScream || ControllerMapping.isKeyDown("buttonX") && m_rabbidRotButton.active)
		{
            if (m_entityEngine.getMeshAnimCurrentClip(m_entityId) != "bwaa")
            {
                m_bwaCounter++;
                Main.m_soundEngine.playSound(AudioStorage.get(HSound.VOX_RAB_BWA_98FR), 1.0f);
            }
            m_entityEngine.playMeshAnimation(m_entityId, "bwaa");
        }
    }

    public void destroy()
    {
        m_entityEngine.removeEntity(m_entityId);
        m_rabbidRotButton.destroy();
    }

    /// <summary>
    /// Handle the specified touch event.
    /// </summary>
    /// <param name="eventType">Event type.</param>
    /// <param name="touchStartedFromInside">True if touch event started from inside entities boundaries.</param>
    /// <param name="touchId">Touch identifier.</param>
    public void handleTouch(TouchEventType eventType, bool touchStartedFromInside, int touchId)
    {
    }
}
