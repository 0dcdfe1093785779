/// @file FEntityEngine.cs
///
/// This file holds FEntityEngine, the main class of the entity engine.


using UnityEngine;
using System;
using System.Collections.Generic;

/// Class definition for the entity engine. Defines a number of
/// functions to handle the entities' various properties.
public class FEntityEngine
{
	//-------------------------------------    
	
	public int m_maxEntities; 		//!< Amount of entities this engine object is capable of holding
	public FEntity[] m_entities; 	//!< Array of all the entities in the engine

	private int[] m_freeList;		//!< List of free entities
	/// <summary>
	/// Only the first m_aliveCount entries are valid; after a sort they run by ascending zValue.
	/// Entries past the count may be -1 or stale.
	/// </summary>
	public int[] m_aliveList;		//!< List of 'alive' entities

	/// <summary>
	/// addEntity and removeEntity move ids between the two lists, so m_aliveCount + m_freeCount
	/// stays equal to m_maxEntities.
	/// </summary>
	public int m_aliveCount;		//!< Amount of alive entities
	public int m_freeCount;			//!< Amount of free entities
	
	public FTweener m_tweener;		//!< Tweening engine. Used to tween entity values

	public Camera m_camera;			//!< Camera the engine uses to calculate touches
	public int m_layer;				//!< Layer of the engine

	public bool m_ignoreZAxis = false;		//!< Flag to define whether to totally ignore the z-axis or not
	public bool m_disableTouches = false;	//!< Flag to define whether to totally ignore touches or not
	
	/// <summary>
	/// Set by setEntityOrder and cleared after the sort in the next update, so many order changes
	/// in one frame cost one sort.
	/// </summary>
	private bool m_sortByZValue = false;	//!< Flag to mark when sorting is needed
	
	/// <summary>
	/// Number of updateVisuals calls in the last update.
	/// </summary>
	public int debug_entitiesMoved = 0;
	
	//-------------------------------------

	/// Constructor. Initializes the engine.
	///
	/// @param maxEntityAmount : Max amount of entities that can be used
	/// @param camera : The camera view for the engine
	/// @param layer : Layer this engine's entities reside in
	
	public FEntityEngine ( int maxEntityAmount, Camera camera, int layer )
	{
		// Capacity is fixed; no array here ever grows, and addEntity returns -1 once all slots are
		// alive.
		m_maxEntities = maxEntityAmount;

		m_entities = new FEntity[m_maxEntities];
		m_aliveList = new int[m_maxEntities];
		m_freeList = new int[m_maxEntities];

		m_camera = camera;
		m_layer = layer;

		m_sortByZValue = false;
		m_ignoreZAxis = false;
		m_disableTouches = false;

		// Fill the free list
		m_freeCount = m_maxEntities;
		// The free list is used as a stack from its end, so the first ids handed out count down.
		// Example: 4 entities give ids 3, 2, 1, 0.
		for ( int i = 0; i < m_maxEntities; ++i )
		{
			m_freeList[i] = i;
			// Slots are never allocated, so writing through m_entities[i] relies on FEntity and
			// its visualData being value types; all writes go through the array index so they land
			// in the array. Each slot starts with room for 5 anchors, kept across reuse of the id.
			m_entities[i].visualData.anchorList = new FEntityAnchorSprite[5];
		}

		// Empty the alive list
		m_aliveList = new int[m_maxEntities];
		m_aliveCount = 0;

		// The tweener holds twice as many tweens as there are entities; addEntityTween returns a
		// negative id when it is full.
		m_tweener = new FTweener( maxEntityAmount * 2 );
	}

	//---------------------------------------
	/// Sorts the alive entities by z-value, using insertion sort algorithm.

	public void sortAliveListByZValue ()
	{
		// Stable insertion sort by ascending zValue: equal values keep their relative order.
		// Example: ids [7, 3, 5] with zValues 2, 0, 1 become [3, 5, 7].
		for ( int i = m_aliveCount, j = 1; j < i; ++j )
		{
			int entityId = m_aliveList[j];
			float key = m_entities[entityId].zValue;
			int k;

			for ( k = j; k > 0 && m_entities[m_aliveList[k-1]].zValue > key; k-- )
			{
				m_aliveList[k] = m_aliveList[k-1];
			}

			m_aliveList[k] = entityId;
		}
	}

	//-------------------------------------    
	// ENTITY CREATION, REMOVAL
	//-------------------------------------   
	/// Adds an entity of given type
	///
	/// @param type : Type of entity being created
	///
	/// @return The id of the entity being created.
	
	public int addEntity ( EntityType type )
	{
		// Returns -1 when no slot is free; every indexer below would throw on it, so callers check
		// the result.
		int id = findFreeEntityId();
		if ( id >= 0 )
		{
			// Only these fields are reset. Visual, touch, tween-array and physics sub-data keep
			// values from the slot's previous user and are ignored until their flag is set again.
			m_entities[id].alive = true;
			m_entities[id].type = type;
			//              Flags
			m_entities[id].hasLogicObject = false;
			m_entities[id].hasVisualData = false;
			m_entities[id].hasUnityPhysicsData = false;
			m_entities[id].hasTouchData = false;
			m_entities[id].hasChipmunkData = false;
			//              Scale
			m_entities[id].logicObject = null;
			m_entities[id].scale = 1.0f;
			m_entities[id].rotation = Vector3.zero;
			//              Position/z-value
			m_entities[id].position = Vector3.zero;
			m_entities[id].lastPosition = Vector3.zero;
			m_entities[id].zValue = 0;
			//              Renderer
			m_entities[id].renderer = null;
			//              Override flag
			m_entities[id].overrideLogicAndVisualUpdate = false;
			//              Alive stuff
			m_aliveList[m_aliveCount] = id;
			m_aliveCount++;
		}
		else
			Debug.LogError( "No free entity slots!" );
		return id;
	}

	public int addEntity ( EntityType type, Vector3 position )
	{
		return addEntity( type, position, false );
	}

	public int addEntity ( EntityType type, Vector3 position, bool hasSimplePhysics )
	{
		int id = addEntity( type );
		if ( id >= 0 )
		{
			// Both positions are equal, so update() sees no movement and pushes no visuals until
			// the position changes.
			m_entities[id].lastPosition = position;
			setEntityPosition( id, position );
		}

		return id;
	}

	//-------------------------------------    
	/// Removes all entities within this engine
	public void clear ()
	{
		// Slots are scanned instead of the alive list because removeEntity compacts the alive list
		// during the loop.
		for ( int i = 0; i < m_maxEntities; i++ )
		{
			// The null check lets clear() run after destroy() without throwing.
			if ( null != m_entities && m_entities[i].alive )
				removeEntity( i );
		}
	}

	/// Removes all entities of given type within this engine
	///
	/// @param type : Type of entities to be removed
	public void clear ( EntityType type )
	{
		for ( int i = 0; i < m_maxEntities; i++ )
		{
			if ( m_entities[i].alive && m_entities[i].type == type )
				removeEntity( i );
		}
	}

	public void pauseAllParticleEffetcs ( bool pause )
	{
		for ( int i = 0; i < m_maxEntities; i++ )
		{
			// Only entities whose game object carries a ParticleEmitter are touched; pause true
			// disables it.
			if ( true == m_entities[i].alive && m_entities[i].hasVisualData && m_entities[i].visualData.gameObject != null &&
			     null != m_entities[i].visualData.gameObject.GetComponent<ParticleEmitter>() )
				m_entities[i].visualData.gameObject.GetComponent<ParticleEmitter>().enabled = !pause;
		}
	}

	//-------------------------------------    
	/// Removes an entity from the engine
	///
	/// @param id : Engine's internal id of the entity being removed
	public void removeEntity ( int id )
	{
		if ( id < 0 )
		{
			Debug.LogError( "Trying to remove non-existing entity!" );
			return;
		}
		// The alive check turns a second removal of the same id into a logged no-op, so an id can
		// never be pushed onto the free list twice.
		if ( null != m_entities && m_entities[id].alive )
		{
			m_entities[id].alive = false;
			//              Free
			m_freeList[m_freeCount] = id;
			m_freeCount++;

			//              Dead
			bool seek = true;
			// Entries after the removed id move down one slot, keeping their order, so a z-sorted
			// list stays sorted after removals.
			for ( int i = 0; i < m_aliveCount; i++ )
			{
				if ( seek )
				{
					if ( m_aliveList[i] == id )
					{
						seek = false;
					}
				}
				else
				{
					m_aliveList[i - 1] = m_aliveList[i];
				}
			}

			//              Decrement counter
			m_aliveCount--;

			//              Flag to end if needed
			if ( !seek )
			{
				// The freed tail slot is marked -1 because update() keeps its own count from
				// before the removal and skips negative ids.
				m_aliveList[m_aliveCount] = -1;
			}

			//              Remove tweens if any
			removeEntityTweens( id );

			//              Remove logic, visuals
			if ( m_entities[id].hasLogicObject )
				m_entities[id].logicObject = null;
			if ( m_entities[id].hasVisualData )
				removeEntityVisuals( id );
			if ( m_entities[id].hasUnityPhysicsData )
				removeUnityPhysics( id );
			if ( m_entities[id].hasChipmunkData )
				chipmunk.ucpRemoveBody( m_entities[id].chipmunkData.bodyId );
		}
		else
			Debug.LogError( "Trying to remove dead entity!" );
	}

