using UnityEngine;
using System;
using System.Runtime.InteropServices;

//! This is a C code interface to Chipmunk2d physics engine.
//! It is highly recommended to read the Chipmunk2d documentation before using
//! this class. It's important that you understand how the Chipmunk.dll
//! interface works to avoid errors and exception crashes.
static class chipmunk {
	
	#if UNITY_IOS
	const string lookFrom = "__Internal";
	#else
	const string lookFrom = "none";
	#endif
    
	//! Create a chipmunk physics space & provide initial values
	[DllImport (lookFrom, EntryPoint="ucpCreateWorld")]
	public static extern IntPtr ucpCreateWorld(Vector2 gravity, int iterations,
                                          float damping, float sleepTimeTreshold,
                                          float collisionSlop);
	[DllImport (lookFrom, EntryPoint="ucpResizeHashes")]
	public static extern void ucpResizeHashes(float dim, int count);

	//! Destroy the space
	[DllImport (lookFrom, EntryPoint="ucpDestroyWorld")]
	public static extern void ucpDestroyWorld();

	[DllImport (lookFrom, EntryPoint="ucpUpdateWorld")]
	public static extern void ucpUpdateWorld(float step);
	
	[DllImport (lookFrom, EntryPoint="ucpAddStaticSegmentShape")]
	public static extern void ucpAddStaticSegmentShape(Vector2 p1, Vector2 p2,
                                                    float radius,
                                                    float restitution, float friction,
                                                    uint layers);
	
	[DllImport (lookFrom, EntryPoint="ucpAddStaticPolyShape")]
	public static extern void ucpAddStaticPolyShape(Vector2 position,
                                               Vector2[] vertList,
                                               int vertCount,
                                               float restitution, float friction,
                                               uint layers);
	
	[DllImport (lookFrom, EntryPoint="ucpAddStaticCircleShape")]
	public static extern void ucpAddStaticCircleShape(Vector2 position, float rad,
                                                   float restitution, float friction,
                                                   uint layers);
	
	[DllImport (lookFrom, EntryPoint="ucpRemoveBody")]
	public static extern void ucpRemoveBody(int bodyId);

	[DllImport (lookFrom, EntryPoint="ucpActivateBody")]
	public static extern void ucpActivateBody(int bodyId);
	
	[DllImport (lookFrom, EntryPoint="ucpAddImmovableBody")]
	public static extern int ucpAddImmovableBody(Vector2 position, float radius);

	[DllImport (lookFrom, EntryPoint="ucpAddRogueBody")]
	public static extern int ucpAddRogueBody(Vector2 position, float mass);
	
	[DllImport (lookFrom, EntryPoint="ucpAddCircleBody")]
	public static extern int ucpAddCircleBody(Vector2 position, float radius, float mass,
                                        float restitution, float friction);
	
	[DllImport (lookFrom, EntryPoint="ucpAddPolyBody")]
	public static extern int ucpAddPolyBody(Vector2 position, Vector2[] vertList, int vertCount, float mass,
                                        float restitution, float friction);
	
	[DllImport (lookFrom, EntryPoint="ucpAddBoxBody")]
	public static extern int ucpAddBoxBody(Vector2 position, Vector2 dimensions, float mass,
                                      float restitution, float friction);
	
	[DllImport (lookFrom, EntryPoint="ucpAddEmptyBoxBody")]
	public static extern int ucpAddEmptyBoxBody(Vector2 position, Vector2 dimensions, float mass);
	
	[DllImport (lookFrom, EntryPoint="ucpSetBodyPosition")]
	public static extern void ucpSetBodyPosition(int bodyId, Vector2 position);
    
	[DllImport (lookFrom, EntryPoint="ucpSetBodyAngle")]
	public static extern void ucpSetBodyAngle(int bodyId, float angle);
	
	[DllImport (lookFrom, EntryPoint="ucpSetBodyLimits")]
	public static extern void ucpSetBodyLimits(int bodyId, float maxSpeed, float maxRotSpeed);
	
	[DllImport (lookFrom, EntryPoint="ucpSetBodySurfaceVelocity")]
	public static extern void ucpSetBodySurfaceVelocity(int bodyId, Vector2 surfaceVel);
	
	[DllImport (lookFrom, EntryPoint="ucpSetBodyCustomProperties")]
	public static extern void ucpSetBodyCustomProperties(int bodyId,
                                                      Vector2 gravity,
                                                      Vector2 damping,
                                                      float rotDamp);
	
