using UnityEngine;

public struct FSprite
{
    public bool alive;

    public bool updateChain;
    public bool updateGeometry;
    public bool updateRotations;
    public bool invisible;
	public bool billboard;

	public Vector3 globalPos;
	public Vector3 localPos; // position relative to the parent
	public string tag; // since sprites are reused, this should be a "token" which will be used to determine sprites might need to be cleaned (ie:titleFrame)

    public float angle;
    public float inheritedAngle;
    public float angleToParent; // angle between this sprite and its parent
    public float distToParent; // distance between this sprite and its parent
	public Quaternion rotation;
	public Quaternion inheritedRotation; // accumulation of rotations between this sprite and its ancestors (ie: if sprite is direct child of root (mySprite, root), this rotation will be similar to root's rotation)
	public Vector3 relUp; // up axis vector rotated according to rotation accumulation between this sprite and its ancestors (if its a direct child of root, then its root's rotation * world up aka Vector3.up)
	public Vector3 relRight; // right axis vector rotated according to rotation accumulation between this sprite and its ancestors (if its a direct child of root, then its root's rotation * world up aka Vector3.up)

    public float width;
	public float height;
	
	public float scale;
	public float inheritedScale;
	
	public Color color;
	public FFrame frame;

	public int vertDataId;

	public float sortValue;

	public int firstParent;
	public int parent;
	public int[] children;
	public int childAmount;

	public Quaternion childRotation;
	public Quaternion inheritedChildRotation;
	public float childScale;
	public float inheritedChildScale;
	public bool p_inheritParentRotation;
	public bool p_inheritParentScale;
	public bool p_inheritParentColor;
	public bool p_inheritParentAlpha;
	public float childAngle;
	public float inheritedChildAngle;
	
	// optimisation tweens
	public FSpriteTween[] tweens; // list of tweens present in this sprite 
	public int tweenAmount; // tween list size

	// animation
	public int animStripId; // id of animation data in AnimStripManager
	public bool animating; // if animation is playing
	public int currentFrameNumber; // current number of frame played
	public int currentFrameTimer; // current timer of frame played
	public int loopsLeft; // if animation uses loop

	public int connectTo; // this indicates if the sprite has to connect to an other one in case of quick device restart (force drawing mode -> fastMode)
}
