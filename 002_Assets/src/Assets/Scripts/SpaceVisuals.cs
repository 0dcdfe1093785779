/*
 * Creates and removes the single background space entity through an FEntityEngine, and records the
 * bounds of its deepest mesh. create must run before destroy or the accessors, because it stores
 * the engine and the entity id.
 */
using UnityEngine;

public static class SpaceVisuals
{
	private static FEntityEngine m_entityEngine;

	private static int s_spaceEntityId;

	private static Bounds s_currentBounds;

	private static float s_scale = 4f;

	public static FEntityEngine EntityEngine => m_entityEngine;

	public static int SpaceEntityId => s_spaceEntityId;

	public static Bounds CurrentBounds => s_currentBounds;

	public static float Scale => s_scale;

	public static void create(FEntityEngine entityEngine, GameObject prefab_space, GameObject prefab_planet, float planetRadius, float atmosphereRadius)
	{
		m_entityEngine = entityEngine;
		s_spaceEntityId = -1;
		// The entity is placed at z 350. A negative id means the engine did not add it, and
		// nothing else is built.
		s_spaceEntityId = m_entityEngine.addEntity(EntityType.Nebula, new Vector3(0f, 0f, 350f));
		if (s_spaceEntityId >= 0)
		{
			GameObject space = m_entityEngine.createEntityGameObject(s_spaceEntityId, prefab_space, 1f, true);
			space.transform.localScale = new Vector3(s_scale, s_scale, s_scale);
			// Keeps the renderer bounds with the largest max z. Because maxZ starts at 0, only
			// renderers reaching past z 0 count; if none do, CurrentBounds keeps its earlier
			// value.
			float maxZ = 0f;
			MeshFilter[] meshFilters = space.GetComponentsInChildren<MeshFilter>();
			foreach (MeshFilter meshFilter in meshFilters)
			{
				if (meshFilter.GetComponent<Renderer>().bounds.max.z > maxZ)
				{
					s_currentBounds = meshFilter.GetComponent<Renderer>().bounds;
					maxZ = meshFilter.GetComponent<Renderer>().bounds.max.z;
				}
			}
		}
	}

	public static void destroy()
	{
		if (s_spaceEntityId >= 0)
		{
			m_entityEngine.removeEntity(s_spaceEntityId);
		}
	}
}
