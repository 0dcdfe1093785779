/*
 * Loads and attaches the rabbit's equipment models, and reads the player's upgrade state. A caller
 * first picks a model with loadRocketPackPrefab, loadBatPrefab or loadHatPrefab, each of which
 * stores a prefab in a shared static field. It then calls the matching add...ToGameObject method,
 * which instantiates that prefab on a named locator under a character transform. The player's
 * selected gear is kept in PlayerPrefs. The level and price helpers derive item levels from
 * Options stats, Config step tables and an optional store price list held by Main.
 */
using System;
using UnityEngine;

public static class RabbidItems
{
	public const int ROCKET_ITEMS = 10;

	public const int BAT_ITEMS = 10;

	/// <summary>
	/// Number of levels per cycle in getCurrentBatLevel, which wraps power levels into the range 1
	/// to 5.
	/// </summary>
	public const int batLevels = 5;

	public const int rocketLevels = 5;

	/// <summary>
	/// Set by loadRocketPackPrefab and read by addRocketPackToGameObject; it stays null until a
	/// load has run.
	/// </summary>
	public static GameObject rocketPackPrefab;

	public static GameObject batPrefab;

	/// <summary>
	/// Null when no hat is chosen, which makes addHatToGameObject return null.
	/// </summary>
	public static GameObject headGearPrefab;

	public static GameObject upgradeScreenRabbitPrefab;

	/// <summary>
	/// Id of the model last loaded into rocketPackPrefab. -1 means nothing has been loaded yet, so
	/// the first call with any other id loads a model.
	/// </summary>
	public static int currentRocketPackId = -1;

	public static int currentBatId = -1;

	public static bool loadRocketPackPrefab(int id)
	{
		// A repeated id returns false without touching the prefab, so callers can use the result
		// to tell whether a new model was loaded.
		if (id == currentRocketPackId)
		{
			return false;
		}
		switch (id)
		{
		// The default branch also covers id 0 and any id outside 1 to 9. For example, id 12 loads
		// the jetpack model while currentRocketPackId records 12.
		default:
			rocketPackPrefab = Resources.Load("InGame/Models/RocketPacks/Jetpack/JetpackPrefab") as GameObject;
			break;
		case 1:
			rocketPackPrefab = Resources.Load("InGame/Models/RocketPacks/SodaCan/SodaCanPrefab") as GameObject;
			break;
		case 2:
			rocketPackPrefab = Resources.Load("InGame/Models/RocketPacks/Duck/DuckPrefab") as GameObject;
			break;
		case 3:
			rocketPackPrefab = Resources.Load("InGame/Models/RocketPacks/ColaBottle/ColaBottlePrefab") as GameObject;
			break;
		case 4:
			rocketPackPrefab = Resources.Load("InGame/Models/RocketPacks/Rocket/RocketPrefab") as GameObject;
			break;
		case 5:
			rocketPackPrefab = Resources.Load("InGame/Models/RocketPacks/WaterStreamer/WaterStreamerPrefab") as GameObject;
			break;
		case 6:
			rocketPackPrefab = Resources.Load("InGame/Models/RocketPacks/BlowDryer/BlowDryerPrefab") as GameObject;
			break;
		case 7:
			rocketPackPrefab = Resources.Load("InGame/Models/RocketPacks/Barrel/BarrelPrefab") as GameObject;
			break;
		case 8:
			rocketPackPrefab = Resources.Load("InGame/Models/RocketPacks/FireExt/FireExtPrefab") as GameObject;
			break;
		case 9:
			rocketPackPrefab = Resources.Load("InGame/Models/RocketPacks/Turbine/TurbinePrefab") as GameObject;
			break;
		}
		currentRocketPackId = id;
		return true;
	}

