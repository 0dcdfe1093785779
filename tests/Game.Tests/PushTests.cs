using System.Collections.Generic;
using UnityEngine;
using Xunit;

// PUSH missions: the level's Pushable locators put the mission's objects in space, where they float until the flying
// rabbid pushes them; the planets pull them, and the mission is won once each rests on the target planet.
public class PushTests : MissionTest
{
	/// <summary>
	/// Scans the entity array and skips dead slots, which can still hold a pushable.
	/// </summary>
	static List<Pushable> Pushables()
	{
		List<Pushable> list = new List<Pushable>();
		FEntityEngine engine = Scene.m_gameEntityEngine;
		for (int i = 0; i < engine.m_entities.Length; i++)
		{
			if (engine.m_entities[i].alive && engine.m_entities[i].type == EntityType.Pushable)
			{
				list.Add((Pushable)engine.m_entities[i].logicObject);
			}
		}
		return list;
	}

	static Vector2 Pos(Pushable p_pushable)
	{
		return p_pushable.m_rigidbody.position;
	}

	static void Place(Rigidbody p_body, Vector2 p_pos, Vector2 p_velocity)
	{
		p_body.position = p_pos;
		p_body.velocity = p_velocity;
		p_body.angularVelocity = Vector3.zero;
	}

	// Runs frames with the flying rabbid held still at a place in space away from every planet, so that the throw
	// does not end on a planet meanwhile.
	static void RunParked(Vector2 p_park, int p_frames, System.Func<bool> p_until = null)
	{
		// The rabbid is placed again before every frame, since physics would move it in between.
		for (int i = 0; i < p_frames && (p_until == null || !p_until()); i++)
		{
			Place(Scene.m_flyingRabbid.m_rigidbody, p_park, Vector2.zero);
			RunFrames(1);
		}
	}

	[Fact]
	public void APushMissionHasItsObjectsFloatingOutsideThePlanetsPull()
	{
		// Cow Cluster: 3 sausages for Ganymede
		StartMission(3, 9);
		Mission mission = Missions.missions[9];
		Assert.Equal(MissionType.PUSH, mission.type);
		Planet target = PlanetNamed(mission.param[2]);
		Assert.NotNull(target);
		Assert.Equal(target.m_displayName, Missions.CurrentMissionPlanetName);
		Assert.Equal(Strings.get(StringID.MD_CUSTOM_PUSH), Missions.getMissionDescription(9, true));

		// as many objects as the mission asks, each pulled by the planets, none inside a planet's pull
		List<Pushable> pushables = Pushables();
		int count = int.Parse(mission.param[0]);
		Assert.Equal(count, pushables.Count);
		Assert.Equal(count, Scene.m_pushableObjectCount);
		// In this mission the pushables are the only entities with gravity.
		Assert.Equal(count, Scene.m_entitiesWithGravityCount);
		Assert.Equal(0, Scene.m_pushableObjectsLandedOnTargetPlanet);
		Dictionary<Pushable, Vector2> start = new Dictionary<Pushable, Vector2>();
		foreach (Pushable p in pushables)
		{
			Assert.Contains(p.m_entityId, Scene.m_entitiesWithGravity);
			Assert.False(p.m_rigidbody.isKinematic);
			Assert.False(p.m_rigidbody.useGravity);
			// Light enough for the rabbid to push them.
			Assert.True(p.m_rigidbody.mass < 2f);
			for (int i = 0; i < Scene.m_planetCount; i++)
			{
				Planet planet = Scene.m_planets[i];
				// A 10% margin beyond the reach keeps each object clear of every planet's pull.
				Assert.True((Pos(p) - planet.m_pos).magnitude > planet.m_gravityReach * 1.1f, "a pushable inside " + planet.m_name + "'s pull");
			}
			start[p] = Pos(p);
		}

		// they float where they are until pushed
		RunFrames(30);
		foreach (Pushable p in pushables)
		{
			// Within 0.01 units after 30 frames: nothing drifts them before a push.
			Assert.True((Pos(p) - start[p]).magnitude < 0.01f);
		}

		// a retry makes them again, counted afresh
		Scene.restart();
		Assert.Equal(count, Pushables().Count);
		Assert.Equal(count, Scene.m_pushableObjectCount);
		Assert.Equal(count, Scene.m_entitiesWithGravityCount);
	}

	[Fact]
	public void APushMissionIsWonOnceEachObjectRestsOnTheTargetPlanet()
	{
		// Cow Cluster: push 3 sausages onto Ganymede
		StartMission(3, 9);
		SkipIntro();
		SwipeToLaunch();
		Planet target = PlanetNamed("Ganymede");
		// Halfway between Europa and Jupiter, where the rabbid is taken to be out of the way of
		// the pushables.
		Vector2 park = (PlanetNamed("Europa").m_pos + PlanetNamed("Jupiter").m_pos) * 0.5f;
		List<Pushable> pushables = Pushables();
		Assert.Equal(3, pushables.Count);
		RunParked(park, 5);
		Assert.False(Succeeded);
		Assert.False(ThrowOver);

		// the rabbid runs into the first one from its left: it is pushed on to the right, the rabbid slowed
		FlyingRabbid rabbid = Scene.m_flyingRabbid;
		Pushable first = pushables[0];
		Vector2 before = Pos(first);
		// Starts 40 units left of the object at 400 units a second to the right.
		Place(rabbid.m_rigidbody, before - new Vector2(40f, 0f), new Vector2(400f, 0f));
		RunFrames(4);
		Assert.True(first.m_rigidbody.velocity.x > 50f);
		Assert.True(Pos(first).x > before.x);
		Assert.True(rabbid.m_rigidbody.velocity.x < 400f);

		// inside the target's pull, it falls onto the planet and rests there: one of three, not won yet
		Place(first.m_rigidbody, target.m_pos + Vector2.up * (target.m_planetRadius + 120f), Vector2.zero);
		// Stops as soon as it lands, within 150 frames.
		RunParked(park, 150, () => Ui.Field<bool>(first, "m_landed"));
		Assert.True(Ui.Field<bool>(first, "m_landed"));
		Assert.True((Pos(first) - target.m_pos).magnitude < target.m_planetRadius + 40f);
		Assert.Equal(1, Scene.m_pushableObjectsLandedOnTargetPlanet);
		// Thirty more frames resting must not count it a second time.
		RunParked(park, 30);
		Assert.Equal(1, Scene.m_pushableObjectsLandedOnTargetPlanet);
		Assert.False(Succeeded);

		// the second on the surface: only counted after resting a short time
		Place(pushables[1].m_rigidbody, target.m_pos + Vector2.right * (target.m_planetRadius + 12f), Vector2.zero);
		// Three frames on the surface are too few to count as landed.
		RunParked(park, 3);
		Assert.False(Ui.Field<bool>(pushables[1], "m_landed"));
		RunParked(park, 30);
		Assert.True(Ui.Field<bool>(pushables[1], "m_landed"));
		Assert.Equal(2, Scene.m_pushableObjectsLandedOnTargetPlanet);
		Assert.False(Succeeded);

		// the last one: the mission is won
		Place(pushables[2].m_rigidbody, target.m_pos + Vector2.down * (target.m_planetRadius + 12f), Vector2.zero);
		RunParked(park, 60, () => Succeeded);
		Assert.Equal(3, Scene.m_pushableObjectsLandedOnTargetPlanet);
		Assert.True(Succeeded);
		Assert.True(Scene.m_lastMissionSucceeded);
		Assert.InRange(Missions.GetWonStars(3, 9), 1, 3);
	}
}
