/*
 * Centralizes the game's particle and visual effect prefabs and spawns them either at a world
 * point or attached to a transform. The Play methods go through PlayFx, which keeps at most one
 * cached ParticleSystem per prefab and reuses it whenever it is idle; bursts that overlap a
 * still-playing cached copy get temporary instances that destroy themselves. The Get methods only
 * instantiate, so the caller owns the result. Access goes through the lazily created singleton,
 * which spawns the "FxDataBank" Resources prefab on first use.
 */
using System.Collections.Generic;
using UnityEngine;

public class FxDataBank : MonoBehaviour
{
    #region Variables
    [SerializeField]
    private GameObject m_batteHit = null;
    [SerializeField]
    private GameObject m_upgradedBatteHit = null;
    [SerializeField]
    private GameObject m_cowHit = null;
    [SerializeField]
    private GameObject m_ufoHit = null;
    [SerializeField]
    private GameObject m_duckHit = null;
    [SerializeField]
    private GameObject m_emptyJetPack = null;
    [SerializeField]
    private GameObject m_upgradedJetpack = null;
    [SerializeField]
    private GameObject m_playButtonFx = null;
    [SerializeField]
    private GameObject m_newItem = null;
    [SerializeField]
    private GameObject m_toothpaste = null;
    [SerializeField]
    private GameObject m_missionCompleteStars = null;
    [SerializeField]
    private GameObject m_rabbidStar1 = null;
    [SerializeField]
    private GameObject m_rabbidStar2 = null;
    [SerializeField]
    private GameObject m_rabbidStar3 = null;
    [SerializeField]
    private GameObject m_blackHole = null;