	public static bool loadBatPrefab(int id)
	{
		// Same caching rule as loadRocketPackPrefab: a repeated id returns false and reloads
		// nothing, while id 0 and out-of-range ids fall to the baseball bat.
		if (id == currentBatId)
		{
			return false;
		}
		switch (id)
		{
		default:
			batPrefab = Resources.Load("InGame/Models/Bats/BaseballBat/BaseballBatPrefab") as GameObject;
			break;
		case 1:
			batPrefab = Resources.Load("InGame/Models/Bats/Plunger/PlungerPrefab") as GameObject;
			break;
		case 2:
			batPrefab = Resources.Load("InGame/Models/Bats/GolfClub/GolfClubPrefab") as GameObject;
			break;
		case 3:
			batPrefab = Resources.Load("InGame/Models/Bats/FlySwatter/FlySwatterPrefab") as GameObject;
			break;
		case 4:
			batPrefab = Resources.Load("InGame/Models/Bats/Patong/PatongPrefab") as GameObject;
			break;
		case 5:
			batPrefab = Resources.Load("InGame/Models/Bats/StopSign/StopSignPrefab") as GameObject;
			break;
		case 6:
			batPrefab = Resources.Load("InGame/Models/Bats/Fish/FishPrefab") as GameObject;
			break;
		case 7:
			batPrefab = Resources.Load("InGame/Models/Bats/TennisRacket/TennisRacketPrefab") as GameObject;
			break;
		case 8:
			batPrefab = Resources.Load("InGame/Models/Bats/Sausage/SausagePrefab") as GameObject;
			break;
		case 9:
			batPrefab = Resources.Load("InGame/Models/Bats/ElectricGuitar/ElectricGuitarPrefab") as GameObject;
			break;
		}
		currentBatId = id;
		return true;
	}

	public static bool loadHatPrefab(GearId id)
	{
		// Ids not greater than zero, and ids with no case below, return false and leave
		// headGearPrefab as it was. No current-id cache is kept, so a matching id reloads every
		// time.
		if (id > 0)
		{
			switch (id)
			{
			// Clears the prefab rather than loading one, so later addHatToGameObject calls attach
			// nothing.
			case GearId.BLING_NO_HAT:
				headGearPrefab = null;
				return true;
			case GearId.BLING_BANDANA:
				headGearPrefab = Resources.Load("InGame/Models/Hats/Bandana/BandanaPrefab") as GameObject;
				return true;
			case GearId.BLING_MOTORBIKEHELMET:
				headGearPrefab = Resources.Load("InGame/Models/Hats/MotoHelmet/MotoHelmetPrefab") as GameObject;
				return true;
			case GearId.BLING_OCTOPUS:
				headGearPrefab = Resources.Load("InGame/Models/Hats/Octopus/OctopusPrefab") as GameObject;
				return true;
			case GearId.BLING_VIKINGHELMET:
				headGearPrefab = Resources.Load("InGame/Models/Hats/VikingHelmet/VikingHelmetPrefab") as GameObject;
				return true;
			case GearId.BLING_HAIR:
				headGearPrefab = Resources.Load("InGame/Models/Hats/Hair/HairPrefab") as GameObject;
				return true;
			case GearId.BLING_SCUBA_GLASSES:
				headGearPrefab = Resources.Load("InGame/Models/Hats/ScubaGlasses/ScubaGlassesPrefab") as GameObject;
				return true;
			case GearId.BLING_SAFETY_HELMET:
				headGearPrefab = Resources.Load("InGame/Models/Hats/SafetyHelmet/SafetyHelmetPrefab") as GameObject;
				return true;
			case GearId.BLING_SHADES:
				headGearPrefab = Resources.Load("InGame/Models/Hats/Shades/ShadesPrefab") as GameObject;
				return true;
			case GearId.BLING_TRAFFIC_CONE:
				headGearPrefab = Resources.Load("InGame/Models/Hats/TrafficCone/TrafficConePrefab") as GameObject;
				return true;
			case GearId.BLING_NIGHTGOGGLES:
				headGearPrefab = Resources.Load("InGame/Models/Hats/NightGoggles/NightGogglesPrefab") as GameObject;
				return true;
			case GearId.BLING_ASSASIN_HOOD:
				headGearPrefab = Resources.Load("InGame/Models/Hats/AssasinHood/AssasinHoodPrefab") as GameObject;
				return true;
			case GearId.BLING_GENTLEMAN_HAT:
				headGearPrefab = Resources.Load("InGame/Models/Hats/GentlemanHat/GentlemanHatPrefab") as GameObject;
				return true;
			case GearId.BLING_KNIGHT_HELMET:
				headGearPrefab = Resources.Load("InGame/Models/Hats/KnightHelmet/KnightHelmetPrefab") as GameObject;
				return true;
			case GearId.BLING_PILOT_HELMET:
				headGearPrefab = Resources.Load("InGame/Models/Hats/PilotHelmet/PilotHelmetPrefab") as GameObject;
				return true;
			case GearId.BLING_COSMIC:
				headGearPrefab = Resources.Load("InGame/Models/Hats/SpaceHelmet/SpaceHelmetPrefab") as GameObject;
				return true;
			}
		}
		return false;
	}

