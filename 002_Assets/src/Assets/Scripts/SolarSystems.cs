using System;
using System.IO;
using System.Globalization;
using System.Xml;
using UnityEngine;

public static class SolarSystems
{
	private const int MAX_PLANETS_PER_SYSTEM = 20;

	private const int MAX_LOCATOR_COUNT = 100;

	public const int SYSTEM_COUNT = 12;

	public static SolarSystem[] systems = new SolarSystem[12];

	public static void loadSolarSystemDataFromXml()
	{
		string[] separator = new string[1]
		{
			"_"
		};
		for (int i = 0; i < 12; i++)
		{
			systems[i].name = Strings.get((StringID)(109 + i));
			systems[i].neededStarCount = GameDataBank.Instance.MissionsConfiguration.SolarSystems[i].NeededStarsAmountToUnlock;
			systems[i].missionCount = GameDataBank.Instance.MissionsConfiguration.SolarSystems[i].Missions.Count;
			string text = null;
			string path = "SolarSystems/System" + (i + 1);
			TextAsset textAsset = (TextAsset)Resources.Load(path);
			text = textAsset.text;
			if (text == null)
			{
				continue;
			}
			XmlReader xmlReader = new XmlTextReader(new StringReader(text));
			int num = -1;
			int num2 = -1;
			systems[i].planet = new SolarSystemPlanet[20];
			systems[i].locators = new SLocator[100];
			systems[i].locatorCount = 0;
			bool flag = false;
			bool flag2 = false;
			bool flag3 = false;
			while (xmlReader.Read())
			{
				if (xmlReader.Name.Equals("object"))
				{
					string attribute = xmlReader.GetAttribute("name");
					if (attribute != null)
					{
						flag = attribute.EndsWith("_atmo");
						flag2 = attribute.EndsWith("_planet");
						flag3 = attribute.EndsWith("_locator");
						string[] array = attribute.Split(separator, StringSplitOptions.None);
						if (flag || flag2)
						{
							int planetIndexInSystem = getPlanetIndexInSystem(i, array[0]);
							if (planetIndexInSystem < 0)
							{
								num++;
								num2 = num;
								systems[i].planet[num2].name = array[0];
								if (EnumUtils.IsDefined<StringID>("PLANET_" + array[0].ToUpper()))
								{
									systems[i].planet[num2].displayName = Strings.get(EnumUtils.Str2Enum<StringID>("PLANET_" + array[0].ToUpper()));
								}
								else
								{
									systems[i].planet[num2].displayName = array[0];
									FDebug.LogError("Error: \"PLANET_" + array[0].ToUpper() + "\" is not a valid localization key");
								}
							}
							else
							{
								num2 = planetIndexInSystem;
							}
						}
						if (flag)
						{
							float gReach = float.Parse(xmlReader.GetAttribute("width"), CultureInfo.InvariantCulture);
							systems[i].planet[num2].gReach = gReach;
						}
						else if (flag2)
						{
							float x = float.Parse(xmlReader.GetAttribute("x"), CultureInfo.InvariantCulture);
							float num3 = float.Parse(xmlReader.GetAttribute("y"), CultureInfo.InvariantCulture);
							float num4 = float.Parse(xmlReader.GetAttribute("width"), CultureInfo.InvariantCulture);
							systems[i].planet[num2].size = num4;
							Vector2 pos = (new Vector2(x, 0f - num3) + new Vector2(num4, 0f - num4) * 0.5f) * 2f;
							systems[i].planet[num2].pos = pos;
							systems[i].planet[num2].coins = 6;
							systems[i].planet[num2].gravity = 3.5f;
							systems[i].planet[num2].gasTanksMinMaxDist = new Vector2(20f, 100f);
						}
						else if (flag3)
						{
							systems[i].locatorCount++;
							float result = 0f;
							float result2 = 0f;
							float result3 = 0f;
							float result4 = 0f;
							float.TryParse(xmlReader.GetAttribute("x"), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
							float.TryParse(xmlReader.GetAttribute("y"), NumberStyles.Float, CultureInfo.InvariantCulture, out result2);
							float.TryParse(xmlReader.GetAttribute("width"), NumberStyles.Float, CultureInfo.InvariantCulture, out result3);
							float.TryParse(xmlReader.GetAttribute("height"), NumberStyles.Float, CultureInfo.InvariantCulture, out result4);
							systems[i].locators[systems[i].locatorCount - 1].name = array[0];
							systems[i].locators[systems[i].locatorCount - 1].size = new Vector2(result3, result4);
							if (result3 == 0f && result4 == 0f)
							{
								systems[i].locators[systems[i].locatorCount - 1].pos = new Vector2(result, 0f - result2) * 2f;
							}
							else
							{
								systems[i].locators[systems[i].locatorCount - 1].pos = (new Vector2(result, 0f - result2) + new Vector2(result3, 0f - result4) * 0.5f) * 2f;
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
					if (flag2)
					{
						string attribute2 = xmlReader.GetAttribute("name");
						if (attribute2 != null)
						{
							if (attribute2.Equals("Gravity"))
							{
								float gravity = float.Parse(xmlReader.GetAttribute("value"), CultureInfo.InvariantCulture);
								systems[i].planet[num2].gravity = gravity;
							}
							else if (attribute2.Equals("Type"))
							{
								string type = xmlReader.GetAttribute("value");
								systems[i].planet[num2].type = type;
							}
							else if (attribute2.Equals("StartPlanet", System.StringComparison.OrdinalIgnoreCase))
							{
								systems[i].startPlanet = num2;
							}
							else if (attribute2.Equals("GasTanks"))
							{
								int gasTanks = int.Parse(xmlReader.GetAttribute("value"));
								systems[i].planet[num2].gasTanks = gasTanks;
							}
							else if (attribute2.Equals("GasTanksMinDist"))
							{
								int x2 = int.Parse(xmlReader.GetAttribute("value"));
								systems[i].planet[num2].gasTanksMinMaxDist.x = x2;
							}
							else if (attribute2.Equals("GasTanksMaxDist"))
							{
								int y = int.Parse(xmlReader.GetAttribute("value"));
								systems[i].planet[num2].gasTanksMinMaxDist.y = y;
							}
							else if (attribute2.Equals("Ducks"))
							{
								int ducks = int.Parse(xmlReader.GetAttribute("value"));
								systems[i].planet[num2].ducks = ducks;
							}
							else if (attribute2.Equals("Coins"))
							{
								int coins = int.Parse(xmlReader.GetAttribute("value"));
								systems[i].planet[num2].coins = coins;
							}
							else if (attribute2.Equals("NameString"))
							{
								string text2 = Strings.get(xmlReader.GetAttribute("value"));
								if (text2 != null)
								{
									systems[i].planet[num2].displayName = text2;
								}
							}
						}
					}
					else if (flag3)
					{
						string attribute3 = xmlReader.GetAttribute("name");
						if (attribute3 != null)
						{
							if (attribute3.Equals("Amount"))
							{
								int count = int.Parse(xmlReader.GetAttribute("value"));
								systems[i].locators[systems[i].locatorCount - 1].count = count;
							}
							else if (attribute3.Equals("Angle"))
							{
								float angle = float.Parse(xmlReader.GetAttribute("value"), CultureInfo.InvariantCulture);
								systems[i].locators[systems[i].locatorCount - 1].angle = angle;
							}
							else if (attribute3.Equals("Power"))
							{
								float power = float.Parse(xmlReader.GetAttribute("value"), CultureInfo.InvariantCulture);
								systems[i].locators[systems[i].locatorCount - 1].power = power;
							}
							else if (attribute3.Equals("Random"))
							{
								float random = float.Parse(xmlReader.GetAttribute("value"), CultureInfo.InvariantCulture);
								systems[i].locators[systems[i].locatorCount - 1].random = random;
							}
							else if (attribute3.Equals("Type"))
							{
								systems[i].locators[systems[i].locatorCount - 1].type = xmlReader.GetAttribute("value");
							}
							else if (attribute3.Equals("MissionName"))
							{
								systems[i].locators[systems[i].locatorCount - 1].missionName = xmlReader.GetAttribute("value");
							}
							else if (attribute3.Equals("Missions"))
							{
								string[] array2 = xmlReader.GetAttribute("value").Split(';');
								foreach (string value in array2)
								{
									systems[i].locators[systems[i].locatorCount - 1].m_missionIds.Add(System.Convert.ToInt32(value));
								}
							}
						}
					}
				}
				if (!xmlReader.Name.Equals("polyline"))
				{
					continue;
				}
				string attribute4 = xmlReader.GetAttribute("points");
				string[] array3 = attribute4.Split(" ".ToCharArray());
				systems[i].locators[systems[i].locatorCount - 1].polylinePoints = new Vector2[array3.Length];
				for (int k = 0; k < array3.Length; k++)
				{
					string[] array4 = array3[k].Split(",".ToCharArray());
					systems[i].locators[systems[i].locatorCount - 1].polylinePoints[k] = new Vector2(float.Parse(array4[0], CultureInfo.InvariantCulture), 0f - float.Parse(array4[1], CultureInfo.InvariantCulture)) * 2f;
				}
			}
			systems[i].planetCount = num + 1;
			Vector2 vector = new Vector2(9999999f, -9999999f);
			Vector2 vector2 = new Vector2(9999999f, -9999999f);
			for (int l = 0; l < systems[i].planetCount; l++)
			{
				SolarSystemPlanet solarSystemPlanet = systems[i].planet[l];
				Vector2 vector3 = new Vector2(solarSystemPlanet.pos.x - solarSystemPlanet.gReach, solarSystemPlanet.pos.x + solarSystemPlanet.gReach);
				Vector2 vector4 = new Vector2(solarSystemPlanet.pos.y - solarSystemPlanet.gReach, solarSystemPlanet.pos.y + solarSystemPlanet.gReach);
				vector.x = Mathf.Min(vector3.x, vector.x);
				vector.y = Mathf.Max(vector3.y, vector.y);
				vector2.x = Mathf.Min(vector4.x, vector2.x);
				vector2.y = Mathf.Max(vector4.y, vector2.y);
			}
			for (int m = 0; m < systems[i].locatorCount; m++)
			{
				if (!systems[i].locators[m].name.Equals("TutorialStar"))
				{
					Vector2 pos2 = systems[i].locators[m].pos;
					vector.x = Mathf.Min(pos2.x, vector.x);
					vector.y = Mathf.Max(pos2.x, vector.y);
					vector2.x = Mathf.Min(pos2.y, vector2.x);
					vector2.y = Mathf.Max(pos2.y, vector2.y);
				}
			}
			systems[i].size = new Vector2(vector.y - vector.x, vector2.y - vector2.x);
			Vector2 vector5 = new Vector2(vector.x, vector2.x) + new Vector2(systems[i].size.x * 0.5f, systems[i].size.y * 0.5f);
			for (int n = 0; n < systems[i].planetCount; n++)
			{
				systems[i].planet[n].pos -= vector5;
			}
			for (int num5 = 0; num5 < systems[i].locatorCount; num5++)
			{
				systems[i].locators[num5].pos -= vector5;
				if (systems[i].locators[num5].polylinePoints != null)
				{
					for (int num6 = 0; num6 < systems[i].locators[num5].polylinePoints.Length; num6++)
					{
						systems[i].locators[num5].polylinePoints[num6] += systems[i].locators[num5].pos;
					}
				}
			}
			xmlReader.Close();
		}
	}

	private static int getPlanetIndexInSystem(int systemId, string planetName)
	{
		for (int i = 0; i < 20; i++)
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
		FDebug.Log(12 + " Solar systems loaded.");
	}
}