	[DllImport (lookFrom, EntryPoint="ucpSetBodyVelocity")]
	public static extern void ucpSetBodyVelocity(int bodyId, Vector2 vel);
	
	[DllImport (lookFrom, EntryPoint="ucpSetBodyAngularVelocity")]
	public static extern void ucpSetBodyAngularVelocity(int bodyId, float aVel);
	
	[DllImport (lookFrom, EntryPoint="ucpSetBodyFriction")]
	public static extern void ucpSetBodyFriction(int bodyId, float friction);
	
	[DllImport (lookFrom, EntryPoint="ucpSetCircleBodyRadius")]
	public static extern void ucpSetCircleBodyRadius(int bodyId, float radius);
	
	[DllImport (lookFrom, EntryPoint="ucpBodyApplyImpulse")]
	public static extern void ucpBodyApplyImpulse(int bodyId, Vector2 j, Vector2 r, bool globalCoords);
	
	[DllImport (lookFrom, EntryPoint="ucpBodyResetForces")]
	public static extern void ucpBodyResetForces(int bodyId);
	
	[DllImport (lookFrom, EntryPoint="ucpBodyApplyForce")]
	public static extern void ucpBodyApplyForce(int bodyId, Vector2 f, Vector2 r,
                                            bool globalCoords);
	
	[DllImport (lookFrom, EntryPoint="ucpSetBodyGroup")]
	public static extern void ucpSetBodyGroup(int bodyId, int group);
	
	[DllImport (lookFrom, EntryPoint="ucpSetBodyLayers")]
	public static extern void ucpSetBodyLayers(int bodyId, uint layers);
	
	[DllImport (lookFrom, EntryPoint="ucpAddBoxShape")]
	public static extern void ucpAddBoxShape(int bodyId, Vector2 offset, Vector2 dimensions,
                                          float restitution, float friction, float angle);
	
	[DllImport (lookFrom, EntryPoint="ucpAddCircleShape")]
	public static extern void ucpAddCircleShape(int bodyId, Vector2 offset, float radius,
                                             float restitution, float friction);
	
	[DllImport (lookFrom, EntryPoint="ucpAddPinJoint")]
	public static extern IntPtr ucpAddPinJoint(int bodyId1, Vector2 offset1,
                                            int bodyId2, Vector2 offset2);
	
	[DllImport (lookFrom, EntryPoint="ucpAddSlideJoint")]
	public static extern IntPtr ucpAddSlideJoint(int bodyId1, Vector2 offset1, int bodyId2,
                                              Vector2 offset2, float min, float max);
	
	[DllImport (lookFrom, EntryPoint="ucpAddPivotJoint")]
	public static extern IntPtr ucpAddPivotJoint(int bodyId1, int bodyId2,
                                              Vector2 pivotWorldCoord);
	
	[DllImport (lookFrom, EntryPoint="ucpAddPivotJoint2")]
	public static extern IntPtr ucpAddPivotJoint2(int bodyId1, int bodyId2,
                                             Vector2 anchor1, Vector2 anchor2);
	
	[DllImport (lookFrom, EntryPoint="ucpAddGrooveJoint")]
	public static extern IntPtr ucpAddGrooveJoint(int bodyId1, int bodyId2, Vector2 groove1,
                                               Vector2 groove2, Vector2 anchor2);
	
	[DllImport (lookFrom, EntryPoint="ucpAddRotaryLimitJoint")]
	public static extern IntPtr ucpAddRotaryLimitJoint(int bodyId1, int bodyId2, float angleMin,
                                                   float angleMax);
	
	[DllImport (lookFrom, EntryPoint="ucpAddGearJoint")]
	public static extern IntPtr ucpAddGearJoint(int bodyId1, int bodyId2, float phase, float ratio);
	
	[DllImport (lookFrom, EntryPoint="ucpAddSimpleMotor")]
	public static extern IntPtr ucpAddSimpleMotor(int bodyId1, int bodyId2, float rate);
	
	[DllImport (lookFrom, EntryPoint="ucpAddDampedSpring")]
	public static extern IntPtr ucpAddDampedSpring(int bodyId1, Vector2 offset1,
                                            int bodyId2, Vector2 offset2,
                                            float restLength, float stiffness,
                                            float damping);
	
	[DllImport (lookFrom, EntryPoint="ucpAddDampedRotarySpring")]
	public static extern IntPtr ucpAddDampedRotarySpring(int bodyId1, int bodyId2, float restAngle,
                                                   float stiffness, float damping);
	