	public static GameObject addRocketPackToGameObject(Transform t, float scale)
	{
		// Needs a prior loadRocketPackPrefab; the model goes on the child named loc_rocket found
		// under t.
		Transform rocketLocator = ToolBox.SearchTransform(t, "loc_rocket");
		GameObject rocketPack = UnityEngine.Object.Instantiate(rocketPackPrefab);
		// Parenting first makes the scale and zero position below relative to the locator, so the
		// pack sits on the locator's origin and its size is scale times the locator's own scale.
		rocketPack.transform.parent = rocketLocator;
		rocketPack.transform.localScale = new Vector3(scale, scale, scale);
		rocketPack.transform.localPosition = new Vector3(0f, 0f, 0f);
		rocketPack.transform.forward = rocketLocator.transform.up;
		rocketPack.transform.localRotation = Quaternion.Euler(new Vector3(-90f, 0f, 0f));
		return rocketPack;
	}

	public static GameObject addBatToGameObject(Transform t, float scale)
	{
		Transform batLocator = ToolBox.SearchTransform(t, "loc_bat");
		GameObject bat = UnityEngine.Object.Instantiate(batPrefab);
		// Unlike the rocket pack, scale and world position are set before parenting. Assigning
		// parent keeps the world transform, so the bat keeps a world scale equal to scale and ends
		// at the locator's origin.
		bat.transform.localScale = new Vector3(scale, scale, scale);
		bat.transform.position = batLocator.transform.position;
		bat.transform.parent = batLocator;
		bat.transform.localRotation = Quaternion.Euler(new Vector3(-90f, 0f, 0f));
		return bat;
	}

	public static GameObject addHatToGameObject(Transform t, float scale)
	{
		GameObject hat = null;
		// When no hat prefab is loaded, nothing is instantiated and null is returned.
		if (headGearPrefab != null)
		{
			Transform helmetLocator = ToolBox.SearchTransform(t, "loc_helmet");
			hat = UnityEngine.Object.Instantiate(headGearPrefab);
			hat.transform.parent = helmetLocator;
			hat.transform.localScale = new Vector3(scale, scale, scale);
			// Position is set in world space after parenting, which puts the hat on the locator's
			// origin just as a zero local position would.
			hat.transform.position = helmetLocator.transform.position;
			hat.transform.localRotation = Quaternion.Euler(new Vector3(-90f, 0f, 0f));
		}
		return hat;
	}

	public static void loadUpgradeScreenRabbit()
	{
		upgradeScreenRabbitPrefab = Resources.Load("InGame/Characters/UpgradeRabbit/UpgradeRabbitPrefab") as GameObject;
	}

	public static GearId getPlayerSelectedHat()
	{
		// PlayerPrefs returns 0 for a key never saved, so an unset selection reads as the GearId
		// with value 0.
		return (GearId)PlayerPrefs.GetInt("SelectedHat");
	}

	public static void setPlayerSelectedHat(GearId id)
	{
		PlayerPrefs.SetInt("SelectedHat", (int)id);
	}

	public static GearId getPlayerSelectedBat()
	{
		return (GearId)PlayerPrefs.GetInt("SelectedBat");
	}

	public static void setPlayerSelectedBat(GearId id)
	{
		PlayerPrefs.SetInt("SelectedBat", (int)id);
	}

	public static GearId getPlayerSelectedRocket()
	{
		return (GearId)PlayerPrefs.GetInt("SelectedRocket");
	}

