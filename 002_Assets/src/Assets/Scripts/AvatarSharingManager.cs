/*
 * Moves a screenshot from the app's persistent data folder to a relative "sdcard" folder through
 * one lazily spawned instance, loaded from a Resources prefab. The coroutine waits for the source,
 * replaces any existing copy, waits for the copy, then deletes the source.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class AvatarSharingManager : MonoBehaviour {
	
	#region Public Properties
	public static string m_destPath{
		get{ 
			return "sdcard";			
		} 
	}
	
	public static AvatarSharingManager Instance{
		get{ return createInstance(); }
	}
	#endregion
	
	#region private variables	
	private static AvatarSharingManager s_instance = null;
	#endregion
	
	
	#region public methods
	public static AvatarSharingManager createInstance(){
		if(s_instance == null){
			s_instance = (Instantiate(Resources.Load("AvatarSharingManager")) as GameObject).GetComponent<AvatarSharingManager>();
		}
		return s_instance;
	}
	

	public void ShareAvatar ()
	{
		// Stopping first lets a repeated call restart the move instead of running two copies side
		// by side.
		StopCoroutine("SavePicture");
		StartCoroutine("SavePicture");
	}
	
	
	IEnumerator SavePicture ()
	{
		Debug.Log("Start saving Picture...");
		

		string sourceFile 		= Application.persistentDataPath + "/ScreenShot.png"; 
		string destFile 		= m_destPath + "/ScreenShot.png";
		
		
		// Polls once per frame with no timeout, so the coroutine waits indefinitely if no
		// screenshot appears.
		while(!File.Exists(sourceFile))
		{
			yield return null;
		}
		Debug.Log("Picture Saving is done");
		
		if(File.Exists(destFile))
		{
			File.Delete(destFile);
		}
		
		File.Copy(sourceFile, destFile);
		Debug.Log("Copy Picture is called here");
		
		
		while(!File.Exists(destFile))
		{
			yield return null;
		}
		Debug.Log("Picture is copied...");
		
		
		File.Delete(sourceFile);
		Debug.Log("Delete Picture is called here...");
		
		yield return null;
		Debug.Log("Finished SavePicture");
	}
	#endregion
	
}
