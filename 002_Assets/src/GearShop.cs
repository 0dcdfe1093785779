/*
 * Builds, runs and tears down the gear shop as static state, so only one shop exists at a time.
 * createShop makes the header, coin counter, tabs and rabbid, then the selected category's
 * widgets. updateShop polls their buttons and hands control to the open category's update, and
 * removeShop destroys everything. Tab changes go through setActiveCategory, which destroys the
 * current widgets with removeCategory and builds the next set with createCategory. Upgrades spend
 * coins from Options and save; gear choices go through RabbidItems and PlayerPrefs and show on the
 * rabbid at once; coin packs go to InAppPurchasesManager, which answers through a callback.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The gear shop, from the menus (MenuGearState) and in game (InGameGearState): the header bar with its back button,
/// the coin counter, a tab for each category along the top and the rabbid wearing the chosen gear.
/// Category 0, upgrades: the bat and jetpack cards; an upgrade buys the next level for coins (a new item every
/// five levels), up to the current solar system's maximum level, and the rabbid takes a new item.
/// Category 1, gear: the hat, and the bat and jetpack among the items owned, chosen with arrows and kept in PlayerPrefs.
/// Category 2, coins: the coin packs, bought from the store through InAppPurchasesManager.
/// </summary>
public static class GearShop
{
	public const int CATEGORY_UPGRADES = 0;
	public const int CATEGORY_GEAR = 1;
	public const int CATEGORY_COINS = 2;
	public const int CATEGORY_COUNT = 3;

	private const float TAB_SCALE = 0.25f;
	private const float TAB_TEXT_SIZE = 2.2f;
	private const float COIN_PACK_SCALE = 0.5f;

	/// <summary>
	/// Public and kept while the shop is closed: setActiveCategory on a closed shop only stores a
	/// tab here, and the next createShop opens on it.
	/// </summary>
	public static int m_selectedCategory = CATEGORY_UPGRADES;
	public static MenuHeaderBar m_headerBar;
	public static CoinCounter m_coinCounter;
	public static MenuUpgradeGadget m_upgradeBat;
	public static MenuUpgradeGadget m_upgradeJetpack;
	public static MenuButton[] m_catButtons = new MenuButton[CATEGORY_COUNT];
	public static ShopItemPicker m_hatPicker;
	public static ShopItemPicker m_batPicker;
	public static ShopItemPicker m_rocketPicker;
	/// <summary>
	/// Starts empty rather than null so removeCategory's foreach can run before any coin tab has
	/// been built.
	/// </summary>
	public static MenuButton[] m_coinPackButtons = new MenuButton[0];
	/// <summary>
	/// Public and checked only when a tab is pressed in updateShop; a refused tab plays the invalid
	/// sound. createShop and removeShop both set it back to true.
	/// </summary>
	public static bool CanChangeCategory = true;
	/// <summary>
	/// Public and checked first in upgradeJetpack. Like CanChangeCategory, it is set back to true
	/// whenever the shop opens or closes.
	/// </summary>
	public static bool CanUpgradeJetpack = true;

	// The tabs' names, by category.
	private static readonly StringID[] s_categoryNames = { StringID.SHOP_UPGRADES, StringID.SHOP_GEAR, StringID.SHOP_COINS };

	// The hats the rabbid can wear, in the order the hat picker shows them: no hat first.
	private static readonly GearId[] s_hats =
	{
		GearId.BLING_NO_HAT,
		GearId.BLING_OCTOPUS,
		GearId.BLING_VIKINGHELMET,
		GearId.BLING_MOTORBIKEHELMET,
		GearId.BLING_BANDANA,
		GearId.BLING_HAIR,
		GearId.BLING_SAFETY_HELMET,
		GearId.BLING_SCUBA_GLASSES,
		GearId.BLING_SHADES,
		GearId.BLING_TRAFFIC_CONE,
		GearId.BLING_NIGHTGOGGLES,
		GearId.BLING_ASSASIN_HOOD,
		GearId.BLING_GENTLEMAN_HAT,
		GearId.BLING_KNIGHT_HELMET,
		GearId.BLING_PILOT_HELMET,
		GearId.BLING_COSMIC
	};

	// The coin packs of the store: coins (quantity) for money.
	private static readonly GearItem[] s_coinPacks =
	{
		createCoinPack(GearId.COINS_PACK_1, 500, 0.99f),
		createCoinPack(GearId.COINS_PACK_2, 1200, 1.99f),
		createCoinPack(GearId.COINS_PACK_3, 2500, 3.99f),
		createCoinPack(GearId.COINS_PACK_4, 6500, 9.99f),
		createCoinPack(GearId.COINS_PACK_5, 14000, 19.99f),
		createCoinPack(GearId.COINS_PACK_6, 30000, 39.99f)
	};

	// Where the rabbid stands, from the main camera: beside the upgrade cards, or out of sight under the coin packs.
	private static readonly Vector3 RABBIT_SHOWN_POSITION = new Vector3(20, -100, 500);
	private static readonly Vector3 RABBIT_HIDDEN_POSITION = new Vector3(20, -400, 700);

	private static bool s_isActive = false;
	/// <summary>
	/// True only between createCategory and removeCategory. setActiveCategory uses it to tell a
	/// built tab from one that still has to be built.
	/// </summary>
	private static bool s_categoryCreated = false;
	private static FEntityEngine m_entityEngine;
	private static FSpriteEngine m_spriteEngine;
	private static FSpriteEngine m_spriteEngine3;
	private static FSpriteEngine m_shopSpriteEngine;
	private static UpgradeScreenRabbit m_rabbit;

	public static void createShop(FEntityEngine p_entityEngine, FSpriteEngine p_spriteEngine, FSpriteEngine p_spriteEngine3, FSpriteEngine p_shopSpriteEngine)
	{
		// Opening again on the same engine tears the old shop down first. removeShop resets
		// m_selectedCategory to upgrades, so a reopen of this kind always starts on the upgrades
		// tab.
		if (s_isActive && p_entityEngine == m_entityEngine)
		{
			removeShop();
		}

		// (a shop still marked open on another engine belonged to a scene that is gone: it is simply forgotten)
		m_entityEngine = p_entityEngine;
		m_spriteEngine = p_spriteEngine;
		m_spriteEngine3 = p_spriteEngine3;
		m_shopSpriteEngine = p_shopSpriteEngine;
		s_isActive = true;
		CanChangeCategory = true;
		CanUpgradeJetpack = true;
		// m_selectedCategory is public, so it is limited to the category range before it indexes
		// s_categoryNames and chooses a tab.
		m_selectedCategory = ToolBox.limitBetween(m_selectedCategory, 0, CATEGORY_COUNT - 1);

		m_headerBar = new MenuHeaderBar(null, true, m_entityEngine, m_spriteEngine3, Main.m_fontEngineSmall);

		m_coinCounter = new CoinCounter(new Vector2(Screen.width * 0.5f - 20f * Main.m_globalSizeScale, Screen.height * 0.5f - 30f * Main.m_globalSizeScale),
			m_entityEngine, m_spriteEngine, Main.m_fontEngineBig, 0f, m_shopSpriteEngine);

		// The tabs must exist before createCategory, whose refreshCategoryButtons sets a frame on
		// every one of them.
		createCategoryButtons();

		// the rabbid wears what is chosen: make sure those items are loaded
		RabbidItems.loadBatPrefab(getSelectedBatIndex());
		RabbidItems.loadRocketPackPrefab(getSelectedRocketIndex());
		RabbidItems.loadHatPrefab(getSelectedHat());
		// The upgrade screen rabbid prefab is loaded only when it is not already held, so later
		// opens reuse it.
		if (RabbidItems.upgradeScreenRabbitPrefab == null)
		{
			RabbidItems.loadUpgradeScreenRabbit();
		}

		// The shop counts as in game when it is built on the game scene's UI engine. The rabbid
		// then lives in the game entity engine, and otherwise in the menu background engine.
		bool inGame = Main.m_gameScene != null && p_entityEngine == Main.m_gameScene.m_uiEntityEngine;
		FEntityEngine rabbitEntityEngine = inGame ? Main.m_gameScene.m_gameEntityEngine : Main.m_menuScene.m_bgEntityEngine;
		// The rabbid must exist before createCategory, which moves it to the shown or hidden
		// position.
		m_rabbit = new UpgradeScreenRabbit(rabbitEntityEngine, m_entityEngine, !inGame);

		// Levels are tracked from 1: item 0 is reported as 1. The leaving values start equal to
		// the entering ones and change only when an upgrade gets a new item.
		MSDKTracking.battingLVLEntering = MSDKTracking.battingLVLLeaving = RabbidItems.getBatItemLevel(false) + 1;
		MSDKTracking.propelerLVLEntering = MSDKTracking.propelerLVLLeaving = RabbidItems.getRocketItemLevel(false) + 1;

		// Cleared so the createCategory just below is not skipped by the already-created check
		// that setActiveCategory uses.
		s_categoryCreated = false;
		createCategory(m_selectedCategory);
		// This timer stops at the first purchase (trackCoinsSpent or a paid coin pack) or when the
		// shop closes.
		AchievementManager.Instance.StartTimerTracker(AchievementManager.TrackingField.StayedInShopWithoutBuyingDuration, true);

		FDebug.Log("Gear shop opened" + (inGame ? " in game" : string.Empty) + " on " + Strings.get(s_categoryNames[m_selectedCategory]) + ": " + Options.s_coins + " coins, bat item " + RabbidItems.getBatItemLevel(false) + ", jetpack item " + RabbidItems.getRocketItemLevel(false));
	}

	public static void updateShop()
	{
		if (!s_isActive)
		{
			return;
		}

		// The store is updated before the popup check, so purchase answers still come in while the
		// failure alert or any other popup is on screen.
		if (InAppPurchasesManager.Instance != null)
		{
			InAppPurchasesManager.Instance.update();
		}

		// an alert blocks the shop; a tutorial text waits for what it asks
		if (UiNotifications.popupOnScreen && UiNotifications.popupType != PopupType.TextWhileActionNotCompleted)
		{
			return;
		}

		// Only the first released tab other than the open one is handled. The method then returns,
		// so the category's own update does not run in that same call.
		for (int i = 0; i < CATEGORY_COUNT; i++)
		{
			if (m_catButtons[i].wasReleased && i != m_selectedCategory)
			{
				if (CanChangeCategory)
				{
					setActiveCategory(i);
				}
				else
				{
					Main.m_soundEngine.playSound(AudioStorage.get(HSound.UI_INVALID_01), 1.0f, false);
				}
				return;
			}
		}

		switch (m_selectedCategory)
		{
			case CATEGORY_UPGRADES:
				// Only the open category's widgets exist, so each update touches only the fields
				// its create method filled.
				updateUpgrades();
				break;
			case CATEGORY_GEAR:
				updateGear();
				break;
			case CATEGORY_COINS:
				updateCoinPacks();
				break;
		}
	}

	public static void removeShop()
	{
		if (!s_isActive)
		{
			return;
		}

		// The category widgets go first, while the rabbid they dress is still alive.
		removeCategory();
		AchievementManager.Instance.StopTimerTracker(AchievementManager.TrackingField.StayedInShopWithoutBuyingDuration);

		for (int i = 0; i < CATEGORY_COUNT; i++)
		{
			if (m_catButtons[i] != null)
			{
				m_catButtons[i].destroy();
				m_catButtons[i] = null;
			}
		}

		m_headerBar.destroy();
		m_headerBar = null;
		m_coinCounter.destroy();
		m_coinCounter = null;
		m_rabbit.destroy();
		m_rabbit = null;

		s_isActive = false;
		// Resetting the tab and the two flags means the next createShop starts on upgrades with
		// nothing blocked.
		m_selectedCategory = CATEGORY_UPGRADES;
		CanChangeCategory = true;
		CanUpgradeJetpack = true;

		FDebug.Log("Gear shop closed: " + Options.s_coins + " coins");
	}

	public static bool IsShopActive()
	{
		return s_isActive;
	}

	public static void setActiveCategory(int p_category)
	{
		// The range is applied before the closed-shop branch, so a stored category is always a
		// valid tab.
		p_category = ToolBox.limitBetween(p_category, 0, CATEGORY_COUNT - 1);

		if (!s_isActive)
		{
			m_selectedCategory = p_category;
			return;
		}

		// Choosing the open tab again does nothing. A tab that is selected but not yet built is
		// still built.
		if (p_category == m_selectedCategory && s_categoryCreated)
		{
			return;
		}

		removeCategory();
		createCategory(p_category);
		FDebug.Log("Gear shop category " + Strings.get(s_categoryNames[p_category]));
	}

	//-------------------------------------
	// CATEGORIES
	//-------------------------------------

	private static void createCategoryButtons()
	{
		FFrame tabFrame = FrameData.get(SpriteFrame.MENU_BASIC_BUTTON_BG);

		for (int i = 0; i < CATEGORY_COUNT; i++)
		{
			// The tabs are laid out symmetrically about x = 0: with a size scale of 1, tab 0 sits
			// at x = -105, tab 1 at 0 and tab 2 at 105, all at the same height as the coin
			// counter.
			Vector2 pos = new Vector2((i - 1) * 105f * Main.m_globalSizeScale, Screen.height * 0.5f - 30f * Main.m_globalSizeScale);
			m_catButtons[i] = new MenuButton(tabFrame, pos, TAB_SCALE, m_entityEngine, m_spriteEngine3, FAlign.CENTER, FAlign.CENTER, false);
			m_catButtons[i].addText(Strings.get(s_categoryNames[i]), Vector2.zero, TAB_TEXT_SIZE * Main.m_globalSizeScale, Main.m_fontEngineSmall);
			// The tween starts 100 scaled units above the tab's resting position and ends on it.
			// The last argument grows with the tab index.
			m_entityEngine.addEntityTween(m_catButtons[i].m_entityId, TweenProperty.position, TweenStyle.ease_in_out_back, pos + new Vector2(0f, 100f * Main.m_globalSizeScale), pos, 0.25f, 0.1f * i);
		}
	}

	// The selected tab shows the button's content frame and green text.
	private static void refreshCategoryButtons()
	{
		for (int i = 0; i < CATEGORY_COUNT; i++)
		{
			bool selected = i == m_selectedCategory;
			FFrame frame = FrameData.get(selected ? SpriteFrame.MENU_BASIC_BUTTON_CONTENT : SpriteFrame.MENU_BASIC_BUTTON_BG);
			// activeFrame is set as well as the shown frame, so the button keeps the selected look
			// after it is pressed.
			m_catButtons[i].activeFrame = frame;
			m_catButtons[i].setFrame(frame, false);
			m_catButtons[i].setTextColor(selected ? Colors.menuGreenText : Color.white);
		}
	}

	private static void createCategory(int p_category)
	{
		// The selection is stored before refreshCategoryButtons, which reads it to choose which
		// tab to highlight.
		m_selectedCategory = p_category;
		refreshCategoryButtons();

		switch (p_category)
		{
			case CATEGORY_UPGRADES:
				createUpgrades();
				m_rabbit.MoveTo(RABBIT_SHOWN_POSITION);
				break;
			case CATEGORY_GEAR:
				createGear();
				m_rabbit.MoveTo(RABBIT_SHOWN_POSITION);
				break;
			case CATEGORY_COINS:
				createCoinPacks();
				m_rabbit.MoveTo(RABBIT_HIDDEN_POSITION);
				break;
		}

		s_categoryCreated = true;
	}

	private static void removeCategory()
	{
		if (m_upgradeBat != null)
		{
			m_upgradeBat.destroy();
			m_upgradeBat = null;
		}
		if (m_upgradeJetpack != null)
		{
			m_upgradeJetpack.destroy();
			m_upgradeJetpack = null;
		}
		if (m_hatPicker != null)
		{
			m_hatPicker.destroy();
			m_hatPicker = null;
		}
		if (m_batPicker != null)
		{
			m_batPicker.destroy();
			m_batPicker = null;
		}
		if (m_rocketPicker != null)
		{
			m_rocketPicker.destroy();
			m_rocketPicker = null;
		}
		// The array is replaced by an empty one after its buttons are destroyed, so a second call
		// destroys nothing twice.
		foreach (MenuButton button in m_coinPackButtons)
		{
			button.destroy();
		}
		m_coinPackButtons = new MenuButton[0];

		s_categoryCreated = false;
	}

	//-------------------------------------
	// UPGRADES
	//-------------------------------------

	private static void createUpgrades()
	{
		int batItem = RabbidItems.getBatItemLevel(false);
		int rocketItem = RabbidItems.getRocketItemLevel(false);

		// The two cards are mirrored about the centre, at x = -170 and x = 170. Each card gets the
		// owned item, the last item index, the next price, the current level and the level table.
		m_upgradeBat = new MenuUpgradeGadget(UpgradeGadgetCategory.ARM, new Vector2(-170f, -40f) * Main.m_globalSizeScale, m_entityEngine, m_shopSpriteEngine, Main.m_fontEngineSmall,
			batItem, RabbidItems.BAT_ITEMS - 1, RabbidItems.getNextBatPrize(), RabbidItems.getCurrentBatLevel(), RabbidItems.batLevels);
		m_upgradeJetpack = new MenuUpgradeGadget(UpgradeGadgetCategory.ROCKET, new Vector2(170f, -40f) * Main.m_globalSizeScale, m_entityEngine, m_shopSpriteEngine, Main.m_fontEngineSmall,
			rocketItem, RabbidItems.ROCKET_ITEMS - 1, RabbidItems.getNextRocketPrize(), RabbidItems.getCurrentRocketLevel(), RabbidItems.rocketLevels);

		if (isBatAtMaxLevel())
		{
			showMaxLevel(m_upgradeBat);
		}
		if (isRocketAtMaxLevel())
		{
			showMaxLevel(m_upgradeJetpack);
		}
	}

	private static void updateUpgrades()
	{
		// With else-if, a single call upgrades at most one of the two gadgets.
		if (m_upgradeBat.m_button.wasReleased)
		{
			upgradeBat();
		}
		else if (m_upgradeJetpack.m_button.wasReleased)
		{
			upgradeJetpack();
		}
	}

	// The solar system whose maximum levels hold: the one chosen last.
	private static GameDataBank.SolarSystemConfigurationClass getCurrentSolarSystem()
	{
		List<GameDataBank.SolarSystemConfigurationClass> systems = GameDataBank.Instance.MissionsConfiguration.SolarSystems;
		// The selected system index is limited to the list, so a stale index picks the last system
		// instead of going out of range.
		return systems[ToolBox.limitBetween(Main.selectedSolarSystem, 0, systems.Count - 1)];
	}

	// Whether the bat is at its last level or at the current system's maximum bat level.
	public static bool isBatAtMaxLevel()
	{
		// The cap is the lower of the bat's own last level and the system's limit. For example,
		// with a last level of 20 and a system limit of 10, a power level of 10 already counts as
		// the maximum.
		return Options.stat_powerLevel >= Mathf.Min(GameDataBank.Instance.BatConfiguration.BatMaxLevel, getCurrentSolarSystem().MaxBatLevel);
	}

	public static bool isRocketAtMaxLevel()
	{
		// The same rule as for the bat, using the jetpack's last level, the system's jetpack limit
		// and Options.stat_rocketLevel.
		return Options.stat_rocketLevel >= Mathf.Min(GameDataBank.Instance.JetpackConfiguration.JetPackMaxLevel, getCurrentSolarSystem().MaxJetpackLevel);
	}

	private static void upgradeBat()
	{
		// The item and price are read before the level rises. The coins charged are the price the
		// card showed, and the old item is compared afterwards to detect a newly reached item.
		int item = RabbidItems.getBatItemLevel(false);
		int price = RabbidItems.getNextBatPrize();

		// The cap is checked before the coins, so a capped bat only sounds invalid and never
		// wobbles the counter.
		if (isBatAtMaxLevel())
		{
			refuseUpgrade("bat", "power level " + Options.stat_powerLevel + " is the most this solar system allows", false);
			return;
		}
		if (Options.s_coins < price)
		{
			refuseUpgrade("bat", "it costs " + price + " coins, " + Options.s_coins + " owned", true);
			return;
		}

		Options.AddCoins(-price, false, false);
		Options.stat_powerLevel++;
		// Coins and level are saved together right away, before any tracking or display work.
		Options.save();

		// The tracked ID uses the item held before this upgrade, counted from 1.
		trackCoinsSpent("UPGRADE_BAT_" + (item + 1), price);
		int newItem = RabbidItems.getBatItemLevel(false);
		MSDKTracking.battingLVLLeaving = newItem + 1;
		AchievementManager.Instance.TrackField(AchievementManager.TrackingField.BatUpgradeLevel, Options.stat_powerLevel);

		// The rabbid takes the new bat only when the level crosses into a new item. This replaces
		// whatever bat the player had chosen on the gear tab.
		if (newItem > item)
		{
			equipBat(newItem);
		}
		m_upgradeBat.updateInfo(newItem, RabbidItems.BAT_ITEMS - 1, RabbidItems.getNextBatPrize(), RabbidItems.getCurrentBatLevel(), RabbidItems.batLevels);
		m_upgradeBat.OnPoweredUp();
		// showMaxLevel runs after updateInfo, so the max level label is the last text placed on
		// the card.
		if (isBatAtMaxLevel())
		{
			showMaxLevel(m_upgradeBat);
		}
		Main.m_soundEngine.playSound(AudioStorage.get(HSound.UI_UPGRADE_BAT_01), 1.0f, false);

		FDebug.Log("Gear shop: bat upgraded to power level " + Options.stat_powerLevel + " (item " + newItem + ") for " + price + " coins, " + Options.s_coins + " left");
	}

	private static void upgradeJetpack()
	{
		int item = RabbidItems.getRocketItemLevel(false);
		int price = RabbidItems.getNextRocketPrize();

		// This flag is checked before the cap and the coins, so while it is false no other reason
		// is reported.
		if (!CanUpgradeJetpack)
		{
			refuseUpgrade("jetpack", "not now", false);
			return;
		}
		if (isRocketAtMaxLevel())
		{
			refuseUpgrade("jetpack", "level " + Options.stat_rocketLevel + " is the most this solar system allows", false);
			return;
		}
		if (Options.s_coins < price)
		{
			refuseUpgrade("jetpack", "it costs " + price + " coins, " + Options.s_coins + " owned", true);
			return;
		}

		// The same order as upgradeBat: charge, raise the level, save, track, equip a newly
		// reached item, then refresh the card.
		Options.AddCoins(-price, false, false);
		Options.stat_rocketLevel++;
		Options.save();

		trackCoinsSpent("UPGRADE_JETPACK_" + (item + 1), price);
		int newItem = RabbidItems.getRocketItemLevel(false);
		MSDKTracking.propelerLVLLeaving = newItem + 1;
		AchievementManager.Instance.TrackField(AchievementManager.TrackingField.JetpackUpgradeLevel, Options.stat_rocketLevel);

		if (newItem > item)
		{
			equipRocket(newItem);
		}
		m_upgradeJetpack.updateInfo(newItem, RabbidItems.ROCKET_ITEMS - 1, RabbidItems.getNextRocketPrize(), RabbidItems.getCurrentRocketLevel(), RabbidItems.rocketLevels);
		m_upgradeJetpack.OnPoweredUp();
		if (isRocketAtMaxLevel())
		{
			showMaxLevel(m_upgradeJetpack);
		}
		Main.m_soundEngine.playSound(AudioStorage.get(HSound.UI_UPGRADE_JETPACK_01), 1.0f, false);

		FDebug.Log("Gear shop: jetpack upgraded to level " + Options.stat_rocketLevel + " (item " + newItem + ") for " + price + " coins, " + Options.s_coins + " left");
	}

	// Too few coins wobble the coin counter (with the invalid sound); other refusals only sound invalid.
	private static void refuseUpgrade(string p_what, string p_reason, bool p_notEnoughCoins)
	{
		if (p_notEnoughCoins)
		{
			m_coinCounter.wobble();
		}
		else
		{
			Main.m_soundEngine.playSound(AudioStorage.get(HSound.UI_INVALID_01), 1.0f, false);
		}
		FDebug.Log("Gear shop: " + p_what + " upgrade refused: " + p_reason);
	}

	private static void showMaxLevel(MenuUpgradeGadget p_gadget)
	{
		// The button's existing text is removed first, so only the max level label stays on a
		// capped card.
		p_gadget.m_button.removeText();
		p_gadget.m_button.addShadowText(Strings.get(StringID.SHOP_MAX_LEVEL), new Vector2(0, 55) * Main.m_globalSizeScale * 0.5f, 1.2f * Main.m_globalSizeScale, Main.m_fontEngineBig, FAlign.CENTER, FAlign.CENTER, Color.white);
	}

	private static void trackCoinsSpent(string p_itemId, int p_price)
	{
		MSDKTracking.ItemID = p_itemId;
		MSDKTracking.softCurrencyValue = p_price;
		MSDKTracking.whereSpent = "GearShop";
		// Both running totals grow by the price on every upgrade, while the item ID and value hold
		// only the latest purchase.
		MSDKTracking.softCurrencyBuyingCount += p_price;
		MSDKTracking.totalCoinsSpentInShop += p_price;
		MSDKTracking.numItemBought++;
		MSDKTracking.logEvent_SECONDARY_STORE_PURCHASE();
		AchievementManager.Instance.StopTimerTracker(AchievementManager.TrackingField.StayedInShopWithoutBuyingDuration);
	}

	//-------------------------------------
	// GEAR: hat, bat and jetpack choice
	//-------------------------------------

	private static void createGear()
	{
		// The bat picker offers the items owned: owned item level 3 gives 4 choices, items 0 to 3.
		// It starts on the saved choice.
		m_batPicker = new ShopItemPicker(Strings.get(StringID.SHOP_BAT), new Vector2(-170f, 0f) * Main.m_globalSizeScale, RabbidItems.getBatItemLevel(false) + 1, getSelectedBatIndex(),
			m_entityEngine, m_spriteEngine, m_shopSpriteEngine, Main.m_fontEngineSmall);
		m_batPicker.showFrame(getBatFrame(m_batPicker.Index));

		m_rocketPicker = new ShopItemPicker(Strings.get(StringID.SHOP_JETPACK), new Vector2(170f, 0f) * Main.m_globalSizeScale, RabbidItems.getRocketItemLevel(false) + 1, getSelectedRocketIndex(),
			m_entityEngine, m_spriteEngine, m_shopSpriteEngine, Main.m_fontEngineSmall);
		m_rocketPicker.showFrame(getRocketFrame(m_rocketPicker.Index));

		// getSelectedHat always returns a member of s_hats, so the IndexOf start index is never
		// -1.
		m_hatPicker = new ShopItemPicker(Strings.get(StringID.SHOP_HATS), new Vector2(0f, -125f) * Main.m_globalSizeScale, s_hats.Length, System.Array.IndexOf(s_hats, getSelectedHat()),
			m_entityEngine, m_spriteEngine, m_shopSpriteEngine, Main.m_fontEngineSmall);
		m_hatPicker.showName(getHatName(s_hats[m_hatPicker.Index]));
	}

	private static void updateGear()
	{
		// The three pickers are checked independently, so more than one choice can be applied in a
		// single call.
		if (m_hatPicker.checkChanged())
		{
			GearId hat = s_hats[m_hatPicker.Index];
			equipHat(hat);
			// The hat is equipped before it is counted, and the count happens only on a change,
			// not when the picker is built.
			trackNewHat(hat);
			m_hatPicker.showName(getHatName(hat));
			FDebug.Log("Gear shop: hat " + hat + " chosen");
		}
		if (m_batPicker.checkChanged())
		{
			equipBat(m_batPicker.Index);
			m_batPicker.showFrame(getBatFrame(m_batPicker.Index));
			FDebug.Log("Gear shop: bat item " + m_batPicker.Index + " chosen");
		}
		if (m_rocketPicker.checkChanged())
		{
			equipRocket(m_rocketPicker.Index);
			m_rocketPicker.showFrame(getRocketFrame(m_rocketPicker.Index));
			FDebug.Log("Gear shop: jetpack item " + m_rocketPicker.Index + " chosen");
		}
	}

	// The chosen bat, among the items owned (none chosen yet: the first).
	public static int getSelectedBatIndex()
	{
		return ToolBox.limitBetween(RabbidItems.getBatItemLevel(true), 0, RabbidItems.getBatItemLevel(false));
	}

	public static int getSelectedRocketIndex()
	{
		return ToolBox.limitBetween(RabbidItems.getRocketItemLevel(true), 0, RabbidItems.getRocketItemLevel(false));
	}

	// The chosen hat (none chosen yet: no hat).
	public static GearId getSelectedHat()
	{
		GearId hat = RabbidItems.getPlayerSelectedHat();
		return System.Array.IndexOf(s_hats, hat) >= 0 ? hat : GearId.BLING_NO_HAT;
	}

	private static void equipBat(int p_item)
	{
		// Bat IDs are reached by adding the item to GEAR_BAT, so item 2 becomes GEAR_BAT + 2.
		// Those GearId values must stay consecutive in item order.
		RabbidItems.setPlayerSelectedBat((GearId)((int)GearId.GEAR_BAT + p_item));
		// The choice is written to disk at once, and the prefab is loaded before the rabbid
		// switches to it.
		PlayerPrefs.Save();
		RabbidItems.loadBatPrefab(p_item);
		m_rabbit.switchBatItem();
	}

	private static void equipRocket(int p_item)
	{
		// Jetpack IDs follow the same rule from GEAR_ROCKET, and the order is the same as in
		// equipBat.
		RabbidItems.setPlayerSelectedRocket((GearId)((int)GearId.GEAR_ROCKET + p_item));
		PlayerPrefs.Save();
		RabbidItems.loadRocketPackPrefab(p_item);
		m_rabbit.switchRocketPackItem();
	}

	private static void equipHat(GearId p_hat)
	{
		RabbidItems.setPlayerSelectedHat(p_hat);
		PlayerPrefs.Save();
		RabbidItems.loadHatPrefab(p_hat);
		m_rabbit.UpdateHat();
	}

	// A hat worn for the first time is the player's: each one counts once (BoughtHelmetCount).
	private static void trackNewHat(GearId p_hat)
	{
		// The key holds the enum name, for example "HatOwned_BLING_SHADES", so renaming a member
		// would count that hat again. No hat is never counted.
		string key = "HatOwned_" + p_hat;
		if (p_hat != GearId.BLING_NO_HAT && PlayerPrefs.GetInt(key, 0) == 0)
		{
			PlayerPrefs.SetInt(key, 1);
			AchievementManager.Instance.IncrementTrackingField(AchievementManager.TrackingField.BoughtHelmetCount, 1f);
		}
	}

	private static FFrame getBatFrame(int p_item)
	{
		// The frame is found by name, so item 2 needs a SpriteFrame member named SHOP_BAT_2, and
		// every owned item needs one.
		return FrameData.get(EnumUtils.Str2Enum<SpriteFrame>("SHOP_BAT_" + p_item));
	}

	private static FFrame getRocketFrame(int p_item)
	{
		return FrameData.get(EnumUtils.Str2Enum<SpriteFrame>("SHOP_JETPACK_" + p_item));
	}

	private static string getHatName(GearId p_hat)
	{
		// The name drops the prefix and turns underscores into spaces: BLING_SAFETY_HELMET shows
		// as "SAFETY HELMET", and BLING_NO_HAT as "NO HAT".
		return p_hat.ToString().Substring("BLING_".Length).Replace('_', ' ');
	}

	//-------------------------------------
	// COINS
	//-------------------------------------

	private static GearItem createCoinPack(GearId p_id, int p_coins, float p_price)
	{
		// The invariant culture keeps a decimal point in every locale, so 0.99f shows as "$0.99".
		// The numeric price is then stored separately in prize.
		GearItem pack = new GearItem(p_id.ToString(), "$" + p_price.ToString("0.00", CultureInfo.InvariantCulture), SpriteFrame.COIN_BIG, p_id, GearType.COINS, p_coins);
		pack.prize = p_price;
		return pack;
	}

	private static void createCoinPacks()
	{
		m_coinPackButtons = new MenuButton[s_coinPacks.Length];

		for (int i = 0; i < s_coinPacks.Length; i++)
		{
			GearItem pack = s_coinPacks[i];
			// two rows, clear of the buttons of an alert in the middle of the screen
			Vector2 pos = new Vector2(((i % 3) - 1) * 150f, (i < 3) ? 55f : -105f) * Main.m_globalSizeScale;

			MenuButton button = new MenuButton(FrameData.get(SpriteFrame.SHOP_BUY_UPGRADE_BUTTON), pos, COIN_PACK_SCALE, m_entityEngine, m_shopSpriteEngine, FAlign.CENTER, FAlign.CENTER, false);
			button.setPressedFrame(FrameData.get(SpriteFrame.SHOP_BUY_UPGRADE_BUTTON_CLICKED));

			// The coin icon is a child sprite of the button entity, placed left of the quantity
			// text and scaled with the global size scale.
			int coinId = m_entityEngine.createEntitySprite(button.m_entityId, m_spriteEngine, new Vector2(-70f, 12f) * Main.m_globalSizeScale, FrameData.get(pack.icon));
			m_spriteEngine.setSpriteScale(coinId, 0.6f * Main.m_globalSizeScale);
			m_spriteEngine.setSpriteOrder(coinId, -5, true);

			button.addShadowText(pack.quantity.ToString(), new Vector2(20f, 12f) * Main.m_globalSizeScale * COIN_PACK_SCALE, 1.1f * Main.m_globalSizeScale, Main.m_fontEngineBig, FAlign.CENTER, FAlign.CENTER, Colors.coinCounterText);
			button.addShadowText(pack.formatedPrize, new Vector2(0f, -25f) * Main.m_globalSizeScale * COIN_PACK_SCALE, 0.9f * Main.m_globalSizeScale, Main.m_fontEngineBig, FAlign.CENTER, FAlign.CENTER, Color.white);

			m_entityEngine.addEntityTween(button.m_entityId, TweenProperty.scale, TweenStyle.out_elastic, new Vector2(0, 1), new Vector2(1, 0), 0.25f, 0.05f * i);
			// Buttons are stored in s_coinPacks order, which lets updateCoinPacks use the same
			// index for both arrays.
			m_coinPackButtons[i] = button;
		}
	}

	private static void updateCoinPacks()
	{
		for (int i = 0; i < m_coinPackButtons.Length; i++)
		{
			if (m_coinPackButtons[i].wasReleased)
			{
				// Only the first released pack is bought in each call.
				buyCoinPack(s_coinPacks[i]);
				return;
			}
		}
	}

	private static void buyCoinPack(GearItem p_pack)
	{
		// A missing manager or a purchase call that returns false plays the invalid sound. In that
		// case no answer is awaited and nothing is logged.
		if (InAppPurchasesManager.Instance == null || !InAppPurchasesManager.Instance.purchase(p_pack, onCoinPackPurchaseDone))
		{
			Main.m_soundEngine.playSound(AudioStorage.get(HSound.UI_INVALID_01), 1.0f, false);
			return;
		}
		FDebug.Log("Gear shop: coin pack " + p_pack.id + " asked for");
	}

	private static void onCoinPackPurchaseDone(GearItem p_pack, bool p_paid)
	{
		// The answer can come after the shop has closed; it is then ignored, with no sound or
		// popup.
		if (!s_isActive)
		{
			return;
		}

		if (p_paid)
		{
			// This callback adds no coins itself: on success it only stops the no-buying timer and
			// plays the store sound.
			AchievementManager.Instance.StopTimerTracker(AchievementManager.TrackingField.StayedInShopWithoutBuyingDuration);
			Main.m_soundEngine.playSound(AudioStorage.get(HSound.STORE_BUY), 1.0f, false);
		}
		else
		{
			Main.m_soundEngine.playSound(AudioStorage.get(HSound.UI_INVALID_01), 1.0f, false);
			// The failure popup is an Alert, so updateShop ignores the shop's buttons until it is
			// dismissed.
			UiNotifications.addPopupNotification(PopupType.Alert, null, Strings.get(StringID.SHOP_PURCHASE_FAILED), Strings.get(StringID.OK), null, PopupAction.None, false);
		}
	}
}
