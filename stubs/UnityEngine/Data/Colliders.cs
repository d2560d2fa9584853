// Engine stand-in: colliders and collisions (collisions come from the host, as the physics engine would send them). Not Unity's code; only what the game's scripts use.
namespace UnityEngine
{
    public class Collider : Component
    {
        PhysicMaterial m_material;

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }

        public PhysicMaterial material
        {
            get { return m_material ?? sharedMaterial; }
            set { m_material = value; }
        }

        // The Rigidbody on this object or the nearest parent.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; !ReferenceEquals(t, null); t = t.m_parent)
                {
                    Rigidbody rb = t.m_go.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    // What a script's OnCollision* receives: the other object, seen from this one.

    public class Collision
    {
        public Rigidbody rigidbody { get; internal set; }
        public Collider collider { get; internal set; }
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return ReferenceEquals(gameObject, null) ? null : gameObject.transform; } }
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
    }
}
