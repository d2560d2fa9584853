// Engine stand-in: the legacy ParticleEmitter (a data holder; nothing is emitted). Not Unity's code; only what the game's scripts use.
namespace UnityEngine
{
    public sealed class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;
        public bool enabled { get; set; } = true;

        public void Emit() { }

    }
}