	//-------------------------------------   
	// UPDATE
	//-------------------------------------   
	/// Updates all entities' logic and visuals
	public void update ()
	{
		update( true, true );
	}

	/// Updates all entities' with options to update only logic or visuals
	///
	/// @param _updateLogic : {true} or {false} whether to update logic
	/// @param _updateVisuals : {true} or {false} whether to update visuals
	public void update ( bool _updateLogic, bool _updateVisuals )
	{
		// Sort by zpos
		if ( m_sortByZValue )
		{
			sortAliveListByZValue();
			m_sortByZValue = false;
		}

		// Update tweener
		m_tweener.update();

		// Update tweened values first (chipmunk body can override)
		int amount = m_aliveCount;
		// Tweened values are written before the physics copy below, so a position tween on an
		// entity with a chipmunk or Unity body is overwritten in the same frame.
		for ( int i = 0; i < amount; i++ )
		{
			int id = m_aliveList[i];
			if ( id >= 0 )
				if ( m_entities[id].tweenAmount > 0 )
					getTweenedValues( id );
		}

		// Updates
		debug_entitiesMoved = 0;
		ucpBody body = new ucpBody();
		for ( int i = 0; i < amount; ++i )
		{
			// Ordered properly
			int id = m_aliveList[amount - 1 - i];
			if ( id >= 0 )
			{
				bool entityValid = true;

				// If the game object does not exist but has been created before, entity is removed
				if ( m_entities[id].hasVisualData && null == m_entities[id].visualData.gameObject && m_entities[id].visualData.hasGameObject )
				{
					// hasGameObject is set but the field compares equal to null, which with
					// Unity's equality means the object was destroyed outside the engine; the
					// entity is removed with it.
					removeEntity( id );
					entityValid = false;
				}

				if ( entityValid )
				{
					// Update from chipmunk body
					if ( m_entities[id].hasChipmunkData )
					{
						chipmunk.ucpGetBodyValues( m_entities[id].chipmunkData.bodyId, ref body );
						m_entities[id].position = (Vector3)body.p;
						if ( m_entities[id].chipmunkData.rotateVisualsToMachChipmunkBody )
							setEntityRotation( id, new Vector3( 0.0f, 0.0f, body.a * Mathf.Rad2Deg ) );
					}

					// Update from unity physics
					if ( m_entities[id].hasUnityPhysicsData )
					{
						m_entities[id].position = m_entities[id].unityPhysicsData.m_rigidBody.position;
						Vector3 rot = m_entities[id].unityPhysicsData.m_rigidBody.rotation.eulerAngles;
						setEntityRotation( id, rot );
					}

					if ( m_ignoreZAxis )
						m_entities[id].position.z = 0;

					// Direct update
					// Update logic, touches
					if ( _updateLogic || m_entities[id].overrideLogicAndVisualUpdate )
					{
						if ( m_entities[id].hasLogicObject )
						{
							m_entities[id].logicObject.update();
							// The logic object may remove its own entity; once alive is false its
							// touches are not processed.
							if ( !m_entities[id].alive )
								entityValid = false;
						}
						if ( entityValid && m_entities[id].hasTouchData )
							updateTouches( id );
					}
					// Update visuals
					if ( ( entityValid && _updateVisuals ) || m_entities[id].overrideLogicAndVisualUpdate )
					{
						// Visuals are pushed only when the position changed since the last update,
						// so setEntityPosition alone draws nothing until the next update runs.
						// lastPosition advances either way.
						if ( m_entities[id].hasVisualData && m_entities[id].position != m_entities[id].lastPosition )
							updateVisuals( id );

						// Update last pos
						m_entities[id].lastPosition = m_entities[id].position;

						// Update mesh animation (only updates if entity has a mesh anim object)
						updateMeshAnimation( id );
					}
					//--------------------
				}
			}
		}
	}

	//-------------------------------------    
	// ENTITY PROPERTIES
	//-------------------------------------
	/// Gets the entity's position
	///
	/// @param id : Id of the entity.
	///
	/// @return Entity's position.

	public Vector3 getEntityPosition ( int id )
	{
		return m_entities[id].position;
	}

	/// Gets the entity's rotation
	///
	/// @param id : Id of the entity.
	///
	/// @return Entity's rotation.

	public Vector3 getEntityRotation ( int id )
	{
		return m_entities[id].rotation;
	}

	/// Gets the distance between the entity and the camera
	///
	/// @param id : Id of the entity.
	/// @param squareMagnitude : true if squareMagnitude to be used.
	///
	/// @return Distance between entity and camera.

	public float getEntityDistanceToCamera ( int id, bool squareMagnitude )
	{
		// The squared form skips the square root and orders distances the same way.
		if ( squareMagnitude )
			return ( m_entities[id].position - m_camera.transform.position ).sqrMagnitude;
		else
			return ( m_entities[id].position - m_camera.transform.position ).magnitude;
	}

	public float get2dEntityDistanceToCamera ( int id, bool squareMagnitude )
	{
		// The Vector2 conversion drops z. Example: entity (3, 4, 10), camera (0, 0, -10) gives 5
		// (squared 25), while the 3D distance is about 20.6.
		Vector2 camPos = m_camera.transform.position;
		Vector2 entityPos = m_entities[id].position;

		if ( squareMagnitude )
			return ( entityPos - camPos ).sqrMagnitude;
		else
			return ( entityPos - camPos ).magnitude;
	}

	/// Gets the distance between two entities
	///
	/// @param id1 : Id of entity.
	/// @param id2 : Id of entity.
	///
	/// @return Distance between the two entities.

	public float getDistanceBetweenEntities ( int id1, int id2 )
	{
		return ( getEntityPosition( id1 ) - getEntityPosition( id2 ) ).magnitude;
	}

	/// Sets the entity's position
	///
	/// @param id : Id of entity.
	/// @param position : Position of entity.

	public void setEntityPosition ( int id, Vector3 position )
	{
		if ( null != m_entities )
			m_entities[id].position = position;
	}

	/// Moves the entity to a new position
	///
	/// @param id : Id of entity.
	/// @param change : Change in position.

	public void moveEntity ( int id, Vector3 change )
	{
		m_entities[id].position += change;
	}

	/// Sets the entity's z-value
	///
	/// @param id : Id of entity.
	/// @param zValue : Z-value of entity.

	public void setEntityOrder ( int id, float zValue )
	{
		m_entities[id].zValue = zValue;
		// Sorting waits for the next update(); until then the alive order still reflects the old
		// values.
		m_sortByZValue = true;
	}

	/// Sets the entity's visuals' color
	///
	/// Entity needs to have visual-properties defined for this to work.
	///
	/// @param id : Id of entity.
	/// @param color : Color to set.
	/// @param setAlpha : {true} or {false} whether to apply alpha

	public void setEntityColor ( int id, Color color, bool setAlpha = true )
	{
		// The stored color is written even for entities without visual data.
		if ( setAlpha )
			m_entities[id].visualData.color = color;
		else
		{
			m_entities[id].visualData.color.r = color.r;
			m_entities[id].visualData.color.g = color.g;
			m_entities[id].visualData.color.b = color.b;
		}

		// Set sprite color
		if ( m_entities[id].hasVisualData )
		{
			if ( m_entities[id].visualData.anchorCount > 0 )
			{
				for ( int i = 0; i < m_entities[id].visualData.anchorCount; i++ )
				{
					FSpriteEngine spriteEngine = m_entities[id].visualData.anchorList[i].engine;
					int spriteId = m_entities[id].visualData.anchorList[i].anchorId;

					spriteEngine.setSpriteColor( spriteId, color, false );
					// With setAlpha false, sprite alpha is left as it was.
					if ( setAlpha )
						spriteEngine.setSpriteAlpha( spriteId, color.a );
				}
			}
			if ( m_entities[id].visualData.hasGameObject && null != m_entities[id].renderer )
			{
				Color c = m_entities[id].visualData.color;
				// With setAlpha false the renderer receives alpha 1, not the stored alpha.
				if ( !setAlpha )
					c.a = 1;
				m_entities[id].renderer.material.SetColor( "_Color", c );
			}
		}
	}

	/// Sets the alpha of the entity's visuals
	///
	/// Entity needs to have visual-properties defined for this to work.
	///
	/// @param id : Id of entity.
	/// @param alpha : Alpha to set.

