/*
 * Holds the game's tuning data as Inspector-edited nested serializable classes on a prefab that
 * the singleton loads from Resources as "GameDataBank". Each configuration group is exposed
 * read-only through a property, and mission data nests from solar systems down to individual
 * missions with their parameters, time objectives and options. Refill prices are the one value
 * changed at runtime, overwritten from a JSON prize description when the prize update method is
 * called. Awake sorts the camera configurations by diagonal so callers can rely on ascending
 * order.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class GameDataBank : MonoBehaviour
{
    #region Types Definition

    /// <summary>
    /// Unity stores enum fields by their integer value, so renumbering these members would change
    /// which option the saved mission lists refer to; value 2 is not used.
    /// </summary>
    public enum MissionOptions
    {
        NoJetPack = 0,
        InfiniteFuel = 1,
        SafeGravity = 3,
        NoRandomCoins = 4,
        NoFuelOrbs = 5
    };

    #region Common
    /// <summary>
    /// In all these serializable classes the field initializers are only defaults for freshly
    /// created data; the values saved on the prefab replace them when it loads.
    /// </summary>
    [System.Serializable]
    public class RabbitReleasePhaseConfigurationClass
    {
        [SerializeField]
        private float m_flyingRabbitForwardAlignmentDuration = 0.3f;
        [SerializeField]
        private float m_flyingRabbitBeginRotationDelay = 0.3f;
        [SerializeField]
        private float m_flyingRabbitMaxRotationSpeedDelay = 1.0f;
        [SerializeField]
        private float m_flyingRabbitMaxRotationSpeed = 4.0f;
        [SerializeField]
        private float m_flyingRabbitAccelerationDuration = 0.3f;

        public float FlyingRabbitForwardAlignmentDuration
        {
            get { return m_flyingRabbitForwardAlignmentDuration; }
        }
        public float FlyingRabbitBeginRotationDelay
        {
            get { return m_flyingRabbitBeginRotationDelay; }
        }
        public float FlyingRabbitMaxRotationSpeedDelay
        {
            get { return m_flyingRabbitMaxRotationSpeedDelay; }
        }
        public float FlyingRabbitMaxRotationSpeed
        {
            get { return m_flyingRabbitMaxRotationSpeed; }
        }
        public float FlyingRabbitAccelerationDuration
        {
            get { return m_flyingRabbitAccelerationDuration; }
        }
    }

    [System.Serializable]
    public class FlyingRabbitConfigurationClass
    {

        [SerializeField]
        private float m_angularVelocityChangeSpeed = 1.0f;
        [SerializeField]
        private float m_neededGroundTimeToLand = 1.0f;
        [SerializeField]
        private float m_neededGroundTimeToLoose = 1.1f; 

        public float AngularVelocityChangeSpeed
        {
            get { return m_angularVelocityChangeSpeed; }
        }
        public float NeededGroundTimeToLand
        {
            get { return m_neededGroundTimeToLand; }
        }
        public float NeededGroundTimeToLoose
        {
            get { return m_neededGroundTimeToLoose; }
        }
    }

    [System.Serializable]
    public class JetpackConfigurationClass
    {

        [SerializeField]
        private float m_jetPackAngularVelocityModifier;
        [SerializeField]
        private float m_jetPackForceMin = 260.0f;
        [SerializeField]
        private float m_jetPackForceMax = 624.0f;
        [SerializeField]
        private int m_jetPackMaxLevel = 50;
        [SerializeField]
        private float m_jetPackMaxAngleReactivityBonus = 1.0f;

        public float JetPackAngularVelocityModifier
        {
            get { return m_jetPackAngularVelocityModifier; }
        }
        public float JetPackForceMin
        {
            get { return m_jetPackForceMin; }
        }
        public float JetPackForceMax
        {
            get { return m_jetPackForceMax; }
        }
        public int JetPackMaxLevel
        {
            get { return m_jetPackMaxLevel; }
        }
        public float JetPackMaxAngleReactivityBonus
        {
            get { return m_jetPackMaxAngleReactivityBonus; }
        }
    }

    [System.Serializable]
    public class BatConfigurationClass
    {

        [SerializeField]
        private float m_batForceMin = 1451.0f;
        [SerializeField]
        private float m_batForceMax = 2695.0f;
        [SerializeField]
        private int m_batMaxLevel = 50;

        public float BatForceMin
        {
            get { return m_batForceMin; }
        }
        public float BatForceMax
        {
            get { return m_batForceMax; }
        }
        public float BatMaxLevel
        {
            get { return m_batMaxLevel; }
        }


    }

    /// <summary>
    /// The refill price list comes from the prefab and is partly overwritten by
    /// OnPrizesInformationsUpdated.
    /// </summary>
    [System.Serializable]
    public class PrizesConfigurationClass
    {
        [SerializeField]
        private List<int> m_refillFuelPrizes = new List<int> ();

        public List<int> RefillFuelPrizes
        {
            get { return m_refillFuelPrizes; }
        }

        public void OnPrizesInformationsUpdated()
        {
            // When no prize information has arrived, the prices from the prefab are kept
            // unchanged.
            if (Main.s_prizesInformations != null)
            {
                JSONNode lRefillPrices = Main.s_prizesInformations["store"]["secondary_store"];
                // The loop walks the secondary store entries by index and stops at the first one
                // whose name compares equal to null.
                for (int i = 0; lRefillPrices[i]["name"] != null; ++i)
                {
                    // Each known name writes a fixed slot, REFILL_0 to slot 0 up to REFILL_4 to
                    // slot 4, so the list must already hold at least five entries; entries with
                    // other names are skipped, and a later duplicate name overwrites an earlier
                    // one.
                    if (lRefillPrices[i]["name"].Value == "REFILL_0")
                    {
                        m_refillFuelPrizes[0] = lRefillPrices[i]["price"]["amount"].AsInt;
                    }
                    else if (lRefillPrices[i]["name"].Value == "REFILL_1")
                    {
                        m_refillFuelPrizes[1] = lRefillPrices[i]["price"]["amount"].AsInt;
                    }
                    else if (lRefillPrices[i]["name"].Value == "REFILL_2")
                    {
                        m_refillFuelPrizes[2] = lRefillPrices[i]["price"]["amount"].AsInt;
                    }
                    else if (lRefillPrices[i]["name"].Value == "REFILL_3")
                    {
                        m_refillFuelPrizes[3] = lRefillPrices[i]["price"]["amount"].AsInt;
                    }
                    else if (lRefillPrices[i]["name"].Value == "REFILL_4")
                    {
                        m_refillFuelPrizes[4] = lRefillPrices[i]["price"]["amount"].AsInt;
                    }
                }
            }
        }
    }
    #endregion

    #region Device
    /// <summary>
    /// One entry per device size class, chosen by screen diagonal; the zoom distances and
    /// positioning factors apply to whichever entry is picked.
    /// </summary>
    [System.Serializable]
    public class CameraConfigurationClass
    {

        [SerializeField]
        private float m_maxDiagonal;
        [SerializeField]
        private float m_initialZoomDistance = 400f;
        [SerializeField]
        private float m_minZoomDistance = 1000f;
        [SerializeField]
        private float m_maxZoomDistance = 2500f;
        [SerializeField]
        private float m_cameraPositioningRabbitSpeedFactor = 4f;
        [SerializeField]
        private float m_cameraPositioningPlanetGravityFactor = 100f;
        [SerializeField]
        private float m_cameraInterpolationSpeed = 2.0f;

        public float MaxDiagonal
        {
            get { return m_maxDiagonal; }
        }
        public float InitialZoomDistance
        {
            get { return m_initialZoomDistance; }
        }
        public float MinZoomDistance
        {
            get { return m_minZoomDistance; }
        }
        public float MaxZoomDistance
        {
            get { return m_maxZoomDistance; }
        }
        public float CameraPositioningRabbitSpeedFactor
        {
            get { return m_cameraPositioningRabbitSpeedFactor; }
        }
        public float CameraPositioningPlanetGravityFactor
        {
            get { return m_cameraPositioningPlanetGravityFactor; }
        }
        public float CameraInterpolationSpeed
        {
            get { return m_cameraInterpolationSpeed; }
        }
    }
    [System.Serializable]
    public class DeviceConfigurationClass
    {
        /// <summary>
        /// Kept in ascending MaxDiagonal order by the sort in Awake.
        /// </summary>
        [SerializeField]
        private List<CameraConfigurationClass> m_cameraConfigurations = new List<CameraConfigurationClass>();

        public List<CameraConfigurationClass> CameraConfigurations
        {
            get { return m_cameraConfigurations; }
        }


    }
    #endregion
    #region Mission

    [System.Serializable]
    public class MissionParamConfigurationClass
    {
        [SerializeField]
        private string m_missionParam;

        public string MissionParam
        {
            get { return m_missionParam; }
        }
    }

    [System.Serializable]
    public class MissionTimeConfigurationClass
    {
        [SerializeField]
        private int m_timeObjective;

        public int TimeObjective
        {
            get { return m_timeObjective; }
        }
    }

    /// <summary>
    /// Describes one mission: its type, the parameter strings, the time objectives, the options
    /// from MissionOptions and the key for its description text.
    /// </summary>
    [System.Serializable]
    public class MissionParamTypeTimeConfigurationClass
    {
        [SerializeField]
        private MissionType m_missionType;
        [SerializeField]
        private List<MissionParamConfigurationClass> m_missionParams = new List<MissionParamConfigurationClass>();
        [SerializeField]
        private List<MissionTimeConfigurationClass> m_timeObjectives = new List<MissionTimeConfigurationClass>();
        [SerializeField]
        private List<MissionOptions> m_missionOptions = new List<MissionOptions>();
        [SerializeField]
        private string m_descriptionKey = string.Empty;

        public MissionType MissionType
        {
            get { return m_missionType; }
        }
        public List<MissionParamConfigurationClass> MissionParams
        {
            get { return m_missionParams; }
        }
        public List<MissionTimeConfigurationClass> TimeObjectives
        {
            get { return m_timeObjectives; }
        }
        public List<MissionOptions> MissionOptions
        {
            get { return m_missionOptions; }
        }
        public string DescriptionKey
        {
            get { return m_descriptionKey; }
        }


    }

    /// <summary>
    /// A solar system groups its missions with the number of stars needed to unlock it, level caps
    /// for bat and jetpack, and the reward for each star count.
    /// </summary>
    [System.Serializable]
    public class SolarSystemConfigurationClass
    {

        [SerializeField]
        private string m_solarSystemName;

        [SerializeField]
        private int m_neededStarsAmountToUnlock;

        [SerializeField]
        private List<MissionParamTypeTimeConfigurationClass> m_missions = new List<MissionParamTypeTimeConfigurationClass>();

        [SerializeField]
        private int m_maxBatLevel = 50;
        [SerializeField]
        private int m_maxJetpackLevel = 50;

        [SerializeField]
        private int m_reward1Star = 5;
        [SerializeField]
        private int m_reward2Star = 10;
        [SerializeField]
        private int m_reward3Star = 15;

        public int Reward1Star
        {
            get { return m_reward1Star; }
        }
        public int Reward2Star
        {
            get { return m_reward2Star; }
        }
        public int Reward3Star
        {
            get { return m_reward3Star; }
        }

        public string SolarSystemName
        {
            get { return m_solarSystemName; }
        }

        public int NeededStarsAmountToUnlock
        {
            get { return m_neededStarsAmountToUnlock; }
        }

        public List<MissionParamTypeTimeConfigurationClass> Missions
        {
            get { return m_missions; }
        }

        public int MaxBatLevel
        {
            get { return m_maxBatLevel; }
        }
        public int MaxJetpackLevel
        {
            get { return m_maxJetpackLevel; }
        }


    }

    /// <summary>
    /// Root of the mission data, with solar systems in the order they appear in the list.
    /// </summary>
    [System.Serializable]
    public class MissionConfigurationClass
    {
        [SerializeField]
        private List<SolarSystemConfigurationClass> m_solarSystems = new List<SolarSystemConfigurationClass>();

        public List<SolarSystemConfigurationClass> SolarSystems
        {
            get { return m_solarSystems; }
        }
    }

    [System.Serializable]
    public class MissionCompleteConfigurationClass
    {
        [SerializeField]
        private int m_reward1Star = 5;
        [SerializeField]
        private int m_reward2Star = 10;
        [SerializeField]
        private int m_reward3Star = 15;

        public int Reward1Star
        {
            get { return m_reward1Star; }
        }
        public int Reward2Star
        {
            get { return m_reward2Star; }
        }
        public int Reward3Star
        {
            get { return m_reward3Star; }
        }
    }

    [System.Serializable]
    public class MissionCompleteBonusConfigurationClass
    {
        [SerializeField]
        private List<int> m_bonus = new List<int>();

        /// <summary>
        /// Rounds past the end of the list reuse the last bonus; with bonus values 10, 20, 30,
        /// round 1 gives 20 and round 5 gives 30.
        /// </summary>
        public int getBonus(int round)
        {
            if (round < m_bonus.Count)
            {
                return m_bonus[round];
            }
            // With an empty list this index becomes -1 and throws, so the list needs at least one
            // entry; a negative round also reaches an out-of-range index.
            return m_bonus[m_bonus.Count - 1];
        }

    }
    #endregion
    #endregion

    #region Variables

    /// <summary>
    /// These null initializers are replaced during deserialization, because Unity creates instances
    /// for fields of serializable classes, so the properties below return objects after loading.
    /// </summary>
    [SerializeField]
    private RabbitReleasePhaseConfigurationClass m_rabbitReleasePhaseConfiguration = null;
    [SerializeField]
    private FlyingRabbitConfigurationClass m_flyingRabbitConfiguration = null;
    [SerializeField]
    private JetpackConfigurationClass m_jetpackConfiguration = null;
    [SerializeField]
    private BatConfigurationClass m_batConfiguration = null;
    [SerializeField]
    private PrizesConfigurationClass m_prizesConfiguration = null;
    [SerializeField]
    private DeviceConfigurationClass m_devicesConfiguration = null;
    [SerializeField]
    private MissionConfigurationClass m_missionsConfiguration = null;
    [SerializeField]
    private ConsumableItemsConfigurationClass m_consumableItemsConfiguration = null;
    [SerializeField]
    private MissionCompleteConfigurationClass m_missionCompleteConfiguration = null;
    [SerializeField]
    private MissionCompleteBonusConfigurationClass m_missionCompleteBonusConfiguration = null;


    private static GameDataBank s_instance = null;
    public static GameDataBank Instance
    {
        get
        {
            if (s_instance == null)
            {
                // Awake runs inside Instantiate, so the camera list is already sorted when the
                // getter first returns the instance.
                s_instance = Instantiate(Resources.Load("GameDataBank") as GameObject).GetComponent<GameDataBank>();
            }
            return s_instance;
        }
    }

    public RabbitReleasePhaseConfigurationClass RabbitReleasePhaseConfiguration
    {
        get { return m_rabbitReleasePhaseConfiguration; }
    }
    public FlyingRabbitConfigurationClass FlyingRabbitConfiguration
    {
        get { return m_flyingRabbitConfiguration; }
    }
    public JetpackConfigurationClass JetpackConfiguration
    {
        get { return m_jetpackConfiguration; }
    }
    public BatConfigurationClass BatConfiguration
    {
        get { return m_batConfiguration; }
    }
    public PrizesConfigurationClass PrizesConfiguration
    {
        get { return m_prizesConfiguration; }
    }

    public DeviceConfigurationClass DevicesConfiguration
    {
        get { return m_devicesConfiguration; }
    }
    public MissionConfigurationClass MissionsConfiguration
    {
        get { return m_missionsConfiguration; }
    }
    public ConsumableItemsConfigurationClass ConsumableItemsConfiguration
    {
        get { return m_consumableItemsConfiguration; }
    }
    public MissionCompleteConfigurationClass MissionCompleteConfiguration
    {
        get { return m_missionCompleteConfiguration; }
    }
    public MissionCompleteBonusConfigurationClass MissionCompleteBonusConfiguration
    {
        get { return m_missionCompleteBonusConfiguration; }
    }

    #endregion

    #region MainMethods

    void Awake()
    {
        // Sorting in place means later readers of CameraConfigurations see the smallest diagonal
        // first; List.Sort is not stable, so entries with equal diagonals may come out in any
        // order.
        m_devicesConfiguration.CameraConfigurations.Sort((CameraConfigurationClass p_camConf1, CameraConfigurationClass p_camConf2) => { return p_camConf1.MaxDiagonal.CompareTo(p_camConf2.MaxDiagonal); });
    }

    #endregion

}
