/*
 * Entity visuals: display scale and color, anchor sprites with a count, an optional GameObject
 * with its transform and initial scale, and mesh animation clip names.
 */
using UnityEngine;

public struct FVisualData
{
	public float scale; // image display scale
	public Color color; // image display color

	public int anchorCount;
	public FEntityAnchorSprite[] anchorList;

	public bool hasGameObject;
	public float gameObjectInitialScale;
	public GameObject gameObject;
	public Transform m_transform; // CACHE
    public GameObject meshAnimObject;
	public string meshAnimCurrentClip;
	public string meshAnimNextClip;
}
