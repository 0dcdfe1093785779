/*
 * Groups a physics GameObject with a Transform and a Rigidbody reference.
 */
using UnityEngine;

public struct FUnityPhysicsData
{
    public GameObject physicsObject;
    public Transform m_rigidbodyTransform;
    public Rigidbody m_rigidBody;
}
