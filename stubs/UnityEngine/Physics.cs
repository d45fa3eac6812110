// Stand-in for the Unity engine's physics (PhysX): bodies, box colliders, wheels and the contacts the scripts read.
using System.Collections.Generic;

namespace UnityEngine
{
    // The physics step of each frame, after FixedUpdate.
    internal static class PhysicsWorld
    {
        internal static void Step() { }
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public Vector3 centerOfMass;

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode) { }
        public void AddTorque(Vector3 torque, ForceMode mode) { }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public struct WheelFrictionCurve
    {
        public float stiffness;
    }

    public struct WheelHit
    {
        public Collider collider;
        public Vector3 point;
        public float forwardSlip;
        public float sidewaysSlip;
    }

    public class WheelCollider : Collider
    {
        public float radius = 0.35f;
        public float suspensionDistance = 0.2f;
        public float motorTorque;
        public float brakeTorque;
        public float steerAngle;
        public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { stiffness = 1f };
        public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { stiffness = 1f };
        [System.NonSerialized] internal float wheelRpm;
        [System.NonSerialized] internal WheelHit hit;

        public float rpm { get { return wheelRpm; } }
        public bool GetGroundHit(out WheelHit hit) { hit = this.hit; return hit.collider != null; }
        public void GetWorldPose(out Vector3 pos, out Quaternion quat) { pos = transform.position; quat = transform.rotation; }
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
        public Vector3 relativeVelocity;
        public GameObject gameObject { get { return collider.gameObject; } }
    }
}
