using UnityEngine;

public struct FEntity
{
	public bool alive;
	public EntityType type;
	public Vector3 position;	
	public Vector3 lastPosition;
	public Vector3 rotation;
	public float scale;
	public float zValue;
	public IEntityLogic logicObject;
	public FVisualData visualData;
	public FTouchData touchData;
	public FChipmunkData chipmunkData;
	public FUnityPhysicsData unityPhysicsData;
	public bool hasLogicObject;
	public bool hasChipmunkData;
    public bool hasUnityPhysicsData;
	public bool hasVisualData;
	public bool hasTouchData;
	public bool overrideLogicAndVisualUpdate;

	// =[ TWEENS ]===
	public FEntityTween[] tweens; // list of tweens present in this sprite
	public int tweenAmount; // tween list size

	//Materials and Shaders - Old way
	public Renderer renderer;
}
