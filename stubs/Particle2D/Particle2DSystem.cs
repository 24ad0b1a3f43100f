// Stand-in for Particle2D's Particle2DSystem, a UGUI 2D particle renderer (plain: emits nothing).
// The game names the component without `using Particle2D`, so it is global; its config class lives in namespace Particle2D.
using UnityEngine;

/// <summary>A particle effect; Play() records that it is playing and logs it.</summary>
public class Particle2DSystem : MonoBehaviour
{
    /// <summary>The effect's settings (particle texture, duration).</summary>
    public Particle2D.ParticleConfig configValues = new Particle2D.ParticleConfig();

    /// <summary>True once Play() has been called.</summary>
    public bool isPlaying { get; private set; }

    /// <summary>Starts the effect.</summary>
    public void Play()
    {
        isPlaying = true;
        Debug.Log("Particle2DSystem " + name + ": Play");
    }
}