	public void setEntityAlpha ( int id, float alpha )
	{		
		m_entities[id].visualData.color.a = alpha;

		// Set sprite alpha
		if ( m_entities[id].hasVisualData )
		{
			if ( m_entities[id].visualData.anchorCount > 0 )
			{
				for ( int i = 0; i < m_entities[id].visualData.anchorCount; i++ )
				{
					FSpriteEngine spriteEngine = m_entities[id].visualData.anchorList[i].engine;
					int spriteId = m_entities[id].visualData.anchorList[i].anchorId;

					spriteEngine.setSpriteAlpha( spriteId, alpha );
				}
			}
			if ( m_entities[id].visualData.hasGameObject && null != m_entities[id].renderer )
			{
				// Alpha is combined with the stored rgb before reaching the material.
				Color c = m_entities[id].visualData.color;
				c.a = alpha;
				m_entities[id].renderer.material.SetColor( "_Color", c );
			}
		}
	}

	/// Sets color for a gameobject for entity
	///
	/// @param id : Id of entity.
	/// @param _gameobject : Gameobject whose color is changed.
	/// @param color : Color to set.

	public void setGameObjectColor ( int id, GameObject _gameObject, Color color )
	{
		m_entities[id].visualData.color = color;
		_gameObject.GetComponent<Renderer>().material.SetColor( "_Color", color );
	}

	/// Sets the entity's physical scale
	///
	/// @param id : Id of entity.
	/// @param scale : Scale of entity.

	public void setEntityPhysicalScale ( int id, float scale )
	{
		m_entities[id].scale = scale;
		// Re-applying the visual scale pushes the new product out. Example: physical 2, visual
		// 1.5, initial 0.5 gives sprites 3 and a uniform game object localScale of 1.5.
		setEntityVisualScale( id, m_entities[id].visualData.scale );
	}

	/// Sets the entity's mesh scale
	///
	/// @param id : Id of entity.
	/// @param scale : Local scale of entity.

	public void setEntityMeshScale ( int id, Vector3 scale )
	{
		if ( m_entities[id].hasVisualData )
		{
			// Per-axis scale for the game object only; sprites are not resized, and the value is
			// not stored, so a later setEntityVisualScale replaces it with a uniform scale.
			Vector3 trueScale = scale * m_entities[id].scale;
			trueScale *= m_entities[id].visualData.gameObjectInitialScale;

			// Set gameobject scale if such is applicable
			if ( null != m_entities[id].visualData.gameObject )
				m_entities[id].visualData.m_transform.localScale = trueScale;
		}
	}

	/// Sets the entity's visual scale
	///
	/// They are only visual. Entity needs to have visual-properties defined for this to work.
	///
	/// @param id : Id of entity.
	/// @param scale : Local visual scale of entity.

	public void setEntityVisualScale ( int id, float scale )
	{
		if ( m_entities[id].hasVisualData )
		{
			m_entities[id].visualData.scale = scale;
			float trueScale = scale * m_entities[id].scale;

			// Set sprite scale
			if ( m_entities[id].visualData.anchorCount > 0 )
				resizeEntitySprites( id, trueScale );

			// Set gameobject scale if such is applicable
			trueScale *= m_entities[id].visualData.gameObjectInitialScale;
			if ( null != m_entities[id].visualData.gameObject )
				m_entities[id].visualData.m_transform.localScale = new Vector3( trueScale, trueScale, trueScale );
		}
	}

	/// Sets the entity's rotation
	///
	/// Entity needs to have visual-properties defined for this to work.
	///
	/// @param id : Id of entity.
	/// @param rot : Rotation of entity.

	public void setEntityRotation ( int id, Vector3 rot )
	{
		// Unchanged rotations return early, so physics writing the same rotation each frame makes
		// no sprite calls. Values are Euler angles in degrees.
		if ( rot != m_entities[id].rotation )
		{
			m_entities[id].rotation = rot;
			// Set sprite rotation
			if ( m_entities[id].hasVisualData )
			{
				if ( m_entities[id].visualData.anchorCount > 0 )
				{
					for ( int i = 0; i < m_entities[id].visualData.anchorCount; i++ )
					{
						FSpriteEngine spriteEngine = m_entities[id].visualData.anchorList[i].engine;
						int spriteId = m_entities[id].visualData.anchorList[i].anchorId;

						spriteEngine.setSpriteChildRotation( spriteId, rot );
						spriteEngine.setSpriteRotation( spriteId, rot );
					}
				}

				if ( null != m_entities[id].visualData.gameObject )
					m_entities[id].visualData.m_transform.rotation = Quaternion.Euler( rot );
			}
		}
	}

	/// Rotates the entity
	///
	/// Entity needs to have visual-properties defined for this to work.
	///
	/// @param id : Id of entity.
	/// @param rot : Rotation of entity.

	public void rotateEntity ( int id, Vector3 rot )
	{
		setEntityRotation( id, m_entities[id].rotation + rot );
	}

	/// Gets the amount of entities with the type
	///
	/// @param type : Type of entity
	///
	/// @return Amount of entities with type.

	public int getAmountOfEntitiesWithType ( EntityType type )
	{
		int rv = 0;
		// Counts alive entities only, in a linear scan.
		for ( int i = 0; i < m_aliveCount; i++ )
		{
			int id = m_aliveList[i];
			if ( m_entities[id].type == type )
				rv++;
		}
		return rv;
	}
	
	//-------------------------------------    
	// ENTITY VISUALS
	//-------------------------------------
	/// Inits entity visuals.
	///
	/// Does not create a sprite nor visual game object, only initialises default
	/// values.
	///
	/// @param id : Entity id.

	private void initEntityVisuals ( int id )
	{
		// The flag is set first so the setEntityColor call below takes the visual branch; with no
		// anchors and no game object it only stores the grey color.
		m_entities[id].hasVisualData = true;
		m_entities[id].visualData.gameObject = null;
		m_entities[id].visualData.scale = 1.0f;
		m_entities[id].visualData.gameObjectInitialScale = 1.0f;
		m_entities[id].visualData.anchorCount = 0;
		m_entities[id].visualData.hasGameObject = false;
		m_entities[id].visualData.meshAnimObject = null;

		// Default color
		setEntityColor( id, new Color( 0.5f, 0.5f, 0.5f, 1 ), true );
	}

	/// Removes entity visuals.
	///
	/// Removes all sprites and gameobjects of given entity.
	///
	/// @param id : Entity id.

	private void removeEntityVisuals ( int id )
	{
		// Sprites
		removeAllEntitySprites( id );

		// Def. gameobject
		if ( null != m_entities[id].visualData.gameObject )
		{
			// Unity defers Destroy to the end of the frame; the references are cleared now so the
			// engine stops using the object.
			UnityEngine.Object.Destroy( m_entities[id].visualData.gameObject );
			m_entities[id].visualData.gameObject = null;
			m_entities[id].visualData.hasGameObject = false;
		}
		
		// The mesh animation object is only dereferenced here, not destroyed.
		m_entities[id].visualData.meshAnimObject = null;
	}

	/// Removes all entity sprites of entity.
	///
	/// Removes all sprites of given entity.
	///
	/// @param id : Entity id.

	public void removeAllEntitySprites ( int id )
	{
		// Sprites
		if ( m_entities[id].visualData.anchorCount > 0 )
		{
			for ( int i = 0; i < m_entities[id].visualData.anchorCount; ++i )
			{
				FSpriteEngine spriteEngine = m_entities[id].visualData.anchorList[i].engine;
				int spriteId = m_entities[id].visualData.anchorList[i].anchorId;
				spriteEngine.removeSprite( spriteId );
			}
			// The count is reset but anchorList keeps its capacity for reuse.
			m_entities[id].visualData.anchorCount = 0;
		}
	}

	/// Updates the entity visuals
	///
	/// Updates all sprites and game object visuals to match the logical
	/// representation of entity.
	///
	/// @param id : Entity Id.

	private void updateVisuals ( int id )
	{
		// Update sprites
		if ( m_entities[id].visualData.anchorCount > 0 )
		{
			for ( int i = 0; i < m_entities[id].visualData.anchorCount; ++i )
			{
				FSpriteEngine spriteEngine = m_entities[id].visualData.anchorList[i].engine;
				int spriteId = m_entities[id].visualData.anchorList[i].anchorId;

				// Only the anchor sprites are moved, and only when their global position differs.
				if ( m_entities[id].position != spriteEngine.m_sprites[spriteId].globalPos )
					spriteEngine.setSpritePosition( spriteId, m_entities[id].position, false );
			}
		}

		// Update gameobject
		if ( null != m_entities[id].visualData.gameObject )
			m_entities[id].visualData.m_transform.position = m_entities[id].position;

		debug_entitiesMoved++;
	}
	
	//-------------------------------------
	// ENTITY VISUALS - GAME OBJECT
	//-------------------------------------
	/// Gets the entity that has game object with given name
	///
	/// @param go : game object
	///
	/// @return the entity id, or -1 if not found

