// Stands in for the Unity engine: the plainest rigid-body physics. Each fixed step (once a frame, after
// FixedUpdate) a Rigidbody on a live object takes gravity and the accelerations added to it into its
// velocity, drag slows it (v / (1 + drag * dt)), and it moves on from where its transform is now.
// Colliders are BoxColliders, taken as boxes along the world axes centred on their object (size times
// scale; rotation is left out). A body coming down onto the box of an object without a Rigidbody rests
// on its top. When a body's box and another box start to touch (within Unity's default contact offset,
// 0.01), the scripts of both objects get OnCollisionEnter, and OnCollisionExit when they part.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Acceleration = 5
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float drag;

        internal Vector3 m_Acceleration;

        // The force is in the body's own axes; as an acceleration, mass plays no part.
        public void AddRelativeForce(Vector3 force, ForceMode mode)
        {
            m_Acceleration += transform.rotation * force;
        }
    }

    public class Collider : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal Vector3 Half
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector3(System.Math.Abs(size.x * s.x), System.Math.Abs(size.y * s.y), System.Math.Abs(size.z * s.z)) * 0.5f;
            }
        }
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    internal static class Physics
    {
        static readonly Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);
        const float ContactOffset = 0.01f;

        static HashSet<KeyValuePair<BoxCollider, BoxCollider>> s_Contacts = new HashSet<KeyValuePair<BoxCollider, BoxCollider>>();

        internal static void Step(float dt)
        {
            List<Rigidbody> bodies = new List<Rigidbody>();
            List<BoxCollider> boxes = new List<BoxCollider>();
            foreach (GameObject go in GameObject.SceneObjects())
            {
                if (!go.IsLive)
                    continue;
                foreach (Component c in go.m_Components)
                {
                    if (c.m_Destroyed)
                        continue;
                    if (c is Rigidbody)
                        bodies.Add((Rigidbody)c);
                    else if (c is BoxCollider && ((BoxCollider)c).enabled)
                        boxes.Add((BoxCollider)c);
                }
            }

            foreach (Rigidbody body in bodies)
                Move(body, boxes, dt);

            // Pairs of a body's box with another box; between two bodies each pair is counted once.
            HashSet<KeyValuePair<BoxCollider, BoxCollider>> touching = new HashSet<KeyValuePair<BoxCollider, BoxCollider>>();
            foreach (Rigidbody body in bodies)
            {
                foreach (BoxCollider mine in boxes)
                {
                    if (mine.gameObject != body.gameObject)
                        continue;
                    foreach (BoxCollider other in boxes)
                    {
                        if (other.gameObject == body.gameObject || !Touch(mine, other))
                            continue;
                        bool otherIsBody = other.gameObject.GetComponent<Rigidbody>() != null;
                        if (otherIsBody && other.GetInstanceID() < mine.GetInstanceID())
                            touching.Add(new KeyValuePair<BoxCollider, BoxCollider>(other, mine));
                        else
                            touching.Add(new KeyValuePair<BoxCollider, BoxCollider>(mine, other));
                    }
                }
            }
            HashSet<KeyValuePair<BoxCollider, BoxCollider>> before = s_Contacts;
            s_Contacts = touching;
            foreach (KeyValuePair<BoxCollider, BoxCollider> pair in touching)
                if (!before.Contains(pair))
                    Send(pair, "OnCollisionEnter");
            foreach (KeyValuePair<BoxCollider, BoxCollider> pair in before)
                if (!touching.Contains(pair))
                    Send(pair, "OnCollisionExit");
        }

        static void Move(Rigidbody body, List<BoxCollider> boxes, float dt)
        {
            Transform t = body.transform;
            Vector3 from = t.position;
            body.velocity += (s_Gravity + body.m_Acceleration) * dt;
            body.m_Acceleration = Vector3.zero;
            body.velocity = body.velocity * (1f / (1f + body.drag * dt));
            Vector3 to = from + body.velocity * dt;

            // Resting: the highest top that the body's box reaches down past, having been above it.
            foreach (BoxCollider mine in boxes)
            {
                if (mine.gameObject != body.gameObject)
                    continue;
                Vector3 half = mine.Half;
                foreach (BoxCollider other in boxes)
                {
                    if (other.gameObject.GetComponent<Rigidbody>() != null)
                        continue;
                    Vector3 centre = other.transform.position;
                    Vector3 otherHalf = other.Half;
                    float top = centre.y + otherHalf.y;
                    if (System.Math.Abs(to.x - centre.x) < half.x + otherHalf.x && System.Math.Abs(to.z - centre.z) < half.z + otherHalf.z
                        && from.y - half.y >= top - ContactOffset && to.y - half.y < top)
                    {
                        to.y = top + half.y;
                        if (body.velocity.y < 0f)
                            body.velocity.y = 0f;
                    }
                }
            }
            t.position = to;
        }

        static bool Touch(BoxCollider a, BoxCollider b)
        {
            Vector3 d = a.transform.position - b.transform.position;
            Vector3 reach = a.Half + b.Half + new Vector3(ContactOffset, ContactOffset, ContactOffset);
            return System.Math.Abs(d.x) <= reach.x && System.Math.Abs(d.y) <= reach.y && System.Math.Abs(d.z) <= reach.z;
        }

        // Each side's scripts get a Collision naming the other object; scripts of a destroyed object get none.
        static void Send(KeyValuePair<BoxCollider, BoxCollider> pair, string message)
        {
            Deliver(pair.Key, pair.Value, message);
            Deliver(pair.Value, pair.Key, message);
        }

        static void Deliver(BoxCollider to, BoxCollider from, string message)
        {
            if (to.m_Destroyed || to.gameObject.m_Destroyed)
                return;
            Collision collision = new Collision();
            collision.gameObject = from.gameObject;
            foreach (Component c in to.gameObject.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed)
                    Messages.Send(mb, message, collision);
            }
        }

        internal static void Reset()
        {
            s_Contacts.Clear();
        }
    }
}
