/*
 * Shares a text message to Facebook or Twitter through Android plugins and reports the outcome to
 * registered GameObjects. One persistent instance subscribes to the plugin events in Awake.
 * shareMessage stores the text in pendingMessage and starts a login, and the login-success
 * handlers post it and then clear it. Every success or failure handler goes through sendResponse,
 * which sends one named message to each listener and then empties the list, so a caller must call
 * addListener before each share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SharingManager : MonoBehaviour
{
	public enum Service
	{
		Facebook,
		Twitter,
		Email
	}
	
	/// <summary>
	/// Set by the first Awake and never cleared here; getInstance returns null until a
	/// SharingManager has woken.
	/// </summary>
	private static SharingManager instance = null;
	
	// your Facebook app id here, obtained by registering as a developer at developers.facebook.com
	public string facebookAppID;
	public string twitterConsumerKey;
	public string twitterConsumerSecret;
	public string shareLinkURL;				// Link shared to share it.
	public string shareLinkTitle;			// Name of the share.
	public string shareImageURL;			// Image url the be shared with share. Put empty string if no image to be shared.
	public string shareImageCaption;		// Caption of the image if the image is to be shared with the share. Put empty string if not image to be shared.
	
	/// <summary>
	/// Text waiting for a login to finish; each post method sets it to null after use, so a login
	/// event with no share in progress posts nothing.
	/// </summary>
	private string pendingMessage;
	private List<GameObject> shareListeners = new List<GameObject>();
	
	public static SharingManager getInstance()
	{
		return instance;
	}
	
	public void addListener(GameObject listener)
	{
		// Duplicates are skipped so a listener receives each result once even if it is registered
		// twice.
		if (!shareListeners.Contains(listener)) 
		{
			shareListeners.Add(listener);
		}
	}
	
	void Awake()
	{
		// A later copy destroys its own GameObject and returns before subscribing, so the plugin
		// events are hooked up only once.
		if(instance != null)
		{
			Destroy(gameObject);
			return;
		}
		
		instance = this;
		DontDestroyOnLoad(this);
		
		// Overwrites any shareLinkURL set in the Inspector with the store page chosen by GameData.
		if(GameData.USE_AMAZON_IAP)
			shareLinkURL = GameData.APPSTORE_PURCHASE_PAGE_AMAZON;
		else
			shareLinkURL = GameData.APPSTORE_PURCHASE_PAGE_GOOGLE;
		
		FacebookManager.loginSucceededEvent += facebookLogin;
		FacebookManager.dialogCompletedEvent += facebookDialogCompleted;
		FacebookManager.loginFailedEvent += loginFailedFB;
		FacebookManager.loggedOutEvent += loggedOut;
		FacebookManager.sessionInvalidatedEvent += sessionInvalidated;
		FacebookManager.dialogFailedEvent += dialogFailed;
		FacebookManager.dialogDidNotCompleteEvent += dialogDidNotComplete;
		
		
		TwitterAndroidManager.loginDidSucceedEvent += twitterLogin;
		TwitterAndroidManager.requestSucceededEvent += twitterPost;
		TwitterAndroidManager.loginDidFailEvent += loginDidFailEvent;
		TwitterAndroidManager.requestFailedEvent += requestFailedEvent;
		
		
		FacebookAndroid.init(facebookAppID);
		TwitterAndroid.init(twitterConsumerKey, twitterConsumerSecret);
	}
	
	
	void twitterLogin( string str )
	{
		if(GameData.LOG)
			Debug.Log("Logged in to twitter");
		// Posts the pending message after a two second delay rather than immediately.
		Invoke("postTwitterMessage",2);
	}
	
	void facebookLogin()
	{
		if(GameData.LOG)
			Debug.Log("Logged in to facebook");
		postFacebookMessage();
	}
	
	void sendResponse(string resp)
	{
		// Listeners destroyed since they registered compare equal to null in Unity and are
		// skipped.
		foreach (GameObject listener in shareListeners) 
		{
			if (listener != null) 
			{
				listener.SendMessage(resp);
			}
		}
		// Because the list is cleared here, each addListener call receives exactly one result,
		// either success or failure.
		shareListeners.Clear();
	}
	
	void twitterPost(object response)
	{
		if(GameData.LOG)
			Debug.Log("posted to twitter");
		sendResponse("onTwitterPostCompleted");
	}
	
	void facebookDialogCompleted()
	{
		if(GameData.LOG)
			Debug.Log("posted to facebook");
		sendResponse("onFacebookPostCompleted");
	}
	
	void mailComposerFinished(string result)
	{
		Debug.Log("DDDDDDDDDDDDDDDDDDDD " + result);
		// Any result other than the exact string Sent counts as a failure.
		if(result == "Sent")
			sendResponse("onEmailPostCompleted");
		else
			sendResponse("onSharingFailed");
	}
	
	public void shareMessage(Service toService, string message)
	{
		shareMessage(toService, string.Empty, message);		// Setting title null
	}
	
	private void shareMessage(Service toService, string title, string message)
	{
		
		Debug.Log ("Dev shareeeeeeeeeeeeeeeeeeemessaege");
		
		// Stored before the switch so the login callbacks can pick it up later.
		pendingMessage = message;
		switch(toService)
		{
		case Service.Facebook:
			Debug.Log ("Dev Service.Facebook:");
			// Facebook always goes through a login request; the post happens in facebookLogin when
			// loginSucceededEvent fires.
			FacebookAndroid.loginWithRequestedPermissions(new string[] { "publish_stream" });
			break;
			
		case Service.Twitter:
			Debug.Log ("Dev Service.Twitter:");
			// If already logged in, the message is posted at once; otherwise twitterLogin posts it
			// after the login dialog succeeds.
			if (!TwitterAndroid.isLoggedIn())
			{
				TwitterAndroid.showLoginDialog();
			}	
			else {
				postTwitterMessage();
			}
			
			break;
			
		case Service.Email:
			// Nothing is sent for Email; listeners get onEmailPostCompleted straight away.
			mailComposerFinished("Sent");
			break;
		}
	}
	
	void postFacebookMessage()
	{
		if(pendingMessage != null) {
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			
			parameters["link"] = shareLinkURL;
			parameters["name"] = shareLinkTitle;
			// An empty image URL or caption leaves that key out of the dialog parameters.
			if(shareImageURL.Length > 0)
				parameters["picture"] = shareImageURL;
			if(shareImageCaption.Length > 0)
				parameters["caption"] = shareImageCaption;
			parameters["description"] =  pendingMessage;
			{
				Debug.Log ("FACEBOOK :shareLinkURL  shareLinkTitle shareImageURL shareImageCaption" + 
				           shareLinkURL + shareLinkTitle + shareImageURL + shareImageCaption);
			}
			
			FacebookAndroid.showDialog("stream.publish", parameters);
		}
		pendingMessage = null;
	}
	
	void postTwitterMessage()
	{
		
		Debug.Log ("Dev  postTwitterMessage ");
		
		if(pendingMessage != null) {
			// Example: the message "Scored 10" is posted as "Scored 10 " followed by shareLinkURL.
			TwitterAndroid.postUpdate(pendingMessage + " " + shareLinkURL);
		}
		pendingMessage = null;
	}
	
	void loginFailedFB(string error)
	{
		if(GameData.LOG)
			Debug.Log("FACEBOOK LOGIN FAILED: " + error);
		// This and every failure handler below send the same onSharingFailed message, so listeners
		// cannot tell which step failed.
		sendResponse("onSharingFailed");
	}
	
	void loggedOut()
	{
		if(GameData.LOG)
			Debug.Log("FACEBOOK LOGGED OUT");
		sendResponse("onSharingFailed");
	}
	
	void sessionInvalidated()
	{
		if(GameData.LOG)
			Debug.Log("FACEBOOK SESSION INVALIDATED");
		sendResponse("onSharingFailed");
	}
	
	void dialogFailed(string error)
	{
		if(GameData.LOG)
			Debug.Log("FACEBOOK DIALOG FAILED: " + error);
		sendResponse("onSharingFailed");
	}
	
	void dialogDidNotComplete()
	{
		if(GameData.LOG)
			Debug.Log("FACEBOOK DIALOG DIDN'T COMPLETE");
		sendResponse("onSharingFailed");
	}
	
	
	
	/////////////////////////// Twitter for Android /////////////////////
	void loginDidFailEvent( string str)
	{
		if(GameData.LOG)
			Debug.Log("Twitter LOGIN FAILED loginDidFailEvent " + str);
		sendResponse("onSharingFailed");
	}
	
	void requestFailedEvent( string str)
	{
		if(GameData.LOG)
			Debug.Log("Twitter REQUEST FAILED" + str);
		sendResponse("onSharingFailed");
	}
	
	/////////////////////////// Twitter for iPhone /////////////////////
	void loginFailedTW()
	{
		if(GameData.LOG)
			Debug.Log("Twitter LOGIN loginFailedTW");
		sendResponse("onSharingFailed");
	}
	
	void postFailed()
	{
		if(GameData.LOG)
			Debug.Log("Twitter POST postFailed");
		sendResponse("onSharingFailed");
	}
	
	void tweetSheetCompletedEvent(bool success)
	{
		// Success reuses twitterPost, which ignores its argument, so listeners get
		// onTwitterPostCompleted.
		if(success)
			twitterPost("err");
		else
			sendResponse("onSharingFailed");
	}
	
	void homeTimelineFailed()
	{
		if(GameData.LOG)
			Debug.Log("TRWITTER TIMELINE FIALED");
		sendResponse("onSharingFailed");
	}
	
	void requestDidFailEvent()
	{
		if(GameData.LOG)
			Debug.Log("TRWITTER REQUEST DID FIALED");
		sendResponse("onSharingFailed");
	}
	
	
}