	public int findEntityWithGameObject ( GameObject go )
	{
		for ( int i = 0; i < m_aliveCount; ++i )
		{
			// Compares object references with Unity equality over alive entities; a null argument
			// matches the first alive entity that has no game object.
			if ( m_entities[m_aliveList[i]].visualData.gameObject == go )
				return m_aliveList[i];
		}

		return -1;
	}

	public GameObject createEntityGameObject ( int id, GameObject gameObject, float initialScale, bool p_isStatic = false )
	{
		// A null name becomes "Ent. <id> gameObject" in the full overload.
		return createEntityGameObject( id, gameObject, initialScale, null, p_isStatic );
	}

	/// Replaces the entity game object with a new game object, destroying the old one
	///
	/// @param id : Entity id.
	/// @param gameObject : GameObject that is used, or null if new gameobject is created.
	public void replaceEntityGameObject ( int id, GameObject gameObject )
	{
		// Does nothing when the entity has no game object yet; the new object keeps the default
		// name form, and hasGameObject and initial scale are kept.
		if ( null != m_entities[id].visualData.gameObject )
		{
			UnityEngine.Object.Destroy( m_entities[id].visualData.gameObject );
			if ( gameObject == null )
				m_entities[id].visualData.gameObject = new GameObject( "Ent. " + id + " gameObject" );
			else
				m_entities[id].visualData.gameObject = UnityEngine.Object.Instantiate( gameObject, m_entities[id].position, Quaternion.identity ) as GameObject;
			m_entities[id].visualData.m_transform = m_entities[id].visualData.gameObject.transform;
			m_entities[id].visualData.m_transform.position = m_entities[id].position;
			m_entities[id].visualData.gameObject.layer = m_layer;
			m_entities[id].renderer = m_entities[id].visualData.gameObject.GetComponent<Renderer>();
			setEntityVisualScale( id, m_entities[id].visualData.scale );
		}
	}

	/// Replaces the entity game object texture.
	///
	/// @param id : Entity id.
	/// @param tex : Texture to replace with.
	/// @param scale : Texture scale.

	public void setEntityTexture ( int id, Texture tex, Vector2 scale )
	{
		if ( m_entities[id].hasVisualData && m_entities[id].visualData.hasGameObject )
		{
			// Renderer.material gives this object its own material instance, so other objects
			// sharing the material are not affected. The renderer is fetched from the game object,
			// not from the stored one.
			m_entities[id].visualData.gameObject.GetComponent<Renderer>().material.SetTexture( "_MainTex", tex );
			m_entities[id].visualData.gameObject.GetComponent<Renderer>().material.SetTextureScale( "_MainTex", scale );
		}
	}

	/// Creates a gameobject for given entity.
	///
	/// Is the gameobject parameter points to a gameobject, it is copied and
	/// replaces the entity's current game object (except if that field is
	/// empty).
	///
	/// @param id : Entity id.
	/// @param gameObject : GameObject that is used, or null if new gameobject is created.
	/// @param scale : Scale to scale gameobject with, multiplied by entity's visual scale value.
	/// @param name : Name of the gameobject.
	///
	/// @return The new gameobject.

	public GameObject createEntityGameObject ( int id, GameObject gameObject, float initialScale, string name, bool p_isStatic = false )
	{
		// Create entity visuals if needed
		if ( !m_entities[id].hasVisualData )
			initEntityVisuals( id );

		// Replace the current game object, if any
		if ( null != m_entities[id].visualData.gameObject )
			UnityEngine.Object.Destroy( m_entities[id].visualData.gameObject );

		// Instantiate the game object
		Vector3 spawnPos = m_entities[id].position;
		if ( null == name )
			name = "Ent. " + id + " gameObject";
		if ( gameObject == null )
		{
			m_entities[id].visualData.gameObject = new GameObject( name );
			m_entities[id].visualData.m_transform = m_entities[id].visualData.gameObject.transform;
			m_entities[id].visualData.m_transform.position = spawnPos;
		}
		else
		{
			// The copy is placed at the entity's position, no parent, identity rotation.
			m_entities[id].visualData.gameObject = UnityEngine.Object.Instantiate( gameObject, spawnPos, Quaternion.identity ) as GameObject;
			m_entities[id].visualData.m_transform = m_entities[id].visualData.gameObject.transform;
			m_entities[id].visualData.gameObject.name = name;
		}

		// Apply properties
		m_entities[id].visualData.gameObject.layer = m_layer;
		// Physical scale is reset to 1 below, so the localScale becomes visualData.scale *
		// initialScale. Example: visual 2, initial 0.5 gives 1.
		m_entities[id].visualData.gameObjectInitialScale = initialScale;
		m_entities[id].visualData.hasGameObject = true;
		// Null when the object has no Renderer; color and alpha calls then skip the material. The
		// default color stored by initEntityVisuals is not pushed to this renderer.
		m_entities[id].renderer = m_entities[id].visualData.gameObject.GetComponent<Renderer>();
		m_entities[id].visualData.gameObject.isStatic = p_isStatic;

		// Update scale
		setEntityPhysicalScale( id, 1.0f );

		// Return the created game object pointer
		return m_entities[id].visualData.gameObject;
	}

	/// Sets the renderer for entity.
	///
	/// @param id : Entity id.
	/// @param renderer : Renderer to set.

	public void setEntityRenderer ( int id, Renderer renderer )
	{
		m_entities[id].renderer = renderer;
	}

	/// Adds a child game object to an entities game object with offset.
	///
	/// If the gameobject parameter is not empty, it is copied and instantiated at
	/// the child location, otherwise an empty GameObject is created.
	///
	/// @param id : Entity id.
	/// @param gameObject : Game object to use as the child or null for a new child.
	/// @param offset : Position offset for the child game object.
	///
	/// @param name : Name of the new object.
	///
	/// @return The new child game object.

	public GameObject addChildGameObject ( int id, GameObject gameObject, Vector3 offset, string name )
	{
		// Needs the entity's game object, whose transform is read here.
		Vector3 childPos = m_entities[id].visualData.m_transform.position + offset;
		GameObject child;
		if ( gameObject == null )
		{
			child = new GameObject( name );
		}
		else
		{
			child = UnityEngine.Object.Instantiate( gameObject, childPos, Quaternion.identity ) as GameObject;
			child.name = name;
		}
		// The world position is set before parenting, and assigning transform.parent keeps world
		// position, so the child sits at entity position plus offset.
		child.transform.position = childPos;
		child.transform.parent = m_entities[id].visualData.m_transform;
		// The engine does not track the child; Unity destroys it with its parent.
		return child;
	}

	///-------------------------------------
	/// ENTITY VISUALS - ID SPRITES
	///-------------------------------------

	/// Adds an existing sprite to the entity.
	///
	/// @param id : Entity id.
	/// @param spriteId : Sprite id.
	/// @param engine : Sprite engine.

	public void addEntitySprite ( int id, int spriteId, FSpriteEngine engine, bool p_inheritParentColor = true )
	{
		// Create entity visuals if needed
		if ( !m_entities[id].hasVisualData )
			initEntityVisuals( id );

		// Add a new sprite engine if not found
		int anchor = -1;
		int anchorIndex = m_entities[id].visualData.anchorCount;
		// When the list is full it grows by 2 before knowing a new anchor is needed. Example: 5
		// full slots become 7.
		if ( anchorIndex >= m_entities[id].visualData.anchorList.Length )
		{
			FEntityAnchorSprite[] old = m_entities[id].visualData.anchorList;
			m_entities[id].visualData.anchorList = new FEntityAnchorSprite[anchorIndex + 2];
			old.CopyTo( m_entities[id].visualData.anchorList, 0 );
		}
		bool anchorFound = false;
		// Each sprite engine gets one anchor per entity; later sprites of the same engine reuse
		// it.
		for ( int i = 0; i < m_entities[id].visualData.anchorCount; ++i )
		{
			if ( m_entities[id].visualData.anchorList[i].engine == engine )
			{
				anchor = m_entities[id].visualData.anchorList[i].anchorId;
				anchorFound = true;
				break;
			}
		}

		if ( !anchorFound )
		{
			// The anchor is a hidden, non-billboarded sprite with an empty frame at the entity's
			// position; the given sprite becomes its child below.
			int newAnchor = engine.addSprite( m_entities[id].position, new FFrame( 0, 0, 0, 0 ) );
			if ( newAnchor >= 0 )
			{
				m_entities[id].visualData.anchorList[anchorIndex].anchorId = anchor = newAnchor;
				m_entities[id].visualData.anchorList[anchorIndex].engine = engine;
				engine.setSpriteVisibility( newAnchor, false, false );
				engine.setSpriteBillboarding( newAnchor, false );
				// The count grows only on success; if addSprite fails the anchor stays -1 and the
				// sprite is left unbound without an error.
				m_entities[id].visualData.anchorCount++;
				// Scale
				float trueScale = m_entities[id].visualData.scale * m_entities[id].scale;
				// The anchor starts at visual scale times physical scale, the same product
				// resizeEntitySprites applies later.
				engine.setSpriteChildScale( anchor, trueScale );
				engine.setSpriteScale( anchor, trueScale );
			}
		}

		// Bind the sprite to the anchor
		if ( anchor >= 0 )
		{
			engine.addChildToSprite( anchor, spriteId, true, true, p_inheritParentColor, true );
			engine.setSpriteBillboarding( spriteId, false );
		}
	}

