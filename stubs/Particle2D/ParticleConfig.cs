// Stand-in for Particle2D's particle settings (plain: values are kept, nothing is emitted).
using UnityEngine;

namespace Particle2D
{
    /// <summary>Settings of a Particle2DSystem.</summary>
    [System.Serializable]
    public class ParticleConfig
    {
        /// <summary>Texture each particle is drawn with.</summary>
        public Texture texture;

        /// <summary>Length of one run of the effect, in seconds.</summary>
        public float defaultDuration = 1f;
    }
}
