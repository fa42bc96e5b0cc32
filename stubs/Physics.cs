// Stand-in for the Unity engine's physics: sphere colliders, trigger messages and the sphere cast
// that the game's scripts call. It is not Unity's physics engine: there are no rigidbodies or forces.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;

        private static int _count;
        internal readonly int _id = ++_count;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public struct LayerMask
    {
        public int value;
    }

    public static class Physics
    {
        internal static HashSet<(SphereCollider, SphereCollider)> _touching = new HashSet<(SphereCollider, SphereCollider)>();

        /// <summary>
        /// The colliders on the masked layers that a sphere of this radius meets on its way from
        /// origin along direction for maxDistance.
        /// </summary>
        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance, LayerMask layerMask)
        {
            var end = origin + direction.normalized * maxDistance;
            int count = 0;
            foreach (var collider in Engine.ActiveComponents().OfType<SphereCollider>())
            {
                if (count < results.Length && (layerMask.value & (1 << collider.gameObject.layer)) != 0
                    && DistanceToSegment(collider.transform.position, origin, end) <= radius + collider.radius)
                {
                    results[count++] = new RaycastHit { collider = collider };
                }
            }
            return count;
        }

        /// <summary>
        /// Run each frame before Update: OnTriggerEnter, OnTriggerStay and OnTriggerExit go to the
        /// scripts on both objects of each overlapping pair where one is a trigger. A pair whose
        /// object is deactivated or destroyed is dropped without OnTriggerExit, as in Unity.
        /// </summary>
        internal static void Step()
        {
            var colliders = Engine.ActiveComponents().OfType<SphereCollider>().ToList();
            var touching = new HashSet<(SphereCollider, SphereCollider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && (a.transform.position - b.transform.position).magnitude < a.radius + b.radius)
                    {
                        touching.Add(a._id < b._id ? (a, b) : (b, a));
                    }
                }
            }
            foreach (var pair in touching)
            {
                Tell(pair, _touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            }
            foreach (var pair in _touching.Where(p => !touching.Contains(p)))
            {
                if (pair.Item1.gameObject.activeInHierarchy && pair.Item2.gameObject.activeInHierarchy && !pair.Item1.Destroyed && !pair.Item2.Destroyed)
                {
                    Tell(pair, "OnTriggerExit");
                }
            }
            _touching = touching;
        }

        private static void Tell((SphereCollider, SphereCollider) pair, string message)
        {
            foreach (var (target, other) in new[] { pair, (pair.Item2, pair.Item1) })
            {
                foreach (var component in target.gameObject._components.ToList())
                {
                    Engine.Send(component, message, other);
                }
            }
        }

        private static float DistanceToSegment(Vector3 point, Vector3 start, Vector3 end)
        {
            var segment = end - start;
            float length = Vector3.Dot(segment, segment);
            float along = length > 0 ? System.Math.Clamp(Vector3.Dot(point - start, segment) / length, 0, 1) : 0;
            return (point - (start + segment * along)).magnitude;
        }
    }
}