	/// Creates an entity sprite.
	///
	/// @param id : Entity id.
	/// @param engine : Engine to add sprite.
	/// @param localPos : Initial local position of the sprite.
	/// @param frame : Initial frame of the sprite.
	///
	/// @return The new sprite's id, or -1 if creation failed.

	public int createEntitySprite ( int id, FSpriteEngine engine, Vector3 localPos, FFrame frame )
	{
		Vector3 spawnPos = m_entities[id].position;
		int newSprite = engine.addSprite( spawnPos, frame );
		if ( newSprite >= 0 )
		{
			// The returned id is the sprite's own, not its anchor's; -1 when the engine has no
			// room.
			addEntitySprite( id, newSprite, engine, true );
			engine.setSpritePosition( newSprite, localPos, true );

			return newSprite;
		}

		return -1;
	}

	/// Resizes all the sprites attached to the entity.
	///
	/// @param id : Entity id.
	/// @param size : The new desired size of entities sprites.

	private void resizeEntitySprites ( int id, float size )
	{
		if ( m_entities[id].visualData.anchorCount > 0 )
		{
			for ( int i = 0; i < m_entities[id].visualData.anchorCount; ++i )
			{
				FSpriteEngine spriteEngine = m_entities[id].visualData.anchorList[i].engine;
				int spriteId = m_entities[id].visualData.anchorList[i].anchorId;

				spriteEngine.setSpriteChildScale( spriteId, size );
				spriteEngine.setSpriteScale( spriteId, size );
			}
		}
	}

	public void setOverrideLogicAndVisualUpdate ( int id, bool on )
	{
		// When on, this entity runs logic and visuals even if update() is called with them turned
		// off.
		m_entities[id].overrideLogicAndVisualUpdate = on;
	}
	
	//-------------------------------------    
	// ENTITY LOGIC
	//-------------------------------------
	/// Inits entity logic.
	///
	/// @param id : Entity id.
	/// @param logicObject : Logic object to associate with the entity.

	public void initEntityLogic ( int id, IEntityLogic logicObject )
	{
		m_entities[id].hasLogicObject = true;
		m_entities[id].logicObject = logicObject;
		// init() runs after the flag and field are set, so it can reach its entity through the
		// engine; a null logicObject throws here.
		m_entities[id].logicObject.init();
	}
	
	//-------------------------------------    
	// ENTITY TOUCH
	//-------------------------------------
	/// Inits entity touch data.
	///
	/// Does not define the touch handling area.
	///
	/// @param id : Entity id.

	private void initEntityTouchData ( int id )
	{
		m_entities[id].hasTouchData = true;
		m_entities[id].touchData.radius = 0;
		m_entities[id].touchData.dimensions = Vector2.zero;
		// -1 means no finger is captured.
		m_entities[id].touchData.fingerId = -1;
		m_entities[id].touchData.contactStartedInside = false;
		m_entities[id].touchData.wasInside = false;
		m_entities[id].touchData.consumeTouches = false;
	}

	/// Sets entity touch data of circular shape.
	///
	/// @param id : Entity id.
	/// @param radius : Touch area radius.
	/// @param consumeTouches : Whether to consume the touches or not.

	public void setEntityTouchCircle ( int id, float radius, bool consumeTouches )
	{
		if ( !m_entities[id].hasTouchData )
			initEntityTouchData( id );
		m_entities[id].touchData.radius = radius;
		m_entities[id].touchData.dimensions = Vector2.zero;
		m_entities[id].touchData.consumeTouches = consumeTouches;
	}

	/// Sets entity touch data of rectangular shape.
	///
	/// @param id : Entity id.
	/// @param dimensions : Touch area dimensions.
	/// @param consumeTouches : Whether to consume the touches or not.

	public void setEntityTouchRect ( int id, Vector2 dimensions, bool consumeTouches )
	{
		if ( !m_entities[id].hasTouchData )
			initEntityTouchData( id );
		m_entities[id].touchData.dimensions = dimensions;
		// Radius 0 makes updateTouches use the rectangle test.
		m_entities[id].touchData.radius = 0;
		m_entities[id].touchData.consumeTouches = consumeTouches;
	}

	private bool isTouchInsideCamView ( int touchIndex )
	{
		Vector2 pos = FTouchManager.m_touches[touchIndex].position;

		// Bounds are inclusive and in the camera's pixel rect, so each viewport only takes touches
		// on its own screen area.
		if ( pos.x >= m_camera.pixelRect.xMin )
			if ( pos.x <= m_camera.pixelRect.xMax )
				if ( pos.y >= m_camera.pixelRect.yMin )
					if ( pos.y <= m_camera.pixelRect.yMax )
						return true;
		return false;
	}

	/// Updates touch data.
	///
	/// Evaluates whether a touch is inside or outside the touch area, handling
	/// all necessary phases.
	///
	/// @param id : Entity id.

	public void updateTouches ( int id )
	{
		// While touches are disabled, touch state is left as it was, including any captured
		// finger.
		if ( m_disableTouches )
			return;

		Vector3 screenPos = m_camera.WorldToScreenPoint( m_entities[id].position );
		float screenFactor = 1;

		// Sizes are in screen pixels, compared with the screen position above. Example: radius 40,
		// scale 1.5, touchAreaSizeMultiplier 1.2 gives a 72 pixel radius.
		float radius = m_entities[id].touchData.radius * screenFactor * m_entities[id].scale * FTouchManager.touchAreaSizeMultiplier;

		Vector2 dimensions = m_entities[id].touchData.dimensions * screenFactor * m_entities[id].scale * FTouchManager.touchAreaSizeMultiplier;

		// Evaluate whether logic touches are disabled
		bool singleFingerMode = ( -1 != m_entities[id].touchData.fingerId );
		bool currentInteractionFingerFound = false;

		// Go through all touches
		int fingerAmount = FTouchManager.m_touchAmount;
		// Touches consumed by entities processed earlier in this update are skipped entirely.
		for ( int i = 0; i < fingerAmount; ++i )
		{
			// Skip touch if it has been consumed
			if ( !FTouchManager.m_touches[i].wasConsumed )
			{
				// Determine whether inside or not
				bool inside = false;
				// A touch outside this camera's pixel rect never counts as inside, even if it
				// would hit the shape.
				if ( isTouchInsideCamView( i ) )
				{
					// A positive radius selects the circle test; otherwise the rectangle test,
					// turned by the entity's z rotation.
					if ( m_entities[id].touchData.radius > 0 )
						inside = FTouchManager.isTouchInside( i, new Vector2( screenPos.x, screenPos.y ), radius );
					else
						inside = FTouchManager.isTouchInside( i, new Vector2( screenPos.x, screenPos.y ), dimensions, m_entities[id].rotation.z );
					if ( true == inside )
						currentInteractionFingerFound = true;
				}

				bool wasTouchConsumed = false;

				// Touch began
				if ( TouchPhase.Began == FTouchManager.m_touches[i].phase )
				{
					// A press captures the finger only when no finger is captured yet.
					if ( inside && false == singleFingerMode )
					{
						m_entities[id].touchData.fingerId = FTouchManager.m_touches[i].fingerId;
						m_entities[id].touchData.contactStartedInside = true;
						m_entities[id].touchData.wasInside = true;
						if ( m_entities[id].hasLogicObject )
							m_entities[id].logicObject.handleTouch( TouchEventType.press, m_entities[id].touchData.contactStartedInside, i );
					}
					// Only Began touches are marked for consuming, so moves and releases always
					// reach other entities.
					wasTouchConsumed = true;
				}
				// Touch ended or was canceled
				else if ( TouchPhase.Ended == FTouchManager.m_touches[i].phase || TouchPhase.Canceled == FTouchManager.m_touches[i].phase )
				{
					// The captured finger is released wherever it ends. With no finger captured,
					// any touch ending inside also sends release, with contactStartedInside false.
					if ( ( inside && false == singleFingerMode ) || FTouchManager.m_touches[i].fingerId == m_entities[id].touchData.fingerId )
					{
						if ( inside )
						{
							if ( m_entities[id].hasLogicObject )
								m_entities[id].logicObject.handleTouch( TouchEventType.release, m_entities[id].touchData.contactStartedInside, i );
						}
						else
						{
							if ( m_entities[id].hasLogicObject )
								m_entities[id].logicObject.handleTouch( TouchEventType.releaseOutside, m_entities[id].touchData.contactStartedInside, i );
						}
						m_entities[id].touchData.fingerId = -1;
						m_entities[id].touchData.contactStartedInside = false;
						m_entities[id].touchData.wasInside = false;
					}
				}
				// Touch was moved
				else if ( TouchPhase.Moved == FTouchManager.m_touches[i].phase )
				{
					if ( inside )
					{
						if ( !m_entities[id].touchData.wasInside )
						{
							// With no captured finger any touch can roll in; otherwise only the
							// captured one.
							if ( false == singleFingerMode || m_entities[id].touchData.fingerId == FTouchManager.m_touches[i].fingerId )
							{
								if ( m_entities[id].hasLogicObject )
									m_entities[id].logicObject.handleTouch( TouchEventType.rollIn, m_entities[id].touchData.contactStartedInside, i );
								m_entities[id].touchData.wasInside = true;
							}
						}
					}
					else
					{
						// Rolling out is reported only for the captured finger.
						if ( m_entities[id].touchData.wasInside && m_entities[id].touchData.fingerId == FTouchManager.m_touches[i].fingerId )
						{
							if ( m_entities[id].hasLogicObject )
								m_entities[id].logicObject.handleTouch( TouchEventType.rollOut, m_entities[id].touchData.contactStartedInside, i );
							m_entities[id].touchData.wasInside = false;
						}
					}
				}

				// Touch was handled, mark it consumed if possible
				if ( m_entities[id].touchData.consumeTouches && inside && wasTouchConsumed )
					FTouchManager.m_touches[i].wasConsumed = true;
			}
		}

		// Break if there is a fake rollout

		if ( false == currentInteractionFingerFound && m_entities[id].touchData.wasInside && false == singleFingerMode )
		{
			// No finger captured, no touch inside this frame, but wasInside still set: a rollOut
			// is sent with touch index -1, meaning no touch stands behind the event.
			if ( m_entities[id].hasLogicObject )
				m_entities[id].logicObject.handleTouch( TouchEventType.rollOut, m_entities[id].touchData.contactStartedInside, -1 );
			m_entities[id].touchData.wasInside = false;
		}
	}
	
