/*
 * Tracks gameplay statistics as counters and timers, turns them into achievement completions, and
 * stores both in PlayerPrefs. Each tracked field holds up to two Tracking entries: a session copy
 * that starts from zero every run, and a persistent copy that is loaded at startup and written
 * back. Callers change counters through IncrementTrackingField or TrackField and drive timers
 * through the Start, Resume, Reset and Stop methods, while Update advances running timers every
 * frame. Every change raises a dirty flag and informs the LeaderBoardManager. One coroutine
 * re-checks achievement goals every two seconds, another writes queued persistent values every ten
 * seconds, and a completed achievement is saved and reported through MSDK.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs as a singleton created from a Resources prefab. The inspector-configured achievement list
/// on that prefab is the only source of the goals this class can complete.
/// </summary>
public class AchievementManager : MonoBehaviour
{

    #region Enums

    // Warning ! DON'T CHANGE ENUMS ORDER !
    public enum AchievementId
    { // 50

        /// <summary>
        /// Member names are used as PlayerPrefs key suffixes and are passed to GameCircleConfig to
        /// find the external id. Renaming a member therefore changes where its completion is saved
        /// and which external achievement it reports.
        /// </summary>
        ALL_SLOTS, // A1
        NEW_BAT, // A2
        NEW_JETPACK, // A3
        FIRST_HELMET, // A4
        FIRST_COINPACK, // A5
        FIRST_COLLECTIBLE, // A6
        TIME_SHOP, // A7
        LOTTERY_LUCKY, // A8
        LOTTERY_JACKPOT, // A9
        LOTTERY_BOOST, // A10
        FART, // A11
        HIT_COWS, // A12
        HIT_MINES, // A13
        HIT_UFOS, // A14
        HIT_DUCKS, // A15
        BUY_BOOST_COIN, // A16
        BUY_BOOST_BAT, // A17
        BUY_BOOST_JETPACK, // A18
        BUY_BOOST_MAGNET, // A19
        BUY_BOOST_FUEL, // A20
        LUCKY_COINS, // A21
        REFILL, // A22
        TIME_NOJETPACK, // A23
        LOTTERY_RELAUNCH, // A24
        CRASH, // A25
        LAPS_AROUND, // A26
        TIME_BURN, // A27
        JETPACK_MAX, // A28
        BAT_MAX, // A29
        LEVEL_01_COMPLETE, // A30
        LEVEL_02_COMPLETE, // A31
        LEVEL_03_COMPLETE, // A32
        LEVEL_04_COMPLETE, // A33
        LEVEL_05_COMPLETE, // A34
        LEVEL_06_COMPLETE, // A35
        LEVEL_07_COMPLETE, // A36
        LEVEL_08_COMPLETE, // A37
        LEVEL_09_COMPLETE, // A38
        LEVEL_10_COMPLETE, // A39
        LEVEL_11_COMPLETE, // A40
        LEVEL_12_COMPLETE, // A41
        DISTANCE, // A42
        HIGH_SPEED, // A43
        LOST, // A44
        TIME_NOFAIL, // A45
        UPGRADE_MAX, // A46
        ALL_COMPLETE,
        ALL_HELMETS, // A47
        ALL_COLLECTIBLES, // A48
        ALL_MISSIONS // A49

    }
    
    /// <summary>
    /// GetTrackingType treats names ending in "Duration" as timers and all other names as counters.
    /// Member names also form the PlayerPrefs keys, so renaming one leaves its saved value under
    /// the old key. For example, BurnDuration is a timer and HitCowCount is a counter.
    /// </summary>
    public enum TrackingField
    { // 55

        FilledBoostSlotCount,
        BatUpgradeLevel,
        JetpackUpgradeLevel,
        BoughtHelmetCount,
        BoughtCoinCount,
        StayedInShopWithoutBuyingDuration,
        FoundHiddenObjectCount,
        UnlockedLuckyCometStage,
        EarnedLotteryCoints,
        EarnedLotteryBoosts,
        FartInARowCount,
        HitCowCount,
        HitMineCount,
        HitUfoCount,
        HitDuckCount,
        BoughtCoinBoostCount,
        BoughtBatBoostCount,
        BoughtJetpackBoostCount,
        BoughtMagnetBoostCount,
        BoughtFuelBoostCount,
        EarnedCoinsInLuckyCometStage,
        RefilledFuelCount,
        FlightWithoutBoostDuration,
        RolledLotteryCount,
        CrashedCount,
        MakedLapsInARowAroundPlanetCount,
        BurnDuration,
        CollectedStarsInSolarSystem1,
        CollectedStarsInSolarSystem2,
        CollectedStarsInSolarSystem3,
        CollectedStarsInSolarSystem4,
        CollectedStarsInSolarSystem5,
        CollectedStarsInSolarSystem6,
        CollectedStarsInSolarSystem7,
        CollectedStarsInSolarSystem8,
        CollectedStarsInSolarSystem9,
        CollectedStarsInSolarSystem10,
        CollectedStarsInSolarSystem11,
        CollectedStarsInSolarSystem12,
        TravelledMile,
        Speed, 
        FlightAwayFromNearestPlanetMiles,
        FlightWithoutFailingDuration,
        CollectedCoins,
        FinishedLevelCountInSolarSystem1, 
        FinishedLevelCountInSolarSystem2, 
        FinishedLevelCountInSolarSystem3, 
        FinishedLevelCountInSolarSystem4, 
        FinishedLevelCountInSolarSystem5, 
        FinishedLevelCountInSolarSystem6, 
        FinishedLevelCountInSolarSystem7, 
        FinishedLevelCountInSolarSystem8, 
        FinishedLevelCountInSolarSystem9, 
        FinishedLevelCountInSolarSystem10, 
        FinishedLevelCountInSolarSystem11, 
        FinishedLevelCountInSolarSystem12
    }

    /// <summary>
    /// Chosen per field by GetTrackingType. It decides which dictionary holds a field and whether
    /// its Counter or its Timer is used.
    /// </summary>
    public enum TrackingType
    {

        Counter,
        Timer

    }

    #endregion


    #region Serializable
    
    /// <summary>
    /// Value holder for one field. Counter fields use Counter; timer fields use Timer and
    /// IsTimerPaused, and the other member stays unused.
    /// </summary>
    [Serializable]
    public class Tracking
    {

        #region SerializedFields

        [SerializeField]
        private TrackingField m_trackingField;
        /// <summary>
        /// True marks the per-run copy, which is never written to PlayerPrefs. False marks the copy
        /// that is loaded from and saved to PlayerPrefs. This flag is also the inner dictionary key
        /// in m_counterTrackings and m_timerTrackings.
        /// </summary>
        [SerializeField]
        private bool m_sessionTracking; // false is player prefs

        #endregion


        #region Fields

        private float m_counter;
        
        private float m_timer;
        /// <summary>
        /// Starts false, so a newly created timer entry runs from the next Update until
        /// StopTimerTracker pauses it.
        /// </summary>
        private bool m_isTimerPaused;

        #endregion


        #region Constructor

        public Tracking(TrackingField p_trackingField, bool p_sessionTracking)
        {
            m_trackingField = p_trackingField;
            m_sessionTracking = p_sessionTracking;
        }

        #endregion


        #region Properties

        public TrackingField TrackingField
        {
            get { return m_trackingField; }
        }

        public bool SessionTracking
        {

            get { return m_sessionTracking; }

        }

        public float Counter
        {

            get { return m_counter; }

            set { m_counter = value; }

        }

        public float Timer
        {
            get { return m_timer; }

            set { m_timer = value; } 
            
        }

        public bool IsTimerPaused
        {
            get { return m_isTimerPaused; }
            set { m_isTimerPaused = value; }
        }

        #endregion

    }

    /// <summary>
    /// One condition of an achievement: the tracked value must be at least Goal. Its Tracking only
    /// selects a field and a session flag. The live value is read from the manager's dictionaries,
    /// not from this object's Counter or Timer.
    /// </summary>
    [Serializable]
    public class TrackingGoal
    {

        #region SerializedFields

        [SerializeField]
        private Tracking m_tracking;
        [SerializeField]
        private float m_goal;

        #endregion


        #region Properties

        public Tracking Tracking
        {
            get { return m_tracking; }
        }

        public float Goal
        {
            get { return m_goal; }
        }

        #endregion

    }

    /// <summary>
    /// Completes only when all of its goals are met during the same check. An achievement whose
    /// goals mix counters and timers is registered in both check lists in Awake.
    /// </summary>
    [Serializable]
    public class Achievement
    {

        #region SerializedFields

        [SerializeField]
        private AchievementId m_achievementId;
        [SerializeField]
        private List<TrackingGoal> m_trackingGoals;

        #endregion


        #region Properties

        public AchievementId AchievementId
        {
            get { return m_achievementId; }
        }
        
        public List<TrackingGoal> TrackingGoals
        {
            get { return m_trackingGoals; }
        }
        
        #endregion

    }

    #endregion


    #region Instantiation

    static private AchievementManager s_instance = null;

    /// <summary>
    /// Instantiates the "AchievementManager" prefab from Resources on first access. Awake on the
    /// new object runs inside Instantiate, so loading and coroutine start-up happen before this
    /// getter returns.
    /// </summary>
    static public AchievementManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = (Instantiate(Resources.Load("AchievementManager")) as GameObject).GetComponent<AchievementManager>();
            }
            return s_instance;
        }
    }

    #endregion


    #region SerializedFields

    /// <summary>
    /// Filled in the inspector on the prefab. Awake splits it into m_counterAchievement and
    /// m_timerAchievement.
    /// </summary>
    [SerializeField]
    private List<Achievement> m_achievements;

    #endregion


    #region Fields

    /// <summary>
    /// Achievements with at least one counter goal, and achievements with at least one timer goal.
    /// An achievement can appear in both lists, but at most once in each.
    /// </summary>
    private List<Achievement> m_counterAchievement = new List<Achievement>();
    private List<Achievement> m_timerAchievement = new List<Achievement>();

    /// <summary>
    /// Keys are the prefix plus the enum member name, for example "tracking_HitCowCount" or
    /// "achievement_CRASH".
    /// </summary>
    private string m_playerPrefsTrackingsSaveKeyPrefix = "tracking_";
    private string m_playerPrefsAchievementsSaveKeyPrefix = "achievement_";

    private string m_trackingFieldTimerSuffix = "Duration";

    /// <summary>
    /// Both dictionaries have this shape. The true entry exists whenever the field key exists. The
    /// false entry is created only by calls without p_localOnly or for values loaded from
    /// PlayerPrefs.
    /// </summary>
    private Dictionary<TrackingField, Dictionary<bool, Tracking>> m_counterTrackings = new Dictionary<TrackingField, Dictionary<bool, Tracking>>(); // Dict of trackings, first dict key is tracking field and second dict key is "IsTempTracking" bool (true = session tracking, false = player prefs tracking)
    private Dictionary<TrackingField, Dictionary<bool, Tracking>> m_timerTrackings = new Dictionary<TrackingField, Dictionary<bool, Tracking>>(); // Dict of trackings, first dict key is tracking field and second dict key is "IsTempTracking" bool (true = session tracking, false = player prefs tracking)

    /// <summary>
    /// Holds each id at most once, because completion checks skip ids already listed. It is filled
    /// by LoadAchievements and OnAchievementCompleted.
    /// </summary>
    private List<AchievementId> m_completedAchievements = new List<AchievementId>();

    /// <summary>
    /// Set on every change and cleared by CheckAchievementCompletionCoroutine after it runs the
    /// matching check. A burst of changes therefore costs one check per two-second tick.
    /// </summary>
    private bool m_hasCounterAchievementCompletionToBeChecked;
    private bool m_hasTimerAchievementCompletionToBeChecked;

    private LeaderBoardManager m_leaderBoardManagerInstance;

    /// <summary>
    /// Fields whose persistent entry changed since the last write. Each field is queued once, and
    /// CheckAchievementSaveCoroutine empties the lists.
    /// </summary>
    private List<TrackingField> m_timerTrackingsToBeSaved = new List<TrackingField>();
    private List<TrackingField> m_counterTrackingsToBeSaved = new List<TrackingField>();

    #endregion

    #region Properties

    /// <summary>
    /// Returns the live dictionary, not a copy, so readers see current session and persistent
    /// counters.
    /// </summary>
    public Dictionary<TrackingField, Dictionary<bool, Tracking>> CounterTrackings
    {
        get { return m_counterTrackings; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Classifies achievements, loads saved state, then starts the coroutines. Loading comes first
    /// so the first completion check sees saved counters and the list of achievements already
    /// completed.
    /// </summary>
    void Awake()
    {

        InfoConsole.Log("Loading achievement manager...", InfoConsoleCategory.Achievements);
        
        m_leaderBoardManagerInstance = LeaderBoardManager.Instance;

        // The field name decides each goal's type. An achievement is added to a list once, even if
        // several of its goals share that type.
        foreach (Achievement ach in m_achievements)
        {

            foreach (TrackingGoal trackingGoal in ach.TrackingGoals)
            {


                if (GetTrackingType(trackingGoal.Tracking.TrackingField) == TrackingType.Timer)
                {

                    if (!m_timerAchievement.Contains(ach))
                    {

                        m_timerAchievement.Add(ach);

                    }

                }
                else if (GetTrackingType(trackingGoal.Tracking.TrackingField) == TrackingType.Counter)
                {

                    if (!m_counterAchievement.Contains(ach))
                    {

                        m_counterAchievement.Add(ach);

                    }

                }

            }

        }


        // Load state
        LoadTrackings();
        LoadAchievements();

        // Start coroutines:
        StartCoroutine("CheckAchievementCompletionCoroutine");
        StartCoroutine("CheckAchievementSaveCoroutine");

    }

    /// <summary>
    /// Runs every two seconds for the object's lifetime. It checks only the types whose dirty flag
    /// was raised since the last tick, then clears that flag.
    /// </summary>
    IEnumerator CheckAchievementCompletionCoroutine()
    {

        while (true)
        {

            yield return new WaitForSeconds(2.0f);

            if (m_hasTimerAchievementCompletionToBeChecked)
            {
                CheckAchievementCompletion(TrackingType.Timer);
                m_hasTimerAchievementCompletionToBeChecked = false;
            }

            if (m_hasCounterAchievementCompletionToBeChecked)
            {
                CheckAchievementCompletion(TrackingType.Counter);
                m_hasCounterAchievementCompletionToBeChecked = false;
            }

        }

    }

    /// <summary>
    /// Every ten seconds, writes each queued field's persistent value and empties both queues.
    /// Changes made after the last write are not yet in PlayerPrefs.
    /// </summary>
    IEnumerator CheckAchievementSaveCoroutine()
    {

        while (true)
        {

            // Save
            yield return new WaitForSeconds(10.0f);

            foreach (TrackingField trackingField in m_counterTrackingsToBeSaved)
            {

                SaveCounterTracking(trackingField);

            }
            m_counterTrackingsToBeSaved.Clear();

            foreach (TrackingField trackingField in m_timerTrackingsToBeSaved)
            {

                SaveTimerTracking(trackingField);

            }
            m_timerTrackingsToBeSaved.Clear();

        }

    }

    /// <summary>
    /// Every running timer entry, session or persistent, gains Time.deltaTime each frame. Each
    /// running entry marks timer achievements dirty and notifies the leaderboard once per frame,
    /// and persistent entries are queued for saving.
    /// </summary>
    void Update()
    {

        foreach (KeyValuePair<TrackingField, Dictionary<bool, Tracking>> kvp in m_timerTrackings)
        {

            foreach (Tracking tr in kvp.Value.Values)
            {

                if (!tr.IsTimerPaused)
                {

                    tr.Timer += Time.deltaTime;
                    OnTimerTrackingFieldModified(tr.TrackingField);

                    if (!tr.SessionTracking)
                    {

                        if (!m_timerTrackingsToBeSaved.Contains(tr.TrackingField))
                        {

                            m_timerTrackingsToBeSaved.Add(tr.TrackingField);

                        }

                    }

                }

            }

        }

    }

    /// <summary>
    /// Linear search by id over the inspector list. Throws when no configured achievement has the
    /// id.
    /// </summary>
    Achievement GetAchievement(AchievementId p_achievementId)
    {

        foreach (Achievement ach in m_achievements)
        {

            if (ach.AchievementId == p_achievementId)
            {

                return ach;

            }

        }

        throw new Exception("Achievement not retrieved: " + p_achievementId.ToString());

    }

    /// <summary>
    /// Always adds to the session copy, and adds to the persistent copy unless p_localOnly is set.
    /// A missing entry is created with the increment as its starting value. Example: the first call
    /// for HitCowCount gives session 1 and persistent 1. A later call with p_localOnly true gives
    /// session 2, leaves persistent at 1 and does not queue a save.
    /// </summary>
    public void IncrementTrackingField(TrackingField p_trackingField, float p_incrementValue = 1.0f, bool p_localOnly = false)
    {

        if (m_counterTrackings.ContainsKey(p_trackingField))
        {

            m_counterTrackings[p_trackingField][true].Counter += p_incrementValue;

            if (!p_localOnly)
            {

                if (m_counterTrackings[p_trackingField].ContainsKey(false))
                {

                    m_counterTrackings[p_trackingField][false].Counter += p_incrementValue;

                }
                else
                {

                    m_counterTrackings[p_trackingField].Add(false, new Tracking(p_trackingField, false));
                    m_counterTrackings[p_trackingField][false].Counter = p_incrementValue;

                }
            }
        }
        else
        {

            m_counterTrackings.Add(p_trackingField, new Dictionary<bool, Tracking>());
            m_counterTrackings[p_trackingField].Add(true, new Tracking(p_trackingField, true));
            m_counterTrackings[p_trackingField][true].Counter = p_incrementValue;

            if (!p_localOnly)
            {

                m_counterTrackings[p_trackingField].Add(false, new Tracking(p_trackingField, false));
                m_counterTrackings[p_trackingField][false].Counter = p_incrementValue;

            }

        }

        if (!p_localOnly)
        {

            if (!m_counterTrackingsToBeSaved.Contains(p_trackingField))
            {

                m_counterTrackingsToBeSaved.Add(p_trackingField);

            }

        }

        OnCounterTrackingFieldModified(p_trackingField);

    }

    /// <summary>
    /// Same structure as IncrementTrackingField, but assigns p_value instead of adding it. Example:
    /// TrackField(Speed, 12) called twice leaves 12, whereas incrementing by 12 twice would give
    /// 24. With p_localOnly true, only the session copy changes.
    /// </summary>
    public void TrackField(TrackingField p_trackingField, float p_value, bool p_localOnly = false)
    {

        if (m_counterTrackings.ContainsKey(p_trackingField))
        {

            m_counterTrackings[p_trackingField][true].Counter = p_value;

            if (!p_localOnly)
            {

                if (m_counterTrackings[p_trackingField].ContainsKey(false))
                {

                    m_counterTrackings[p_trackingField][false].Counter = p_value;

                }
                else
                {

                    m_counterTrackings[p_trackingField].Add(false, new Tracking(p_trackingField, false));
                    m_counterTrackings[p_trackingField][false].Counter = p_value;

                }
            }
        }
        else
        {

            m_counterTrackings.Add(p_trackingField, new Dictionary<bool, Tracking>());
            m_counterTrackings[p_trackingField].Add(true, new Tracking(p_trackingField, true));
            m_counterTrackings[p_trackingField][true].Counter = p_value;

            if (!p_localOnly)
            {

                m_counterTrackings[p_trackingField].Add(false, new Tracking(p_trackingField, false));
                m_counterTrackings[p_trackingField][false].Counter = p_value;

            }

        }

        if (!p_localOnly)
        {

            if (!m_counterTrackingsToBeSaved.Contains(p_trackingField))
            {

                m_counterTrackingsToBeSaved.Add(p_trackingField);

            }

        }

        OnCounterTrackingFieldModified(p_trackingField);

    }

    /// <summary>
    /// Passes the session entry, plus the persistent entry or null when the field has none, so the
    /// leaderboard sees both. The field key must exist, and both callers create it first.
    /// </summary>
    void OnCounterTrackingFieldModified(TrackingField p_trackingField)
    {

        m_hasCounterAchievementCompletionToBeChecked = true;
        m_leaderBoardManagerInstance.OnTrackingFieldModified(m_counterTrackings[p_trackingField][true], m_counterTrackings[p_trackingField].ContainsKey(false) ? m_counterTrackings[p_trackingField][false] : null, TrackingType.Counter);
    }

    /// <summary>
    /// Called from Update once per running entry. It follows the same contract as the counter
    /// version.
    /// </summary>
    void OnTimerTrackingFieldModified(TrackingField p_trackingField)
    {

        m_hasTimerAchievementCompletionToBeChecked = true;
        m_leaderBoardManagerInstance.OnTrackingFieldModified(m_timerTrackings[p_trackingField][true], m_timerTrackings[p_trackingField].ContainsKey(false) ? m_timerTrackings[p_trackingField][false] : null, TrackingType.Timer);

    }

    /// <summary>
    /// Two coin, two bat and two rocket item ids each share one counter. Any id not listed returns
    /// without tracking. The persistent copy is always updated as well.
    /// </summary>
    public void IncrementBoostTracking(ConsumableItemId p_itemId)
    {
        TrackingField itemTrackingField;

        switch (p_itemId)
        {
            case ConsumableItemId.BOOST_COIN_VALUE1: 
            case ConsumableItemId.BOOST_COIN_VALUE2:

                itemTrackingField = TrackingField.BoughtCoinBoostCount;
                break;

            case ConsumableItemId.BOOST_BAT1: 
            case ConsumableItemId.BOOST_BAT2:

                itemTrackingField = TrackingField.BoughtBatBoostCount;
                break;

            case ConsumableItemId.BOOST_ROCKET1: 
            case ConsumableItemId.BOOST_ROCKET2:

                itemTrackingField = TrackingField.BoughtJetpackBoostCount;
                break;

            case ConsumableItemId.COIN_MAGNET:

                itemTrackingField = TrackingField.BoughtMagnetBoostCount;
                break;

            case ConsumableItemId.BIG_FUEL_ORBS:

                itemTrackingField = TrackingField.BoughtFuelBoostCount;
                break;

            default: return;

        }

        IncrementTrackingField(itemTrackingField);

    }

    /// <summary>
    /// A new field gets entries that start at zero and run at once, because IsTimerPaused defaults
    /// to false. For an existing field, p_localOnly is not consulted and no persistent entry is
    /// added. The timer restarts from zero when p_resetTimer is true, otherwise it continues from
    /// its current value. Resetting also zeroes a persistent timer loaded from PlayerPrefs.
    /// </summary>
    public void StartTimerTracker(TrackingField p_trackingField, bool p_localOnly = false, bool p_resetTimer = true)
    {

        if (m_timerTrackings.ContainsKey(p_trackingField))
        {

            if (p_resetTimer)
            {

                ResetTimerTracker(p_trackingField);

            }
            else
            {

                ResumeTimerTracker(p_trackingField);

            }

        }
        else
        {

            m_timerTrackings.Add(p_trackingField, new Dictionary<bool, Tracking>());
            m_timerTrackings[p_trackingField].Add(true, new Tracking(p_trackingField, true));

            if (!p_localOnly)
            {
                m_timerTrackings[p_trackingField].Add(false, new Tracking(p_trackingField, false));
            }

        }

    }

    /// <summary>
    /// Unpauses both entries without changing their values. Does nothing for a field that was never
    /// started or loaded.
    /// </summary>
    public void ResumeTimerTracker(TrackingField p_trackingField)
    {

        if (m_timerTrackings.ContainsKey(p_trackingField))
        {

            if (m_timerTrackings[p_trackingField].ContainsKey(false))
            {

                m_timerTrackings[p_trackingField][false].IsTimerPaused = false;

            }

            if (m_timerTrackings[p_trackingField].ContainsKey(true))
            {

                m_timerTrackings[p_trackingField][true].IsTimerPaused = false;

            }

        }

    }

    /// <summary>
    /// Zeroes and unpauses both entries. Because the persistent entry is now running, Update queues
    /// it on the next frame, and the zero then reaches PlayerPrefs at the next write.
    /// </summary>
    public void ResetTimerTracker(TrackingField p_trackingField)
    {

        if (m_timerTrackings.ContainsKey(p_trackingField))
        {

            if (m_timerTrackings[p_trackingField].ContainsKey(false))
            {

                m_timerTrackings[p_trackingField][false].Timer = 0.0f;
                m_timerTrackings[p_trackingField][false].IsTimerPaused = false;

            }

            if (m_timerTrackings[p_trackingField].ContainsKey(true))
            {

                m_timerTrackings[p_trackingField][true].Timer = 0.0f;
                m_timerTrackings[p_trackingField][true].IsTimerPaused = false;

            }

        }

    }

    /// <summary>
    /// Pauses both entries so Update stops adding time, and keeps their values for a later resume.
    /// It queues no save itself; the last running frame already queued the persistent value.
    /// </summary>
    public void StopTimerTracker(TrackingField p_trackingField)
    {

        if (m_timerTrackings.ContainsKey(p_trackingField))
        {

            if (m_timerTrackings[p_trackingField].ContainsKey(false))
            {

                m_timerTrackings[p_trackingField][false].IsTimerPaused = true;

            }

            if (m_timerTrackings[p_trackingField].ContainsKey(true))
            {

                m_timerTrackings[p_trackingField][true].IsTimerPaused = true;

            }

        }

    }

    /// <summary>
    /// Pauses every known timer. StopTimerTracker only changes flags, so calling it while
    /// enumerating the keys does not modify the dictionary.
    /// </summary>
    public void StopTimerTrackers()
    {

        foreach (TrackingField trackingField in m_timerTrackings.Keys)
        {

            StopTimerTracker(trackingField);

        }

    }

    /// <summary>
    /// Evaluates only achievements with at least one goal of the given type, skipping those already
    /// completed. Every goal of the rest is compared with the entry chosen by its field and session
    /// flag; a missing entry or a lower value fails the achievement. Example: a goal of
    /// HitCowCount, session, 10 fails at a session counter of 9, even if the persistent counter is
    /// 50, and passes at 10.
    /// </summary>
    void CheckAchievementCompletion(TrackingType p_trackingType)
    {

        List<Achievement> _achievementList;

        if (p_trackingType == TrackingType.Counter)
        {

            _achievementList = m_counterAchievement;

        }
        else
        {

            _achievementList = m_timerAchievement;

        }

        foreach (Achievement ach in _achievementList)
        {

            if (m_completedAchievements.Contains(ach.AchievementId))
            {

                continue;
                // achievement already completed

            }

            bool _completed = true;
            foreach (TrackingGoal trackingGoal in ach.TrackingGoals)
            {

                // Each goal is tested by its own type, so an achievement with mixed goals is fully
                // evaluated from either list.
                TrackingType _trackingType = GetTrackingType(trackingGoal.Tracking.TrackingField);

                if (_trackingType == TrackingType.Counter)
                {

                    if (!m_counterTrackings.ContainsKey(trackingGoal.Tracking.TrackingField) || !m_counterTrackings[trackingGoal.Tracking.TrackingField].ContainsKey(trackingGoal.Tracking.SessionTracking) || m_counterTrackings[trackingGoal.Tracking.TrackingField][trackingGoal.Tracking.SessionTracking].Counter < trackingGoal.Goal)
                    {

                        _completed = false;
                        break;

                    }

                }
                else if (_trackingType == TrackingType.Timer)
                {

                    if (!m_timerTrackings.ContainsKey(trackingGoal.Tracking.TrackingField) || !m_timerTrackings[trackingGoal.Tracking.TrackingField].ContainsKey(trackingGoal.Tracking.SessionTracking) || m_timerTrackings[trackingGoal.Tracking.TrackingField][trackingGoal.Tracking.SessionTracking].Timer < trackingGoal.Goal)
                    {

                        _completed = false;
                        break;

                    }

                }

            }

            if (_completed)
            {

                OnAchievementCompleted(ach);
            
            }

        }

    }

    /// <summary>
    /// Records the id before saving so SaveAchievements includes it. With p_propagateOnNetworks
    /// false, the completion stays local.
    /// </summary>
    void OnAchievementCompleted(Achievement p_achievement, bool p_propagateOnNetworks = true)
    {

        m_completedAchievements.Add(p_achievement.AchievementId);
        SaveAchievements();

        if (p_propagateOnNetworks)
        {
            CompleteGameCircleAchievement(p_achievement.AchievementId);
        }

        InfoConsole.Log("Completed achievement: " + p_achievement.AchievementId.ToString(), InfoConsoleCategory.Achievements);

    }

    /// <summary>
    /// Reads one float per TrackingField, using -1 as the mark for a value that was never saved. A
    /// saved field gets a session entry at zero and a persistent entry with the saved value. Timers
    /// are loaded paused, so they run only after Start or Resume. Example: a stored
    /// "tracking_BurnDuration" of 42.5 gives a paused timer with persistent Timer 42.5 and session
    /// Timer 0.
    /// </summary>
    void LoadTrackings()
    {

        m_counterTrackings.Clear();

        foreach (TrackingField field in Enum.GetValues(typeof(TrackingField)))
        {

            float counter = PlayerPrefs.GetFloat(m_playerPrefsTrackingsSaveKeyPrefix + field.ToString(), -1);

            if (counter != -1)
            {
                Dictionary<TrackingField, Dictionary<bool, Tracking>> _dict;

                if (GetTrackingType(field) == TrackingType.Counter)
                {

                    _dict = m_counterTrackings;

                }
                else
                {

                    _dict = m_timerTrackings;

                }

                _dict.Add(field, new Dictionary<bool, Tracking>());
                _dict[field].Add(true, new Tracking(field, true));
                _dict[field].Add(false, new Tracking(field, false));

                if (GetTrackingType(field) == TrackingType.Counter)
                {

                    _dict[field][false].Counter = counter;

                }
                else
                {

                    _dict[field][false].Timer = counter;
                    _dict[field][false].IsTimerPaused = true;
                    _dict[field][true].IsTimerPaused = true;

                }
               
            }

        }

    }

    /// <summary>
    /// Writes only the persistent copy. The field key must exist, and it does, because a field is
    /// queued only after its entries are added.
    /// </summary>
    void SaveCounterTracking(TrackingField p_trackingField)
    {

        if (m_counterTrackings[p_trackingField].ContainsKey(false))
        {

            PlayerPrefs.SetFloat(m_playerPrefsTrackingsSaveKeyPrefix + p_trackingField.ToString(), m_counterTrackings[p_trackingField][false].Counter);

        }

    }

    /// <summary>
    /// Same as SaveCounterTracking but stores Timer under the same key prefix. Counter and timer
    /// fields can share the prefix because every enum name is distinct.
    /// </summary>
    void SaveTimerTracking(TrackingField p_trackingField)
    {

        if (m_timerTrackings[p_trackingField].ContainsKey(false))
        {

            PlayerPrefs.SetFloat(m_playerPrefsTrackingsSaveKeyPrefix + p_trackingField.ToString(), m_timerTrackings[p_trackingField][false].Timer);

        }

    }

    /// <summary>
    /// Classifies a field by its enum name. FlightWithoutBoostDuration ends in "Duration" and is a
    /// Timer; HitCowCount does not and is a Counter.
    /// </summary>
    public TrackingType GetTrackingType(TrackingField p_trackingField)
    {

        return p_trackingField.ToString().EndsWith(m_trackingFieldTimerSuffix) ? TrackingType.Timer : TrackingType.Counter;

    }

    /// <summary>
    /// An id counts as completed only when its stored int is 1. Missing keys read as -1 and are
    /// ignored.
    /// </summary>
    void LoadAchievements()
    {

        m_completedAchievements.Clear();

        foreach (AchievementId achId in Enum.GetValues(typeof(AchievementId)))
        {

            int _completed = PlayerPrefs.GetInt(m_playerPrefsAchievementsSaveKeyPrefix + achId.ToString(), -1);

            if (_completed == 1)
            {

                m_completedAchievements.Add(achId);

            }

        }

    }

    /// <summary>
    /// Writes 1 for every listed id, not just the newest one. Ids are never removed, so this only
    /// ever sets completion in PlayerPrefs and never clears it.
    /// </summary>
    void SaveAchievements()
    {

        foreach (AchievementId ach in m_completedAchievements)
        {

            PlayerPrefs.SetInt(m_playerPrefsAchievementsSaveKeyPrefix + ach.ToString(), 1);

        }

    }

    /// <summary>
    /// Calls OnMsdkInitialized when GameCircleManager is not connected, then asks MSDK to show the
    /// native achievements view. Any result other than NONE is logged as an error.
    /// </summary>
    public void OpenAchievementsPanel()
    {
        if (!GameCircleManager.Instance.ConnectedToGameCircle)
            GameCircleManager.Instance.OnMsdkInitialized();

        MSDK.msdk_Result result = MSDK.Achievement_ShowNativeInterface(MSDK.msdk_NetworkId.GAMECIRCLE);
        if(result != MSDK.msdk_Result.NONE){
            Debug.LogError("Error opening achievements panel: MSDK returned " + result.ToString());
        }
    }

    /// <summary>
    /// Opens the achievements view through the GoogleServicesPlugin singleton rather than MSDK.
    /// </summary>
    void showAcheivements()
    {
        GoogleServicesPlugin.Instance.showAcheivements();
    }

    void OnDestroy()
    {
    }

    #region Game Circle

    private void CompleteGameCircleAchievement(AchievementId p_achievementId)
    {
        StartCoroutine(CompleteGameCircleAchievementCoroutine(p_achievementId));
    }

    /// <summary>
    /// Polls once per frame: first until GameCircleManager reports a connection, then while the
    /// update request is PROCESSING or PENDING. GameCircleConfig maps the enum name to the external
    /// id, which is reported at 100 percent. On COMPLETED with result NONE, it shows the banner and
    /// logs the event through MSDKTracking. Every outcome releases the request handle at the end.
    /// </summary>
    IEnumerator CompleteGameCircleAchievementCoroutine(AchievementId p_achievementId)
    {
        // Wait until initialized (healthcheck)
        while (!GameCircleManager.Instance.ConnectedToGameCircle)
        {
            yield return null;
        }

        string gameCircleAchievementId = GameCircleConfig.getAchievementsID(p_achievementId.ToString());

        MSDK.msdk_UserAchievement userAchiv = new MSDK.msdk_UserAchievement();
        userAchiv.networkId = MSDK.msdk_NetworkId.GAMECIRCLE;
        userAchiv.achievementId = gameCircleAchievementId;
        userAchiv.percentComplete = 100;
        // The returned char is the request handle used for status polling, reading the result and
        // the final release.
        char gameAchievementRequestId = MSDK.Achievement_CallUpdateAchievement(userAchiv);

        while (MSDK.Achievement_StatusUpdateAchievement(gameAchievementRequestId) == MSDK.msdk_Status.PROCESSING ||
               MSDK.Achievement_StatusUpdateAchievement(gameAchievementRequestId) == MSDK.msdk_Status.PENDING)
        {
            yield return null;
        }

        if (MSDK.Achievement_StatusUpdateAchievement(gameAchievementRequestId) != MSDK.msdk_Status.COMPLETED)
        {
            Debug.LogError("Game Circle achievement completion failure: request returned " );
        }
        else
        {
            MSDK.msdk_Result result = MSDK.Achievement_ResultUpdateAchievement(gameAchievementRequestId);
            if (result == MSDK.msdk_Result.NONE)
            {
                MSDK.Achievement_ShowCompletionBanner(true);

                //Prepare Traking Data
                MSDKTracking.achievementID = gameCircleAchievementId;
                // Shared static count, set together with achievementID before
                // logEvent_ACHIEVEMENTS is called.
                MSDKTracking.numOfAchievements++;

                MSDKTracking.logEvent_ACHIEVEMENTS();

                Debug.Log("Game Circle Successfully unlock " + result);
            }
            else
            {
                Debug.Log("Game Circle Failed to unlock " + result);
            }
        }
        MSDK.Achievement_ReleaseUpdateAchievement(gameAchievementRequestId);
    }

    #endregion
    #endregion

}
