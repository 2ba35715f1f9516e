/*
 * Plays a particle effect parented to a segment, and makes its particles emit from the segment's
 * mesh in the segment material's colour.
 */
using Effects.Configs;
using UnityEngine;

public static class EffectApplier
{
    public static void PlaySegmentEffect(EffectConfig effectConfig, GameObject segment)
    {
        effectConfig.ConfigParent = segment.transform;
        
        var effect = effectConfig.PlayEffect() as Effects.Player.Particle.ParticlePlayerChilds;

        foreach (var particle in effect.Particles)
        {
            var shape = particle.shape;
            shape.mesh = segment.gameObject.GetComponent<MeshFilter>().sharedMesh;

            var main = particle.main;
            var col = segment.gameObject.GetComponent<MeshRenderer>().sharedMaterial.color;
            ChangeStartColor(main, col);
        }
    }

    public static void ChangeStartColor(ParticleSystem.MainModule main, Color to)
    {
        // Only RGB is replaced and the gradient's alpha is kept; writing through the module struct
        // updates the particle system.
        ParticleSystem.MinMaxGradient gradient = main.startColor;
        gradient.color = new Vector4(to.r, to.g, to.b, gradient.color.a);
        main.startColor = gradient;
    }
}
