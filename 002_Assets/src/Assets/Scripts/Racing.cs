/*
 * Runs the checkpoint race of the selected solar system from static state. load gathers the
 * locators named Race1, Race2 and so on into nodes, and init or setRaceMode then spawns the first
 * checkpoint. startRace zeroes the timer and update adds one tick per call. Each
 * createNextCheckpoint call spawns the next node until the list runs out, which stops the race and
 * saves a best time. m_scene is set only in load, so load must run before the other calls.
 */
using UnityEngine;

public static class Racing
{
	private static GameScene m_scene;

	/// <summary>
	/// Positions of Race1, Race2 and so on, in order; the first nodeCount entries are valid.
	/// </summary>
	public static Vector2[] nodes = new Vector2[50];

	public static int nodeCount = 0;

	public static bool raceAvailable = false;

	public static bool raceModeOn = false;

	public static bool raceStarted = false;

	public static bool raceFinished = false;

	public static bool raceCompletedWithTime = false;

	public static bool wasNewRecord = false;

	public static int raceTime = 0;

	public static int nextCheckpoint = 0;

	public static int currentBestTime = 0;

	public static void load(bool turnRaceOn)
	{
		nodeCount = 0;
		raceAvailable = false;
		raceStarted = false;
		raceModeOn = false;
		raceFinished = false;
		m_scene = Main.m_gameScene;
		currentBestTime = Options.getBestRaceTimeForLevel(Main.selectedSolarSystem);
		SolarSystem solarSystem = SolarSystems.systems[Main.selectedSolarSystem];
		bool searching = true;
		int raceNode = 1;
		// Stops at the first missing number, so with Race1, Race2 and Race4 only two nodes are
		// kept.
		while (searching)
		{
			int locatorIndex = findLocatorWithName("Race" + raceNode);
			if (locatorIndex >= 0)
			{
				nodes[nodeCount] = solarSystem.locators[locatorIndex].pos;
				nodeCount++;
			}
			else
			{
				searching = false;
			}
			raceNode++;
		}
		// A race needs at least two nodes to be offered.
		if (nodeCount > 1)
		{
			raceAvailable = true;
		}
		if (raceAvailable && turnRaceOn)
		{
			raceModeOn = true;
		}
	}

	private static int findLocatorWithName(string name)
	{
		SolarSystem solarSystem = SolarSystems.systems[Main.selectedSolarSystem];
		for (int i = 0; i < solarSystem.locatorCount; i++)
		{
			SLocator sLocator = solarSystem.locators[i];
			if (sLocator.name.Equals(name))
			{
				return i;
			}
		}
		return -1;
	}

	public static void init()
	{
		if (raceAvailable)
		{
			raceStarted = false;
			setRaceMode(raceModeOn);
		}
	}

	public static void setRaceMode(bool on)
	{
		if (raceAvailable)
		{
			raceModeOn = on;
			m_scene.m_gameEntityEngine.clear(EntityType.RaceCheckpoint);
			if (raceModeOn)
			{
				nextCheckpoint = 0;
				createNextCheckpoint();
			}
			else
			{
				m_scene.m_gameEntityEngine.clear(EntityType.RaceCheckpoint);
			}
			Missions.updateActiveMissions();
		}
	}

	public static void createNextCheckpoint()
	{
		if (nextCheckpoint < nodeCount)
		{
			// The second argument marks the final node. nextCheckpoint is incremented afterwards,
			// so it points one past the spawned checkpoint, which is why
			// getCurrentCheckpointLocation reads index nextCheckpoint - 1.
			new RaceCheckpoint(nodes[nextCheckpoint], nextCheckpoint == nodeCount - 1);
		}
		else
		{
			stopRace();
			raceCompletedWithTime = true;
			// A best time of 0 means none is stored yet, so any positive time becomes the record.
			if (raceTime > 0 && (raceTime < currentBestTime || currentBestTime == 0))
			{
				currentBestTime = raceTime;
				wasNewRecord = true;
				Options.setBestRaceTimeForLevel(currentBestTime, Main.selectedSolarSystem);
			}
			Missions.setMissionAsComplete(Main.selectedMission, 0);
		}
		nextCheckpoint++;
	}

	public static Vector2 getCurrentCheckpointLocation()
	{
		if (nextCheckpoint > 0)
		{
			return nodes[nextCheckpoint - 1];
		}
		return Vector2.zero;
	}

	public static void startRace()
	{
		if (!raceStarted && raceModeOn)
		{
			raceTime = 0;
			raceStarted = true;
			raceFinished = false;
			raceCompletedWithTime = false;
			wasNewRecord = false;
			MissionDisplaySmall.refreshCheckpoints = true;
		}
	}

	public static void update()
	{
		if (raceStarted)
		{
			raceTime++;
			// raceTime counts update calls, and the panel is asked to refresh on every second one.
			if (raceTime % 2 == 0)
			{
				MissionDisplaySmall.refreshPanel = true;
			}
		}
	}

	public static void stopRace()
	{
		if (raceStarted)
		{
			raceFinished = true;
			raceStarted = false;
			MissionDisplaySmall.refreshPanel = true;
		}
	}
}
