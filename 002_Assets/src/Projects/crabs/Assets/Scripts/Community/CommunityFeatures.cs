using System;
using UnityEngine;

//components should be attached to basic Unity GameObject

public class CommunityFeatures : MonoBehaviour
{		
	/// <summary>
	/// Static and not readonly, so any script can read or replace these result-screen share texts
	/// at runtime.
	/// </summary>
	public static string COMMUNITY_TEXT_RESULT_SCREEN_TWITTER = "Test Game String Twitter";
	public static string COMMUNITY_TEXT_RESULT_SCREEN_FACEBOOK = "Test Game String FACEBOOK";
}