    private static FxDataBank s_instance = null;
    public static FxDataBank Instance
    {
        get
        {
            // Unity's overloaded null check is also true once the instance has been destroyed, so
            // the next access spawns a fresh copy from Resources with an empty cache.
            if (s_instance == null)
            {
                s_instance = Instantiate(Resources.Load("FxDataBank") as GameObject).GetComponent<FxDataBank>();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// Maps each prefab to its reusable instance; entries are never removed, and a destroyed
    /// instance stays in the map as a Unity-null value until PlayFx replaces it.
    /// </summary>
    private Dictionary<GameObject, ParticleSystem> m_instantiatedParticles = new Dictionary<GameObject, ParticleSystem>();
    #endregion

    #region Main Methods

    public void OnApplicationStarted()
    {

    }
    #endregion

    #region Private Methods

    private GameObject InstantiateFx(GameObject p_fxPrefab, Vector3 p_position)
    {

        // Every effect is flattened onto the z = 0 plane, whatever depth the caller passed.
        p_position.z = 0;
        return (GameObject)Instantiate(p_fxPrefab, p_position, Quaternion.identity);
    }

    private GameObject InstantiateFx(GameObject p_fxPrefab, Transform p_parent)
    {
        // Spawning at the parent's position and then zeroing localPosition puts the effect exactly
        // on the parent, so the z flattening from the other overload does not survive here.
        GameObject fxObject = InstantiateFx(p_fxPrefab, p_parent.position);
        Transform tfm = fxObject.transform;
        tfm.parent = p_parent;
        tfm.localPosition = Vector3.zero;
        return fxObject;
    }

    private GameObject PlayFx(GameObject p_fxPrefab, Vector3 p_position)
    {

        ParticleSystem fx;
        bool created = m_instantiatedParticles.ContainsKey(p_fxPrefab);
        // Reuse only happens when the cached instance still exists and has finished playing; a
        // busy or destroyed one falls through to instantiation.
        if (created && m_instantiatedParticles[p_fxPrefab] != null && !m_instantiatedParticles[p_fxPrefab].isPlaying)
        {
            fx = m_instantiatedParticles[p_fxPrefab];
            fx.transform.position = p_position;
        }
        else
        {

            GameObject lGameObject = InstantiateFx(p_fxPrefab, p_position);
            fx = lGameObject.GetComponent<ParticleSystem>();

            // Example of three quick hits: the first caches instance A, the second arrives while A
            // plays and gets B, which destroys itself after its duration, and the third, after A
            // stops, reuses A.
            if (created)
            {
                // The cached instance was destroyed elsewhere, so the new one takes its slot
                // instead of being thrown away.
                if (m_instantiatedParticles[p_fxPrefab] == null)
                {
                    m_instantiatedParticles[p_fxPrefab] = fx;
                }
                else
                {
                    Destroy(fx.gameObject, fx.duration);
                }
            }
            else
            {
                m_instantiatedParticles.Add(p_fxPrefab, fx);
            }
        }
        // Play restarts the reused instance from the beginning at its new position.
        fx.Play();
        return fx.gameObject;
    }

    private GameObject PlayFx(GameObject p_fxPrefab, Transform p_parent)
    {
        ParticleSystem fx;
        bool created = m_instantiatedParticles.ContainsKey(p_fxPrefab);
        if (created && m_instantiatedParticles[p_fxPrefab] != null && !m_instantiatedParticles[p_fxPrefab].isPlaying)
        {
            fx = m_instantiatedParticles[p_fxPrefab];
            Transform tfm = fx.transform;
            // A reused instance is moved under the new parent, so it leaves whatever object it
            // followed last time.
            tfm.parent = p_parent;
            tfm.localPosition = Vector3.zero;
        }
        else
        {

            GameObject lGameObject = InstantiateFx(p_fxPrefab, p_parent);
            fx = lGameObject.GetComponent<ParticleSystem>();

            if (created)
            {
                if (m_instantiatedParticles[p_fxPrefab] == null)
                {
                    m_instantiatedParticles[p_fxPrefab] = fx;
                }
                else
                {
                    Destroy(fx.gameObject, fx.duration);
                }
            }
            else
            {
                m_instantiatedParticles.Add(p_fxPrefab, fx);
            }
        }
        fx.Play();
        return fx.gameObject;
    }
    #endregion

    #region Public Methods

    public GameObject PlayBatteHitFx()
    {
        return PlayFx(m_batteHit, Main.m_gameScene.m_flyingRabbid.m_pos);
    }

    public GameObject PlayUpgradedBatteHitFx()
    {
        return PlayFx(m_upgradedBatteHit, Main.m_gameScene.m_flyingRabbid.m_pos);
    }

    public GameObject PlayEmptyJetpackFx()
    {
        return PlayFx(m_emptyJetPack, Main.m_gameScene.m_flyingRabbid.Jetpack.transform);
    }

    public GameObject PlayCowHitFx()
    {
        return PlayFx(m_cowHit, Main.m_gameScene.m_flyingRabbid.m_pos);
    }

    public GameObject PlayUfoHitFx(Transform p_ufoTfm)
    {
        return PlayFx(m_ufoHit, p_ufoTfm);
    }

    public GameObject PlayDuckHitFx()
    {
        return PlayFx(m_duckHit, Main.m_gameScene.m_flyingRabbid.m_pos);
    }


    /// <summary>
    /// Not cached: every call creates a new object at the origin that this class never destroys.
    /// </summary>
    public GameObject GetBlackHoleFx()
    {
        return InstantiateFx(m_blackHole, Vector3.zero);
    }


    public GameObject PlayNewItemFx(Vector2 p_position)
    {
        // The Vector2 converts implicitly with z = 0.
        return PlayFx(m_newItem, p_position);
    }

    public GameObject GetUpgradedJetpackFx(Transform p_parentJetpack)
    {
        return InstantiateFx(m_upgradedJetpack, p_parentJetpack);
    }


    public GameObject GetPlayButtonFx(Vector3 p_buttonPosition)
    {
        return InstantiateFx(m_playButtonFx, p_buttonPosition);
    }

    public GameObject PlayToothpasteFx(Transform p_brushTfm)
    {
        return PlayFx(m_toothpaste, p_brushTfm);
    }

    public GameObject PlayMissionCompleteStarsFx()
    {
        return PlayFx(m_missionCompleteStars, Vector3.zero);
    }

    public GameObject PlayRabbidStarFx(int rabbidNumber, Vector3 pos)
    {
        GameObject fx = null;
        switch (rabbidNumber)
        {
            case 1: fx = m_rabbidStar1; break;
            case 2: fx = m_rabbidStar2; break;
            case 3: fx = m_rabbidStar3; break;
            // Only the numbers 1 to 3 map to a prefab; any other value logs an error and leaves fx
            // null before it is passed on.
            default: FDebug.LogError("Unable to find rabbidstar FX"); break;
        }
        return PlayFx(fx, pos);
    }
    #endregion
}
