/*
 * Tracks the player's missions for the selected solar system: it loads their types and parameters
 * from GameDataBank, checks progress against GameScene counters on each update call, builds the
 * localized objective text, and stores won stars in PlayerPrefs. load must run first; it fills the
 * missions array and then puts Main.selectedMission into the single active slot. Completing a
 * mission records stars, replay counts and achievements, clears the active slot and removes
 * on-screen objective indicators. Most state is static and shared with Main, GameScene and the UI
 * through public fields such as s_didCompleteMission and MissionDisplaySmall.refreshPanel.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Missions
{
    /// <summary>
    /// Size of the fixed missions array; a solar system must list no more missions than this,
    /// because loading writes them by index.
    /// </summary>
    public const int MAX_MISSIONS = 50;
    /// <summary>
    /// Size of activeMissions; several methods loop over it, but updateActiveMissions only ever
    /// fills slot 0.
    /// </summary>
    public const int MAX_ACTIVE_MISSIONS = 1;

    /// <summary>
    /// Cleared by load and set by OnMissionCompleted, so it reports whether the mission loaded last
    /// has been completed since then.
    /// </summary>
    public static bool s_didCompleteMission = false;
        
	/// <summary>
	/// Number of valid entries in missions for the loaded system; entries past it may still hold
	/// data from an earlier load.
	/// </summary>
	public static int missionCount;

    /// <summary>
    /// Empty unless the active mission targets a planet; it then holds that planet's display name,
    /// or its raw name when no scene planet matches.
    /// </summary>
    private static string s_currentMissionPlanetName;
    public static string CurrentMissionPlanetName { get { return s_currentMissionPlanetName; } }	

    /// <summary>
    /// The loaded system id plus one; PlayerPrefs keys and achievement field names are built from
    /// this one-based value.
    /// </summary>
    private static int loadedMissionPack = 0;
	
	/// <summary>
	/// getMissionType returns the index of a matching name cast to MissionType, so this order must
	/// follow the enum's values.
	/// </summary>
	static string[] missionTypeNames = {
		"FLY",
		"COLLECT",
		"STAY_OUT",
		"BURN_SECS",
		"FLY_BETWEEN",
		"TOUCH",
		"LAND_TO",
		"VISIT_ATMOS",
		"FLY_LAPS_AROUND",
		"HIT",
		"USE_BOOST",
		"TUT_SWIPE",
		"TUT_BOOST",
		"SPEED",
		"TIMED_LANDING",
		"HIT_BURNING",
		"PUSH",
		"TRIANGLE",
		"TIMED_FLY",
		"RACE"
	};

    /// <summary>
    /// Mission slots refilled by each load; only the first missionCount are meaningful.
    /// </summary>
    public static Mission[] missions = new Mission[MAX_MISSIONS];
    /// <summary>
    /// Holds mission ids, with -1 marking an empty slot; a completed mission's slot is set to -1 so
    /// update stops checking it.
    /// </summary>
    public static int[] activeMissions = new int[MAX_ACTIVE_MISSIONS];    

    /// <summary>
    /// Upper bound applied by getWonStarsCount.
    /// </summary>
    static int s_maxWonStarsPerMission = 3;
    public static int MaxWonStarsPerMission { get { return s_maxWonStarsPerMission; } }

    /// <summary>
    /// Objective indicators keyed by entity id, so each entity has at most one indicator at a time.
    /// </summary>
    static Dictionary<int, ObjectIndicator> s_objectiveIndicators = new Dictionary<int, ObjectIndicator>();

    /// <summary>
    /// Order matters: the completion flag is reset, the mission data is filled in, and only then is
    /// the active mission set up, since setting it up reads that data and the scene's planets.
    /// </summary>
    public static void load(int systemId)
    {
        s_didCompleteMission = false;

        loadMissionsFromGameDataBank(systemId);

        updateActiveMissions();
    }

    public static void loadMissionsFromGameDataBank(int systemId)
    {
        // Stored one-based, so system 0 writes keys such as MissionComplete_1_3.
        loadedMissionPack = systemId + 1;

        int id = 0;

        foreach (GameDataBank.MissionParamTypeTimeConfigurationClass mission in GameDataBank.Instance.MissionsConfiguration.SolarSystems[systemId].Missions)
        {
            // Missions are written in config order, so a mission id is its position in the
            // system's mission list.
            missions[id].type = mission.MissionType;

            int indexParam = 0;
            missions[id].param = new string[mission.MissionParams.Count];

            foreach (GameDataBank.MissionParamConfigurationClass param in mission.MissionParams)
            {
                missions[id].param[indexParam] = param.MissionParam;
                indexParam++;
            }

            // The stored value is the number of stars won, written by setMissionAsComplete, so any
            // positive value counts as completed.
            missions[id].completed = PlayerPrefs.GetInt(getMissionIdString(loadedMissionPack, id)) > 0;
            id++;
        }

        missionCount = GameDataBank.Instance.MissionsConfiguration.SolarSystems[systemId].Missions.Count;
    }

    /// <summary>
    /// Builds the PlayerPrefs key that holds a mission's star count; incrementMissionReplayedCount
    /// and getReplayCount add a suffix to it. missionPack is one-based, e.g. pack 2, mission 7
    /// gives MissionComplete_2_7.
    /// </summary>
    public static string getMissionIdString(int missionPack, int missionId)
    {
        return "MissionComplete" + "_" + missionPack + "_" + missionId;
    }

    /// <summary>
    /// Returns the first active mission whose parameter at paramNum equals s, or -1. Missions with
    /// too few parameters are skipped instead of indexed out of range.
    /// </summary>
    public static int getMissionIdThatHasStringInParam(string s, int paramNum)
    {
        for (int i = 0; i < MAX_ACTIVE_MISSIONS; i++)
        {
            int mId = activeMissions[i];
            if (mId >= 0)
			if(missions[mId].param.Length > paramNum)
			{
				if(missions[mId].param[paramNum].Equals(s))
				{
					return mId;
				}
			}
        }
        return -1;
    }

    /// <summary>
    /// A second call for the same entity is ignored, so the first indicator and its size remain.
    /// </summary>
    public static void AddObjectIndicator(int p_entityId, float p_objectiveSize = 1f)
    {
        if (!s_objectiveIndicators.ContainsKey(p_entityId))
        {
            s_objectiveIndicators.Add(p_entityId, ObjectIndicator.CreateObjectIndicator(p_entityId, p_objectiveSize));
        }
    }

    /// <summary>
    /// Destroys every indicator's GameObject before clearing the dictionary, so no indicator stays
    /// in the scene untracked.
    /// </summary>
    public static void ResetObjectIndicators()
    {
        foreach (var singleObjectiveIndicator in s_objectiveIndicators)
        {
            Object.Destroy(singleObjectiveIndicator.Value.gameObject);
        }

        s_objectiveIndicators.Clear();
    }

    /// <summary>
    /// Does nothing for an unknown id.
    /// </summary>
    public static void RemoveObjectIndicator(int p_entityId)
    {
        if (s_objectiveIndicators.ContainsKey(p_entityId))
        {
            Object.Destroy(s_objectiveIndicators[p_entityId].gameObject);
            s_objectiveIndicators.Remove(p_entityId);
        }
    }

    /// <summary>
    /// Clears every slot to -1, then activates only the selected mission. Main.selectedMission must
    /// be a valid index into missions.
    /// </summary>
    public static void updateActiveMissions()
    {
        for (int i = 0; i < MAX_ACTIVE_MISSIONS; i++)
        {
            activeMissions[i] = -1;
        }

        activeMissions[0] = Main.selectedMission;
        initActiveMission(activeMissions[0]);
    }

    /// <summary>
    /// For COLLECT and HIT a match also needs param1 to equal the mission's second parameter (the
    /// collected item or hit target). For every other type, matching the type is enough.
    /// </summary>
    public static bool missionTypeExistsInActiveMissions(MissionType type, string param1)
    {
        for (int i = 0; i < MAX_ACTIVE_MISSIONS; i++)
        {
            int mId = activeMissions[i];
            if (mId >= 0)
            {
                if (type == missions[mId].type)
                {
                    if (type == MissionType.COLLECT || type == MissionType.HIT)
                    {
                        if (param1.Equals(missions[mId].param[1]))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Unlike missionTypeExistsInActiveMissions, this ignores parameters and only compares types.
    /// </summary>
    public static bool IsMissionTypeActive(MissionType p_missionType)
    {
        for (int i = 0; i < MAX_ACTIVE_MISSIONS; i++)
        {
            int mId = activeMissions[i];
            if (mId >= 0 && missions[mId].type == p_missionType)
            {
                return true;
            }
        }
        return false;
    }



    /// <summary>
    /// Sets the planet name that descriptions use. PUSH reads it from the third parameter and the
    /// other planet types read the first, each defaulting to the raw name. If a scene planet has
    /// that internal name, its display name replaces it; a later match overwrites an earlier one.
    /// All other types leave the name empty.
    /// </summary>
    static void initActiveMission(int missionId)
	{
		Mission m  = missions[missionId];
		MissionType type = m.type;

        s_currentMissionPlanetName = string.Empty;

		switch (type) {
		case MissionType.LAND_TO :
		case MissionType.FLY_LAPS_AROUND :
		case MissionType.TIMED_LANDING :
		case MissionType.PUSH :
			string missionPlanetName;
			
			if(type == MissionType.PUSH )
            {
                missionPlanetName = m.param[2];
            }
            else
            {
                missionPlanetName = m.param[0];
            }
 			s_currentMissionPlanetName = missionPlanetName;
			for(int i = 0; i < Main.m_gameScene.m_planetCount; i++)
			{
				if(Main.m_gameScene.m_planets[i].m_name.Equals(missionPlanetName))
				{
					s_currentMissionPlanetName = Main.m_gameScene.m_planets[i].m_displayName;
				}
			}
			break;
			
		}
	}

	/// <summary>
	/// Builds the objective text by filling the %x and %y placeholders in localized strings. With
	/// realtimeCount false it shows the configured target; with it true it shows what is left,
	/// taken from GameScene counters. A non-empty DescriptionKey on the selected mission overrides
	/// everything, whatever missionId is passed. Types not handled here return null.
	/// </summary>
	public static string getMissionDescription(int missionId, bool realtimeCount)
	{
		Mission m  = missions[missionId];
		MissionType type = m.type;        

        if (GetCurrentMissionParameters().DescriptionKey != string.Empty)
        {
            return Strings.get(GetCurrentMissionParameters().DescriptionKey);
        }

        switch (type)
		{
		case MissionType.COLLECT :
			int missionNum = int.Parse(m.param[0]);
			// For system 0, mission 5 the target is always shown without subtracting progress, and
			// five spaces are appended after the number.
			if(Main.selectedSolarSystem == 0 && Main.selectedMission == 5)
			{
				realtimeCount = false;
			}
			
			if(realtimeCount)
			{
				if(m.param[1].Equals("FUEL")){
					// Remaining items are clamped to 0..9999, e.g. target 10 with 4 fuel tanks
					// collected shows 6, and 12 collected shows 0.
					missionNum = ToolBox.limitBetween(missionNum - Main.m_gameScene.m_collectedGasTanks, 0, 9999);
				}
				else if(m.param[1].Equals("COINS")){
					missionNum = ToolBox.limitBetween(missionNum - Main.m_gameScene.m_collectedCoins, 0, 9999);
				}
			}
			
			// The count decides between the singular and plural string; see
			// getCollectMissionStringId.
			StringID missionStringId = Missions.getCollectMissionStringId(m.param[1], missionNum);
			
			string msg = Strings.get(missionStringId);
			if(Main.selectedSolarSystem == 0 && Main.selectedMission == 5)
			{
				return msg.Replace("%x", missionNum.ToString() + "     ");
			}
			else
			{
				return msg.Replace("%x", missionNum.ToString());
			}

        case MissionType.FLY :

			string missionStr;
			if(!realtimeCount)
            {
                missionStr = m.param[0];
            }
            else
            {
				// Remaining distance is target minus whole distance travelled and is not clamped,
				// e.g. 1000 - 350.7 gives 650.
				missionStr = ((int.Parse(m.param[0])) - (int)(Main.m_gameScene.m_travelledDistance)).ToString();
			}
			
			if(realtimeCount)
			{	
				return Strings.get(StringID.MD_FLY).Replace("%x", missionStr.ToString());
			}
			else
			{
				return Strings.get(StringID.MD_FLY_OVER).Replace("%x", missionStr.ToString());
			}
			
			
		case MissionType.STAY_OUT :
			int finalSec = int.Parse(m.param[0]);
			if(realtimeCount)
			{
				// Ticks are turned into whole seconds by integer division by 30, e.g. target 10
				// with 240 ticks shows 10 - 8 = 2.
				finalSec = ToolBox.limitBetween(finalSec - Main.m_gameScene.m_maxStayOutTicks/30 , 0 , 9999 );
			}
			return Strings.get(StringID.MD_STAY_OUT_OF).Replace("%x", finalSec.ToString());

		case MissionType.BURN_SECS :
			int numSec = int.Parse(m.param[0]);
			if(realtimeCount)
			{
				numSec = ToolBox.limitBetween(numSec - Main.m_gameScene.m_maxBurnTicks/30 , 0 , 9999 );
			}
			return Strings.get(StringID.MD_BURN_FOR).Replace("%x", numSec.ToString());
		
		case MissionType.FLYBETWEEN :
			// Before the flight both bounds of the landing window are shown. During it the text
			// depends on where the distance lies: with bounds 500 and 800 at 600, the player is
			// told to land now with 200 left; at 800 or more the failed text is shown.
			if(!realtimeCount)
			{
				string tmpStr = Strings.get(StringID.MD_LAND_BETWEEN);
				tmpStr = tmpStr.Replace("%x", m.param[0]);
				tmpStr = tmpStr.Replace("%y", m.param[1]);
				return tmpStr;
			}	
			else
			{
				int currDistance = (int)Main.m_gameScene.m_travelledDistance;
				int dist1 = int.Parse (m.param[0]);
				int dist2 = int.Parse (m.param[1]);
				
				if(currDistance < dist1)
				{
					return Strings.get(StringID.MD_LAND_AFTER).Replace("%x", (dist1 - currDistance).ToString());
				}
				else if(currDistance < dist2)
				{
					return Strings.get(StringID.MD_LAND_NOW).Replace("%x", (dist2 - currDistance).ToString());
				}
				else
				{
					return Strings.get(StringID.MD_LAND_FAILED);
				}
			}
		
		case MissionType.TOUCH :
			int touchNum = int.Parse(m.param[0]);
			if(realtimeCount)
			{
				// The touch counter runs one ahead of the touches that count, matching the counter
				// - 1 check in update; target 3 with counter 2 shows 3 - 2 + 1 = 2.
				touchNum = ToolBox.limitBetween(touchNum - Main.m_gameScene.m_planetTouchCounter + 1, 0, 9999);
			}
			
			return Strings.get((touchNum>1) ? StringID.MD_TOUCH_PLANETS : StringID.MD_TOUCH_PLANET).Replace("%x",touchNum.ToString());
		
		case MissionType.LAND_TO :
			
			return Strings.get(StringID.MD_LAND_TO).Replace("%x", s_currentMissionPlanetName);
		
		case MissionType.VISIT_ATMOS :			
			int atmoNum = int.Parse(m.param[0]);
			if(realtimeCount)
			{
                // Same offset by one as TOUCH. When one visit or fewer remains, the singular text
                // has no number.
                atmoNum = ToolBox.limitBetween(atmoNum - Main.m_gameScene.m_atmoVisitCounter + 1, 0, 9999);				
			}
			
			return (atmoNum>1) ? Strings.get(StringID.MD_VISIT_ATMOS).Replace("%x", atmoNum.ToString()) : Strings.get(StringID.MD_VISIT_ATMO);
		
		case MissionType.FLY_LAPS_AROUND :

            int lapsNum = int.Parse(m.param[1]);

            // Remaining laps are shown only while the player is at the target planet, whose name
            // is the first parameter; otherwise the full lap target is shown.
            if (realtimeCount && Main.m_gameScene.m_flyingRabbid.m_currentPlanet != null && Main.m_gameScene.m_flyingRabbid.m_currentPlanet.m_name.Equals(m.param[0]))
            {
                lapsNum = ToolBox.limitBetween(lapsNum - Main.m_gameScene.m_flyingRabbid.m_currentLapCount, 0, 9999);
            }

			return Strings.get(lapsNum==1 ? StringID.MD_FLY_AROUND_TXT : StringID.MD_FLY_AROUND_TIMES_TXT).Replace("%x", lapsNum.ToString()).Replace("%y", s_currentMissionPlanetName);			  
		
		case MissionType.HIT :
		case MissionType.HIT_BURNING :
			int hitNum = int.Parse(m.param[0]);
			if(realtimeCount)
			{
				if(m.param[1].Equals("DUCK")){
					hitNum = ToolBox.limitBetween(hitNum - Main.m_gameScene.m_duckHitCounter, 0, 9999);
				}
				else if(m.param[1].Equals("COW")){
					hitNum = ToolBox.limitBetween(hitNum - Main.m_gameScene.m_cowHitCounter, 0, 9999);
				}
				else if(m.param[1].Equals("UFO")){
					hitNum = ToolBox.limitBetween(hitNum - Main.m_gameScene.m_ufoHitCounter, 0, 9999);
				}
				else if(m.param[1].Equals("MINE")){
					hitNum = ToolBox.limitBetween(hitNum - Main.m_gameScene.m_mineHitCounter, 0, 9999);
				}
			}
            // The second parameter names the target, and its counter is subtracted. Unknown
            // targets keep the full count and the duck string.
            StringID msgStringId = Missions.getHitMissionStringId(m.param[1], hitNum, type == MissionType.HIT_BURNING);
			
			return Strings.get(msgStringId).Replace("%x", hitNum.ToString());
			
		case MissionType.USE_BOOST :
            int boostTime = int.Parse(m.param[0]);
			if(realtimeCount)
			{
				// Boost time is kept in ticks, so dividing by 30 gives seconds.
				boostTime -= (int)(Main.m_gameScene.m_flyingRabbid.m_boostTime / 30f);
			}		
			return Strings.get(StringID.MD_USE_BOOST_FOR).Replace("%x", boostTime.ToString());
		
		case MissionType.TUT_SWIPE :
			return Strings.get(StringID.MD_TUT_LAUNCH);
		
		case MissionType.TUT_BOOST :			
			return Strings.get(StringID.MD_TUT_BOOST);
		
		case MissionType.SPEED :		
			string speedStr;
			if(!realtimeCount)
            {
                speedStr = Strings.get(StringID.MD_REACH_SPEED_OF).Replace("%x", m.param[0]);
            }
            else
            {
                // During the flight this shows current speed against the target instead of a
                // remaining amount.
                speedStr = Strings.get(StringID.MD_SPEED_OF_X_REACHED).Replace("%x", ((int)Main.m_gameScene.m_flyingRabbid.m_speedSpacemiles).ToString()).Replace("%y", m.param[0]);
            }			

            return speedStr;
		
		case MissionType.TIMED_LANDING :
			int tPar1;
			if(!realtimeCount)
            {
                tPar1 = int.Parse(m.param[1]);
            }
            else
            {
                // Remaining seconds are the limit minus elapsed seconds, e.g. limit 20 with 450
                // ticks gives 20 - 15 = 5. Below zero the failed text is used.
                tPar1 = int.Parse(m.param[1]) - (int)(Main.m_gameScene.m_ticksFromThrowStart / 30f);
            }			

            if (tPar1 >= 0)
            {
                return Strings.get(StringID.MD_LAND_IN_X_SECONDS).Replace("%x", s_currentMissionPlanetName).Replace("%y", tPar1.ToString());
			}
			else
			{
				return Strings.get(StringID.MD_LAND_IN_X_SECONDS_FAILED);	
			}

		case MissionType.TRIANGLE :			
			return Strings.get(StringID.MD_TRIANGLE);
		
		case MissionType.TIMED_FLY :

            string realtimeFlyDistanceStr;
            int tPar1_timedFly;
			if(!realtimeCount)
            {
                tPar1_timedFly = int.Parse(m.param[1]);
                realtimeFlyDistanceStr = m.param[0];
            }
            else
			{
                // Remaining time uses the same tick-to-second division as TIMED_LANDING, and
                // remaining distance is clamped to 0..9999.
                tPar1_timedFly = int.Parse(m.param[1]) - (int)(Main.m_gameScene.m_ticksFromThrowStart / 30f);
                realtimeFlyDistanceStr = ToolBox.limitBetween(int.Parse(m.param[0]) - (int)Main.m_gameScene.m_travelledDistance, 0, 9999).ToString();
            }

			if (tPar1_timedFly >= 0)
			{
                return Strings.get(StringID.MD_TIMED_FLY).Replace("%x", realtimeFlyDistanceStr.ToString()).Replace("%y", tPar1_timedFly.ToString());
			}
			else
			{
				return Strings.get(StringID.MD_TIMED_FLY_FAILED);	
			}
		
		case MissionType.RACE :
			
			return Strings.get(StringID.SWIPE_TO_RACE);
		
		case MissionType.EMPTY_FUEL_GAUGES:
		
            int gaugesToEmpty = int.Parse(m.param[0]);
            if (realtimeCount)
            {
                // Subtracts the number of fuel gauges emptied so far; exactly 1 picks the singular
                // string.
                gaugesToEmpty = int.Parse(m.param[0]) - Main.m_gameScene.m_flyingRabbid.EmptiedFuelTimes;
            }

			if(gaugesToEmpty == 1)
				return Strings.get(StringID.MD_EMPTY_FUEL_GAUGE).Replace("%x", gaugesToEmpty.ToString());
			else
				return Strings.get(StringID.MD_EMPTY_FUEL_GAUGES).Replace("%x", gaugesToEmpty.ToString());
		
		
		default :
			return null;		
		}       
	}

    /// <summary>
    /// Relies on the StringID layout for each target: the singular entry, the plural right after
    /// it, and the burning variants two entries further on. For example, COW with count 3 while
    /// burning gives MD_HIT_COW + 1 + 2. Unknown targets fall back to the duck entries.
    /// </summary>
    public static StringID getHitMissionStringId(string param, int count, bool burning)
    {
        StringID missionStringId = StringID.MD_HIT_DUCK;

        if (param.Equals("DUCK"))
        {
            missionStringId = StringID.MD_HIT_DUCK;
        }
        else if (param.Equals("COW"))
        {
            missionStringId = StringID.MD_HIT_COW;
        }
        else if (param.Equals("UFO"))
        {
            missionStringId = StringID.MD_HIT_UFO;
        }
        else if (param.Equals("MINE"))
        {
            missionStringId = StringID.MD_HIT_MINE;
        }

        if (count != 1)
        {
            missionStringId++;
        }

        if (burning)
        {
            missionStringId += 2;
        }

        return missionStringId;
    }

    /// <summary>
    /// Same offset scheme as getHitMissionStringId without a burning variant: COINS with count 5
    /// gives MD_COLLECT_COIN + 1. Unknown items fall back to the fuel entries.
    /// </summary>
    public static StringID getCollectMissionStringId(string param, int count)
    {
        StringID missionStringId = StringID.MD_COLLECT_FUEL_ORB;

        if (param.Equals("FUEL"))
        {
            missionStringId = StringID.MD_COLLECT_FUEL_ORB;
        }
        else if (param.Equals("COINS"))
        {
            missionStringId = StringID.MD_COLLECT_COIN;
        }

        if (count != 1)
        {
            missionStringId++;
        }          

        return missionStringId;
    }

    /// <summary>
    /// Counts completed flags among the loaded missions only.
    /// </summary>
    public static int getCompletedCount()
	{
		int count = 0;
		for(int i = 0, iLimit = missionCount; i < iLimit; i++)
		{
			count += (missions[i].completed ? 1 : 0);
		}
		return count;
	}

	/// <summary>
	/// Linear search by exact, case-sensitive name; a name with no match gives MissionType.UNKNOWN.
	/// </summary>
	public static MissionType getMissionType(string type)
	{
		for (int i = 0; i < missionTypeNames.Length; i++)
		{
			if(type.Equals (missionTypeNames[i]))
			{
				return (MissionType)i;
			}
		}
		return MissionType.UNKNOWN;
    }

    /// <summary>
    /// Stars newly gained by the last completion, i.e. earned beyond the previous best and never
    /// negative.
    /// </summary>
    static int s_realWonStars = 0;
    public static int RealWonStars { get { return s_realWonStars; } }

    /// <summary>
    /// Stars earned this run are compared with the stored best. Example: a best of 1 and 3 earned
    /// gives RealWonStars 2; 3 is saved, the star stat rises by 2, achievements are updated and the
    /// data is saved. Earning the best or less changes no stored stars, but the replay counts still
    /// increase. The active slot is always cleared, completion handling runs, and finishing the
    /// last mission of system 11 tells Main the game is finished.
    /// </summary>
    public static void setMissionAsComplete(int mId, int activeMissionId)
	{
		missions[mId].completed = true;       
                
        int earnedstars = getWonStarsCount();
        // Read before anything is written, so it holds the previous best; 0 means never completed.
        int prevWonStars = PlayerPrefs.GetInt(getMissionIdString(loadedMissionPack, mId));

        // Must run while prevWonStars is still the old best, because it uses that value for its
        // defaults.
        incrementMissionReplayedCount(mId, prevWonStars, earnedstars);

        s_realWonStars = Mathf.Max(0, earnedstars - prevWonStars);

        if (prevWonStars < earnedstars)
		{
            PlayerPrefs.SetInt(getMissionIdString(loadedMissionPack, mId), earnedstars);
            Options.stat_starCount += (earnedstars - prevWonStars);

            try
            {
				int solarSytemId = loadedMissionPack - 1;
                // Achievement field names are built from the one-based pack number. A name that
                // does not parse to an enum value throws, and the catch below logs it without
                // stopping the save.
                AchievementManager.Instance.TrackField(EnumUtils.Str2Enum<AchievementManager.TrackingField>("CollectedStarsInSolarSystem" + loadedMissionPack.ToString()), GetWonStars(solarSytemId), false);
                AchievementManager.TrackingField trackingField = EnumUtils.Str2Enum<AchievementManager.TrackingField>("FinishedLevelCountInSolarSystem" + loadedMissionPack.ToString());
                // Treats the mission id plus one as the number of levels finished in this system.
                int finishedLevelCount = mId + 1;

				// Only track the count when it is higher than the currently tracked value
                if (!AchievementManager.Instance.CounterTrackings.ContainsKey(trackingField)
                    || finishedLevelCount > AchievementManager.Instance.CounterTrackings[trackingField][false].Counter)
                {
                    AchievementManager.Instance.TrackField(trackingField, finishedLevelCount, false);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Could not track won stars for system id " + (loadedMissionPack-1) + ": " + e.Message);
            }

            // Saved only when the best star count went up.
            Main.saveImportantData();
        }

		activeMissions[activeMissionId] = -1;
        OnMissionCompleted();

        if (IsLastMission(loadedMissionPack - 1, mId))
        {
            ((Main)Object.FindObjectOfType(typeof(Main))).OnPlayerFinishedTheGame();
        }
	}

    // This function sets a nr of how many times you have got 1, 2 or 3 stars on a specific mission of a specific solar system.
    private static void incrementMissionReplayedCount(int mId, int prevStarsWon, int starsEarned)
    {
        // For each star level from 1 to the stars earned, one is added to that level's count. A
        // missing key defaults to 1 when the previous best already reached this run's stars,
        // otherwise to 0, and 0 becomes 1 for any level already reached before. Example: best 2,
        // earned 3, no keys yet: levels 1 and 2 go to 2, and level 3 goes to 1.
        for (int i = 1; i <= starsEarned; i++)
        {            
            int replayCount = PlayerPrefs.GetInt(getMissionIdString(loadedMissionPack, mId) + "_replayedCount_" + i, System.Convert.ToInt32(prevStarsWon >= starsEarned));

            if (replayCount == 0 && prevStarsWon >= i)
            {
                replayCount = 1;
            }

            replayCount++;
       
            PlayerPrefs.SetInt(getMissionIdString(loadedMissionPack, mId) + "_replayedCount_" + i, replayCount);      
        }       
    }

    public static int getReplayCount(int solarSystem, int mId, int starValue)
    {
        // Missing keys read as 1; solarSystem is zero-based and converted to the one-based key.
        int ret = PlayerPrefs.GetInt(getMissionIdString(solarSystem + 1, mId) + "_replayedCount_" + starValue, 1);
        return ret;
    }

    static bool IsLastMission(int p_solarSystemId, int p_missionId)
    {
        // Only the final mission of system 11 counts as the end of the game.
        return p_solarSystemId == 11 && p_missionId == GameDataBank.Instance.MissionsConfiguration.SolarSystems[p_solarSystemId].Missions.Count - 1;
    }

    /// <summary>
    /// Adds up the stored best stars for every mission in the config of p_systemId, which is
    /// zero-based.
    /// </summary>
    public static int GetWonStars(int p_systemId)
    {
        int result = 0;
        for (int missionId = 0; missionId < GameDataBank.Instance.MissionsConfiguration.SolarSystems[p_systemId].Missions.Count; missionId++)
        {
            result += GetWonStars(p_systemId, missionId);
        }
        return result;
    }

    public static int GetWonStars(int p_systemId, int p_missionId)
    {
        // Returns 0 for a mission never completed, because that is what PlayerPrefs.GetInt gives
        // for a missing key.
        return PlayerPrefs.GetInt(getMissionIdString(p_systemId + 1, p_missionId));
    }

    /// <summary>
    /// Marks the scene's last mission as succeeded and removes all objective indicators.
    /// </summary>
    static void OnMissionCompleted()
    {
        s_didCompleteMission = true;

        Main.m_gameScene.m_lastMissionSucceeded = true;

        ResetObjectIndicators();        
    }

    /// <summary>
    /// One star for finishing, plus one for each time objective the timer beat, capped at
    /// s_maxWonStarsPerMission. Example: objectives 30 and 45 with a timer of 40 give 2 stars;
    /// beating both gives 3. Objectives are read from the selected mission, not from a passed id.
    /// </summary>
    public static int getWonStarsCount()
	{
        int starCount = 1;

        List<GameDataBank.MissionTimeConfigurationClass> timeObjective = GetCurrentMissionParameters().TimeObjectives;

        foreach (GameDataBank.MissionTimeConfigurationClass singleTimeObjective in timeObjective)
        {
            if (Timer.TimerValue < singleTimeObjective.TimeObjective)
            {
                starCount++;
            }
        }

        return Mathf.Min(s_maxWonStarsPerMission, starCount);
    }

	public static bool isCurrentMissionTypeHitWhileBurning()
	{
		// Looks only at slot 0, the one slot updateActiveMissions fills.
		int mId = activeMissions[0];
		if (mId >= 0)
		{
			if(missions[mId].type == MissionType.HIT_BURNING)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Checks each active mission's goal against current GameScene state and completes it when the
	/// goal is met. Parameters are parsed again on every call, so they must be numeric wherever
	/// they are parsed. Some types set MissionDisplaySmall.refreshPanel so the live text is
	/// rebuilt.
	/// </summary>
	public static void update()
	{
		GameScene gameScene = Main.m_gameScene;
		
		for (int i = 0; i < MAX_ACTIVE_MISSIONS; i++)
		{
			int mId = activeMissions[i];
			if (mId >= 0)
			{
				Mission m = missions[mId];
				switch (m.type)
                {
                    case MissionType.FLY:						
						if (gameScene.m_travelledDistance > float.Parse(m.param[0]))
						{
							setMissionAsComplete(mId, i);
						}
						MissionDisplaySmall.refreshPanel = true;
						break;
					case MissionType.COLLECT:
                        if(gameScene.m_flyingRabbid.m_hasBeenLaunched){
						
						int mCounter = 0;
						if(m.param[1].Equals("FUEL")){
							mCounter = gameScene.m_collectedGasTanks;
						}
						else if(m.param[1].Equals("COINS")){
							mCounter = gameScene.m_collectedCoins;							
						}
						if (mCounter >= int.Parse(m.param[0]))
						{

							setMissionAsComplete(mId, i);
						}
					}
						break;
					case MissionType.STAY_OUT:					
					  	// The panel is refreshed only when the tick count is a multiple of 15.
					  	if((gameScene.m_maxStayOutTicks % 15) == 0){
							MissionDisplaySmall.refreshPanel = true;
						}
					  	float currStayOutSec = ((float)gameScene.m_maxStayOutTicks) / 30.0f;
						if (currStayOutSec > float.Parse(m.param[0]))
						{
							setMissionAsComplete(mId, i);
						}
						break;
					case MissionType.BURN_SECS:
						float currBurnSec = ((float)gameScene.m_maxBurnTicks) / 30.0f;
						if (currBurnSec > float.Parse(m.param[0]))
						{
							setMissionAsComplete(mId, i);
						}
						break;
					case MissionType.FLYBETWEEN:
						// Going past the window's upper bound sets m_throwCanEnd. Completion needs
						// that flag and a distance strictly inside the window.
						if (gameScene.m_travelledDistance > float.Parse(m.param[1]))
						{
							gameScene.m_throwCanEnd = true;
						}
					
						if (gameScene.m_throwCanEnd && (gameScene.m_travelledDistance > float.Parse(m.param[0])
						                                && gameScene.m_travelledDistance < float.Parse (m.param[1])))
						{
							setMissionAsComplete(mId, i);
						}
					
						MissionDisplaySmall.refreshPanel = true;
						break;
					case MissionType.TOUCH:
						// Offset by one like the description: target 3 completes once the counter
						// reaches 4.
						if (gameScene.m_planetTouchCounter - 1 >= int.Parse(m.param[0]))
						{
							setMissionAsComplete(mId, i);
						}
						break;	
					case MissionType.LAND_TO:						
						if (gameScene.m_throwCanEnd && gameScene.m_flyingRabbid.m_currentPlanet != null && gameScene.m_flyingRabbid.m_currentPlanet.m_name.Equals(m.param[0]))
						{
							setMissionAsComplete(mId, i);
						}
						break;
					case MissionType.VISIT_ATMOS:						
						if(gameScene.m_atmoVisitCounter - 1 >= int.Parse(m.param[0]))
						{
							setMissionAsComplete(mId, i);
						}
						break;
					case MissionType.FLY_LAPS_AROUND:						
						// Laps count only while the player is at the planet named by the first
						// parameter.
						if(gameScene.m_flyingRabbid.m_currentPlanet != null && gameScene.m_flyingRabbid.m_currentPlanet.m_name.Equals(m.param[0])
							&& gameScene.m_flyingRabbid.m_currentLapCount >= int.Parse(m.param[1])){
							setMissionAsComplete(mId, i);
						}
						break;
					case MissionType.HIT:
					case MissionType.HIT_BURNING:						
						// Only the counter for the target named in the second parameter is
						// compared with the first parameter.
						if(m.param[1].Equals("DUCK") && gameScene.m_duckHitCounter >= int.Parse(m.param[0])){
							setMissionAsComplete(mId, i);
						}
						if(m.param[1].Equals("COW") && gameScene.m_cowHitCounter >= int.Parse(m.param[0])){
							setMissionAsComplete(mId, i);
						}
						if(m.param[1].Equals("UFO") && gameScene.m_ufoHitCounter >= int.Parse(m.param[0])){
							setMissionAsComplete(mId, i);
						}
						if(m.param[1].Equals("MINE") && gameScene.m_mineHitCounter >= int.Parse(m.param[0])){
							setMissionAsComplete(mId, i);
						}
						break;
					case MissionType.USE_BOOST:
						if(((float)gameScene.m_flyingRabbid.m_boostTime / 30.0f) >= int.Parse(m.param[0])){
							setMissionAsComplete(mId, i);
						}
						break;
					case MissionType.TUT_SWIPE:
						// The swipe tutorial has a fixed goal of more than 400 units travelled.
						if(gameScene.m_travelledDistance > 400){
							setMissionAsComplete(mId, i);
						}
						break;
					case MissionType.TUT_BOOST:
						if(gameScene.m_starHitCounter >= 1){
							setMissionAsComplete(mId, i);
						}
						break;
					case MissionType.SPEED :
						if((int)gameScene.m_flyingRabbid.m_speedSpacemiles >= int.Parse(m.param[0])){
							setMissionAsComplete(mId, i);
						}
						MissionDisplaySmall.refreshPanel = true;
						break;
					case MissionType.TIMED_LANDING :
						// Needs a landing on the named planet that is allowed to end the throw,
						// with the float time left still zero or more.
						if (gameScene.m_throwCanEnd && gameScene.m_flyingRabbid.m_currentPlanet != null && gameScene.m_flyingRabbid.m_currentPlanet.m_name.Equals(m.param[0])
						    && int.Parse(m.param[1]) - ((float)gameScene.m_ticksFromThrowStart / 30f) >= 0)
						{
							setMissionAsComplete(mId, i);
						}
						MissionDisplaySmall.refreshPanel = true;
						break;
					case MissionType.PUSH :
						// Needs at least one pushable object, so a scene without any can never
						// complete this.
						if(gameScene.m_pushableObjectCount > 0 && gameScene.m_pushableObjectsLandedOnTargetPlanet == gameScene.m_pushableObjectCount)
						{
							setMissionAsComplete(mId, i);
						}
						break;
					case MissionType.TRIANGLE :
						if(gameScene.m_triangleCompleted)
						{
							setMissionAsComplete(mId, i);
						}
						break;
					case MissionType.TIMED_FLY :
						// Here the elapsed time is truncated to whole seconds before subtracting,
						// unlike TIMED_LANDING, which uses the float value.
						if (gameScene.m_travelledDistance > int.Parse(m.param[0])
						    && int.Parse(m.param[1]) - ((int)(gameScene.m_ticksFromThrowStart / 30f)) >= 0)
						{
							setMissionAsComplete(mId, i);
						}
						
						MissionDisplaySmall.refreshPanel = true;
						break;
					case MissionType.EMPTY_FUEL_GAUGES:
						if (gameScene.m_flyingRabbid.EmptiedFuelTimes >= int.Parse(m.param[0]))
						{
							setMissionAsComplete(mId, i);
						}
						break;   
				}
			}
		}
	}

	/// <summary>
	/// Reads straight from the config using Main's selected indices, not from the loaded missions
	/// array.
	/// </summary>
	public static GameDataBank.MissionParamTypeTimeConfigurationClass GetCurrentMissionParameters()
	{
		return GameDataBank.Instance.MissionsConfiguration.SolarSystems[Main.selectedSolarSystem].Missions[Main.selectedMission];
	}

    /// <summary>
    /// True when the selected mission's config lists the given option.
    /// </summary>
    public static bool HasOption(GameDataBank.MissionOptions p_missionOptions)
    {
        return GetCurrentMissionParameters().MissionOptions.Contains(p_missionOptions);
    }
}
