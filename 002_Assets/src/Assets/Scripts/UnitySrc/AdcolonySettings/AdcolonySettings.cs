/*
 * Holds AdColony ids for iOS and Android set on the component. On Start it creates a persistent
 * object named Main carrying AdcolonyMain, initialized with the Android ids.
 */
using UnityEngine;

public class AdcolonySettings : MonoBehaviour
{
    public string version;
    public string iOS_appId;
    public string iOS_zoneId1;
    public string iOS_zoneId2;
    public string iOS_v4vcId;
    public string Android_appId;
    public string Android_zoneId1;
    public string Android_zoneId2;
    public string Android_v4vcId;

    public static AdcolonyMain main;

    void Awake()
    {
    }

    void Start()
    {
        // Because AdcolonyMain survives scene loads, this check stops a second copy from being
        // made on reload.
        if (GameObject.Find("Main") == null)
        {
            GameObject mainObject = new GameObject("Main");
            main = mainObject.AddComponent<AdcolonyMain>();
            main.name = "Main";
            main.Initialize(version, Android_appId, Android_zoneId1, Android_v4vcId);
        }
    }
}
