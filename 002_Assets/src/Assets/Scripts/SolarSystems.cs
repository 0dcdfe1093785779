/*
 * Builds the static table of twelve solar systems from localized names, the missions configuration
 * and one XML layout per system loaded from Resources. The name suffix of each object element
 * decides whether it describes a planet's atmosphere, the planet itself or a locator. Following
 * property and polyline elements fill in whichever of those was read last. After parsing, the
 * bounds of all planets and locators are measured, and every position is shifted so the system is
 * centered on the origin. Racing later looks up locators in this table by name.
 */
using System;
using System.IO;
using System.Globalization;
using System.Xml;
using UnityEngine;

public static class SolarSystems
{
	/// <summary>
	/// Planet and locator arrays are allocated at these fixed sizes for each system; planetCount
	/// and locatorCount give how many entries are filled.
	/// </summary>
	private const int MAX_PLANETS_PER_SYSTEM = 20;

	private const int MAX_LOCATOR_COUNT = 100;

	public const int SYSTEM_COUNT = 12;

	public static SolarSystem[] systems = new SolarSystem[SYSTEM_COUNT];

	public static void loadSolarSystemDataFromXml()
	{
		string[] separator = new string[1]
		{
			"_"
		};
		for (int i = 0; i < SYSTEM_COUNT; i++)
		{
			// Names come from consecutive string ids starting at SOLAR_SYSTEM_1.
			systems[i].name = Strings.get(StringID.SOLAR_SYSTEM_1 + i);
			systems[i].neededStarCount = GameDataBank.Instance.MissionsConfiguration.SolarSystems[i].NeededStarsAmountToUnlock;
			systems[i].missionCount = GameDataBank.Instance.MissionsConfiguration.SolarSystems[i].Missions.Count;
			string path = "SolarSystems/System" + (i + 1);
			TextAsset textAsset = (TextAsset)Resources.Load(path);
			string text = textAsset.text;
			// A layout with no text is skipped, which leaves that system's planet and locator
			// arrays unallocated.
			if (text == null)
			{
				continue;
			}
			XmlReader xmlReader = new XmlTextReader(new StringReader(text));
			// lastPlanetIndex counts the planet slots in use, and planetIndex is the slot that the
			// current properties write to.
			int lastPlanetIndex = -1;
			int planetIndex = -1;
			systems[i].planet = new SolarSystemPlanet[MAX_PLANETS_PER_SYSTEM];
			systems[i].locators = new SLocator[MAX_LOCATOR_COUNT];
			systems[i].locatorCount = 0;
			// These flags persist across reads until the next named object, so property and
			// polyline elements apply to the object just before them.
			bool isAtmo = false;
			bool isPlanet = false;
			bool isLocator = false;
			while (xmlReader.Read())
			{
				if (xmlReader.Name.Equals("object"))
				{
					string objectName = xmlReader.GetAttribute("name");
					// Closing tags and unnamed objects return null here and are skipped.
					if (objectName != null)
					{
						isAtmo = objectName.EndsWith("_atmo");
						isPlanet = objectName.EndsWith("_planet");
						isLocator = objectName.EndsWith("_locator");
						// The first underscore-separated part is the base name, so Moon_planet and
						// Moon_atmo share the base Moon and the same planet slot, whichever comes
						// first.
						string[] nameParts = objectName.Split(separator, StringSplitOptions.None);
						if (isAtmo || isPlanet)
						{
							int planetIndexInSystem = getPlanetIndexInSystem(i, nameParts[0]);
							if (planetIndexInSystem < 0)
							{
								lastPlanetIndex++;
								planetIndex = lastPlanetIndex;
								systems[i].planet[planetIndex].name = nameParts[0];
								// Display names come from the PLANET_ key of the upper-cased base
								// name. If that key is missing, the raw name is used and an error
								// is logged.
								if (EnumUtils.IsDefined<StringID>("PLANET_" + nameParts[0].ToUpper()))
								{
									systems[i].planet[planetIndex].displayName = Strings.get(EnumUtils.Str2Enum<StringID>("PLANET_" + nameParts[0].ToUpper()));
								}
								else
								{
									systems[i].planet[planetIndex].displayName = nameParts[0];
									FDebug.LogError("Error: \"PLANET_" + nameParts[0].ToUpper() + "\" is not a valid localization key");
								}
							}
							else
							{
								planetIndex = planetIndexInSystem;
							}
						}
						if (isAtmo)
						{
							// The atmosphere's width is stored as gReach, which widens the system
							// bounds below.
							systems[i].planet[planetIndex].gReach = float.Parse(xmlReader.GetAttribute("width"), CultureInfo.InvariantCulture);
						}
						else if (isPlanet)
						{
							float x = float.Parse(xmlReader.GetAttribute("x"), CultureInfo.InvariantCulture);
							float y = float.Parse(xmlReader.GetAttribute("y"), CultureInfo.InvariantCulture);
							float width = float.Parse(xmlReader.GetAttribute("width"), CultureInfo.InvariantCulture);
							systems[i].planet[planetIndex].size = width;
							// Turns the top-left corner into the center with y flipped, then
							// doubles it. For x=100, y=50 and width=40 this gives (120, -70) times
							// 2, which is (240, -140).
							systems[i].planet[planetIndex].pos = (new Vector2(x, -y) + new Vector2(width, -width) * 0.5f) * 2f;
							// These are defaults that the planet's own property elements may
							// override.
							systems[i].planet[planetIndex].coins = 6;
							systems[i].planet[planetIndex].gravity = 3.5f;
							systems[i].planet[planetIndex].gasTanksMinMaxDist = new Vector2(20f, 100f);
						}
						else if (isLocator)
						{
							systems[i].locatorCount++;
							float x = 0f;
							float y = 0f;
							float width = 0f;
							float height = 0f;
							// TryParse leaves 0 for a missing or unparsable attribute, so a
							// locator without width and height is treated as a point.
							float.TryParse(xmlReader.GetAttribute("x"), NumberStyles.Float, CultureInfo.InvariantCulture, out x);
							float.TryParse(xmlReader.GetAttribute("y"), NumberStyles.Float, CultureInfo.InvariantCulture, out y);
							float.TryParse(xmlReader.GetAttribute("width"), NumberStyles.Float, CultureInfo.InvariantCulture, out width);
							float.TryParse(xmlReader.GetAttribute("height"), NumberStyles.Float, CultureInfo.InvariantCulture, out height);
							systems[i].locators[systems[i].locatorCount - 1].name = nameParts[0];
							systems[i].locators[systems[i].locatorCount - 1].size = new Vector2(width, height);
							// Point locators use their x and y directly; sized locators are moved
							// to their center the same way planets are.
							if (width == 0f && height == 0f)
							{
								systems[i].locators[systems[i].locatorCount - 1].pos = new Vector2(x, -y) * 2f;
							}
							else
							{
								systems[i].locators[systems[i].locatorCount - 1].pos = (new Vector2(x, -y) + new Vector2(width, -height) * 0.5f) * 2f;
							}
							systems[i].locators[systems[i].locatorCount - 1].polylinePoints = null;
							systems[i].locators[systems[i].locatorCount - 1].angle = -9999f;
							systems[i].locators[systems[i].locatorCount - 1].power = 1f;
							systems[i].locators[systems[i].locatorCount - 1].random = 100f;
							systems[i].locators[systems[i].locatorCount - 1].type = string.Empty;
							systems[i].locators[systems[i].locatorCount - 1].missionName = string.Empty;
							systems[i].locators[systems[i].locatorCount - 1].m_missionIds = new System.Collections.Generic.List<int>();
						}
					}
				}
				if (xmlReader.Name.Equals("property"))
				{
					// Properties that follow an atmosphere object are ignored, because neither
					// flag is set then.
					if (isPlanet)
					{
						string propertyName = xmlReader.GetAttribute("name");
						if (propertyName != null)
						{
							if (propertyName.Equals("Gravity"))
							{
								systems[i].planet[planetIndex].gravity = float.Parse(xmlReader.GetAttribute("value"), CultureInfo.InvariantCulture);
							}
							else if (propertyName.Equals("Type"))
							{
								systems[i].planet[planetIndex].type = xmlReader.GetAttribute("value");
							}
							else if (propertyName.Equals("StartPlanet", System.StringComparison.OrdinalIgnoreCase))
							{
								systems[i].startPlanet = planetIndex;
							}
							else if (propertyName.Equals("GasTanks"))
							{
								systems[i].planet[planetIndex].gasTanks = int.Parse(xmlReader.GetAttribute("value"));
							}
							else if (propertyName.Equals("GasTanksMinDist"))
							{
								systems[i].planet[planetIndex].gasTanksMinMaxDist.x = int.Parse(xmlReader.GetAttribute("value"));
							}
							else if (propertyName.Equals("GasTanksMaxDist"))
							{
								systems[i].planet[planetIndex].gasTanksMinMaxDist.y = int.Parse(xmlReader.GetAttribute("value"));
							}
							else if (propertyName.Equals("Ducks"))
							{
								systems[i].planet[planetIndex].ducks = int.Parse(xmlReader.GetAttribute("value"));
							}
							else if (propertyName.Equals("Coins"))
							{
								systems[i].planet[planetIndex].coins = int.Parse(xmlReader.GetAttribute("value"));
							}
							else if (propertyName.Equals("NameString"))
							{
								string localizedName = Strings.get(xmlReader.GetAttribute("value"));
								if (localizedName != null)
								{
									systems[i].planet[planetIndex].displayName = localizedName;
								}
							}
						}
					}
					else if (isLocator)
					{
						string propertyName = xmlReader.GetAttribute("name");
						if (propertyName != null)
						{
							if (propertyName.Equals("Amount"))
							{
								systems[i].locators[systems[i].locatorCount - 1].count = int.Parse(xmlReader.GetAttribute("value"));
							}
							else if (propertyName.Equals("Angle"))
							{
								systems[i].locators[systems[i].locatorCount - 1].angle = float.Parse(xmlReader.GetAttribute("value"), CultureInfo.InvariantCulture);
							}
							else if (propertyName.Equals("Power"))
							{
								systems[i].locators[systems[i].locatorCount - 1].power = float.Parse(xmlReader.GetAttribute("value"), CultureInfo.InvariantCulture);
							}
							else if (propertyName.Equals("Random"))
							{
								systems[i].locators[systems[i].locatorCount - 1].random = float.Parse(xmlReader.GetAttribute("value"), CultureInfo.InvariantCulture);
							}
							else if (propertyName.Equals("Type"))
							{
								systems[i].locators[systems[i].locatorCount - 1].type = xmlReader.GetAttribute("value");
							}
							else if (propertyName.Equals("MissionName"))
							{
								systems[i].locators[systems[i].locatorCount - 1].missionName = xmlReader.GetAttribute("value");
							}
							else if (propertyName.Equals("Missions"))
							{
								// The value holds mission ids separated by semicolons, and each
								// one is converted with Convert.ToInt32.
								string[] missionIds = xmlReader.GetAttribute("value").Split(';');
								foreach (string value in missionIds)
								{
									systems[i].locators[systems[i].locatorCount - 1].m_missionIds.Add(System.Convert.ToInt32(value));
								}
							}
						}
					}
				}
				// A polyline element is attached to the most recently read locator.
				if (!xmlReader.Name.Equals("polyline"))
				{
					continue;
				}
				string[] points = xmlReader.GetAttribute("points").Split(" ".ToCharArray());
				systems[i].locators[systems[i].locatorCount - 1].polylinePoints = new Vector2[points.Length];
				for (int k = 0; k < points.Length; k++)
				{
					string[] coords = points[k].Split(",".ToCharArray());
					// Points are flipped and doubled like positions, but they stay relative until
					// the locator offset is added after centering.
					systems[i].locators[systems[i].locatorCount - 1].polylinePoints[k] = new Vector2(float.Parse(coords[0], CultureInfo.InvariantCulture), -float.Parse(coords[1], CultureInfo.InvariantCulture)) * 2f;
				}
			}
			systems[i].planetCount = lastPlanetIndex + 1;
			Vector2 xRange = new Vector2(9999999f, -9999999f);
			Vector2 yRange = new Vector2(9999999f, -9999999f);
			// Each planet contributes its center plus and minus its gReach on both axes.
			for (int l = 0; l < systems[i].planetCount; l++)
			{
				SolarSystemPlanet solarSystemPlanet = systems[i].planet[l];
				Vector2 planetXRange = new Vector2(solarSystemPlanet.pos.x - solarSystemPlanet.gReach, solarSystemPlanet.pos.x + solarSystemPlanet.gReach);
				Vector2 planetYRange = new Vector2(solarSystemPlanet.pos.y - solarSystemPlanet.gReach, solarSystemPlanet.pos.y + solarSystemPlanet.gReach);
				xRange.x = Mathf.Min(planetXRange.x, xRange.x);
				xRange.y = Mathf.Max(planetXRange.y, xRange.y);
				yRange.x = Mathf.Min(planetYRange.x, yRange.x);
				yRange.y = Mathf.Max(planetYRange.y, yRange.y);
			}
			for (int m = 0; m < systems[i].locatorCount; m++)
			{
				// Locators named TutorialStar are left out of the bounds, but they are still
				// shifted below.
				if (!systems[i].locators[m].name.Equals("TutorialStar"))
				{
					Vector2 locatorPos = systems[i].locators[m].pos;
					xRange.x = Mathf.Min(locatorPos.x, xRange.x);
					xRange.y = Mathf.Max(locatorPos.x, xRange.y);
					yRange.x = Mathf.Min(locatorPos.y, yRange.x);
					yRange.y = Mathf.Max(locatorPos.y, yRange.y);
				}
			}
			systems[i].size = new Vector2(xRange.y - xRange.x, yRange.y - yRange.x);
			// center is the middle of the bounds. With x from -100 to 300, size.x is 400 and
			// center.x is 100, so after subtracting it the system spans -200 to 200.
			Vector2 center = new Vector2(xRange.x, yRange.x) + new Vector2(systems[i].size.x * 0.5f, systems[i].size.y * 0.5f);
			for (int n = 0; n < systems[i].planetCount; n++)
			{
				systems[i].planet[n].pos -= center;
			}
			for (int j = 0; j < systems[i].locatorCount; j++)
			{
				systems[i].locators[j].pos -= center;
				if (systems[i].locators[j].polylinePoints != null)
				{
					for (int k = 0; k < systems[i].locators[j].polylinePoints.Length; k++)
					{
						// Adds the locator's already centered position, which turns the relative
						// points into system coordinates.
						systems[i].locators[j].polylinePoints[k] += systems[i].locators[j].pos;
					}
				}
			}
			xmlReader.Close();
		}
	}

	private static int getPlanetIndexInSystem(int systemId, string planetName)
	{
		// Scans every slot. Unfilled slots have a null name and never match, so a planet not yet
		// seen gets -1.
		for (int i = 0; i < MAX_PLANETS_PER_SYSTEM; i++)
		{
			if (systems[systemId].planet[i].name != null && systems[systemId].planet[i].name.Equals(planetName))
			{
				return i;
			}
		}
		return -1;
	}

	public static void loadSolarSystemData()
	{
		loadSolarSystemDataFromXml();
		FDebug.Log(SYSTEM_COUNT + " Solar systems loaded.");
	}
}
