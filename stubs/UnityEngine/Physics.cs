// Stand-in for the Unity engine's physics (PhysX): bodies, box colliders, wheels and the contacts the scripts read.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // The physics step of each frame, after FixedUpdate. No gravity or suspension: bodies stay at their height and turn
    // about the up axis only. A body's wheels on the ground push it where they point, brake it and hold it sideways, each
    // as far as its grip goes; its boxes pass through triggers and stop at solid boxes.
    internal static class PhysicsWorld
    {
        const float Grip = 0.3f;     // what a tyre of stiffness 1 can pass on, as a share of the weight on it
        const float Drag = 0.06f;    // rolling and air resistance: the share of the speed lost in a second
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Step()
        {
            var colliders = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var body in Object.FindObjectsOfType<Rigidbody>())
                if (!body.isKinematic) Move(body, colliders, now);
            touching = now;
        }

        static void Move(Rigidbody body, List<Collider> colliders, HashSet<(Collider, Collider)> now)
        {
            var t = body.transform;
            float dt = Time.fixedDeltaTime;
            var com = t.TransformPoint(body.centerOfMass);
            var wheels = colliders.OfType<WheelCollider>().Where(w => Owns(body, w)).ToList();
            var ground = colliders.OfType<BoxCollider>().Where(b => !b.isTrigger && !Owns(body, b)).ToList();
            var pushes = wheels.Select(w => Roll(body, w, com, ground, 1f / wheels.Count, dt)).ToList();
            foreach (var push in pushes) Push(body, push.impulse, push.at);

            body.velocity -= body.velocity * Drag * dt;
            body.velocity.y = 0f;
            body.angularVelocity = new Vector3(0f, body.angularVelocity.y, 0f);
            Vector3 position = t.position;
            Quaternion rotation = t.rotation;
            var turn = Quaternion.AngleAxis(body.angularVelocity.y * Mathf.Rad2Deg * dt, Vector3.up);
            t.rotation = turn * rotation;
            t.position = com + turn * (position - com) + body.velocity * dt;
            Vector3 moved = t.position;
            Quaternion turned = t.rotation;
            if (Touch(body, colliders, now))
            {
                // It stops where it meets the box: the furthest part of its step that stays clear, found by halving.
                var solids = colliders.OfType<BoxCollider>().Where(b => !b.isTrigger).ToList();
                float clear = 0f, blocked = 1f;
                for (int i = 0; i < 10; i++)
                {
                    float part = (clear + blocked) / 2f;
                    t.position = Vector3.Lerp(position, moved, part);
                    t.rotation = Quaternion.Slerp(rotation, turned, part);
                    if (solids.Any(own => Owns(body, own) && solids.Any(b => !Owns(body, b) && Overlap(own, b)))) blocked = part;
                    else clear = part;
                }
                t.position = Vector3.Lerp(position, moved, clear);
                t.rotation = Quaternion.Slerp(rotation, turned, clear);
                body.velocity = Vector3.zero;
                body.angularVelocity = Vector3.zero;
            }
        }

        // One wheel, from the body's motion before any wheel pushes: it rolls with the body; on the ground it pushes its
        // share of the body: the motor along it, the brake back up to standing still, the grip against its sideways speed,
        // each push no more than its stiffness allows.
        static (Vector3 impulse, Vector3 at) Roll(Rigidbody body, WheelCollider wheel, Vector3 com, List<BoxCollider> ground, float share, float dt)
        {
            var t = body.transform;
            var heading = Quaternion.AngleAxis(wheel.steerAngle, t.up) * t.forward;
            var side = Vector3.Cross(t.up, heading);
            var r = wheel.transform.position - com;
            var motion = body.velocity + Vector3.Cross(body.angularVelocity, r);
            float along = Vector3.Dot(motion, heading), across = Vector3.Dot(motion, side);
            wheel.wheelRpm = along / (2f * Mathf.PI * wheel.radius) * 60f;

            Vector3 point;
            wheel.hit = new WheelHit { collider = Ground(wheel, ground, out point), point = point };
            if (wheel.hit.collider == null) return (Vector3.zero, r);

            float grip = Grip * body.mass * 9.81f * share * dt;
            float sideGrip = wheel.sidewaysFriction.stiffness * grip, forwardGrip = wheel.forwardFriction.stiffness * grip;
            float drive = wheel.motorTorque / wheel.radius * dt, brake = wheel.brakeTorque / wheel.radius * dt;
            float mass = PointMass(body, r, heading) * share;
            float wanted = drive - Mathf.Clamp(drive + along * mass, -brake, brake);
            float pushAlong = Mathf.Clamp(wanted, -forwardGrip, forwardGrip);
            float pushAcross = Mathf.Clamp(-across * PointMass(body, r, side) * share, -sideGrip, sideGrip);
            // Slips as shares of its rolling speed: the speed that its grip could not pass on (it spins or locks), and across.
            wheel.hit.forwardSlip = (wanted - pushAlong) / mass / Mathf.Max(Mathf.Abs(along), 1f);
            wheel.hit.sidewaysSlip = across / Mathf.Max(Mathf.Abs(along), 1f);
            return (heading * pushAlong + side * pushAcross, r);
        }

        // The solid box under the wheel whose top is within the wheel's reach (its radius and suspension).
        static BoxCollider Ground(WheelCollider wheel, List<BoxCollider> boxes, out Vector3 point)
        {
            point = wheel.transform.position;
            foreach (var box in boxes)
            {
                var p = box.transform.InverseTransformPoint(point) - box.center;
                var half = box.size / 2f;
                var top = box.transform.TransformPoint(box.center + new Vector3(p.x, half.y, p.z));
                if (Mathf.Abs(p.x) <= half.x && Mathf.Abs(p.z) <= half.z && p.y >= half.y && point.y - top.y <= wheel.radius + wheel.suspensionDistance)
                {
                    point = top;
                    return box;
                }
            }
            return null;
        }

        // The body's boxes at its new place against the others: a trigger is entered, a solid box is hit and stops it.
        static bool Touch(Rigidbody body, List<Collider> colliders, HashSet<(Collider, Collider)> now)
        {
            bool hit = false;
            var boxes = colliders.OfType<BoxCollider>().ToList();
            foreach (var own in boxes.Where(b => Owns(body, b)))
                foreach (var other in boxes.Where(b => !Owns(body, b) && Overlap(own, b)))
                {
                    bool trigger = own.isTrigger || other.isTrigger;
                    hit |= !trigger;
                    now.Add((own, other));
                    if (touching.Contains((own, other))) continue;
                    if (trigger)
                    {
                        SendAll(body.gameObject, "OnTriggerEnter", other);
                        SendAll(other.gameObject, "OnTriggerEnter", own);
                        continue;
                    }
                    var point = Closest(other, own.transform.TransformPoint(own.center));
                    var contacts = new[] { new ContactPoint { point = point, normal = (own.transform.TransformPoint(own.center) - point).normalized } };
                    SendAll(body.gameObject, "OnCollisionEnter", new Collision { collider = other, contacts = contacts, relativeVelocity = body.velocity });
                    SendAll(other.gameObject, "OnCollisionEnter", new Collision { collider = own, contacts = contacts, relativeVelocity = -body.velocity });
                }
            return hit;
        }

        static void SendAll(GameObject go, string message, object arg)
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>()) Engine.Send(mb, message, arg);
        }

        static bool Owns(Rigidbody body, Component c)
        {
            for (var t = c.transform; t != null; t = t.parent) if (t == body.transform) return true;
            return false;
        }

        // Two boxes overlap unless some side of either one separates them.
        static bool Overlap(BoxCollider a, BoxCollider b)
        {
            Vector3[] pa = Corners(a), pb = Corners(b);
            foreach (var axis in new[] { a.transform.right, a.transform.up, a.transform.forward, b.transform.right, b.transform.up, b.transform.forward })
                if (pa.Max(p => Vector3.Dot(p, axis)) <= pb.Min(p => Vector3.Dot(p, axis)) || pb.Max(p => Vector3.Dot(p, axis)) <= pa.Min(p => Vector3.Dot(p, axis)))
                    return false;
            return true;
        }

        static Vector3[] Corners(BoxCollider box)
        {
            var corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
                corners[i] = box.transform.TransformPoint(box.center + Vector3.Scale(box.size / 2f, new Vector3(i % 2 * 2 - 1, i / 2 % 2 * 2 - 1, i / 4 * 2 - 1)));
            return corners;
        }

        static Vector3 Closest(BoxCollider box, Vector3 point)
        {
            var p = box.transform.InverseTransformPoint(point) - box.center;
            var half = box.size / 2f;
            return box.transform.TransformPoint(box.center + new Vector3(Mathf.Clamp(p.x, -half.x, half.x), Mathf.Clamp(p.y, -half.y, half.y), Mathf.Clamp(p.z, -half.z, half.z)));
        }

        // Turning about the up axis: a box as large as the body's own turns like a solid box of its mass.
        internal static float Inertia(Rigidbody body)
        {
            var box = body.GetComponent<BoxCollider>();
            var size = box == null ? Vector3.one : Vector3.Scale(box.size, body.transform.lossyScale);
            return body.mass * (size.x * size.x + size.z * size.z) / 12f;
        }

        // The mass that a push at r along dir meets: the body's own, less as the push also turns it.
        static float PointMass(Rigidbody body, Vector3 r, Vector3 dir)
        {
            float arm = Vector3.Cross(r, dir).y;
            return 1f / (1f / body.mass + arm * arm / Inertia(body));
        }

        static void Push(Rigidbody body, Vector3 impulse, Vector3 r)
        {
            body.velocity += impulse / body.mass;
            body.angularVelocity.y += Vector3.Cross(r, impulse).y / Inertia(body);
        }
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
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Force || mode == ForceMode.Impulse) force /= mass;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) force *= Time.fixedDeltaTime;
            velocity += force;
        }

        // Turns the body about the up axis only: a pitch or roll torque (the kick of a gear shift) does nothing.
        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (isKinematic) return;
            float turn = torque.y;
            if (mode == ForceMode.Force || mode == ForceMode.Impulse) turn /= PhysicsWorld.Inertia(this);
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) turn *= Time.fixedDeltaTime;
            angularVelocity.y += turn;
        }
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
        // The wheel's pose sits down by half of its suspension, as when the car rests on its springs.
        public void GetWorldPose(out Vector3 pos, out Quaternion quat) { pos = transform.position - transform.up * suspensionDistance / 2f; quat = transform.rotation; }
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