	//-------------------------------------    
	// ENTITY TWEENING
	//-------------------------------------  
	/// Adds a tween for entity property
	///
	/// @param id : Entity id.
	/// @param property : Property of entity to tween.
	/// @param tweenStyle : Tween style to use.
	/// @param startValue : Start value of tweening.
	/// @param endValue : End value of tweening.
	/// @param duration : Length of the tween.
	/// @param delay : Delay in seconds to wait before starting the tween.
	///
	/// @return Internal tween id

	public int addEntityTween ( int id, TweenProperty property, TweenStyle tweenStyle, Vector3 startValue, Vector3 endValue, float duration, float delay )
	{
		// Add tween to tweener
		int tweenId = m_tweener.addTween( tweenStyle, startValue, endValue, duration, delay );

		// Add tween to entity
		if ( tweenId >= 0 )
		{
			// Reserve array space if needed
			if ( null != m_entities )
			{
				// The first tween allocates 5 slots and each overflow adds 5 more. Example: 5 full
				// slots become 10. The array is kept across reuse of the id.
				if ( null == m_entities[id].tweens )
					m_entities[id].tweens = new FEntityTween[5];
				else
				{
					int arrayAmount = m_entities[id].tweens.Length;
					if ( m_entities[id].tweenAmount >= arrayAmount )
					{
						FEntityTween[] old = m_entities[id].tweens;
						m_entities[id].tweens = new FEntityTween[arrayAmount + 5];
						old.CopyTo( m_entities[id].tweens, 0 );
					}
				}
			}

			// Add
			if ( null != m_entities )
			{
				int newPos = m_entities[id].tweenAmount;
				m_entities[id].tweens[newPos].tweenId = tweenId;
				m_entities[id].tweens[newPos].property = property;
				m_entities[id].tweenAmount++;
			}
		}

		// Negative when the tweener is full; the entity is then unchanged.
		return tweenId;
	}

	/// Removes all tweens from entity
	///
	/// @param id : Entity id.

	public void removeEntityTweens ( int id )
	{
		for ( int i = 0; i < m_entities[id].tweenAmount; i++ )
		{
			m_tweener.removeTween( m_entities[id].tweens[i].tweenId );
		}
		// Only the count is reset; the entries stay in the array.
		m_entities[id].tweenAmount = 0;
	}

	/// Removes tween from engine with given property
	///
	/// @param id : Entity id.
	/// @param property : Property being tweened
	
	public void removeEntityTweensWithProperty ( int id, TweenProperty property )
	{
		int arrayAmount = m_entities[id].tweenAmount;
		// Walks backwards because each removal shifts the later entries down one slot.
		for ( int i = arrayAmount - 1; i >= 0; i-- )
		{
			int tweenId = m_entities[id].tweens[i].tweenId;
			if ( tweenId >= 0 && m_entities[id].tweens[i].property == property )
			{
				removeEntityTween( id, tweenId );
			}
		}
	}
	
	/// Removes tween from engine.
	///
	/// @param id : Entity id.
	/// @param tweenId : Tween id to remove.

	public void removeEntityTween ( int id, int tweenId )
	{
		// Remove from tweener
		if ( m_tweener.m_tweens[tweenId].alive )
			m_tweener.removeTween( tweenId );

		// find tween to be removed
		bool seek = true;
		// Later entries shift down over the removed one; if the id is not found, the count is left
		// unchanged.
		for ( int i = 0; i < m_entities[id].tweenAmount; i++ )
		{
			if ( seek )
			{
				if ( m_entities[id].tweens[i].tweenId == tweenId )
				{
					seek = false;
				}
			}
			else
			{
				m_entities[id].tweens[i - 1] = m_entities[id].tweens[i];
			}
		}

		if ( !seek )
		{
			m_entities[id].tweenAmount--;
			// The freed tail slot gets -1 so loops with a cached count skip it.
			m_entities[id].tweens[m_entities[id].tweenAmount].tweenId = -1;
		}
	}

	/// Gets entity's tweened values.
	///
	/// @param id : Entity id.
	public void getTweenedValues ( int id )
	{
		// The count is cached. removeEntityTween shrinks the list and marks the freed tail slot
		// -1, and the tweenId >= 0 check below skips that stale slot when the loop reaches it.
		int arrayAmount = m_entities[id].tweenAmount;
		for ( int i = 0; i < arrayAmount; i++ )
		{
			// Get values from tweener
			int tweenId = m_entities[id].tweens[i].tweenId;
			// While a tween's delay runs, the entity keeps its current value for that property.
			if ( tweenId >= 0 && m_tweener.m_tweens[tweenId].delay <= 0 )
			{
				Vector3 tweenedValue = m_tweener.getTweenValue( tweenId );

				// Change entity physical values
				switch (  m_entities[id].tweens[i].property )
				{
					case TweenProperty.position:
						{
							setEntityPosition( id, tweenedValue );
							break;
						}
					case TweenProperty.scale:
						{
							// Only x drives scale; y and z of a scale tween are ignored.
							setEntityVisualScale( id, tweenedValue.x );
							break;
						}
					case TweenProperty.local_rot:
						{
							setEntityRotation( id, tweenedValue );
							break;
						}
					case TweenProperty.rgb:
						{
							// setAlpha false keeps the entity's current alpha while rgb comes from
							// x, y and z.
							setEntityColor( id, new Color( tweenedValue.x, tweenedValue.y, tweenedValue.z, 1.0f ), false );
							break;
						}
					case TweenProperty.alpha:
						{
							setEntityAlpha( id, tweenedValue.x );
							break;
						}
				}

				// If the tween has ended, cut it off
				if ( !m_tweener.m_tweens[tweenId].alive )
				{
					// The value read on the frame the tween dies has already been applied. The
					// decrement revisits this slot, which now holds the next tween after the
					// shift.
					removeEntityTween( id, tweenId );
					i--;
				}
			}
		}
	}

	//-------------------------------------    
	// ENTITY CHIPMUNK
	//-------------------------------------    
	/// Adds an chipmunk body to an entity
	///
	/// @param entityId : Entity id.
	/// @param bodyId : Chipmunk body id.

	public void addEntityChipmunkBody ( int entityId, int bodyId )
	{
		m_entities[entityId].hasChipmunkData = true;
		m_entities[entityId].chipmunkData.bodyId = bodyId;
		// Rotation follows the body by default; removeEntity also removes the body.
		m_entities[entityId].chipmunkData.rotateVisualsToMachChipmunkBody = true;
	}
	
	//-------------------------------------    
	// ENTITY PHYSICS
	//-------------------------------------
	/// Adds an Unity physics engine body to an entity
	///
	/// @param entityId : Entity id.
	/// @param disableZAxis : Whether to restraing rotation and movent over z-axis.
	/// @param affectedByGravity : Whether body is affected by gravity.
	/// @param isKinematic : Whether body is kinematic.
	/// @param mass : Mass of the body.
	///
	/// @returns Physics object

