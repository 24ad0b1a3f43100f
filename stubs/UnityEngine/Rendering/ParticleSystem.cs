// Stand-in for the Unity engine's ParticleSystem (plain: renders nothing, so it is always stopped).
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public bool isStopped { get { return true; } }
    }
}
