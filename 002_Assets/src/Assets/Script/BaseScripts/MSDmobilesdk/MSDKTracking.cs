/*
 * Collects game-session tracking values in public static fields and turns them into analytics
 * events. Gameplay code assigns the fields (timers, counters, page names, purchase details) and
 * then calls a logEvent_ method. Each such method copies the current values into a new string
 * dictionary, formats durations with getPrecisedTime, sends the dictionary through
 * MSDK.Analytics_TrackCustomEvt under one of the event-name constants, and mirrors it to
 * InfoConsole. Device facts (country, device id, network type, app version) are fetched into
 * fields by the set, get and initialize helpers, which ask MSDK or an Android Java plugin. The
 * events only read the fields, so whatever a field holds at call time is reported, including its
 * initial placeholder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


//Flow  : Start Session -> Shop Exit -> LevelStop -> TryStop  -> Stop Session  -> 

public static class MSDKTracking
{
    #region Connaissance Events
	/// <summary>
	/// Event names passed as the first argument of MSDK.Analytics_TrackCustomEvt; the numeric
	/// prefix is part of the string, so editing a value changes the event name that is sent.
	/// </summary>
	public const string FE_START_SESSION="1_START_SESSION";//Connaissance					//START_SESSION.xml
	public const string FE_SHOP_EXIT="10_SECONDARY_SHOP_EXIT";//Connaissance				//SHOP_EXIT.xml
	public const string FE_LEVEL_STOP="4_LEVEL_STOP";//Connaissance							//LEVEL_STOP.xml
	public const string FE_TRY_STOP="22_TRY_STOP";//Connaissance							//TRY_STOP.xml
	public const string FE_STOP_SESSION="2_STOP_SESSION";//Connaissance					//STOP_SESSION.xml
	public const string FE_RABBIT_MGMT="25_RABBIT_MGMT";//Connaissance						//RABBIT_MGMT.xml
	#endregion

    /// <summary>
    /// Unlike the other names this one has no numeric prefix; logEvent_RABBIT_POS also passes it to
    /// ToolBox.DictionaryToString, where the other events pass a literal.
    /// </summary>
    public const string FE_RABBIT_POS="RABBIT_POS";
    public const string FE_SECONDARY_STORE_PURCHASE="9_SECONDARY_STORE_PURCHASE";//Monetisation
    public const string FE_AUTHENTIFICATION="3_AUTHENTIFICATION";	//Business					//AUTHENTIFICATION.xml
	public const string FE_IAP="7_IAP";//Business
	public const string FE_VIRALITY="14_VIRALITY";//Business
	public const string FE_ERRORS="15_ERRORS";//Business

    #region Achievement and PAD
    public const string FE_ACHIEVEMENTS="24_ACHIEVEMENTS";	//Connaissance				//ACHIEVEMENTS.xml
	public const string FE_PAD="28_PAD";	//Connaissance									//PAD.xml
    #endregion



    public const  string Unknown_Text="UNKNOWN VALUE";
	/// <summary>
	/// Page names reported as PagePrevious and PageNext by RABBIT_MGMT and ERRORS; previousPage
	/// starts null, so RABBIT_MGMT sends null while ERRORS turns it into an empty string.
	/// </summary>
	public  static  string  previousPage;
	/// <summary>
	/// Item levels on entering and leaving, reported by logEvent_RABBIT_MGMT as BeatingLvl and
	/// PropelerLvl values.
	/// </summary>
	public  static 	int     battingLVLEntering;
	public  static 	int     battingLVLLeaving;
	public  static 	int     propelerLVLEntering;
	public  static 	int     propelerLVLLeaving;
	public  static  string 	nextPage="Start Game";
	/// <summary>
	/// Details of the last soft-currency purchase, read by logEvent_SECONDARY_STORE_PURCHASE;
	/// softCurrencyBuyingCount is also reported by START_SESSION and SHOP_EXIT.
	/// </summary>
	public  static  string 	ItemID;
	public  static 	string 	whereSpent;
	public  static int   	softCurrencyValue;
	public  static int     	softCurrencyBuyingCount=0;
    /// <summary>
    /// Duration of the current try, sent as TryTime by TRY_STOP and as TryTimeFromStart by
    /// RABBIT_POS; resetLevelStop zeroes it.
    /// </summary>
    public  static TimeSpan tryTime;
    public static   int     LastMission;
    /// <summary>
    /// Reported as SessionNumber by ACHIEVEMENTS and as Session_nb by PAD.
    /// </summary>
    public static   int     SessionId;

    /// <summary>
    /// Shop counters reported by SHOP_EXIT; numStoreVisit also goes into STOP_SESSION and IAP.
    /// </summary>
    public  static 	int     totalCoinsSpentInShop=0;
    /// <summary>
    /// Sent twice by RABBIT_POS, as FlurryId and UserId, and stays empty until something assigns
    /// it.
    /// </summary>
    public  static string 	USER_ID=string.Empty;
    public static   int     numItemBought=0;
    /// <summary>
    /// Start instants subtracted from DateTime.Now by the calculate* helpers; a DateTime field that
    /// is never assigned holds DateTime.MinValue, so the elapsed time would cover everything since
    /// year 1.
    /// </summary>
    public  static  DateTime enteredTimeInShop;
    public  static  int     numStoreVisit=0;
    public  static  int     numRefuel=0;
    public  static  DateTime enteredInMenuTime;
    public  static DateTime firstTimeMissionStart;
    /// <summary>
    /// These durations are only read and formatted here, by LEVEL_STOP and STOP_SESSION; of them,
    /// only MissionTime is cleared, by resetLevelStop.
    /// </summary>
    public  static TimeSpan MissionTime=TimeSpan.Zero;
    public  static DateTime firstTryStartTime;
    public  static TimeSpan levelsTime=TimeSpan.Zero;
    public  static TimeSpan totalLevelsTime=TimeSpan.Zero;
    public  static bool     isInSession=false;
    public  static string 	Country="UNKNOWN";
    public  static DateTime firstLaunchTime=DateTime.MinValue;
    public  static TimeSpan timeSpentInShop=TimeSpan.Zero;
    public  static TimeSpan shopTime=TimeSpan.Zero;
    public  static TimeSpan totalShopTime=TimeSpan.Zero;
    public  static TimeSpan menuTime=TimeSpan.Zero;
    public  static bool 	enteredInMenu=false;
    public  static TimeSpan totalMenuTime=TimeSpan.Zero;
    public  static TimeSpan totalTimePlayed=TimeSpan.Zero;
    public  static TimeSpan SessionPlaytime=TimeSpan.Zero;
    /// <summary>
    /// Placeholder until setPhoneID stores the device id; sent as ApplicationID by RABBIT_MGMT,
    /// AUTHENTIFICATION, IAP, VIRALITY, ERRORS and ACHIEVEMENTS.
    /// </summary>
    public  static string 	uniqueID="UNKNOWN";
    /// <summary>
    /// Tries are numbered from 1; resetLevelStop restores 1, LEVEL_STOP sends the current value as
    /// NbOfTries, and TRY_STOP and RABBIT_POS send it as the try number.
    /// </summary>
    public  static int     	TryID=1;
    public  static bool 	isMissionRetried=false;
    /// <summary>
    /// The default strings here (NA, others, confirm, Failed, Not Purchased) are sent unchanged
    /// when nothing assigns these fields before the matching event.
    /// </summary>
    public  static  string 	networkType="NA";//WAN/LAN/NA
    public  static string 	userAuthentificationType="others";//facebook/others
    public  static string 	userAction="confirm";//confirm/cancel
    public  static string 	authentificationError="NA";
    public  static float 	moneySpent = 0f;
    public  static string 	moneyCurrency = "NA";
    public  static string 	packID = "Not Purchased";
    public  static string 	offerType = "NA";
    public  static string	vallaraTransactionID = "NA";
    public  static string 	storeAction="Failed";//Success/Failed
    public  static string 	ErrorID="NA";
    public  static string 	sharingMedia="NA";//Facebook/URL/Others
    public  static string 	sharingAction="NA";//Post/Share
    /// <summary>
    /// Overwritten by each getAppVersion call before it is returned.
    /// </summary>
    private static string 	appVersion="1.0.0";
    /// <summary>
    /// achievementID goes to ACHIEVEMENTS; numOfAchievements and totalHardMoneySpent go to
    /// START_SESSION, and totalHardMoneySpent also goes to SHOP_EXIT.
    /// </summary>
    public  static string 	achievementID;
    public  static int     	numOfAchievements;
    public  static float 	totalHardMoneySpent;
    public  static int     	consecutiveWins;
    public  static int     	numOfLevelsPlayed;


    /// <summary>
    /// Determines whether this instance has internet.
    /// </summary>
    /// <returns><c>true</c> if this instance has internet; otherwise, <c>false</c>.</returns>
		public static bool hasInternet()
		{
				//If the user is connected to Wifi, internetReachability is NetworkReachability.ReachableViaLocalAreaNetwork.
			return !(Application.internetReachability == NetworkReachability.NotReachable);
		}



    /// <summary>
    /// Resets the level stop.
    /// </summary>
    public static void resetLevelStop()
    {
        // Clears the per-mission values that LEVEL_STOP and TRY_STOP report; running this before
        // those events would make them report zero times, zero refuels and try 1.
        MissionTime=TimeSpan.Zero;
        numRefuel=0;
        TryID=1;
        tryTime=TimeSpan.Zero;
    }


    /// <summary>
    /// Initializes country,phone id and connection type.
    /// </summary>
    public static void initializeCountryUniqueIdNetworkType()
    {
        // Device id and country come from MSDK first; the network type then comes from the Android
        // plugin's checknetworkStatus, which is given the current Unity activity.
        setPhoneID();
        setCountry();

        // The plugin class is outside the using blocks, so it is disposed by hand once the
        // activity call has finished.
        AndroidJavaClass javaClass = new AndroidJavaClass ("com.valdemex.NetworkState");
        using(AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject>("currentActivity")) 
        { 
            networkType=javaClass.CallStatic<string>("checknetworkStatus", activity) ?? "NA"; // no answer without the plugin: not available
        }
        javaClass.Dispose();
    }


    public static string getAppVersion()
    {
        AndroidJavaClass javaClass=new AndroidJavaClass ("com.valdemex.NetworkState");
        using(AndroidJavaClass unity=new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using(AndroidJavaObject activity=unity.GetStatic<AndroidJavaObject>("currentActivity")) 
        { 
            // The plugin answer replaces the cached field on every call; no null fallback is
            // applied here, unlike the network type.
            appVersion= javaClass.CallStatic<string>("getAppVersion", activity);
        }
        javaClass.Dispose();
        return appVersion;
    }


    /// <summary>
    /// Calculates the total menu time.
    /// </summary>
    /// <returns>The total menu time.</returns>
	public  static TimeSpan calculateTotalMenuTime(){
		// Each calculate* helper returns local time now minus a stored start instant, so the start
		// field must be set first; for example, a start of 10:00:00 and a current time of
		// 10:02:30.25 give 00:02:30.2500000.
		return DateTime.Now-enteredInMenuTime;
	}


    /// <summary>
    /// Calculates the total played time.
    /// </summary>
    /// <returns>The total played time.</returns>
	public  static TimeSpan calculateTotalPlayedTime(){
		// Measured from firstLaunchTime, which stays DateTime.MinValue until assigned.
		return DateTime.Now-firstLaunchTime;
	}



    /// <summary>
    /// Calculates the timespent in shop.
    /// </summary>
    /// <returns>The timespentin shop.</returns>
	public  static TimeSpan calculateTimespentinShop(){
		return DateTime.Now-enteredTimeInShop;
	}


    /// <summary>
    /// Calculates the mission time.
    /// </summary>
    /// <returns>The mission time.</returns>
    public  static TimeSpan calculateMissionTime(){
        return DateTime.Now-firstTimeMissionStart;
    }

    /// <summary>
    /// Calculates the try time.
    /// </summary>
    /// <returns>The try time.</returns>
    public  static TimeSpan calculateTryTime(){
        return DateTime.Now-firstTryStartTime;
    }


    /// <summary>
    /// Sets the country.
    /// </summary>
    /// <returns>The country.</returns>
	public static string setCountry()
	{	

        // Caches MSDK's device country code in Country, replacing UNKNOWN, and logs it in every
        // build type.
        Country = MSDK.DeviceCountryCode();

        Debug.Log("Locale Country  "+Country);
		return Country;

	}

    /// <summary>
    /// Sets device ID.
    /// </summary>
    /// <returns>The phone I.</returns>
	public static string setPhoneID()
	{

		// Caches the MSDK device id; the events read uniqueID instead of calling this again.
		uniqueID = MSDK.DeviceUDID();
		return uniqueID;
	}


    /// <summary>
    /// Gets the precised time.
    /// </summary>
    /// <returns>The precised time.</returns>
    /// <param name="time">Time.</param>
	public static string getPrecisedTime(TimeSpan time)
	{
		// Zero short-circuits to a fixed string that matches TimeSpan.Zero's own text.
		if (time == TimeSpan.Zero) {
			return "00:00:00";
		}

		// TimeSpan.ToString yields [d.]hh:mm:ss[.fffffff], so splitting on '.' leaves the
		// seven-digit fraction as the last part when there is one.
		string[] timeParts = time.ToString().Split('.');
		// The last part is the fraction only when the span has a partial second, so only then is
		// it cut to two digits; whole-second spans keep the day prefix intact. For example,
		// 1:02:03.5 becomes 01:02:03.5000000 and then 01:02:03.50, while 1 day 2:03:04 stays
		// 1.02:03:04.
		if (time.Ticks % TimeSpan.TicksPerSecond != 0) {
			timeParts[timeParts.Length - 1] = timeParts[timeParts.Length - 1].Substring(0, 2);
		}
		return String.Join(".", timeParts);
	}






	/// <summary>
	/// Reports device context and lifetime totals; totalTimePlayed is sent as stored and is not
	/// recomputed through calculateTotalPlayedTime.
	/// </summary>
	public static void logEvent_START_SESSION()
	{
		Dictionary<string,string> tParams=new Dictionary<string,string>();
		tParams.Add("Country",Country);	
		tParams.Add("ConnectionType",networkType);
		tParams.Add("GlobalPlaytime",string.Empty+getPrecisedTime(totalTimePlayed));
		tParams.Add("TotalSoftMoneySpent",string.Empty+softCurrencyBuyingCount);
		tParams.Add("TotalHardMoneySpent",string.Empty+totalHardMoneySpent);
		tParams.Add("NbOfAchievements",string.Empty+numOfAchievements);

		// The per-key dump runs only in development builds on a device, never in the editor, and
		// the event is sent either way.
		if(Debug.isDebugBuild && !Application.isEditor){
			foreach(KeyValuePair<string,string> pair in tParams) {
				Debug.Log("DIR_START_SESSION "+pair.Key.ToString()+"  "+pair.Value);
			}
		}
		// After sending, the same dictionary is formatted by ToolBox.DictionaryToString for
		// InfoConsole's Trackings category, so the on-screen copy matches what was sent.
		MSDK.Analytics_TrackCustomEvt(FE_START_SESSION,tParams,false);
		InfoConsole.Log( ToolBox.DictionaryToString( tParams, "START_SESSION" ), InfoConsoleCategory.Trackings );

    }
    public static void logEvent_SHOP_EXIT()
	{	
        Dictionary<string,string> tParams=new Dictionary<string,string>();
		tParams.Add("ConnectionType",networkType);
        // Mission labels add 1 to the selected world and mission indices, so indices 0 and 2 read
        // World 1, Mission 3; both keys here are built from the current selection.
        tParams.Add("LastMissionPlayed","World "+(Main.selectedSolarSystem+1)+", Mission "+(Main.selectedMission+1));
        tParams.Add("BestMissionCompleted","World "+(Main.selectedSolarSystem+1)+", Mission "+(Main.selectedMission+1));
		tParams.Add("TimeSpent",string.Empty+getPrecisedTime(timeSpentInShop));
		// CoinsAvailable is the coin balance at exit, while CoinsSpent is the shop counter
		// totalCoinsSpentInShop.
		tParams.Add("CoinsAvailable",string.Empty+Options.s_coins);
		tParams.Add("CoinsSpent",string.Empty+totalCoinsSpentInShop);
		tParams.Add("NbStoreVisits",string.Empty+numStoreVisit);
		tParams.Add("NbItemBought",string.Empty+numItemBought);
		tParams.Add("TotalCoinSpent",string.Empty+softCurrencyBuyingCount);
		tParams.Add("TotalHardCurrencySpent",string.Empty+totalHardMoneySpent);

		if(Debug.isDebugBuild && !Application.isEditor){
			foreach(KeyValuePair<string,string> pair in tParams) {
				Debug.Log("DIR_SECONDARY_SHOP_EXIT "+pair.Key.ToString()+"  "+pair.Value);
			}
		}
		MSDK.Analytics_TrackCustomEvt(FE_SHOP_EXIT,tParams,false);
		InfoConsole.Log( ToolBox.DictionaryToString( tParams, "SHOP_EXIT" ), InfoConsoleCategory.Trackings );
    }



    public static void logEvent_LEVEL_STOP()
	{
		Dictionary<string,string> tParams=new Dictionary<string,string>();
        tParams.Add("MissionId","World "+(Main.selectedSolarSystem+1)+", Mission "+(Main.selectedMission+1));
		tParams.Add("NbOfTries",string.Empty+TryID);
		// A win is reported as the star count plus " Star" (for example 3 Star), and a loss as "
		// Failure" with its leading space.
		if(Main.m_gameScene.m_lastMissionSucceeded){
			tParams.Add("MissionOutcome",string.Empty+Missions.getWonStarsCount()+" Star");
		}else{
			tParams.Add("MissionOutcome"," Failure");
		}
		tParams.Add("MissionTime",string.Empty+getPrecisedTime(MissionTime));
		// MissionCoins adds the mission-earned coins to the collected ones, while LevelCoins keeps
		// only the collected coins; 40 collected and 10 earned give 50 and 40.
		tParams.Add("MissionCoins",string.Empty+(Main.m_gameScene.m_collectedCoins+Main.m_gameScene.m_missionCoinsEarned));
		tParams.Add("LevelCoins",string.Empty+Main.m_gameScene.m_collectedCoins);
		tParams.Add("NbRefuel",string.Empty+numRefuel);

		if(Debug.isDebugBuild && !Application.isEditor){
			foreach(KeyValuePair<string,string> pair in tParams) {
				Debug.Log("DIR_LEVEL_STOP "+pair.Key.ToString()+"  "+pair.Value);
			}
		}
		MSDK.Analytics_TrackCustomEvt(FE_LEVEL_STOP,tParams,false);
		InfoConsole.Log( ToolBox.DictionaryToString( tParams, "LEVEL_STOP" ), InfoConsoleCategory.Trackings );
    }



    /// <summary>
    /// Reads TryID and tryTime as they stand, so they must still describe the try that just ended
    /// when this runs.
    /// </summary>
    public static void logEvent_TRY_STOP()
	{
		Dictionary<string,string> tParams=new Dictionary<string,string>();
		tParams.Add("TryID",string.Empty+TryID);
		if(Main.m_gameScene.m_lastMissionSucceeded){
			tParams.Add("TryOutput",string.Empty+Missions.getWonStarsCount()+" Star");
		}else{
			tParams.Add("TryOutput"," Failure");
		}
		tParams.Add("TryTime",string.Empty+getPrecisedTime(tryTime));
		tParams.Add("TryCoins",string.Empty+Main.m_gameScene.m_collectedCoins);
        tParams.Add("TryGas",string.Empty+Main.m_gameScene.m_collectedGasTanks);
		// Item levels are shifted by 1 for display, so level 0 is reported as 1.
		tParams.Add("MissionRabbitStick",string.Empty+(RabbidItems.getBatItemLevel(false)+1));
		tParams.Add("MissionRabbitPropeler",string.Empty+(RabbidItems.getRocketItemLevel(false)+1));
		tParams.Add("NbRefuel",string.Empty+numRefuel);
        tParams.Add("MissionID","World "+(Main.selectedSolarSystem+1)+", Mission "+(Main.selectedMission+1));
        if(Debug.isDebugBuild && !Application.isEditor){
			foreach(KeyValuePair<string,string> pair in tParams) {
				Debug.Log("DIR_TRY_STOP "+pair.Key.ToString()+"  "+pair.Value);
			}
		}	
		MSDK.Analytics_TrackCustomEvt(FE_TRY_STOP,tParams,false);
		InfoConsole.Log( ToolBox.DictionaryToString( tParams, "TRY_STOP" ), InfoConsoleCategory.Trackings );
    }
    /// <summary>
    /// Session-end summary; every duration goes through getPrecisedTime, and the session and total
    /// fields are reported side by side exactly as stored.
    /// </summary>
    public static void logEvent_STOP_SESSION()
	{		
		Dictionary<string,string> tParams=new Dictionary<string,string>();
		tParams.Add("NbStoreVisit",string.Empty+numStoreVisit);
		tParams.Add("GlobalPlaytime",string.Empty+getPrecisedTime(totalTimePlayed));
		tParams.Add("SessionPlaytime",string.Empty+getPrecisedTime(SessionPlaytime));
		tParams.Add("MenuTime",string.Empty+getPrecisedTime(menuTime));
		tParams.Add("LevelsTime",string.Empty+getPrecisedTime(levelsTime));
		tParams.Add("ShopTime",string.Empty+getPrecisedTime(shopTime));
		tParams.Add("TotalMenuTime",string.Empty+getPrecisedTime(totalMenuTime));
		tParams.Add("TotalLevelsTime",string.Empty+getPrecisedTime(totalLevelsTime));
		tParams.Add("TotalShopTime",string.Empty+getPrecisedTime(totalShopTime));
		tParams.Add("PlayerCoins",string.Empty+Options.s_coins);

		if(Debug.isDebugBuild && !Application.isEditor){
			foreach(KeyValuePair<string,string> pair in tParams) {
				Debug.Log("DIR_STOP_SESSION "+pair.Key.ToString()+"  "+pair.Value);
			}
		}
		MSDK.Analytics_TrackCustomEvt(FE_STOP_SESSION,tParams,false);
		InfoConsole.Log( ToolBox.DictionaryToString( tParams, "STOP_SESSION" ), InfoConsoleCategory.Trackings );
    }



    public static void logEvent_RABBIT_MGMT()
	{
		Dictionary<string,string> tParams=new Dictionary<string,string>();
		tParams.Add("ApplicationID",string.Empty+uniqueID);
		tParams.Add("BeatingLvlEntering",string.Empty+battingLVLEntering);
		tParams.Add("BeatingLvlLeaving",string.Empty+battingLVLLeaving);
		tParams.Add("PropelerLvlEntering",string.Empty+propelerLVLEntering);
		tParams.Add("PropelerLvlLeaving",string.Empty+propelerLVLLeaving);
		// Added without conversion, so an unset previousPage is sent as a null value.
		tParams.Add("PagePrevious",previousPage);
		tParams.Add("PageNext",nextPage);
        tParams.Add("LastMissionPlayed","World "+(Main.selectedSolarSystem+1)+", Mission "+(Main.selectedMission+1));
		if(Debug.isDebugBuild && !Application.isEditor){
			foreach(KeyValuePair<string,string> pair in tParams) {
				Debug.Log("DIR_RABBIT_MGMT "+pair.Key.ToString()+"  "+pair.Value);
			}
		}	
		MSDK.Analytics_TrackCustomEvt(FE_RABBIT_MGMT,tParams,false);
		InfoConsole.Log( ToolBox.DictionaryToString( tParams, "RABBIT_MGMT" ), InfoConsoleCategory.Trackings );
    }




    /// <summary>
    /// Unlike the other events, this one has no debug dump; SystemID is the raw selected index,
    /// while MissionID uses the 1-based label.
    /// </summary>
    public static void logEvent_RABBIT_POS()
    {
        Dictionary<string,string> tParams=new Dictionary<string,string>();
        tParams.Add("FlurryId",string.Empty+USER_ID);//Telemetry only
        tParams.Add("UserId",string.Empty+USER_ID);//Telemetry only
        // The batter position's x and y use float's default string conversion.
        tParams.Add("TryPosX",string.Empty+Main.m_gameScene.m_batterLocation.x);
        tParams.Add("TryPosY",string.Empty+Main.m_gameScene.m_batterLocation.y);
        tParams.Add("TryNumber",string.Empty+TryID);//Telemetry only
        tParams.Add("MissionID","World "+(Main.selectedSolarSystem+1)+", Mission "+(Main.selectedMission+1));
        tParams.Add("SystemID",string.Empty+Main.selectedSolarSystem); //Telemetry only
        tParams.Add("TryTimeFromStart",string.Empty+getPrecisedTime(tryTime));	
        MSDK.Analytics_TrackCustomEvt(FE_RABBIT_POS,tParams,false);
        InfoConsole.Log( ToolBox.DictionaryToString( tParams, FE_RABBIT_POS ), InfoConsoleCategory.Trackings );
    }



    public static void logEvent_SECONDARY_STORE_PURCHASE()
	{
		GameScene gs = Main.m_gameScene;
		Dictionary<string,string> tParams=new Dictionary<string,string>();	
		tParams.Add("ItemID",string.Empty+ItemID);
		tParams.Add("SoftCurrencyValue",string.Empty+softCurrencyValue);
		tParams.Add("WhereSpent",string.Empty+whereSpent);	
		tParams.Add("GlobalPlaytime",string.Empty+getPrecisedTime(totalTimePlayed));
		// MissionID is filled only while the game scene is current and its state machine is in
		// state_game; purchases made from menus or in other states send an empty string.
		if((Main.m_sceneManager.getCurrentScene()==Main.m_gameScene) && (gs.m_stateMachine.getCurrentState()==gs.state_game)) {
            tParams.Add("MissionID", "World " + (Main.selectedSolarSystem + 1) + ", Mission " + (Main.selectedMission + 1));
		}else{	
			tParams.Add("MissionID",string.Empty);
		}
		tParams.Add("SoftCurrencyBuyingCount",string.Empty+softCurrencyBuyingCount);
		if(Debug.isDebugBuild && !Application.isEditor){
			foreach(KeyValuePair<string,string> pair in tParams) {
				Debug.Log("DIR_SECONDARY_STORE_PURCHASE "+pair.Key.ToString()+"  "+pair.Value);
			}
		}
		MSDK.Analytics_TrackCustomEvt(FE_SECONDARY_STORE_PURCHASE,tParams,false);
		InfoConsole.Log( ToolBox.DictionaryToString( tParams, "SECONDARY_STORE_PURCHASE" ), InfoConsoleCategory.Trackings );

    }


    /// <summary>
    /// Sends the authentication fields as currently set; unless they are assigned, the values are
    /// others, confirm and NA.
    /// </summary>
    public static void logEvent_AUTHENTIFICATION()
	{
		Dictionary<string,string> tParams=new Dictionary<string,string>();	
		tParams.Add("ApplicationID",string.Empty+uniqueID);
		tParams.Add("UserAuthentification",userAuthentificationType);
		tParams.Add("UserAction",userAction);
		tParams.Add("AuthentificationError",authentificationError);
		if(Debug.isDebugBuild && !Application.isEditor){
			foreach(KeyValuePair<string,string> pair in tParams) {
				Debug.Log("DIR_AUTHENTIFICATION "+pair.Key.ToString()+"  "+pair.Value);
			}
		}
		MSDK.Analytics_TrackCustomEvt(FE_AUTHENTIFICATION,tParams,false);
		InfoConsole.Log( ToolBox.DictionaryToString( tParams, "AUTHENTIFICATION" ), InfoConsoleCategory.Trackings );
    }


    public static void logEvent_IAP()
	{
		Dictionary<string,string> tParams=new Dictionary<string,string>();	
		tParams.Add("ApplicationID",string.Empty+uniqueID);
		tParams.Add("StoreAction",string.Empty+storeAction);
		tParams.Add("MoneyCurrency",string.Empty+moneyCurrency);
		// The float amount is converted with the current culture's default format, so the decimal
		// separator follows the device locale.
		tParams.Add("MoneySpent",string.Empty+moneySpent);
		tParams.Add("GlobalPlaytime",string.Empty+getPrecisedTime(totalTimePlayed));
		tParams.Add("StoreVisits",string.Empty+numStoreVisit);
		tParams.Add("PackID",string.Empty+packID);
		tParams.Add("OfferType",string.Empty+offerType);
		tParams.Add("VallaraTransactionID",string.Empty+vallaraTransactionID);
		if(Debug.isDebugBuild && !Application.isEditor){
			foreach(KeyValuePair<string,string> pair in tParams) {
				Debug.Log("DIR_IAP "+pair.Key.ToString()+"  "+pair.Value);
			}
		}
		MSDK.Analytics_TrackCustomEvt(FE_IAP,tParams,false);
		InfoConsole.Log( ToolBox.DictionaryToString( tParams, "IAP" ), InfoConsoleCategory.Trackings );
    }


    /// <summary>
    /// Sharing media and action are sent as set, and both default to NA.
    /// </summary>
    public static void logEvent_VIRALITY()
	{
		Dictionary<string,string> tParams=new Dictionary<string,string>();	
		tParams.Add("ApplicationID",string.Empty+uniqueID);
		tParams.Add("SharingMedia",string.Empty+sharingMedia);
		tParams.Add("SharingAction",string.Empty+sharingAction);
		if(Debug.isDebugBuild && !Application.isEditor){
			foreach(KeyValuePair<string,string> pair in tParams) {
				Debug.Log("DIR_VIRALITY "+pair.Key.ToString()+"  "+pair.Value);
			}
		}
		MSDK.Analytics_TrackCustomEvt(FE_VIRALITY,tParams,false);
		InfoConsole.Log( ToolBox.DictionaryToString( tParams, "VIRALITY" ), InfoConsoleCategory.Trackings );
    }



    public static void logEvent_ERRORS()
	{	
		
		Dictionary<string,string> tParams=new Dictionary<string,string>();	
		tParams.Add("ApplicationID",string.Empty+uniqueID);
		tParams.Add("ErrorID",ErrorID);
        // The mission label reflects the selection at the time of the error, whether or not a
        // mission is running.
        tParams.Add("LastMissionPlayed","World "+(Main.selectedSolarSystem+1)+", Mission "+(Main.selectedMission+1));
		tParams.Add("PagePrevious",string.Empty + previousPage);
		tParams.Add("PageNext",string.Empty + nextPage);
		if(Debug.isDebugBuild && !Application.isEditor)
        {
			foreach(KeyValuePair<string,string> pair in tParams) 
            {
				Debug.Log("DIR_ERRORS "+pair.Key.ToString()+"  "+pair.Value);
			}
		}
		MSDK.Analytics_TrackCustomEvt(FE_ERRORS,tParams,false);
		InfoConsole.Log( ToolBox.DictionaryToString( tParams, "ERRORS" ), InfoConsoleCategory.Trackings );
    }



    public static void logEvent_ACHIEVEMENTS()
	{
		Dictionary<string,string> tParams=new Dictionary<string,string>();	
		tParams.Add("ApplicationID",string.Empty+uniqueID);
		tParams.Add("AchievementID",achievementID);
		tParams.Add("GlobalPlaytime",string.Empty+getPrecisedTime(totalTimePlayed));	
		// SessionId is sent as an integer string; GlobalPlaytime is the stored total, as in
		// START_SESSION.
		tParams.Add("SessionNumber",string.Empty+SessionId);

		if(Debug.isDebugBuild && !Application.isEditor){
			foreach(KeyValuePair<string,string> pair in tParams) {
				Debug.Log("DIR_ACHIEVEMENTS "+pair.Key.ToString()+"  "+pair.Value);
			}
		}
		MSDK.Analytics_TrackCustomEvt(FE_ACHIEVEMENTS,tParams,false);
		InfoConsole.Log( ToolBox.DictionaryToString( tParams, "ACHIEVEMENTS" ), InfoConsoleCategory.Trackings );
    }
    public static void logEvent_PAD()
	{
		Dictionary<string,string> tParams=new Dictionary<string,string>();	
		// Joins the connected joystick names with " , " after a fixed prefix; names A and B give
		// Connected Controllers: A , B, and with no controllers only the prefix remains.
		string padIDs = "Connected Controllers: ";
		for(int i=0; i<Input.GetJoystickNames().Length; i++)
		{
			if(i== Input.GetJoystickNames().Length-1)
				padIDs += Input.GetJoystickNames()[i];
			else
				padIDs = padIDs + Input.GetJoystickNames()[i] + " , ";
		}
		tParams.Add("Last_Map","World "+(Main.selectedSolarSystem+1)+", Mission "+(Main.selectedMission+1));
		tParams.Add("Pad_ID",padIDs);
		tParams.Add("Session_nb",string.Empty+SessionId);
		// XP carries the stored star count from Options.
		tParams.Add("XP",string.Empty+Options.stat_starCount);
		// This dump runs in every build, unlike the debug-only dumps of the other events.
		foreach(KeyValuePair<string,string> pair in tParams) {
			Debug.Log("DIR_PAD "+pair.Key.ToString()+"  "+pair.Value);
		}

		MSDK.Analytics_TrackCustomEvt(FE_PAD,tParams,false);
		InfoConsole.Log( ToolBox.DictionaryToString( tParams, "PAD" ), InfoConsoleCategory.Trackings );
    }
}