	public GameObject addEntityUnityPhysicsBody ( int entityId, bool disableZAxis, bool affectedByGravity, bool isKinematic, float mass )
	{
		// A second call returns the existing object and ignores the new parameters.
		if ( !m_entities[entityId].hasUnityPhysicsData )
		{
			// Create object holders for physics stuff
			m_entities[entityId].unityPhysicsData.physicsObject = new GameObject( "UnityPhysicsObject for entity " + entityId );
			// The physics object is separate and unparented; update() copies its rigidbody's
			// position and rotation onto the entity.
			m_entities[entityId].unityPhysicsData.physicsObject.transform.position = m_entities[entityId].position;
			m_entities[entityId].unityPhysicsData.physicsObject.AddComponent<Rigidbody>();
			m_entities[entityId].unityPhysicsData.m_rigidBody = m_entities[entityId].unityPhysicsData.physicsObject.GetComponent<Rigidbody>();
			m_entities[entityId].unityPhysicsData.m_rigidBody.useGravity = affectedByGravity;
			m_entities[entityId].unityPhysicsData.m_rigidBody.isKinematic = isKinematic;
			m_entities[entityId].unityPhysicsData.m_rigidBody.mass = mass;
			m_entities[entityId].unityPhysicsData.m_rigidBody.angularDrag = 0;
			m_entities[entityId].unityPhysicsData.m_rigidbodyTransform = m_entities[entityId].unityPhysicsData.m_rigidBody.transform;

			// Freezing z position and x/y rotation keeps the body moving in the xy plane, spinning
			// only about z.
			if ( disableZAxis )
				m_entities[entityId].unityPhysicsData.m_rigidBody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;

			// Mark physics enabled
			m_entities[entityId].hasUnityPhysicsData = true;
		}

		return m_entities[entityId].unityPhysicsData.physicsObject;
	}

	public void unityPhysicsSetCollisionMode ( int entityId, CollisionDetectionMode mode )
	{
		m_entities[entityId].unityPhysicsData.m_rigidBody.collisionDetectionMode = mode;
	}

	/// Removes Unity physics engine body from an entity
	///
	/// @param entityId : Entity id.
	public void removeUnityPhysics ( int entityId )
	{
		if ( m_entities[entityId].hasUnityPhysicsData )
		{
			UnityEngine.Object.Destroy( m_entities[entityId].unityPhysicsData.physicsObject );
			m_entities[entityId].unityPhysicsData.physicsObject = null;
			m_entities[entityId].hasUnityPhysicsData = false;
		}
	}

	/// Adds a hinge joint to an entity.
	///
	/// @param entityId1 : Entity id.
	/// @param entityId2 : Connected entity id, or negative value if no entity to connect with.
	/// @param anchor : Anchor vector of joint.
	/// @param axis : Axis vector of joint.
	///
	/// @returns Hinge Joint component object

	public HingeJoint unityPhysicsAddHingeJoint ( int entityId1, int entityId2, Vector3 anchor, Vector3 axis )
	{
		HingeJoint joint = m_entities[entityId1].unityPhysicsData.physicsObject.AddComponent<HingeJoint>();
		// A negative second id leaves connectedBody unset, which in Unity ties the joint to the
		// world. Both entities need physics bodies.
		if ( entityId2 >= 0 )
			joint.connectedBody = m_entities[entityId2].unityPhysicsData.physicsObject.GetComponent<Rigidbody>();
		joint.anchor = anchor;
		joint.axis = axis;

		return joint;
	}

	/// Adds a hinge joint to an entity.
	///
	/// @param entityId1 : Entity id.
	/// @param entityId2 : Connected entity id, or negative value if no entity to connect with.
	/// @param anchor : Anchor vector of joint.
	/// @param axis : Axis vector of joint.
	/// @param limits : Limits to apply to the hinge joint.
	///
	/// @returns Hinge Joint component object

	public HingeJoint unityPhysicsAddHingeJoint ( int entityId1, int entityId2, Vector3 anchor, Vector3 axis, JointLimits limits )
	{
		HingeJoint joint = m_entities[entityId1].unityPhysicsData.physicsObject.AddComponent<HingeJoint>();
		if ( entityId2 >= 0 )
			joint.connectedBody = m_entities[entityId2].unityPhysicsData.physicsObject.GetComponent<Rigidbody>();
		joint.anchor = anchor;
		joint.axis = axis;
		joint.limits = limits;

		return joint;
	}

	/// Adds a spring joint to an entity.
	///
	/// @param entityId1 : Entity id.
	/// @param entityId2 : Connected entity id, or negative value if no entity to connect with.
	/// @param anchor : Anchor vector of joint.
	/// @param strength : Strength of the spring.
	/// @param damp : Damping of the spring.
	///
	/// @returns Spring Joint component object

	public SpringJoint unityPhysicsAddSpringJoint ( int entityId1, int entityId2, Vector3 anchor, float strength, float damp )
	{
		SpringJoint joint = m_entities[entityId1].unityPhysicsData.physicsObject.AddComponent<SpringJoint>();
		if ( entityId2 >= 0 )
			joint.connectedBody = m_entities[entityId2].unityPhysicsData.physicsObject.GetComponent<Rigidbody>();
		joint.anchor = anchor;
		joint.spring = strength;
		joint.damper = damp;

		return joint;
	}

	/// Adds force to an entity.
	///
	/// @param entityId1 : Entity id.
	/// @param force : The vector of the force.
	/// @param forceMode : The type of force application (Acceleration, Force, Impulse, VelocityChange)

	public void unityPhysicsAddForce ( int entityId, Vector3 force, Vector3 offset, ForceMode forceMode )
	{
		// The offset is in world space, added to the body's position without rotation.
		m_entities[entityId].unityPhysicsData.m_rigidBody.AddForceAtPosition( force, m_entities[entityId].unityPhysicsData.m_rigidbodyTransform.position + offset, forceMode );
	}

	public void unityPhysicsResetVelocity ( int entityId )
	{
		m_entities[entityId].unityPhysicsData.m_rigidBody.velocity = Vector3.zero;
	}

	/// Adds torque to an entity.
	///
	/// @param entityId1 : Entity id.
	/// @param force : The vector of the torque.
	/// @param forceMode : The type of force application (Acceleration, Force, Impulse, VelocityChange)

	public void unityPhysicsAddTorque ( int entityId, Vector3 torque, ForceMode forceMode )
	{
		// Torque is applied about the body's local axes.
		m_entities[entityId].unityPhysicsData.m_rigidBody.AddRelativeTorque( torque, forceMode );
	}

	/// Attach constant force to an entity
	///
	/// @param entityId1 : Entity id.
	/// @param force : The vector of the constant force or torque.
	/// @param relative : Whether force is relative or not.

	public void unityPhysicsSetConstantForce ( int entityId, Vector3 force, bool relative )
	{
		// One ConstantForce is reused; setting force or relativeForce leaves the other one as it
		// was.
		if ( m_entities[entityId].unityPhysicsData.physicsObject.GetComponent<ConstantForce>() == null )
			m_entities[entityId].unityPhysicsData.physicsObject.AddComponent<ConstantForce>();
		if ( relative )
			m_entities[entityId].unityPhysicsData.physicsObject.GetComponent<ConstantForce>().relativeForce = force;
		else
			m_entities[entityId].unityPhysicsData.physicsObject.GetComponent<ConstantForce>().force = force;
	}

	/// Adds a box collider to an entity
	///
	/// @param entityId : Entity id.
	/// @param dimensions : The dimensions of the collider.
	/// @param material : Physics material for collider.
	///
	/// @returns Unity Box Collider component

	public BoxCollider unityPhysicsAddBoxCollider ( int entityId, Vector3 dimensions, PhysicMaterial material, bool enabled = true )
	{
		return unityPhysicsAddBoxCollider( entityId, dimensions, material, enabled, -1, Vector3.zero );
	}

	/// Adds a box collider to an entity
	///
	/// @param entityId : Entity id.
	/// @param dimensions : The dimensions of the collider.
	/// @param material : Physics material for collider.
	/// @param layer : Physical layer id, or negative to ignore
	/// @param center : Center position of the collider.
	///
	/// @returns Unity Box Collider component

	public BoxCollider unityPhysicsAddBoxCollider ( int entityId, Vector3 dimensions, PhysicMaterial material, bool enabled, int layer, Vector3 center )
	{
		BoxCollider rv = m_entities[entityId].unityPhysicsData.physicsObject.AddComponent<BoxCollider>();
		// extents are half sizes. Example: dimensions (1, 2, 1) give a box of size (2, 4, 2).
		rv.extents = dimensions;
		rv.material = material;
		rv.enabled = enabled;
		rv.center = center;
		// The layer applies to the whole physics object, including colliders added earlier.
		if ( layer >= 0 )
			m_entities[entityId].unityPhysicsData.physicsObject.layer = layer;

		return rv;
	}

