// Engine stand-in: Rigidbody, PhysicMaterial and Physics (data holders; nothing is simulated). Not Unity's code; only what the game's scripts use.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public Vector3 centerOfMass { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }

        // The body sits where its transform is.
        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        /// <summary>
        /// Forces and torques are ignored, so velocity and angularVelocity never change from them,
        /// whereas Unity applies them in the next physics step.
        /// </summary>
        public void AddForce(Vector3 force) { }

        public void AddForce(float x, float y, float z) { }

        public void AddForceAtPosition(Vector3 force, Vector3 position) { }

        public void AddTorque(Vector3 torque) { }

        public void AddTorque(float x, float y, float z) { }


        public void Sleep() { }


    }

    public sealed class PhysicMaterial : Object
    {
        public PhysicMaterial() { }

        public PhysicMaterial(string name)
        {
            this.name = name;
        }

    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
    }
}
