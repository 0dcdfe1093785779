using UnityEngine;

public struct FParticle
{
	public bool alive;

	public int spriteId;

	public Vector2 speed;
	public Vector2 velocity;

	// distance before life ends
	public float lifeDistance;
	// time before life ends
	public int lifeTime;
	// since particles are reused, this should be a "token" which will be used to determine particles might need to be cleaned (ie:EFFECT_TYPE_BLACKHOLE)
	public string tag;

	public float travelledDistance;
	//the amount of frames that this particles has been alive
	public int alivetime;
}