	[DllImport (lookFrom, EntryPoint="ucpSetMotorProperties")]
	public static extern void ucpSetMotorProperties(IntPtr constraintPtr, float rate, float maxForce);
	
	[DllImport (lookFrom, EntryPoint="ucpSetSlideJointProperties")]
	public static extern void ucpSetSlideJointProperties(IntPtr constraintPtr, float minLenght,
                                                     float maxLength);
	
	[DllImport (lookFrom, EntryPoint="ucpSetDampedSpringProperties")]
	public static extern void ucpSetDampedSpringProperties(IntPtr constraintPtr,
                                                       ref ucpDampedSpring springRef);
	
	[DllImport (lookFrom, EntryPoint="ucpGetDampedSpringProperties")]
	public static extern void ucpGetDampedSpringProperties(IntPtr constraintPtr,
                                                       ref ucpDampedSpring springRef);
	
	[DllImport (lookFrom, EntryPoint="ucpRemoveConstraint")]
	public static extern void ucpRemoveConstraint(IntPtr constraintPtr);
	
	[DllImport (lookFrom, EntryPoint="ucpRemoveConstraints")]
	public static extern void ucpRemoveConstraints(int bodyId);
	
	[DllImport (lookFrom, EntryPoint="ucpGetAliveBodies")]
	public static extern int ucpGetAliveBodies(int[] idArray);
	
	[DllImport (lookFrom, EntryPoint="ucpGetBodyValues")]
	public static extern void ucpGetBodyValues(int bodyId, ref ucpBody bodyStructRef);
	
	[DllImport (lookFrom, EntryPoint="ucpGetBodyPolyArray")]
	public static extern int ucpGetBodyPolyArray(int bodyId,
                                             Vector2[] vertArray);
	
	[DllImport (lookFrom, EntryPoint="ucpGetStaticShapeAmount")]
	public static extern int ucpGetStaticShapeAmount();
	
	[DllImport (lookFrom, EntryPoint="ucpGetStaticShapeVerts")]
	public static extern int ucpGetStaticShapeVerts(int staticId,
                                             Vector2[] vertArray);
	
	[DllImport (lookFrom, EntryPoint="ucpGetConstraintCount")]
	public static extern int ucpGetConstraintCount();
	
	[DllImport (lookFrom, EntryPoint="ucpGetConstraintVerts")]
	public static extern int ucpGetConstraintVerts(int constraintId,
                                             Vector2[] vertArray);
	
	[DllImport (lookFrom, EntryPoint="ucpSegmentQuery")]
	public static extern void ucpSegmentQuery(Vector2 start, Vector2 end,
                                          uint layers,
                                          int group, ref ucpSegmentQueryResult result);
	
	[DllImport (lookFrom, EntryPoint="ucpDidCollide")]
	public static extern int ucpDidCollide(int bodyId, ucpColList colList,
		                                       int startId);

	[DllImport (lookFrom, EntryPoint="ucpGetCollisionInfo")]
	public static extern void ucpGetCollisionInfo(int bodyId,
		                                               int collisionPairIndex,
		                                               ucpColList colList,
		                                               ref ucpCollisionInfo colInfoRef);
    public static int[] aliveBodyList = new int[1000];

    public static uint getLayerMask(string mask)
    {
        int fromBase = 2;
        return (uint)Convert.ToInt32(mask, fromBase); 
    }

    public static float ucpGetDistanceBetween(int bodyId1, int bodyId2)
    {
        ucpBody bodyStruct1 = new ucpBody();
        chipmunk.ucpGetBodyValues(bodyId1, ref bodyStruct1);
        ucpBody bodyStruct2 = new ucpBody();
        chipmunk.ucpGetBodyValues(bodyId2, ref bodyStruct2);

        float distance = (bodyStruct2.p - bodyStruct1.p).magnitude;
        return distance;
    }

    public static Vector2 ucpGetVectorBetween(int bodyId1, int bodyId2)
    {
        ucpBody bodyStruct1 = new ucpBody();
        chipmunk.ucpGetBodyValues(bodyId1, ref bodyStruct1);
        ucpBody bodyStruct2 = new ucpBody();
        chipmunk.ucpGetBodyValues(bodyId2, ref bodyStruct2);

        Vector2 vectorBetween = bodyStruct2.p - bodyStruct1.p;
        return vectorBetween;
    }

    public static Vector2 ucpGetPosition(int bodyId)
    {
        ucpBody bodyStruct = new ucpBody();
        chipmunk.ucpGetBodyValues(bodyId, ref bodyStruct);

        return bodyStruct.p;
    }

}
