// Stand-in for the Unity engine's physics (host program): sphere colliders, SphereCast and
// OverlapSphere over the active colliders; the loop sends OnTriggerEnter.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Sphere colliders report a world centre and a radius scaled by the largest absolute axis of
    /// the lossy scale, and SphereCast and OverlapSphere test every active collider in the engine's
    /// list as a sphere. RaycastHit here carries only point and collider, while Unity's also gives
    /// distance, normal and more.
    /// </summary>
    public class Collider : Component
    {
        [field: SerializeField] public bool isTrigger { get; set; }

        internal virtual Vector3 WorldCenter => transform.position;

        internal virtual float WorldRadius => 0f;

        internal bool Touches(Collider other) => Vector3.Distance(WorldCenter, other.WorldCenter) <= WorldRadius + other.WorldRadius + 1e-4f;
    }

    public class SphereCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public float radius { get; set; } = 0.5f;

        internal override Vector3 WorldCenter => transform.TransformPoint(center);

        internal override float WorldRadius
        {
            get
            {
                var scale = transform.lossyScale;
                return radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }

        public Collider collider { get; set; }
    }

    public static class Physics
    {
        // The nearest active collider along the ray; colliders that overlap the sphere at its start
        // are left out, as in Unity.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = default;
            var dir = direction.normalized;
            float best = float.MaxValue;
            foreach (var collider in Engine.s_colliders.Where(c => c.gameObject.activeInHierarchy))
            {
                var center = collider.WorldCenter;
                float reach = collider.WorldRadius + radius;
                var m = origin - center;
                float b = Vector3.Dot(m, dir);
                float disc = b * b - (m.sqrMagnitude - reach * reach);
                if (m.sqrMagnitude <= reach * reach || disc < 0)
                {
                    continue;
                }
                float distance = -b - (float)Math.Sqrt(disc);
                if (distance >= 0 && distance < best)
                {
                    best = distance;
                    var touch = origin + dir * distance;
                    hitInfo.point = center + (touch - center).normalized * collider.WorldRadius;
                    hitInfo.collider = collider;
                }
            }
            return best < float.MaxValue;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Engine.s_colliders.Where(c => c.gameObject.activeInHierarchy
                && Vector3.Distance(position, c.WorldCenter) <= c.WorldRadius + radius).ToArray();
        }
    }
}
