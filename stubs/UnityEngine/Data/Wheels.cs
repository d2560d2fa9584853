// Engine stand-in: WheelCollider and its value types (data holders). Not Unity's code; only what the game's scripts use.
namespace UnityEngine
{
    public struct JointSpring
    {
        public float spring;
        public float damper;
    }

    public struct WheelFrictionCurve
    {
        public float extremumSlip { get; set; }
        public float extremumValue { get; set; }
        public float asymptoteSlip { get; set; }
        public float asymptoteValue { get; set; }
        public float stiffness { get; set; }
    }

    public struct WheelHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float force { get; set; }
    }

    public class WheelCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float suspensionDistance { get; set; } = 0.1f;
        public JointSpring suspensionSpring { get; set; }
        public WheelFrictionCurve forwardFriction { get; set; }
        public WheelFrictionCurve sidewaysFriction { get; set; }
        public float mass { get; set; } = 1f;
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }
        public Vector3 center { get; set; }
        /// <summary>
        /// Always 0 here; Unity reports the simulated wheel's rotation speed.
        /// </summary>
        public float rpm { get { return 0f; } }

        // No ground without a physics engine.
        public bool GetGroundHit(out WheelHit hit)
        {
            hit = default(WheelHit);
            return false;
        }
    }
}