	/// Adds collision handler to entity
	///
	/// @param entityId : Entity id.
	/// @param className : Name of the class

	public MonoBehaviour unityPhysicsAddCollisionHandler ( int entityId, string className )
	{
		// Type.GetType searches only the calling assembly and mscorlib unless the name is
		// assembly-qualified.
		return m_entities[entityId].unityPhysicsData.physicsObject.gameObject.AddComponent( Type.GetType( className ) ) as MonoBehaviour;
	}

	/// Sets entity physics drag.
	///
	/// @param entityId : Entity id.
	/// @param drag : Drag value.

	public void unityPhysicsSetDrag ( int entityId, float drag )
	{
		m_entities[entityId].unityPhysicsData.m_rigidBody.drag = drag;
	}

	/// Sets entity physics angular drag.
	///
	/// @param entityId : Entity id.
	/// @param drag : Drag value.

	public void unityPhysicsSetAngularDrag ( int entityId, float drag )
	{
		m_entities[entityId].unityPhysicsData.m_rigidBody.angularDrag = drag;
	}

	/// Sets entity physics rotation.
	///
	/// The unity physics engine may override this within 0.02f seconds.
	///
	/// @param entityId : Entity id.
	/// @param rot : New rotation of the body.

	public void unityPhysicsSetBodyRotation ( int entityId, Vector3 rot )
	{
		m_entities[entityId].unityPhysicsData.m_rigidBody.MoveRotation( Quaternion.Euler( rot ) );
	}

	/// Sets entity physics position.
	///
	/// The unity physics engine may override this within 0.02f seconds.
	///
	/// @param entityId : Entity id.
	/// @param pos : New position of the body.

	public void unityPhysicsSetBodyPosition ( int entityId, Vector3 pos )
	{
		m_entities[entityId].unityPhysicsData.m_rigidBody.MovePosition( pos );
	}

	/// Gets entity physics mass.
	///
	/// @param entityId : Entity id.
	///
	/// @returns The mass value.

	public float unityPhysicsGetMass ( int entityId )
	{
		return m_entities[entityId].unityPhysicsData.m_rigidBody.mass;
	}

	/// Ignores a collision between two entities.
	///
	/// @param entityId1 : Entity id.
	/// @param entityId2 : Other id.

	public void unityPhysicsIgnoreCollisions ( int entityId1, int entityId2 )
	{
		// Only the first collider on each object is used; nothing happens if either lacks one.
		if ( null != m_entities[entityId1].unityPhysicsData.physicsObject.GetComponent<Collider>() && null != m_entities[entityId2].unityPhysicsData.physicsObject.GetComponent<Collider>() )
			Physics.IgnoreCollision( m_entities[entityId1].unityPhysicsData.physicsObject.GetComponent<Collider>(), m_entities[entityId2].unityPhysicsData.physicsObject.GetComponent<Collider>() );
	}

	/// Adds a hard joint to an entity.
	///
	/// @param entityId1 : Entity id.
	/// @param entityId2 : Connected entity id, or negative value if no entity to connect with.
	/// @param anchor : Anchor vector of joint.
	/// @param axis : Axis vector of joint.
	///
	/// @returns Configurable Joint component object

	public ConfigurableJoint unityPhysicsAddConfigurableJoint ( int entityId1, int entityId2, Vector3 anchor, Vector3 axis )
	{
		ConfigurableJoint joint = m_entities[entityId1].unityPhysicsData.physicsObject.AddComponent<ConfigurableJoint>();
		if ( entityId2 >= 0 )
			joint.connectedBody = m_entities[entityId2].unityPhysicsData.physicsObject.GetComponent<Rigidbody>();
		joint.anchor = anchor;
		joint.axis = axis;
		// Linear motion is locked on all axes; angular motion keeps its defaults.
		joint.xMotion = ConfigurableJointMotion.Locked;
		joint.yMotion = ConfigurableJointMotion.Locked;
		joint.zMotion = ConfigurableJointMotion.Locked;
		return joint;
	}
	
	//-------------------------------------    
	// ENTITY MESH ANIMATIONS
	//-------------------------------------
	/// Adds animation support to existing gameobject for animation playback.
	///
	/// @param entityId : Entity id.
	/// @param mesh : Game object to add support to.

	public void addMeshAnimationController ( int entityId, GameObject mesh )
	{
		if ( m_entities[entityId].hasVisualData )
		{
			// Only a reference is stored; playback needs an Animation component on this object.
			m_entities[entityId].visualData.meshAnimObject = mesh;
		}
		else
		{
			FDebug.LogError( "Add visual data for entity before creating animation controller!" );
		}
	}

	/// Plays an animation from gameobject animation component
	///
	/// @param entityId : Entity id.
	/// @param animation : Name of the animation to play.

	public void playMeshAnimation ( int entityId, string animation )
	{
		playMeshAnimation( entityId, animation, null );
	}

	/// Plays an animation from gameobject animation component.
	///
	/// @param entityId : Entity id.
	/// @param animation : Name of the animation to play.
	/// @param transition : Animation to transfer from.

	public void playMeshAnimation ( int entityId, string animation, string transition )
	{
		if ( null != m_entities[entityId].visualData.meshAnimObject )
		{
			if ( null != transition )
			{
				// The transition plays first; the animation is queued and started by
				// updateMeshAnimation once the transition stops.
				m_entities[entityId].visualData.meshAnimCurrentClip = transition;
				m_entities[entityId].visualData.meshAnimNextClip = animation;
			}
			else
			{
				m_entities[entityId].visualData.meshAnimCurrentClip = animation;
				m_entities[entityId].visualData.meshAnimNextClip = null;
			}

			m_entities[entityId].visualData.meshAnimObject.GetComponent<Animation>().Play( m_entities[entityId].visualData.meshAnimCurrentClip );
		}
		else
		{
			FDebug.LogError( "playMeshAnimation - No mesh animation object defined!" );
		}
	}

	/// Updated animation supported entity, playing animation combos.
	///
	/// Triggered automatically by the update() function, and can not be
	/// assumed to have updated right away after a call to this function.
	///
	/// @param entityId : Entity id.

	private void updateMeshAnimation ( int entityId )
	{
		if ( null != m_entities[entityId].visualData.meshAnimObject && ( m_entities[entityId].visualData.meshAnimNextClip != null ) )
		{
			if ( !m_entities[entityId].visualData.meshAnimObject.GetComponent<Animation>().isPlaying )
			{
				// Called with a null transition, so the queue empties after this step.
				playMeshAnimation( entityId, m_entities[entityId].visualData.meshAnimNextClip );
			}
		}
	}

	/// Gets current animation clip.
	///
	/// @param entityId : Entity id.
	///
	/// @return Current animation clip name, as defined in the animation component.

	public string getMeshAnimCurrentClip ( int entityId )
	{
		if ( null != m_entities[entityId].visualData.meshAnimCurrentClip )
			return m_entities[entityId].visualData.meshAnimCurrentClip;

		return string.Empty;
	}

	/// Gets whether entity's mesh is still animating.
	///
	/// @param entityId : Entity id.
	///
	/// @return Whether the mesh is still animating or not.

	public bool isMeshAnimPlaying ( int entityId )
	{
		// Reports true while a clip is still queued; the mesh animation object must be set.
		return ( m_entities[entityId].visualData.meshAnimObject.GetComponent<Animation>().isPlaying || m_entities[entityId].visualData.meshAnimNextClip != null );
	}
	
	//-------------------------------------
	// FREE ENTITY HANDLING
	//-------------------------------------  
	
  /// Finds a free entity id.
  ///
  /// @return Free entity id that can be used to create entities.
  	private int findFreeEntityId ()
  	{
    // Last freed, first reused: a removed id is handed out again by the next addEntity.
    if ( m_freeCount > 0 )
    {
      m_freeCount--;
      return m_freeList[m_freeCount];
    }
    return -1;
  	}
 
  
	//-------------------------------------
	// UTILITIES
	//------------------------------------- 
   // set flag
	public static int setFlag(int store, int flag)
	{
		// The flag is reduced to bits 0-31. Example: setFlag(0, 3) gives 8, and flag 35 also sets
		// bit 3.
		return store | (1 << (flag & 31));
	}
 
  	// reset flag
  	public static int resetFlag(int store, int flag)
	{
		return store & (~(1 << (flag & 31)));
	}
 
  	// get flag value
  	public static bool getFlag(int store, int flag)
	{
		// C# uses only the low 5 bits of an int shift count, so this matches the masked versions.
		return 0 != (store & (1 << flag));
	}
 	
	//-------------------------------------       

	/// Destroys the engine.

	public void destroy ()
	{
		// Clearing first, while the arrays still exist, releases visuals, physics and tweens;
		// afterwards most methods throw.
		clear();

		m_entities = null;
		m_freeList = null;
		m_aliveList = null;
	}
}
