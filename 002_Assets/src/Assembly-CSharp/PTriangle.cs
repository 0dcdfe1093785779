/*
 * Builds a triangle game item in the scene's entity engine, with a scaled mesh, a separate mesh
 * collider taken from the mesh's hidden "collision" child, three green and three red side objects,
 * and an eye. A PTriangleCollisionHandler on the collider gets a back-reference to this object.
 * setSides shows green or red for each side, and isCompleted reports whether all three
 * m_sideCollidedWith entries are set.
 */
using UnityEngine;

public class PTriangle : IEntityLogic
{
	
	public int m_entityId;
	public Vector2 m_pos;
	
	GameScene m_scene;
	FEntityEngine m_entityEngine;
	
	GameObject m_triangleGO;
	GameObject m_collisionGO;
	
	Transform[] m_greenSides = new Transform[3];
	Transform[] m_redSides = new Transform[3];
	Transform m_eye;
	
	/// <summary>
	/// Indexed 0 left, 1 right, 2 bottom, the same order as m_greenSides and m_redSides.
	/// </summary>
	public bool[] m_sideCollidedWith = new bool[3];
	public float m_angle;
	
	PTriangleCollisionHandler m_handler;
	
	public PTriangle(Vector2 pos, float angle)
	{
		m_scene = Main.m_gameScene;
		m_entityEngine= Main.m_gameScene.m_gameEntityEngine;
		
		float SIZE_M = 30f;
		m_pos = pos;
		m_angle = angle;
		
		m_entityId = m_entityEngine.addEntity(EntityType.GenericGameItem, (Vector3)pos);
		// A negative id means the entity was not added, so nothing below runs, including the side
		// lookups that setSides reads.
		if(m_entityId>=0)
		{
			GameObject triangle = m_entityEngine.createEntityGameObject(m_entityId, null, 1f, true);
			m_triangleGO = m_entityEngine.addChildGameObject(m_entityId, m_scene.prefab_triangle, Vector3.zero, "TriangleMesh");
			Transform t = m_triangleGO.transform;
			
			t.localScale *= SIZE_M;
			t.localRotation = Quaternion.Euler(0,90,0);
			
			// The collider lives on its own object with the mesh's scale (30) and Y rotation
			// (90°), then is parented to the entity object once set up.
			m_collisionGO = new GameObject("TriangleCollider");
			Transform c = t.FindChild("collision");
			if(c!=null)
			{
				c.gameObject.active = false;
				MeshFilter cmf = (MeshFilter)c.gameObject.GetComponent(typeof(MeshFilter));
				Mesh mc = cmf.mesh;
				MeshCollider mcc = m_collisionGO.gameObject.AddComponent<MeshCollider>();
				mcc.sharedMesh = mc;
				
				m_collisionGO.transform.localScale *= SIZE_M;
				m_collisionGO.transform.position = c.position;
				m_collisionGO.transform.localRotation = Quaternion.Euler(0,90,0);
			}
			
			m_eye = t.FindChild("eye");
			m_eye.gameObject.active = false;
			
			m_greenSides[0] = t.FindChild("G_L");
			m_greenSides[1] = t.FindChild("G_R");
			m_greenSides[2] = t.FindChild("G_B");
			
			m_redSides[0] = t.FindChild("R_L");
			m_redSides[1] = t.FindChild("R_R");
			m_redSides[2] = t.FindChild("R_B");
			
			// Every side starts red and the eye hidden, because false turns green off and red on.
			setSides(false, false, false);
			
			m_handler = m_collisionGO.AddComponent<PTriangleCollisionHandler>();
			m_handler.m_object = this;
			
			m_collisionGO.transform.parent = triangle.transform;
			
			m_entityEngine.initEntityLogic(m_entityId, this);
			m_entityEngine.setEntityOrder(m_entityId, 100);
			m_entityEngine.rotateEntity(m_entityId, new Vector3(0,0,angle));
			
			//Missions
			if(Missions.IsMissionTypeActive(MissionType.TRIANGLE))
			{
				Missions.AddObjectIndicator(m_entityId, 1);
			}
		}
	}
	
	public void init()
	{
	}
	
	public void setSides(bool l, bool r, bool b)
	{
		//0
		m_greenSides[0].gameObject.active = l;
		m_redSides[0].gameObject.active = !l;
		
		//1
		m_greenSides[1].gameObject.active = r;
		m_redSides[1].gameObject.active = !r;
		
		//2
		m_greenSides[2].gameObject.active = b;
		m_redSides[2].gameObject.active = !b;
		
		// With setSides(true, true, false) the bottom stays red and the eye stays hidden; only all
		// three true shows it.
		m_eye.gameObject.active = (l && r && b);
	}
	
	public  bool isCompleted()
	{
		return m_sideCollidedWith[0]&&
			m_sideCollidedWith[1]&&
			m_sideCollidedWith[2];
	}
	
	 
	public  void update()
	{
	}

	public  void destroy()
	{
		m_entityEngine.removeEntity(m_entityId);
	}

	public  void handleTouch(TouchEventType eventType, bool touchStartedFromInside, int touchId)
	{
	}
	
}