	public static void setPlayerSelectedRocket(GearId id)
	{
		PlayerPrefs.SetInt("SelectedRocket", (int)id);
	}

	public static int getBatItemLevel(bool selected)
	{
		// When selected is true, the level is the selected bat's offset from GearId.GEAR_BAT; for
		// example, GEAR_BAT plus 3 gives 3.
		if (selected)
		{
			return getPlayerSelectedBat() - GearId.GEAR_BAT;
		}
		int result = 0;
		// Otherwise the result is the last index whose step threshold the power stat reaches. With
		// thresholds {0, 10, 20} and power 15 this gives 1, and if no threshold is reached it
		// stays 0.
		for (int i = 0; i < Config.batItemSteps.Length; i++)
		{
			if (Options.stat_powerLevel >= Config.batItemSteps[i])
			{
				result = i;
			}
		}
		return result;
	}

	public static int getRocketItemLevel(bool selected)
	{
		if (selected)
		{
			// Same scheme as getBatItemLevel, using GearId.GEAR_ROCKET and the rocket stat against
			// Config.rocketItemSteps.
			return getPlayerSelectedRocket() - GearId.GEAR_ROCKET;
		}
		int result = 0;
		for (int i = 0; i < Config.rocketItemSteps.Length; i++)
		{
			if (Options.stat_rocketLevel >= Config.rocketItemSteps[i])
			{
				result = i;
			}
		}
		return result;
	}

	public static int getCurrentRocketLevel()
	{
		// Past the configured jetpack maximum, 6 is returned as a fixed level outside the 1 to 5
		// cycle.
		if (Options.stat_rocketLevel > GameDataBank.Instance.JetpackConfiguration.JetPackMaxLevel)
		{
			return 6;
		}
		// Wraps the stat into 1 to 5: level 5 gives 5, level 6 gives 1 and level 7 gives 2. A stat
		// of 0 gives 0, because C# keeps the sign in -1 % 5.
		return (Options.stat_rocketLevel - 1) % rocketLevels + 1;
	}

	public static int getCurrentBatLevel()
	{
		// Same wrap as getCurrentRocketLevel, but with a fixed limit of 50 instead of the jetpack
		// configuration.
		if (Options.stat_powerLevel > 50)
		{
			return 6;
		}
		return (Options.stat_powerLevel - 1) % batLevels + 1;
	}

	public static int getNextBatPrize()
	{
		// The Config price for the current bat item level is the fallback when no store list is
		// loaded or no entry matches.
		int result = Config.batUpgradePrize[getBatItemLevel(false)];
		if (Main.s_prizesInformations != null)
		{
			// Walks the secondary_store entries until one has no name. An entry named UPGRADE_BAT_
			// plus the next level, such as UPGRADE_BAT_3 at level 2, overrides the price, and a
			// later match overrides an earlier one.
			for (int i = 0; Main.s_prizesInformations["store"]["secondary_store"][i]["name"] != null; i++)
			{
				if (Main.s_prizesInformations["store"]["secondary_store"][i]["name"].Value == "UPGRADE_BAT_" + (getBatItemLevel(false) + 1))
				{
					result = Main.s_prizesInformations["store"]["secondary_store"][i]["price"]["amount"].AsInt;
				}
			}
		}
		return result;
	}

	public static int getNextRocketPrize()
	{
		// Mirrors getNextBatPrize for the jetpack, matching entries named UPGRADE_JETPACK_ plus
		// the next rocket item level.
		int result = Config.rocketUpgradePrize[getRocketItemLevel(false)];
		if (Main.s_prizesInformations != null)
		{
			for (int i = 0; Main.s_prizesInformations["store"]["secondary_store"][i]["name"] != null; i++)
			{
				if (Main.s_prizesInformations["store"]["secondary_store"][i]["name"].Value == "UPGRADE_JETPACK_" + (getRocketItemLevel(false) + 1))
				{
					result = Main.s_prizesInformations["store"]["secondary_store"][i]["price"]["amount"].AsInt;
				}
			}
		}
		return result;
	}
}
