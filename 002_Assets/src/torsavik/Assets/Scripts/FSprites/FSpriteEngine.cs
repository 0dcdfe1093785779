/*
 * Batches many textured quads ("sprites") into one Unity mesh on a single GameObject, so they are
 * drawn in one renderer. Each sprite is a value-type slot in m_sprites and owns four vertices and
 * six triangle indices in shared arrays, found at its vertDataId. Slots come from a free-list
 * stack. Setters write UVs and colors straight into the arrays, or raise updateGeometry on the
 * sprite and updateChain on the root of its hierarchy. update(), called each frame, then applies
 * tweens, resizes or re-sorts the mesh when needed, steps animations, walks the flagged
 * hierarchies to rebuild vertices, and pushes only the changed arrays to the mesh.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class FSpriteEngine {
    /// <summary>
    /// Passed to setSpriteBillboarding for every sprite created by addSprite; children instead copy
    /// their parent's flag when attached.
    /// </summary>
    public bool m_useBillboardingAsDefault;

    /// <summary>
    /// When true, the vertex arrays hold only alive sprites and are rebuilt in update() whenever
    /// the sprite count changes, handing out vertDataIds anew; setSpriteOrder refuses to sort in
    /// this mode.
    /// </summary>
    private bool m_useDynamicMeshResizing;
    // by default, the assignment of new sprites happens by ordering all active
    // sprites in a loop.
    // this can cause a lot of slowdown with entity based games that have lots of keys in tables.
    // thus, we also have the option to use an alive list, which stores all the table indices of
    // used sprites. Then, when updating, we just loop through this table.
    // note: there is a slight overhead when adding/removing sprites. because of that, it's probably
    // a good idea to use alive list only if there are a LOT of entities in tables.
    public bool m_useAliveList = true;

    /// <summary>
    /// Toggled only in alive-list mode, together with the GameObject's active state; while false,
    /// update() returns before doing any work.
    /// </summary>
    private bool m_isVisible = true;

    /// <summary>
    /// Set only by addTweenToSprite, so the tween pass in update() and the tween cleanup in clear()
    /// stay off until the first tween is added.
    /// </summary>
    private bool m_useTweener;

    /// <summary>
    /// Set by setSpriteAnimation and not reset in this class; it gates the animation pass in
    /// update().
    /// </summary>
    public bool m_supportAnimation;

    //  maximum amount of sprites
    private int m_maxSpriteAmount;
    // amount of sprites that are alive at the moment
    public int m_aliveSprites;
    /// <summary>
    /// Texture size used as the divisor when setSpriteFrame turns a frame rectangle into UVs;
    /// changing it does not recompute UVs that were already written.
    /// </summary>
    public int m_textureWidth;
    public int m_textureHeight;
    // ref to sprite container
    public FSprite[] m_sprites;

    /// <summary>
    /// Stack of free slot ids: entries [0, m_freeCount) are free, getFreeSpriteId pops from the top
    /// and removeSprite pushes onto it.
    /// </summary>
    private int[] m_freeList;    //  list of free sprites
    /// <summary>
    /// Compact list of alive slot ids in the order they were added; only the first m_aliveCount
    /// entries are valid, and removal shifts later entries left so that order is kept.
    /// </summary>
    private int[] m_aliveList;
    private int m_aliveCount;
    private int m_freeCount;    //  indexer to current free sprite id space in list
    /// <summary>
    /// Besides billboarding, its rotation is copied onto the engine GameObject in initialize.
    /// </summary>
    public Camera m_currentCam;    //  camera used for billboarding 
    /// <summary>
    /// Scratch transform shared by every engine, used for quaternion-to-vector work and point
    /// transforms in 3d mode; each caller sets its position and rotation before reading from it.
    /// </summary>
    private static Transform m_transformHelperTransform;
    private GameObject m_gameObject;
    public MeshFilter m_meshFilter;
    public MeshRenderer m_meshRenderer;
    public Mesh m_mesh;
    public Material m_material;

    /// <summary>
    /// Cached billboard rotation, recomputed by the first billboard sprite updated after
    /// m_updateBillboardRotation is raised and reused by the rest.
    /// </summary>
    private Quaternion m_billboardRotation;
    private bool m_updateBillboardRotation;

    // data containers for mesh vertices, UVs, colors and triangle maps
    private Vector3[] m_vertices;
    private int[] m_triIndices;
    private Vector2[] m_UVs;
    private Color[] m_colors;
    /// <summary>
    /// Dirty flags: update() assigns an array to the mesh only when its flag is set, then clears
    /// the flag.
    /// </summary>
    private bool m_vertsChanged;
    private bool m_uvsChanged;
    private bool m_colorsChanged;
    private bool m_vertCountChanged;
    private bool m_sortMesh;

    /// <summary>
    /// Next vertDataId handed out while the dynamic mesh is rebuilt; reset to 0 at the start of
    /// each rebuild.
    /// </summary>
    private int m_vertDataCount;

    /// <summary>
    /// Initial length of every children table and the step by which a full table grows.
    /// </summary>
    private const int initialChildSpace = 20;

    /// <summary>
    /// All four corners of an unused or hidden quad are moved to this point, so both of its
    /// triangles have no area.
    /// </summary>
    private Vector3 m_outOfScreen = new Vector3(0.0f, 0.0f, 0.0f);

    // engine global scale
    public bool m_2dMode = true;
    /// <summary>
    /// Multiplies every sprite's half width and height in updateSpriteGeometry, on top of its own
    /// and inherited scale.
    /// </summary>
    public float m_globalScale = 1.0f;

    // debugging
    public static bool debugOn;

    /// <summary>
    /// Counters incremented in the update pass and reported and reset by printDebugStats.
    /// </summary>
    public static int debug_updateLoops;
    public static int debug_totalSpritesAlive;
    public static int debug_updateGeometryCalls;
    public static int debug_updateRotationCalls;
    public static int debug_updateChildCalls;


    public FTweener m_tweener;

    /// <summary>
    /// p_position places the engine GameObject; when p_shader is given, the material is copied
    /// first so that the shader change does not touch p_material.
    /// </summary>
    public FSpriteEngine(Material p_material, Camera camera, int layer, int maxSpriteAmount, int textureWidth, int textureHeight, bool dynamicMeshResizing, bool setUpTweener, Vector3 p_position, Shader p_shader = null) {
        createSpriteEngine(p_material, camera, layer, maxSpriteAmount, textureWidth, textureHeight, dynamicMeshResizing, setUpTweener, p_position, p_shader);
    }

    /// <summary>
    /// Same as the other constructor, with the engine GameObject placed at the origin.
    /// </summary>
    public FSpriteEngine(Material p_material, Camera camera, int layer, int maxSpriteAmount, int textureWidth, int textureHeight, bool dynamicMeshResizing, bool setUpTweener, Shader p_shader = null) {
        createSpriteEngine(p_material, camera, layer, maxSpriteAmount, textureWidth, textureHeight, dynamicMeshResizing, setUpTweener, Vector3.zero, p_shader);
    }

    /// <summary>
    /// Created by the first engine constructed and then reused by all later ones.
    /// </summary>
    private static GameObject m_transformHelper = null;

    public GameObject spriteEngineGameObject {
        get { return m_gameObject; }
    }

    /// <summary>
    /// Logs the counters gathered since the last call, zeroes them and switches debugOn on, so the
    /// first call also starts debug logging.
    /// </summary>
    public static void printDebugStats() {
        FDebug.Log("Total update loops: " + debug_updateLoops);
        FDebug.Log("Total sprites alive: " + debug_totalSpritesAlive);
        FDebug.Log("Update geometry calls: " + debug_updateGeometryCalls);
        FDebug.Log("Update rotation calls: " + debug_updateRotationCalls);
        FDebug.Log("Update chilld calls: " + debug_updateChildCalls);
        debug_updateLoops = 0;
        debug_totalSpritesAlive = 0;
        debug_updateGeometryCalls = 0;
        debug_updateRotationCalls = 0;
        debug_updateChildCalls = 0;
        debugOn = true;
    }

    /// <summary>
    /// The sprite array and the size limit must be set before initialize runs, because initialize
    /// fills the children tables, the free list and the vertex arrays for every slot.
    /// </summary>
    void createSpriteEngine(Material p_material, Camera camera, int layer, int maxSpriteAmount, int textureWidth, int textureHeight, bool dynamicMeshResizing, bool setUpTweener, Vector3 p_position, Shader p_shader) {
        Material material;
        if (p_shader != null) {
            // Instantiate gives this engine its own material copy, so the shader swap below
            // affects only this engine.
            material = (Material)UnityEngine.Object.Instantiate(p_material);
            material.shader = p_shader;
        } else {
            material = p_material;
        }
        m_material = material;
        m_maxSpriteAmount = maxSpriteAmount;
        setTextureDimensions(textureWidth, textureHeight);
        m_sprites = new FSprite[m_maxSpriteAmount];
        m_useDynamicMeshResizing = dynamicMeshResizing;
        if (setUpTweener) {
            m_tweener = new FTweener(maxSpriteAmount);
        }
        initialize(camera, layer, p_position);
    }

    public void setTextureDimensions(int width, int height) {
        m_textureWidth = width;
        m_textureHeight = height;
    }

    // initialize the engine and cleara arrays and structures
    protected virtual void initialize(Camera camera, int layer, Vector3 p_position) {
        // The free list starts as 0..max-1 with every slot free, so the first addSprite pops the
        // highest id: with 10 slots it returns 9, then 8.
        m_freeList = new int[m_maxSpriteAmount];

        m_freeCount = m_maxSpriteAmount;
        // initialize children, set free ids
        for (int i = 0; i < m_maxSpriteAmount; i++) {
            m_sprites[i].children = new int[initialChildSpace];
            m_freeList[i] = i;
            // In fixed-size mode a slot's quad starts at its own index; only a sort changes this
            // mapping.
            if (!m_useDynamicMeshResizing) {
                m_sprites[i].vertDataId = i;
            }
        }
        // m_useAliveList is read here, during construction, so the alive list exists only if the
        // flag was on at that point.
        if (m_useAliveList) {
            m_aliveList = new int[m_maxSpriteAmount];
            m_aliveCount = 0;
        }

        m_currentCam = camera;

        if (m_transformHelper == null) {
            m_transformHelper = new GameObject("SpriteTransformHelper");
        }

        // The engine owns this GameObject; destroy() destroys it.
        m_gameObject = new GameObject("FSpriteEngine");
        m_gameObject.layer = layer;
        m_gameObject.AddComponent<MeshFilter>();
        m_gameObject.AddComponent<MeshRenderer>();
        m_meshFilter = m_gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter;
        m_meshRenderer = m_gameObject.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
        m_meshRenderer.GetComponent<Renderer>().material = m_material;
        // Reading MeshFilter.mesh gives this filter its own mesh instance, which all later writes
        // go to.
        m_mesh = m_meshFilter.mesh;
        m_gameObject.transform.position = p_position;
        // The object starts with the camera's rotation; billboard sprites later take the camera
        // rotation relative to this object's rotation.
        m_gameObject.transform.rotation = m_currentCam.transform.rotation;
        m_gameObject.isStatic = true;

        // The helper is reset here, but each use sets it again before reading, because other
        // engines share it.
        m_transformHelperTransform = m_transformHelper.transform;
        m_transformHelperTransform.position = Vector3.zero;
        m_transformHelperTransform.rotation = Quaternion.identity;

        m_updateBillboardRotation = true;
        m_vertCountChanged = false;
        // Fixed-size mode reserves a quad for every slot up front: 100 slots give 400 vertices and
        // 600 triangle indices.
        if (!m_useDynamicMeshResizing) {
            m_vertices = new Vector3[m_maxSpriteAmount * 4];
            m_UVs = new Vector2[m_maxSpriteAmount * 4];
            m_colors = new Color[m_maxSpriteAmount * 4];

            m_triIndices = new int[m_maxSpriteAmount * 6];

            // init mesh triangles
            for (int i = 0; i < m_maxSpriteAmount; i++) {
                // Each quad is two triangles, corners 0-1-3 and 3-1-2, sharing edge 1-3; slot 2
                // writes indices 12..17 as 8,9,11,11,9,10.
                m_triIndices[i * 6] = i * 4;
                m_triIndices[i * 6 + 1] = i * 4 + 1;
                m_triIndices[i * 6 + 2] = i * 4 + 3;

                m_triIndices[i * 6 + 3] = i * 4 + 3;
                m_triIndices[i * 6 + 4] = i * 4 + 1;
                m_triIndices[i * 6 + 5] = i * 4 + 2;
            }
        } else {
            // Dynamic mode starts with a one-quad placeholder and raises m_vertCountChanged, so
            // the first update() rebuilds the arrays to fit the alive sprites.
            m_vertices = new Vector3[4];
            m_UVs = new Vector2[4];
            m_colors = new Color[4];

            m_triIndices = new int[6];
            m_mesh.Clear();
            m_vertCountChanged = true;
        }

        // Forces the first update() to push every array, including the vertices collapsed just
        // below.
        m_vertsChanged = true;
        m_colorsChanged = true;
        m_uvsChanged = true;

        m_mesh.vertices = m_vertices;
        m_mesh.uv = m_UVs;
        m_mesh.colors = m_colors;
        m_mesh.triangles = m_triIndices;

        // zero the mesh since there's no sprites alive yet
        for (int i = 0; i < m_vertices.Length; i++) {
            m_vertices[i] = m_outOfScreen;
        }
        // Very large bounds keep the renderer from culling the mesh as sprites move; the engine
        // does not recalculate bounds for its own mesh.
        m_mesh.bounds = new Bounds(Vector3.zero, new Vector3(99999, 99999, 99999));

        m_aliveSprites = 0;
    }

    public void setEngineGlobalScale(float scale) {
        m_globalScale = scale;
    }

    /// <summary>
    /// 2d mode uses the float angle fields and a polar offset for children, while 3d mode uses the
    /// quaternion fields and the transform helper; the two sets of rotation state are kept
    /// separately.
    /// </summary>
    public void set2dMode(bool on) {
        m_2dMode = on;
    }

    /// <summary>
    /// Runs a full update including sprite animation.
    /// </summary>
    public void update() {
        update(true);
    }

    // this should be called everytime we want to render the sprite engine
    public void update(bool updateAnimations) {
        int spriteAmount;

        // With the alive list, an engine with no sprites deactivates its GameObject and skips the
        // rest of the update; it is reactivated on the first update that finds sprites again.
        if (m_useAliveList) {
            spriteAmount = m_aliveCount;
            if (spriteAmount <= 0 && m_isVisible) {
                m_isVisible = false;
                m_gameObject.active = false;
            } else if (spriteAmount > 0 && !m_isVisible) {
                m_isVisible = true;
                m_gameObject.active = true;
            }
        } else {
            spriteAmount = m_maxSpriteAmount;
        }
        if (!m_isVisible) {
            return;
        }

        // Tween values are applied through the normal setters, which raise the geometry, UV or
        // color flags used further down in this same update.
        if (m_useTweener) {
            m_tweener.update();
            for (int i = 0; i < spriteAmount; i++) {
                int id;
                if (m_useAliveList) {
                    id = m_aliveList[i];
                } else {
                    id = i;
                }
                // The negative check covers list entries cleared to -1.
                if (id >= 0) {
                    if (m_sprites[id].alive) {
                        // get sprite tweens
                        if (m_sprites[id].tweenAmount > 0) {
                            getTweenedValues(id);
                        }
                    }
                }
            }
        }

        // recreate sprite geometry completely if vertex count has changed
        if (m_useDynamicMeshResizing) {
            if (m_vertCountChanged) {
                m_mesh.Clear();
                m_vertDataCount = 0;
                m_vertices = new Vector3[m_aliveSprites * 4];
                for (int i = 0; i < m_vertices.Length; i++) {
                    m_vertices[i] = m_outOfScreen;
                }

                m_colors = new Color[m_aliveSprites * 4];
                m_UVs = new Vector2[m_aliveSprites * 4];
                m_triIndices = new int[m_aliveSprites * 6];

                // vert data ids are given anew by the geometry update below
                for (int i = 0; i < m_maxSpriteAmount; i++) {
                    m_sprites[i].vertDataId = -1;
                }

                // Cleared because the fresh arrays are pushed at the end of this update, once the
                // geometry pass has filled them and raised the flags again.
                m_vertsChanged = false;
                m_uvsChanged = false;
                m_colorsChanged = false;
            }
        } else {
            // In fixed-size mode the quads never move, so a changed sprite count needs no rebuild
            // and the flag is dropped before the hierarchy pass reads it.
            m_vertCountChanged = false;
        }
        // recreate the whole mesh in correct sort order
        if (m_sortMesh) {
            m_mesh.Clear();
            for (int i = 0; i < m_vertices.Length; i++) {
                m_vertices[i] = m_outOfScreen;
            }

            // prepare list of sprites sorted by sort value
            int[] sortedOrder = new int[m_maxSpriteAmount];
            float[] sortValue = new float[m_maxSpriteAmount];
            for (int i = 0; i < m_maxSpriteAmount; i++) {
                sortedOrder[i] = i;
                sortValue[i] = m_sprites[i].sortValue;
            }
            sortedOrder = ToolBox.sortTable(sortedOrder, sortValue);

            // go through the list and set vertData ids;
            // note that even dead sprites have valid vertdata ids.
            for (int i = 0; i < m_maxSpriteAmount; i++) {
                m_sprites[sortedOrder[i]].vertDataId = i;
            }

            if (debugOn) {
                FDebug.Log("Mesh sorted!");
            }
        }

        // Read again because the tween pass can remove sprites through removeSpriteAfterTween,
        // which shrinks the alive list.
        if (m_useAliveList) {
            spriteAmount = m_aliveCount;
        } else {
            spriteAmount = m_maxSpriteAmount;
        }
        // Animation frames advance once per call, counted in FAnimSupport.ANIM_LOGIC_TICKS, not by
        // elapsed time.
        if (m_supportAnimation && updateAnimations) {
            for (int i = 0; i < spriteAmount; i++) {
                int k;
                if (m_useAliveList) {
                    k = m_aliveList[i];
                } else {
                    k = i;
                }
                if (m_sprites[k].alive) {
                    // animation stuff
                    if (m_sprites[k].animating) {

                        updateSpriteAnimation(k);
                    }
                }
            }
        }

        Quaternion identityRotation = Quaternion.identity;
        for (int i = 0; i < spriteAmount; i++) {
            int j;
            if (m_useAliveList) {
                j = m_aliveList[i];
            } else {
                j = i;
            }
            if (m_sprites[j].alive) {
                // proceed only if we are a top level sprite;
                // if not our parent will take care of updates
                if (m_sprites[j].parent == -1) {
                    // check sprite chain (includes children sprites) to see
                    // if we need to update geometry
                    if (m_sprites[j].updateChain || m_vertCountChanged || m_sortMesh) {
                        // A root inherits nothing, so its inherited values are reset to neutral
                        // before being passed to its children.
                        m_sprites[j].inheritedScale = 1.0f;
                        m_sprites[j].inheritedRotation = identityRotation;
                        if (m_sprites[j].updateRotations) {
                            if (m_2dMode) {
                                updateSpriteRotation2d(j);
                            } else {
                                updateSpriteRotation(j);
                            }
                        }
                        // After a resize or sort every quad must be written again, and the flag
                        // also spreads to all children in the hierarchy walk.
                        if ((m_sortMesh || m_vertCountChanged)) {
                            m_sprites[j].updateGeometry = true;
                        }

                        // Neutral starting values for the cumulative child scale and rotation
                        // handed down the tree.
                        if (m_sprites[j].childAmount > 0) {
                            m_sprites[j].inheritedChildScale = 1.0f;
                            m_sprites[j].inheritedChildRotation = identityRotation;
                            m_sprites[j].inheritedChildAngle = 0.0f;

                            if (m_2dMode) {
                                updateChildrenHierarchy2d(j);
                            } else {
                                updateChildrenHierarchy(j);
                            }
                        }

                        // The root's own quad is written after its descendants', so in dynamic
                        // mode descendants receive lower vertDataIds than their ancestors.
                        if (m_sprites[j].updateGeometry) {
                            updateSpriteGeometry(j);
                        }
                        m_sprites[j].updateRotations = false;
                        m_sprites[j].updateChain = false;
                    }
                }
            }
            // Counts every iteration of the loop, including dead slots and skipped sprites.
            debug_updateLoops++;
        }

        // all geometry updated, set mesh data for rendering
        if (m_vertsChanged) {
            m_vertsChanged = false;
            m_mesh.vertices = m_vertices;
        }
        if (m_colorsChanged) {
            m_colorsChanged = false;
            m_mesh.colors = m_colors;
        }
        if (m_uvsChanged) {
            m_uvsChanged = false;
            m_mesh.uv = m_UVs;
        }
        // Triangles are reassigned only after a resize, once the geometry pass has written a
        // triangle pair for every new vertDataId.
        if (m_useDynamicMeshResizing) {
            if (m_vertCountChanged) {
                m_mesh.triangles = m_triIndices;
                m_mesh.bounds = new Bounds(Vector3.zero, new Vector3(9999, 9999, 9999));
            }
            m_vertCountChanged = false;
        }
        // A sort clears the mesh, so the triangle indices must be set again even though their
        // values did not change.
        if (m_sortMesh) {
            m_mesh.triangles = m_triIndices;
            m_mesh.bounds = new Bounds(Vector3.zero, new Vector3(9999, 9999, 9999));
        }
        m_sortMesh = false;
        debug_totalSpritesAlive += m_aliveSprites;
    }

    // iterate through children hierarchy, calculate local to global positions and rotations
    public void updateChildrenHierarchy2d(int id) {
        int childCount = m_sprites[id].childAmount;
        float childScaleMultiplier, scaleMultiplier;
        float parentAngle = m_sprites[id].inheritedAngle + m_sprites[id].angle;
        float parentChildAngle = m_sprites[id].inheritedChildAngle + m_sprites[id].childAngle;

        childScaleMultiplier = m_sprites[id].inheritedChildScale * m_sprites[id].childScale;
        scaleMultiplier = m_sprites[id].inheritedScale * m_sprites[id].scale;

        for (int i = 0; i < childCount; i++) {
            int childId = m_sprites[id].children[i];

            if (childId >= 0) {
                debug_updateChildCalls++;

                // Any change to the parent's quad forces its children to be rebuilt too, because
                // their positions derive from it.
                if (m_sprites[id].updateGeometry) {
                    m_sprites[childId].updateGeometry = true;
                }
                // scaleMultiplier affects only children that opted in, while the child scale and
                // child angle are always passed on.
                if (m_sprites[childId].p_inheritParentScale) {
                    m_sprites[childId].inheritedScale = scaleMultiplier;
                } else {
                    m_sprites[childId].inheritedScale = 1.0f;
                }
                m_sprites[childId].inheritedChildScale = childScaleMultiplier;
                m_sprites[childId].inheritedChildAngle = parentChildAngle;

                // if local transforms are zero. there's no need to update the child position/rotation separately
                if (m_sprites[childId].localPos != Vector3.zero) {
                    // update child position
                    float a = m_sprites[childId].angleToParent;

                    // the angle relative to the 2d sprites "up" =0
                    Vector3 parentPos = m_sprites[id].globalPos;
                    a -= parentChildAngle;
                    Vector3 newOffset = new Vector3(Mathf.Sin(a * Mathf.Deg2Rad), Mathf.Cos(a * Mathf.Deg2Rad), 0);
                    newOffset *= m_sprites[childId].inheritedChildScale * m_sprites[childId].distToParent;

                    parentPos = parentPos + newOffset;
                    // z is taken from the local offset as an absolute value, not added to the
                    // parent's z.
                    parentPos.z = m_sprites[childId].localPos.z;

                    m_sprites[childId].globalPos = parentPos;
                } else {
                    m_sprites[childId].globalPos = m_sprites[id].globalPos;
                }

                // Own rotation spreads only when the parent's rotation changed in this pass; a
                // child that does not inherit it gets 0 but is still re-oriented.
                if (m_sprites[id].updateRotations) {
                    if (m_sprites[childId].p_inheritParentRotation) {
                        m_sprites[childId].inheritedAngle = parentAngle;
                    } else {
                        m_sprites[childId].inheritedAngle = 0.0f;
                    }
                    m_sprites[childId].updateRotations = true;
                }
                if (m_sprites[childId].updateRotations) {
                    updateSpriteRotation2d(childId);
                }
                // Recursing before the child's own geometry call means grandchildren are placed
                // from the globalPos just computed.
                if (m_sprites[childId].childAmount > 0) {
                    updateChildrenHierarchy2d(childId);
                }
                if (m_sprites[childId].updateGeometry) {
                    updateSpriteGeometry(childId);
                }
                // Only updateRotations is cleared here; updateSpriteGeometry clears updateGeometry
                // itself.
                m_sprites[childId].updateRotations = false;
            }
        }
    }

    /// <summary>
    /// 3d version of the walk: own rotations are combined as quaternions, and child offsets are
    /// rotated and placed through the shared transform helper instead of the sin/cos form.
    /// </summary>
    public void updateChildrenHierarchy(int id) {
        int childCount = m_sprites[id].childAmount;
        float childScaleMultiplier, scaleMultiplier;
        // Cumulative rotations: parentRot orients the children that inherit rotation, and
        // parentChildRot rotates all children's offsets.
        Quaternion parentRot = m_sprites[id].inheritedRotation * m_sprites[id].rotation;
        Quaternion parentChildRot = m_sprites[id].inheritedChildRotation * m_sprites[id].childRotation;

        childScaleMultiplier = m_sprites[id].inheritedChildScale * m_sprites[id].childScale;
        scaleMultiplier = m_sprites[id].inheritedScale * m_sprites[id].scale;

        Vector3 position;

        for (int i = 0; i < childCount; i++) {
            int childId = m_sprites[id].children[i];
            // only calculate for alive children
            if (childId >= 0) {
                debug_updateChildCalls++;

                // check to see if this parent has changed its radius or position
                if (m_sprites[id].updateGeometry) {
                    m_sprites[childId].updateGeometry = true;
                }

                if (m_sprites[childId].p_inheritParentScale) {
                    m_sprites[childId].inheritedScale = scaleMultiplier;
                } else {
                    m_sprites[childId].inheritedScale = 1.0f;
                }
                m_sprites[childId].inheritedChildScale = childScaleMultiplier;
                m_sprites[childId].inheritedChildRotation = parentChildRot;

                // if local transforms are zero. there's no need to update the child position/rotation separately
                if (m_sprites[childId].localPos != Vector3.zero) {
                    // update child position
                    m_transformHelperTransform.position = m_sprites[id].globalPos;
                    m_transformHelperTransform.rotation = m_sprites[childId].inheritedChildRotation;
                    position = m_transformHelperTransform.TransformPoint(m_sprites[childId].localPos * m_sprites[childId].inheritedChildScale);
                    m_sprites[childId].globalPos = position;
                } else {
                    m_sprites[childId].globalPos = m_sprites[id].globalPos;
                }

                if (m_sprites[id].updateRotations) {
                    if (m_sprites[childId].p_inheritParentRotation) {
                        m_sprites[childId].inheritedRotation = parentRot;
                    } else {
                        m_sprites[childId].inheritedRotation = Quaternion.identity;
                    }
                    m_sprites[childId].updateRotations = true;
                }


                if (m_sprites[childId].updateRotations) {
                    updateSpriteRotation(childId);
                }
                if (m_sprites[childId].childAmount > 0) {
                    updateChildrenHierarchy(childId);
                }
                if (m_sprites[childId].updateGeometry) {
                    updateSpriteGeometry(childId);
                }
                m_sprites[childId].updateRotations = false;
            }
        }
    }

    // raise billboard flags for all billboard sprites
    public void updateBillboardCamera() {
        int spriteCount;
        if (m_useAliveList) {
            spriteCount = m_aliveCount;
        } else {
            spriteCount = m_maxSpriteAmount;
        }
        for (int i = 0; i < spriteCount; i++) {
            int id;
            if (m_useAliveList) {
                id = m_aliveList[i];
            } else {
                id = i;
            }
            if (m_sprites[id].billboard) {
                setGeometryUpdateFlag(id);
                m_sprites[id].updateRotations = true;
            }

        }
        m_updateBillboardRotation = true;
    }

    public int getMaxSprites() {
        return m_maxSpriteAmount;
    }

    // remove all sprites - shouldn't really be used in-game
    public void clear() {
        // remove all sprite tweens
        if (m_useTweener) {
            m_tweener.removeAllTweens();
        }

        // free sprites and clear their data in mesh
        if (m_sprites != null) {
            for (int i = 0; i < m_maxSpriteAmount; i++) {
                m_sprites[i].alive = false;
                m_sprites[i].tweenAmount = 0;
                if (!m_useDynamicMeshResizing) {
                    // In fixed-size mode every slot owns a quad, whether from the initial mapping
                    // or from a sort, so vertDataId is always valid here.
                    int vertId = m_sprites[i].vertDataId * 4;
                    for (int j = 0; j < 4; j++) {
                        m_vertices[vertId + j] = m_outOfScreen;
                    }
                }
                m_freeList[i] = i;
            }
        }

        if (m_useDynamicMeshResizing) {
            m_vertCountChanged = true;
            m_mesh.Clear();
        }
        m_vertsChanged = true;
        m_colorsChanged = true;
        m_uvsChanged = true;

        m_freeCount = m_maxSpriteAmount;

        m_aliveSprites = 0;
        m_aliveCount = 0;

        update();
    }

    // get a gameobject with mesh data that is a clone of the current rendered geometry
    public GameObject cloneAsGameObject() {
        update();
        GameObject clone = new GameObject();
        clone.layer = m_gameObject.layer;
        clone.AddComponent<MeshFilter>();
        clone.AddComponent<MeshRenderer>();
        MeshFilter mf = clone.GetComponent(typeof(MeshFilter)) as MeshFilter;
        MeshRenderer mr = clone.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
        mr.GetComponent<Renderer>().material = m_material;
        mf.mesh = ToolBox.CloneMesh(m_mesh);
        mf.mesh.RecalculateBounds();
        clone.name = "Cloned Sprite Engine";
        return clone;
    }

    /// <summary>
    /// Returns the entity id from entityEngine. When it is negative, nothing is cloned and the
    /// engine is left as is. Otherwise the current geometry is copied into a fresh Mesh carrying
    /// only vertices, colors, UVs and triangles, handed to the entity engine, and the sprite engine
    /// is cleared.
    /// </summary>
    public int createEntityFromEngineAndClear(FEntityEngine entityEngine, Vector3 position) {
        int retId = entityEngine.addEntity(EntityType.UiElement, position);
        if (retId >= 0) {


            // clone the rendering data
            update();
            GameObject clone = this.cloneAsGameObject();

            Mesh newMesh = new Mesh();
            MeshFilter mf = clone.GetComponent(typeof(MeshFilter)) as MeshFilter;
            newMesh.vertices = mf.mesh.vertices;
            newMesh.colors = mf.mesh.colors;
            newMesh.uv = mf.mesh.uv;
            newMesh.triangles = mf.mesh.triangles;
            mf.mesh = newMesh;
            entityEngine.createEntityGameObject(retId, clone, 1.0f, "SpriteEngineClone", false);

            // Only the temporary GameObject is destroyed; Object.Destroy takes effect at the end
            // of the frame.
            UnityEngine.GameObject.Destroy(clone);

            // clear
            clear();
        }
        return retId;
    }

    /// <summary>
    /// clear() runs first so that tweens and sprite data are reset before the references are
    /// dropped; afterwards removeSprite sees m_sprites as null and does nothing.
    /// </summary>
    public void destroy() {
        clear();
        UnityEngine.Object.Destroy(m_gameObject);
        m_mesh = null;
        m_material = null;
        m_meshFilter = null;
        m_meshRenderer = null;
        m_sprites = null;
        m_aliveList = null;
        m_freeList = null;

        // we cannot set the m_currentCam to null!
    }

    /// <summary>
    /// Vector overload of addSprite.
    /// </summary>
    public int addSprite(Vector3 pos, FFrame frame) {
        return addSprite(pos.x, pos.y, pos.z, frame);
    }
    // add a new sprite, return table index (id)
    public int addSprite(float x, float y, float z, FFrame frame) {
        int id = getFreeSpriteId();
        if (id >= 0) {
            // clear values
            m_sprites[id].alive = true;

            m_sprites[id].globalPos.x = x;
            m_sprites[id].globalPos.y = y;
            m_sprites[id].globalPos.z = z;

            // sortValue is reset to 0 below without asking for a sort, so in fixed-size mode the
            // slot keeps its quad from the last sort until setSpriteOrder triggers a new one.
            m_sprites[id].angle = 0;


            m_sprites[id].invisible = false;
            m_sprites[id].tag = null;
            m_sprites[id].parent = -1;
            m_sprites[id].firstParent = -1;
            m_sprites[id].childRotation = Quaternion.identity;
            m_sprites[id].localPos = Vector3.zero;
            m_sprites[id].childAmount = 0;
            m_sprites[id].childScale = 1.0f;
            m_sprites[id].p_inheritParentRotation = false;
            m_sprites[id].p_inheritParentScale = false;
            m_sprites[id].p_inheritParentColor = false;
            m_sprites[id].p_inheritParentAlpha = false;
            m_sprites[id].inheritedRotation = Quaternion.identity;
            m_sprites[id].inheritedChildRotation = Quaternion.identity;
            m_sprites[id].rotation = Quaternion.identity;
            m_sprites[id].inheritedScale = 1.0f;
            m_sprites[id].sortValue = 0.0f;
            m_sprites[id].angle = 0.0f;
            m_sprites[id].inheritedAngle = 0.0f;
            m_sprites[id].childAngle = 0.0f;
            m_sprites[id].angleToParent = 0.0f;
            m_sprites[id].distToParent = 0.0f;
            m_sprites[id].width = frame.width;
            m_sprites[id].height = frame.height;
            m_sprites[id].animating = false;
            m_sprites[id].connectTo = -1;
            setSpriteBillboarding(id, this.m_useBillboardingAsDefault);
            // set as invalid, since a vertDataId is not necessarily assigned during the addSprite() call
            if (m_useDynamicMeshResizing) {
                m_sprites[id].vertDataId = -1;
            }

            setSpriteScale(id, 1.0f);
            setSpriteFrame(id, frame);
            setSpritePosition(id, x, y, z, false);
            // set default color:
            setSpriteColor(id, new Color(0.5f, 0.5f, 0.5f, 1.0f), true);

            // indicate global position needs update
            m_sprites[id].updateRotations = true;

            // make sure the mesh is updated
            m_vertCountChanged = true;
            // m_vertCountChanged, set above, makes the next update() rebuild dynamic meshes;
            // fixed-size meshes ignore it.
            m_aliveSprites++;
            if (m_useAliveList){
                m_aliveList[m_aliveCount] = id;
                m_aliveCount++;
            }
        } else {
            Debug.LogError("Out of sprite space! id is " + id + "m_aliveCount " + m_aliveCount + " m_freecount" + m_freeCount);
        }
        return id;
    }

    /// <summary>
    /// Ignores negative ids and attaches the child with every inherit flag on.
    /// </summary>
    public void addChildToSprite(int id, int childId) {
        if (id >= 0 && childId >= 0) {
            addChildToSprite(id, childId, true, true, true, true);
        }
    }

    /// <summary>
    /// Attaches childId below id. Returns at once if childId is already listed. The children table
    /// grows by initialChildSpace when full, e.g. from 20 to 40. The child's current global
    /// position minus the parent's becomes its local offset, its billboard flag is copied from the
    /// parent, and its own subtree is re-rooted to the new hierarchy's root.
    /// </summary>
    public void addChildToSprite(int id, int childId, bool inheritParentLocalRotation, bool inheritParentSize, bool inheritParentColor, bool inheritParentAlpha) {
        // check duplicates
        for (int i = 0; i < m_sprites[id].childAmount; i++) {
            if (m_sprites[id].children[i] == childId) {
                return;
            }
        }

        // check available space in child table, append if necessary
        if (m_sprites[id].childAmount >= m_sprites[id].children.Length) {
            int[] oldChildrenTable = m_sprites[id].children;
            m_sprites[id].children = new int[m_sprites[id].children.Length + initialChildSpace];
            oldChildrenTable.CopyTo(m_sprites[id].children, 0);
        }

        m_sprites[childId].parent = id;
        setSpritePosition(childId, m_sprites[childId].globalPos - m_sprites[id].globalPos, true);
        m_sprites[childId].p_inheritParentScale = inheritParentSize;
        m_sprites[childId].p_inheritParentColor = inheritParentColor;
        m_sprites[childId].p_inheritParentAlpha = inheritParentAlpha;
        m_sprites[childId].p_inheritParentRotation = inheritParentLocalRotation;
        m_sprites[childId].billboard = m_sprites[id].billboard;

        // get first sprite in hierarchy for the new child
        if (m_sprites[id].parent == -1) {
            m_sprites[childId].firstParent = id;
        } else {
            m_sprites[childId].firstParent = m_sprites[id].firstParent;
        }
        setChildrenFirstParent(childId, m_sprites[childId].firstParent);

        // Inherited color is applied as RGB first, keeping the child's alpha, and alpha is copied
        // separately only if that flag is set.
        if (m_sprites[childId].p_inheritParentColor) {
            setSpriteColor(childId, m_sprites[id].color, false);
        }
        if (m_sprites[childId].p_inheritParentAlpha) {
            setSpriteAlpha(childId, m_sprites[id].color.a);
        }

        // add to children table
        int childCount = m_sprites[id].childAmount;
        m_sprites[id].children[childCount] = childId;
        m_sprites[id].childAmount++;

        // set geom and rot update flags
        setGeometryUpdateFlag(id);
        m_sprites[id].updateRotations = true;
    }

    /// <summary>
    /// parent is set to -1 before each removal so that removeSprite does not call
    /// removeChildFromSprite, which would shift the table this loop is reading.
    /// </summary>
    public void removeAndDeleteAllChildrenFromSprite(int id) {
        int childCount = m_sprites[id].childAmount;
        for (int i = 0; i < childCount; i++) {
            int childId = m_sprites[id].children[i];
            m_sprites[childId].parent = -1;
            removeSprite(childId);
        }

        m_sprites[id].childAmount = 0;
    }

    /// <summary>
    /// Removes the first match and shifts the later entries left: children [4,7,9] without 7 become
    /// [4,9,-1] with childAmount 2. The removed child becomes its own root, keeping its localPos
    /// and last globalPos.
    /// </summary>
    public void removeChildFromSprite(int id, int childId) {
        int childCount = m_sprites[id].childAmount;
        bool remove = true;
        for (int i = 0; i < childCount; i++) {
            if (remove) {
                if (m_sprites[id].children[i] == childId) {
                    m_sprites[id].children[i] = -1;
                    m_sprites[id].childAmount--;
                    remove = false;
                    m_sprites[childId].parent = -1;
                    m_sprites[childId].firstParent = -1;
                    setChildrenFirstParent(childId, childId);
                    setGeometryUpdateFlag(childId);
                }
            } else {
                m_sprites[id].children[i - 1] = m_sprites[id].children[i];
            }
        }
        if (!remove) {
            m_sprites[id].children[m_sprites[id].childAmount] = -1;
        }
    }

    // set the first sprite in the hierarchy for all the children of a sprite, and their children
    private void setChildrenFirstParent(int id, int firstParent) {
        for (int i = 0; i < m_sprites[id].childAmount; i++) {
            m_sprites[m_sprites[id].children[i]].firstParent = firstParent;
            setChildrenFirstParent(m_sprites[id].children[i], firstParent);
        }
    }

    // write triangle assigments for a sprite id
    public void setSpriteTriangleData(int id) {
        int dataId = m_sprites[id].vertDataId;
        m_triIndices[dataId * 6] = dataId * 4;
        m_triIndices[dataId * 6 + 1] = dataId * 4 + 1;
        m_triIndices[dataId * 6 + 2] = dataId * 4 + 3;

        m_triIndices[dataId * 6 + 3] = dataId * 4 + 3;
        m_triIndices[dataId * 6 + 4] = dataId * 4 + 1;
        m_triIndices[dataId * 6 + 5] = dataId * 4 + 2;
    }

    public void stopSpriteAnimation(int id) {
        m_sprites[id].animating = false;
    }

    public void restartSpriteAnimation(int id) {
        m_sprites[id].animating = true;
    }

    // assign frames to a sprite that support animation
    public void setSpriteAnimation(int id, int stripId) {
        m_supportAnimation = true;
        m_sprites[id].animStripId = stripId;
        m_sprites[id].animating = true;
        m_sprites[id].currentFrameNumber = 0;
        m_sprites[id].currentFrameTimer = FAnimSupport.stripStorage[stripId].frameTime[0];
        m_sprites[id].loopsLeft = FAnimSupport.stripStorage[stripId].loops;

        setSpriteFrame(id, FAnimSupport.stripStorage[stripId].frames[0]);
    }

    // update sprite animation
    public void updateSpriteAnimation(int id) {
        AnimStrip currStrip = FAnimSupport.stripStorage[m_sprites[id].animStripId];
        // count animation logic ticks
        m_sprites[id].currentFrameTimer -= FAnimSupport.ANIM_LOGIC_TICKS;

        // check if we need to update the animation
        if (m_sprites[id].currentFrameTimer <= 0) {
            switch (currStrip.animStyle) {
                // A one-time strip stops on its last frame.
                case AnimStyle.ONE_TIME:
                    m_sprites[id].currentFrameNumber += 1;
                    if (m_sprites[id].currentFrameNumber >= currStrip.frameCount) {
                        m_sprites[id].currentFrameNumber = currStrip.frameCount - 1;
                        stopSpriteAnimation(id);
                    }
                    break;
                // loopsLeft -1 loops forever. A positive count is the number of passes: with loops
                // 2 and 3 frames, the sprite shows 0,1,2,0,1,2 and then stays on frame 2, with
                // animating still true.
                case AnimStyle.LOOP:
                    // proceed only if loops left
                    if (m_sprites[id].loopsLeft > 0 || m_sprites[id].loopsLeft == -1) {
                        m_sprites[id].currentFrameNumber += 1;
                        if (m_sprites[id].currentFrameNumber >= currStrip.frameCount) {
                            if (m_sprites[id].loopsLeft > 0) {
                                m_sprites[id].loopsLeft--;
                            }
                            if (m_sprites[id].loopsLeft > 0 || m_sprites[id].loopsLeft == -1) {
                                m_sprites[id].currentFrameNumber = 0;
                            } else {
                                m_sprites[id].currentFrameNumber = currStrip.frameCount - 1;
                            }
                        }
                    }
                    break;
            }
            // get timer of the new frame
            m_sprites[id].currentFrameTimer = currStrip.frameTime[m_sprites[id].currentFrameNumber];
            setSpriteFrame(id, currStrip.frames[m_sprites[id].currentFrameNumber]);
        }
    }

    /// <summary>
    /// Changes the frame and resizes the quad to the frame's size, which setSpriteFrame alone does
    /// not do.
    /// </summary>
    public void setSpriteFrameAndDimensions(int id, FFrame frame) {
        setSpriteFrame(id, frame);
        m_sprites[id].width = frame.width;
        m_sprites[id].height = frame.height;
        setGeometryUpdateFlag(id);
    }

    // Set sprite texture frame; frame x,y are relative to top left corner:
    //
    //   0, 0
    //  +------> +X
    //  |
    //  |
    //  | +Y
    //
    // Remember: width and height work as expected when the image has not been resized,
    // i.e all images are not y-flipped anywhere
    public void setSpriteFrame(int id, FFrame frame) {
        m_sprites[id].frame = frame;

        if (m_sprites[id].vertDataId >= 0) {
            // calcutate texture uvs multipliers
            float u1 = frame.x / m_textureWidth;
            float u2 = (frame.x + frame.width) / m_textureWidth;
            float v1 = 1.0f - (frame.y / m_textureHeight);
            float v2 = 1.0f - ((frame.y + frame.height) / m_textureHeight);

            // take flips into account
            if (m_sprites[id].frame.flipX) {
                float temp = u1;
                u1 = u2;
                u2 = temp;
            }
            if (m_sprites[id].frame.flipY) {
                float temp = v1;
                v1 = v2;
                v2 = temp;
            }

            int geometryId = m_sprites[id].vertDataId * 4;

            // apply uv's to the mesh
            m_UVs[geometryId].x = u2;
            m_UVs[geometryId].y = v1;

            m_UVs[geometryId + 1].x = u2;
            m_UVs[geometryId + 1].y = v2;

            m_UVs[geometryId + 2].x = u1;
            m_UVs[geometryId + 2].y = v2;

            m_UVs[geometryId + 3].x = u1;
            m_UVs[geometryId + 3].y = v1;

            m_uvsChanged = true;
        }
    }

    // make sprite always face the camera and ignore its own parent(s)
    public void setSpriteBillboarding(int id, bool billboard) {
        m_sprites[id].billboard = billboard;
    }

    /// <summary>
    /// Sets alpha on this sprite and, recursively, on each child whose p_inheritParentAlpha is set;
    /// the quad colors are written only once a vertDataId exists.
    /// </summary>
    public void setSpriteAlpha(int id, float alpha) {
        m_sprites[id].color.a = alpha;

        if (m_sprites[id].vertDataId >= 0) {
            int geometryId = m_sprites[id].vertDataId * 4;

            // apply colors to the mesh
            m_colors[geometryId] = m_sprites[id].color;
            m_colors[geometryId + 1] = m_sprites[id].color;
            m_colors[geometryId + 2] = m_sprites[id].color;
            m_colors[geometryId + 3] = m_sprites[id].color;
            m_colorsChanged = true;
        }

        if (m_sprites[id].childAmount > 0) {
            for (int i = 0; i < m_sprites[id].childAmount; i++) {
                int childId = m_sprites[id].children[i];
                if (m_sprites[childId].p_inheritParentAlpha) {
                    setSpriteAlpha(childId, alpha);
                }
            }
        }
    }

    /// <summary>
    /// Sets the full color, alpha included, and spreads it to children that inherit color.
    /// </summary>
    public void setSpriteColor(int id, Color color) {
        setSpriteColor(id, color, true);
    }

    // set color and alpha values
    public void setSpriteColor(int id, Color color, bool setAlpha) {
        setSpriteColor(id, color, setAlpha, true);
    }

    /// <summary>
    /// With setAlpha false only RGB changes and the stored alpha stays. Children that inherit color
    /// get the same value through the three-argument overload, so deeper levels always pass it on.
    /// </summary>
    public void setSpriteColor(int id, Color color, bool setAlpha, bool affectsChildren) {
        if (setAlpha) {
            m_sprites[id].color = color;
        } else {
            m_sprites[id].color.r = color.r;
            m_sprites[id].color.g = color.g;
            m_sprites[id].color.b = color.b;
        }

        if (m_sprites[id].vertDataId >= 0) {
            int geometryId = m_sprites[id].vertDataId * 4;

            // apply colors to the mesh
            m_colors[geometryId] = m_sprites[id].color;
            m_colors[geometryId + 1] = m_sprites[id].color;
            m_colors[geometryId + 2] = m_sprites[id].color;
            m_colors[geometryId + 3] = m_sprites[id].color;
            m_colorsChanged = true;
        }

        if (affectsChildren && m_sprites[id].childAmount > 0) {
            for (int i = 0; i < m_sprites[id].childAmount; i++) {
                int childId = m_sprites[id].children[i];
                if (m_sprites[childId].p_inheritParentColor) {
                    setSpriteColor(childId, color, setAlpha);
                }
            }
        }
    }

    /// <summary>
    /// Acts when the state really changes (invisible equal to visible means a change) or when
    /// assignToChildren forces it. Example: a visible sprite called with visible true and
    /// assignToChildren false is left alone. Hidden sprites have their quad collapsed and skip
    /// rotation updates.
    /// </summary>
    public void setSpriteVisibility(int id, bool visible, bool assignToChildren = true) {
        if (m_sprites[id].invisible == visible || assignToChildren) {
            setGeometryUpdateFlag(id);
            m_sprites[id].updateRotations = true;
            m_sprites[id].invisible = !visible;
            if (assignToChildren) {
                if (m_sprites[id].childAmount > 0) {
                    for (int i = 0; i < m_sprites[id].childAmount; i++) {
                        setSpriteVisibility(m_sprites[id].children[i], visible, true);
                    }
                }
            }
        }
    }

    public void setSpriteTag(int id, String tag) {
        m_sprites[id].tag = tag;
    }

    // set sprite z value for sorting. note: this is relative to the entity engine default z position
    public void setSpriteOrder(int id, int zValue, bool assignToChildren = true) {
        if (!m_useDynamicMeshResizing) {
            m_sprites[id].sortValue = zValue;
            if (assignToChildren) {
                if (m_sprites[id].childAmount > 0) {
                    for (int i = 0; i < m_sprites[id].childAmount; i++) {
                        setSpriteOrder(m_sprites[id].children[i], zValue, true);
                    }
                }
            }
            m_sortMesh = true;
        } else {
            FDebug.Log("Sorting not supported with dynamic meshes!");
        }
    }

    /// <summary>
    /// Linear scan over all slots; returns -1 when no slot owns that quad.
    /// </summary>
    private int findSpriteIdWithVertDataId(int vertDataId) {
        for (int i = 0; i < m_maxSpriteAmount; i++) {
            if (m_sprites[i].vertDataId == vertDataId) {
                return i;
            }
        }
        return -1;
    }


    /// <summary>
    /// Adds to the current rotation: in 2d only angle.z is used, e.g. 45 plus 30 gives 75. In 3d
    /// the delta is added to the current Euler angles. With rotateChildren, the child rotation that
    /// turns the children's offsets is advanced by the same amount.
    /// </summary>
    public void rotateSprite(int id, Vector3 angle, bool rotateChildren) {
        Vector3 vec;
        if (m_2dMode) {
            vec = new Vector3(0.0f, 0.0f, m_sprites[id].angle + angle.z);
        } else {
            vec = m_sprites[id].rotation.eulerAngles + angle;
        }
        setSpriteRotation(id, vec);
        if (rotateChildren) {
            if (m_sprites[id].childAmount > 0) {
                if (m_2dMode) {
                    vec = new Vector3(0.0f, 0.0f, m_sprites[id].childAngle + angle.z);
                } else {
                    vec = m_sprites[id].childRotation.eulerAngles + angle;
                }
                setSpriteChildRotation(id, vec);
            }
        }
    }

    // flip sprite x/y. flipping is undoable, so calling this with same values will restore the sprites flip state
    public void flipSprite(int id, bool flipX, bool flipY) {
        Vector3 localPos = m_sprites[id].localPos;
        if (flipX) {
            m_sprites[id].frame.flipX = !m_sprites[id].frame.flipX;
            localPos.x = -localPos.x;
        }
        if (flipY) {
            m_sprites[id].frame.flipY = !m_sprites[id].frame.flipY;
            localPos.y = -localPos.y;
        }
        setSpritePosition(id, localPos, true);
        setSpriteFrame(id, m_sprites[id].frame);
        if (m_sprites[id].childAmount > 0) {
            for (int i = 0; i < m_sprites[id].childAmount; i++) {
                flipSprite(m_sprites[id].children[i], flipX, flipY);
            }
        }
    }

    // set sprite rotation; with axis degrees
    public void setSpriteRotation(int id, Vector3 rot) {
        if (m_2dMode) {
            m_sprites[id].angle = rot.z;
        } else {
            m_sprites[id].rotation.eulerAngles = rot;
        }
        m_sprites[id].updateRotations = true;
        setGeometryUpdateFlag(id);
    }

    /// <summary>
    /// Changes only how children's offsets are rotated, so a geometry flag is enough and
    /// updateRotations is not raised.
    /// </summary>
    public void setSpriteChildRotation(int id, Vector3 rot) {
        if (m_2dMode) {
            m_sprites[id].childAngle = rot.z;
        } else {
            m_sprites[id].childRotation.eulerAngles = rot;
        }
        setGeometryUpdateFlag(id);
    }

    /// <summary>
    /// Global positions matter only for roots: for a child, the hierarchy walk overwrites globalPos
    /// from localPos each time its chain updates. Setting a local offset in 2d mode also stores it
    /// in polar form for updateChildrenHierarchy2d.
    /// </summary>
    public void setSpritePosition(int id, Vector3 pos, bool local) {
        if (!local) {
            m_sprites[id].globalPos = pos;
        } else {
            m_sprites[id].localPos = pos;

            if (m_2dMode) {
                // distToParent is the length of the xy part of the offset, e.g. (3,4,z) gives 5;
                // the angle comes from ToolBox.getAngleFromVector2 on the swapped pair, converted
                // from radians to degrees.
                Vector2 relPos = new Vector2(m_sprites[id].localPos.y, m_sprites[id].localPos.x);
                m_sprites[id].distToParent = relPos.magnitude;
                m_sprites[id].angleToParent = ToolBox.getAngleFromVector2(relPos) * Mathf.Rad2Deg;
            }
        }
        setGeometryUpdateFlag(id);
    }

    // move sprite by amount
    public void moveSprite(int id, Vector3 amount, bool local) {
        Vector3 currPos;
        if (local) {
            currPos = m_sprites[id].localPos;
        } else {
            currPos = m_sprites[id].globalPos;
        }
        setSpritePosition(id, currPos + amount, local);
    }
    public void setSpritePosition(int id, float x, float y, float z, bool local) {
        setSpritePosition(id, new Vector3(x, y, z), local);
    }

    // set sprite scale multiplier
    public void setSpriteScale(int id, float scale) {
        m_sprites[id].scale = scale;
        setGeometryUpdateFlag(id);
    }

    // when set, the sprite dimensions values are overridden.
    // if you need to resize the sprite a lot this is provided.
    public void setSpriteDimensions(int id, float width, float height) {
        m_sprites[id].width = width;
        m_sprites[id].height = height;
        setGeometryUpdateFlag(id);
    }

    /// <summary>
    /// Multiplies the current size, e.g. 32x16 by (2, 0.5) gives 64x8.
    /// </summary>
    public void scaleSpriteDimensions(int id, Vector2 scale) {
        m_sprites[id].width *= scale.x;
        m_sprites[id].height *= scale.y;
        setGeometryUpdateFlag(id);
    }

    // set sprite childer scale multiplier
    public void setSpriteChildScale(int id, float scale) {
        m_sprites[id].childScale = scale;
        setGeometryUpdateFlag(id);
    }

    // remove a specific sprite
    public void removeSprite(int id) {
        // check this is a valid id
        if (id < 0) {
            UnityEngine.Debug.LogError("Trying to remove non-existing sprite!");
            return;
        }
        if (m_sprites != null && m_sprites[id].alive) {
            m_sprites[id].alive = false;
            m_freeList[m_freeCount] = id;
            m_freeCount++;

            // remove sprite triangles and vertex data
            if (!m_useDynamicMeshResizing) {
                if (m_sprites[id].vertDataId >= 0) {
                    int vertId = m_sprites[id].vertDataId * 4;
                    for (int i = 0; i < 4; i++) {
                        m_vertices[vertId + i] = m_outOfScreen;
                    }
                    m_vertsChanged = true;
                }
            }

            m_vertCountChanged = true;
            m_aliveSprites--;
            // remove from alive list also
            if (m_useAliveList) {
                // Same shift as removeChildFromSprite: alive list [5,2,8] without 2 becomes
                // [5,8,-1] with m_aliveCount 2.
                bool remove = true;
                for (int tableId = 0; tableId < m_aliveCount; tableId++) {
                    if (remove) {
                        if (m_aliveList[tableId] == id) {
                            remove = false;
                        }
                    } else {
                        m_aliveList[tableId - 1] = m_aliveList[tableId];
                    }
                }
                if (!remove) {
                    m_aliveCount--;
                    m_aliveList[m_aliveCount] = -1;
                }
            }

            // remove tweens that were associated with this sprite
            removeTweens(id);

            // recursively remove all children
            for (int i = 0; i < m_sprites[id].childAmount; i++) {
                removeSprite(m_sprites[id].children[i]);
            }
            // if the table size exceeds initial child space, decrement back to original
            if (m_sprites[id].children.Length > initialChildSpace) {
                m_sprites[id].children = new int[initialChildSpace];
            }

            // remove this sprite from parent children list
            if (m_sprites[id].parent >= 0 && m_sprites[m_sprites[id].parent].alive) {
                removeChildFromSprite(m_sprites[id].parent, id);
            }
        }
    }

    // add tween effect to sprite. note: passing vectors is completely optional, just use the axis you need. the other vector variables
    // will be empty and not used.
    public int addTweenToSprite(int id, TweenProperty property, TweenStyle tweenStyle, Vector3 startValue, Vector3 endValue, float duration, float delay = 0f) {
        return addTweenToSprite(id, property, tweenStyle, startValue, endValue, duration, delay, false);
    }

    /// <summary>
    /// Registers the tween with the tweener and records on the sprite which property it drives. The
    /// sprite's tween table is created with 5 entries and grows by 5 when full. Returns the
    /// tweener's id, or -1 when the engine has no tweener. With removeAfterTween, the sprite is
    /// removed when the tween is dropped from it.
    /// </summary>
    public int addTweenToSprite(int id, TweenProperty property, TweenStyle tweenStyle, Vector3 startValue, Vector3 endValue, float duration, float delay, bool removeAfterTween) {
        if (m_tweener != null) {
            int tweenId = m_tweener.addTween(tweenStyle, startValue, endValue, duration, delay);
            if (tweenId >= 0) {
                // create new tween table of necessary
                if (m_sprites[id].tweens == null) {
                    m_sprites[id].tweens = new FSpriteTween[5];
                } else {
                    int tableSpace = m_sprites[id].tweens.Length;
                    if (m_sprites[id].tweenAmount >= tableSpace) {
                        FSpriteTween[] oldTweenTable = m_sprites[id].tweens;
                        m_sprites[id].tweens = new FSpriteTween[tableSpace + 5];
                        oldTweenTable.CopyTo(m_sprites[id].tweens, 0);
                    }
                }
                int currTable = m_sprites[id].tweenAmount;
                m_sprites[id].tweens[currTable].tweenId = tweenId;
                m_sprites[id].tweens[currTable].property = property;
                m_sprites[id].tweens[currTable].removeSpriteAfterTween = removeAfterTween;
                m_sprites[id].tweenAmount++;
            }
            // Set even when the tweener returned a negative id.
            m_useTweener = true;
            return tweenId;
        } else {
            FDebug.LogError("This sprite engine doesn't support tweening!");
            return -1;
        }
    }

    /// <summary>
    /// Removes every tween of the sprite from the tweener and empties its list, keeping the table
    /// for reuse.
    /// </summary>
    public void removeTweens(int id) {
        int tweenAmount = m_sprites[id].tweenAmount;
        for (int i = 0; i < tweenAmount; i++) {
            m_tweener.removeTween(m_sprites[id].tweens[i].tweenId);
        }
        m_sprites[id].tweenAmount = 0;
    }

    /// <summary>
    /// Drops the tween from the tweener if it is still alive and from the sprite's list, shifting
    /// later entries left and marking the freed last entry -1. If that entry asked for it, the
    /// sprite is removed as well.
    /// </summary>
    public void removeTweenFromSprite(int id, int tweenId) {
        bool sprWasRemoved = false;
        // note: we need to also remove the tween from the engines tweener
        if (m_tweener.m_tweens[tweenId].alive) {
            m_tweener.removeTween(tweenId);
        }
        bool remove = true;
        for (int i = 0; i < m_sprites[id].tweenAmount; i++) {
            if (remove) {
                if (m_sprites[id].tweens[i].tweenId == tweenId) {
                    remove = false;
                    if (m_sprites[id].tweens[i].removeSpriteAfterTween) {
                        sprWasRemoved = true;
                    }
                }
            } else {
                m_sprites[id].tweens[i - 1] = m_sprites[id].tweens[i];
            }
        }

        if (!remove) {
            m_sprites[id].tweenAmount--;
            m_sprites[id].tweens[m_sprites[id].tweenAmount].tweenId = -1;
        }

        if (sprWasRemoved) {
            removeSprite(id);
        }
    }

    // get status and values from sprite tweens
    public void getTweenedValues(int id) {
        for (int tweenAmount = m_sprites[id].tweenAmount, tableId = 0; tableId < tweenAmount; tableId++) {
            int tweenId = m_sprites[id].tweens[tableId].tweenId;
            if ((tweenId >= 0) && (m_tweener.m_tweens[tweenId].delay <= 0.0f)) {
                Vector3 v = m_tweener.getTweenValue(tweenId);
                // apply changes to sprite
                switch (m_sprites[id].tweens[tableId].property) {
                    case TweenProperty.position:
                        setSpritePosition(id, v.x, v.y, v.z, (m_sprites[id].parent >= 0));
                        break;
                    case TweenProperty.scale:
                        setSpriteScale(id, v.x);
                        break;
                    case TweenProperty.child_rot:
                        setSpriteChildRotation(id, v);
                        break;
                    case TweenProperty.rgb:
                        setSpriteColor(id, new Color(v.x, v.y, v.z, 1.0f), false);
                        break;
                    case TweenProperty.alpha:
                        setSpriteAlpha(id, v.x);
                        break;
                    case TweenProperty.child_scale:
                        setSpriteChildScale(id, v.x);
                        break;
                    case TweenProperty.local_rot:
                        setSpriteRotation(id, v);
                        break;
                    case TweenProperty.child_and_local_rot:
                        setSpriteChildRotation(id, v);
                        setSpriteRotation(id, v);
                        break;
                    case TweenProperty.child_and_local_scale:
                        setSpriteChildScale(id, v.x);
                        setSpriteScale(id, v.x);
                        break;
                }
                // The final value has already been applied. After removal, tableId steps back to
                // revisit the shifted entry. The loop bound was read once, but the stale last
                // entry now holds tweenId -1, so the check above skips it: [a,b,c] losing b visits
                // a, b, c, then the -1 entry.
                if (!m_tweener.m_tweens[tweenId].alive) {
                    removeTweenFromSprite(id, tweenId);
                    tableId--;
                }
            }
        }

    }

    // get next free sprite id, -1 if engine is at capacity
    private int getFreeSpriteId() {
        if (m_freeCount > 0) {
            m_freeCount--;
            int id = m_freeList[m_freeCount];
            return id;
        }
        return -1;
    }

    /// <summary>
    /// Builds the up and right vectors for a z rotation. The angle is negated, so positive angles
    /// turn counter-clockwise: angle 90 gives up (-1,0) and right (0,-1). Hidden sprites keep stale
    /// vectors until setSpriteVisibility raises updateRotations.
    /// </summary>
    private void updateSpriteRotation2d(int id) {
        if (!m_sprites[id].invisible) {
            float rot;
            if (m_sprites[id].p_inheritParentRotation && m_sprites[id].parent >= 0) {
                rot = -(m_sprites[id].inheritedAngle + m_sprites[id].angle);
            } else {
                rot = -m_sprites[id].angle;
            }

            // for 2d we just set the Z value;
            float upRot = rot;
            float rightRot = rot + 90.0f;
            m_sprites[id].relUp = new Vector3(Mathf.Sin(upRot * Mathf.Deg2Rad), Mathf.Cos(upRot * Mathf.Deg2Rad), 0.0f);

            // out right vector doesn't need flipping, we need to apply a -1 multiplier instead
            m_sprites[id].relRight = -new Vector3(Mathf.Sin(rightRot * Mathf.Deg2Rad), Mathf.Cos(rightRot * Mathf.Deg2Rad), 0.0f);

            debug_updateRotationCalls++;
        }
    }

    /// <summary>
    /// Builds the up and right vectors in 3d, from the cached billboard rotation or from the
    /// sprite's own rotation, combined with the inherited rotation for children that inherit it.
    /// Hidden sprites are skipped.
    /// </summary>
    private void updateSpriteRotation(int id) {
        // no need to update rotation for invisible sprites
        if (!m_sprites[id].invisible) {
            // billboarding
            if (m_sprites[id].billboard) {
                // The camera rotation is expressed in the engine object's local space, because the
                // vertices are local to that object.
                if (m_updateBillboardRotation) {
                    Quaternion camRotation = m_currentCam.transform.rotation;
                    Quaternion currRotation = m_gameObject.transform.rotation;
                    m_billboardRotation = m_transformHelperTransform.rotation = Quaternion.Inverse(currRotation) * camRotation;

                    m_updateBillboardRotation = false;
                } else {
                    m_transformHelperTransform.rotation = m_billboardRotation;
                }
            } else {
                if (m_sprites[id].p_inheritParentRotation && m_sprites[id].parent >= 0) {
                    m_transformHelperTransform.rotation = m_sprites[id].inheritedRotation * m_sprites[id].rotation;
                } else {
                    m_transformHelperTransform.rotation = m_sprites[id].rotation;
                }
            }

            // apply the new rotation to transform helper and we get the relative vectors
            m_sprites[id].relUp = m_transformHelperTransform.rotation * Vector3.up;
            m_sprites[id].relRight = -(m_transformHelperTransform.rotation * Vector3.right); // this gets multiplied by -1, because otherwise the sprites would come out inverted

            debug_updateRotationCalls++;
        }
    }

    // this should be called only when a sprite has aready been aligned and it's parent(s) did not change rotation
    private void updateSpriteGeometry(int id) {

        debug_updateGeometryCalls++;

        // check if dynamic geometry resizing is on and we need to add vert data id:s for this sprite
        if ((m_useDynamicMeshResizing && m_vertCountChanged)) {
            m_sprites[id].vertDataId = m_vertDataCount;
            setSpriteFrame(id, m_sprites[id].frame);
            // affectsChildren is false because each child writes its own colors when its own
            // geometry call is reached.
            setSpriteColor(id, m_sprites[id].color, true, false);
            setSpriteTriangleData(id);
            m_vertDataCount++;
        }

        // always update the uvs and colors for sorted meshes, since we can't keep up with vert data id:s
        if (m_sortMesh) {
            setSpriteFrame(id, m_sprites[id].frame);
            setSpriteColor(id, m_sprites[id].color, true, false);
        }


        // set vertices to represent stored orientation
        if (!m_sprites[id].invisible) {
            // base the calculations on not local scale, but sum of parents(get a sprite's absolute scale in the global space)
            float halfScaleMultiplier = m_sprites[id].inheritedScale * m_sprites[id].scale * 0.5f * m_globalScale;
            float width = m_sprites[id].width * halfScaleMultiplier;
            float height = m_sprites[id].height * halfScaleMultiplier;

            // get this sprite's global position
            Vector3 position = m_sprites[id].globalPos;

            //position 0 is the vertice id in the vertice table; since there's always 4 vertices for a sprite, we just multiply the dataId by 4
            int indexOffset = m_sprites[id].vertDataId * 4;

            // get flat sprite plane, transform (=offset/rotate) and then translate to the global coords
            Vector3 newUp = m_sprites[id].relUp;
            Vector3 newRight = m_sprites[id].relRight;

            // apply offset values
            newUp *= height;
            newRight *= width;

            // relRight points opposite the sprite's right, so subtracting it gives corner 0 as
            // top-right, 1 bottom-right, 2 bottom-left and 3 top-left.
            m_vertices[indexOffset] = position + newUp - newRight;

            // A connected sprite takes its bottom corners from the top corners (0 and 3) of the
            // sprite it connects to, joining the two quads into a strip; this reads whatever that
            // quad holds at this moment.
            if (m_sprites[id].connectTo >= 0) {
                int idToConnect = m_sprites[id].connectTo;
                int vertOffset = m_sprites[idToConnect].vertDataId * 4;
                m_vertices[indexOffset + 1] = m_vertices[vertOffset];
                m_vertices[indexOffset + 2] = m_vertices[vertOffset + 3];
            } else {
                m_vertices[indexOffset + 1] = position - newUp - newRight;
                m_vertices[indexOffset + 2] = position - newUp + newRight;
            }

            m_vertices[indexOffset + 3] = position + newUp + newRight;

            m_vertsChanged = true;
        } else {
            // zero out invisible sprites
            Vector3 v = m_outOfScreen;
            int indexOffset = m_sprites[id].vertDataId * 4;
            m_vertices[indexOffset] = v;
            m_vertices[indexOffset + 1] = v;
            m_vertices[indexOffset + 2] = v;
            m_vertices[indexOffset + 3] = v;

            m_vertsChanged = true;
        }

        m_sprites[id].updateGeometry = false;
    }

    /// <summary>
    /// Flags the sprite itself, and flags the root of its hierarchy (the sprite, if it has no
    /// parent) so that update() walks that chain.
    /// </summary>
    private void setGeometryUpdateFlag(int id) {
        m_sprites[id].updateGeometry = true;
        // we need to know which is the first sprite in the parent hierarchy, so start lookup
        if (m_sprites[id].firstParent >= 0) {
            m_sprites[m_sprites[id].firstParent].updateChain = true;
        } else {
            m_sprites[id].updateChain = true;
        }
    }
}
