using UnityEngine;

/// <summary>
/// Coin packs bought through the store (MSDK's billing). One purchase at a time: purchase() asks the store,
/// update() polls the answer each frame (the gear shop calls it) and, once the store has answered, gives the coins
/// if it was paid, tracks the IAP event and tells the caller.
/// </summary>
public class InAppPurchasesManager
{
	public delegate void PurchaseDone(GearItem p_item, bool p_paid);

	private static InAppPurchasesManager s_instance;

	private bool m_isPurchasing = false;
	private char m_requestId;
	private GearItem m_item;
	private PurchaseDone m_onDone;

	public static InAppPurchasesManager Instance
	{
		get { return s_instance; }
	}

	public static void createInstance()
	{
		if (s_instance == null)
		{
			s_instance = new InAppPurchasesManager();
		}
		MSDK.IAPManager_Init();
		FDebug.Log("In-app purchases: store manager ready");
	}

	/// <summary>
	/// The store's product id of a coin pack: its GearId's name.
	/// </summary>
	public static string getProductId(GearId p_id)
	{
		return p_id.ToString();
	}

	/// <summary>
	/// Asks the store for a coin pack. False when another purchase is still waiting for its answer or the store
	/// manager is not set up.
	/// </summary>
	public bool purchase(GearItem p_item, PurchaseDone p_onDone)
	{
		string productId = getProductId(p_item.id);

		if (m_isPurchasing)
		{
			FDebug.Log("In-app purchase of " + productId + " refused: another purchase is waiting for the store");
			return false;
		}

		if (!MSDK.IAPManager_IsInitialised())
		{
			FDebug.Log("In-app purchase of " + productId + " refused: the store manager is not set up");
			return false;
		}

		m_item = p_item;
		m_onDone = p_onDone;
		m_requestId = MSDK.IAPManager_CallPurchase(productId);
		m_isPurchasing = true;
		FDebug.Log("In-app purchase: " + productId + " (" + p_item.quantity + " coins for " + p_item.formatedPrize + ") sent to the store");
		return true;
	}

	public void update()
	{
		if (!m_isPurchasing)
		{
			return;
		}

		if (MSDK.IAPManager_StatusPurchase(m_requestId) != MSDK.msdk_Status.COMPLETED)
		{
			return;
		}

		MSDK.msdk_Result result = MSDK.IAPManager_ResultPurchase(m_requestId);
		MSDK.IAPManager_ReleasePurchase(m_requestId);
		m_isPurchasing = false;

		bool paid = result == MSDK.msdk_Result.MSDK_OK;
		string productId = getProductId(m_item.id);

		MSDKTracking.packID = productId;
		MSDKTracking.offerType = m_item.type.ToString();
		MSDKTracking.moneyCurrency = "USD";
		MSDKTracking.moneySpent = paid ? m_item.prize : 0f;
		MSDKTracking.storeAction = paid ? "Success" : "Failed";

		if (paid)
		{
			MSDKTracking.totalHardMoneySpent += m_item.prize;
			Options.AddCoins(m_item.quantity, true, true);
			AchievementManager.Instance.IncrementTrackingField(AchievementManager.TrackingField.BoughtCoinCount, 1f);
			FDebug.Log("In-app purchase of " + productId + " paid: +" + m_item.quantity + " coins, " + Options.s_coins + " now");
		}
		else
		{
			FDebug.Log("In-app purchase of " + productId + " not paid (" + result + "): no coins added, " + Options.s_coins + " coins");
		}

		MSDKTracking.logEvent_IAP();

		PurchaseDone onDone = m_onDone;
		m_onDone = null;
		if (onDone != null)
		{
			onDone(m_item, paid);
		}
	}
}
