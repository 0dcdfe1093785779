/*
 * Wraps the AdColony SDK for the game. Initialize stores the ids, registers the three callbacks
 * and configures the SDK. showVideoAd and offerV4VC start coroutines that show an ad once one is
 * available. While an ad runs, input is blocked and a flag makes Update flush touches every frame.
 * The finish and reward callbacks clear both.
 */
using UnityEngine;
using System.Collections;

public class AdcolonyMain : MonoBehaviour {
	
		
	
	string version;
	string appId;
	string zoneId1;
	string v4vcId;
	
	bool isGameMusicOn;
	
	bool resetTouchInput;
	string m_currentState;
	
    void OnLevelWasLoaded() 
	{
		
	}
	
	
	// Use this for initialization
	void Awake()
	{
		// Keeps this object alive across scene loads so the registered callbacks still have a live
		// target.
		DontDestroyOnLoad(transform.gameObject);
	}
	
	void Update()
	{
		// Set by OnVideoStarted and offerV4VCRoutine, and cleared by OnVideoFinished and
		// OnV4VCResult.
		if(resetTouchInput)
			FTouchManager.flushTouches();
	}
	
	// version, appId, zone1, v4vc 
	public void Initialize(string version, string appId, string zoneId1, string v4vcId)
	{
		this.version = version;
		this.appId = appId;
		this.zoneId1 = zoneId1;
		this.v4vcId = v4vcId;
		
		AdColony.OnVideoStarted =  new AdColony.VideoStartedDelegate(OnVideoStarted);
		AdColony.OnVideoFinished =  new AdColony.VideoFinishedDelegate(OnVideoFinished);
		AdColony.OnV4VCResult = new AdColony.V4VCResultDelegate(OnV4VCResult);
		
		// Zones are passed in the order zoneId1, v4vcId; zoneId1 is the one the video coroutine
		// shows, and v4vcId the one the reward coroutine offers.
		AdColony.Configure(this.version, this.appId, new string[]{this.zoneId1, v4vcId});
	}
	
	void OnVideoStarted()
	{		
		// Records the music preference at ad start so OnVideoFinished can act on what it was then.
		isGameMusicOn = Options.pref_musicOn;	

		if(isGameMusicOn)
			Main.toggleMusic(false);
		
		ControllerMapping.blockInputs = true;
		resetTouchInput = true;
		Debug.Log("On Video Started");
	}
	
	void OnVideoFinished(bool ad_shown)
	{
		ControllerMapping.blockInputs = false;
		resetTouchInput = false;
		
		if(isGameMusicOn)
			Main.toggleMusic(false);
	}
	
	void OnV4VCResult (bool success, string name, int amount)
	{
		if(success)
		{
			Debug.Log("V4VC SUCCESS: name = " + name + ", amount = " + amount);
			
			// Credits the reported amount, so a result of 50 adds 50 coins.
			Options.AddCoins(amount, false, true);
		}
		else
		{
			Debug.LogWarning("V4VC FAILED!");
		}
		
		// Input is unblocked whether the reward succeeded or failed.
		ControllerMapping.blockInputs = false;
		resetTouchInput = false;
	}
	
		
	IEnumerator showVideoAdRoutine()
	{
		// Polls once per frame with no timeout until the zone has a video.
		while(!AdColony.IsVideoAvailable(zoneId1))
		{
			yield return null;	
		}
		
		if(AdColony.IsVideoAvailable(zoneId1))
		{
			AdColony.ShowVideoAd(zoneId1);
		}		
		else
		{
			Debug.Log("Video not available");
		}
	}
	
	
	IEnumerator offerV4VCRoutine()
	{
		// When unavailable, it logs, waits one frame and then checks exactly once more.
		if(!AdColony.IsV4VCAvailable(v4vcId))
		{
			Debug.Log("V4VC Ads are not available..");
			yield return null;
		}
		
		if(AdColony.IsV4VCAvailable(v4vcId))
		{
			ControllerMapping.blockInputs = true;
			AdColony.OfferV4VC(false, v4vcId);
			
			resetTouchInput = true;			
		}			
		else
		{
			Debug.Log("V$VC is not available");
		}		
	}
	
	
	public void showVideoAd()
	{
		StartCoroutine("showVideoAdRoutine");
	}
		
	public void offerV4VC(string currentState)
	{
		m_currentState = currentState;
		StartCoroutine("offerV4VCRoutine");
	}
}
