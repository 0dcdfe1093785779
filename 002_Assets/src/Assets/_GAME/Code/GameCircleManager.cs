/*
 * Connects the player to Game Circle once MSDK is ready and reports whether that worked, next to
 * two plain data structs for gear and consumable items. Callers reach the single manager through
 * Instance, which creates it from a prefab on first use. OnMsdkInitialized starts a coroutine that
 * waits for internet access and the MSDK config flag, requests the connection and polls its status
 * each frame. It then logs the outcome through MSDKTracking and releases the request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Connects the player to Game Circle through MSDK once the SDK is initialized
/// </summary>
public class GameCircleManager : MonoBehaviour
{
    #region Inspector Properties

    #endregion
    #region Type Definitions

    #endregion
    #region Instance Variables
    /// <summary>
    /// Set to true only on the success path, and nothing resets it, so ConnectedToGameCircle stays
    /// false after any failed attempt.
    /// </summary>
    private bool m_connectedToGameCircle;
    #endregion
    #region Static Variables

    private static GameCircleManager s_instance = null;
    public static GameCircleManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                // The prefab named "GameCircleManager" must exist under a Resources folder and
                // carry this component for Instance to return a usable object.
                s_instance = (Instantiate(Resources.Load("GameCircleManager") as GameObject) as GameObject).GetComponent<GameCircleManager>();
            }

            return s_instance;
        }
    }
    #endregion
    #region Properties
    public bool ConnectedToGameCircle
    {
        get
        {
            return m_connectedToGameCircle;
        }
    }
    #endregion
    #region Unity Methods
    /// <summary>
    /// The coroutine is started by its name as a string, so renaming ConnectToGameCircleCoroutine
    /// breaks this call without a compile error; each call starts another concurrent attempt.
    /// </summary>
    public void OnMsdkInitialized()
    {
        //Called once MSDK is initialized; starts the Game Circle connection
        StartCoroutine("ConnectToGameCircleCoroutine");
    }
    //Waits for internet and MSDK, then connects to Game Circle and logs the result
    private IEnumerator ConnectToGameCircleCoroutine()
    {
        System.GC.Collect();
        while (!MSDKTracking.hasInternet())
        {
            yield return null;
        }

        while (!Config.mobileSDKInitialized)
        {
            yield return null;
        }

        MSDK.SocialConnection_CallConnect(MSDK.msdk_NetworkId.NID_GC);

        // Re-reads the status every frame and leaves on any status other than REQUEST or
        // INITIALIZING.
        while ((MSDK.SocialConnection_StatusConnect(MSDK.msdk_NetworkId.NID_GC) == MSDK.msdk_Status.STATUS_REQUEST) || (MSDK.SocialConnection_StatusConnect(MSDK.msdk_NetworkId.NID_GC) == MSDK.msdk_Status.STATUS_INITIALIZING))
        {
            yield return null;
        }

        // Success needs both the status SUCCESS and the result MSDK_OK; if either differs, both
        // values go into the error text.
        if ((MSDK.SocialConnection_StatusConnect(MSDK.msdk_NetworkId.NID_GC) != MSDK.msdk_Status.STATUS_SUCCESS) || (MSDK.SocialConnection_ResultConnect(MSDK.msdk_NetworkId.NID_GC) != MSDK.msdk_Result.MSDK_OK))
        {
            MSDKTracking.userAction = "Failed";
            MSDKTracking.userAuthentificationType = "GameCircle";
            MSDKTracking.authentificationError = " request returned " + MSDK.SocialConnection_StatusConnect(MSDK.msdk_NetworkId.NID_GC).ToString() + " with result " + MSDK.SocialConnection_ResultConnect(MSDK.msdk_NetworkId.NID_GC).ToString();
            MSDKTracking.logEvent_ERRORS();
            MSDKTracking.logEvent_AUTHENTIFICATION();
        }
        else
        {
            m_connectedToGameCircle = true;
            MSDKTracking.userAction = "Confirmed";
            MSDKTracking.userAuthentificationType = "GameCircle";
            MSDKTracking.logEvent_AUTHENTIFICATION();
            Debug.Log("Successfully connected to Game Circle.");
        }
        System.GC.Collect();
        // Runs on both paths, after the status and result have been read.
        MSDK.SocialConnection_ReleaseConnect(MSDK.msdk_NetworkId.NID_GC);
    }
    #endregion
    #region Event Handlers
    #endregion
    #region Methods

    #endregion
    #region Private Methods

    #endregion
}
/// <summary>
/// Exactly one of prize or formatedPrize is filled, depending on which constructor built the item.
/// </summary>
public struct GearItem
{
    public string name;
    public string formatedPrize;
    public float prize;
    public SpriteFrame icon;
    public GearId id;
    public GearType type;
    public int quantity;

    public GearItem(string name, float prize, SpriteFrame icon, GearId id, GearType type, int quantity = 1)
    {
        this.name = name;
        this.prize = prize;
        formatedPrize = string.Empty;
        this.icon = icon;
        this.id = id;
        this.type = type;
        this.quantity = quantity;
    }

    /// <summary>
    /// Sets prize to 0, so the price shown comes only from formatedPrize.
    /// </summary>
    public GearItem(string name, string formatedPrize, SpriteFrame icon, GearId id, GearType type, int quantity = 1)
    {
        this.name = name;
        prize = 0f;
        this.formatedPrize = formatedPrize;
        this.icon = icon;
        this.id = id;
        this.type = type;
        this.quantity = quantity;
    }
}
public struct ConsumeItem
{
    /// <summary>
    /// A single char, so each reference is one UTF-16 code unit.
    /// </summary>
    public char productRefrenceID;
    public int quantity;
    public ConsumeItem(char refrenceId, int _quantity)
    {
        quantity = _quantity;
        productRefrenceID = refrenceId;
    }
}
