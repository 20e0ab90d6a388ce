// Stand-in for Unity's physics, not Unity's code: sphere colliders where nothing moves by itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool detectCollisions = true;

        // Mass 1: an impulse changes the velocity by itself.
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;

        // Pushes away from the centre, fading to nothing at the radius; the upwards modifier lowers the
        // apparent centre, so the push lifts too.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
        {
            float distance = Vector3.Distance(transform.position, explosionPosition);
            if (distance < explosionRadius)
            {
                Vector3 direction = (transform.position - explosionPosition + Vector3.up * upwardsModifier).normalized;
                velocity += direction * (explosionForce * (1 - distance / explosionRadius));
            }
        }
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor;
    }

    /// <summary>
    /// A sphere of radius, centred on the transform.
    /// </summary>
    public class Collider : Component
    {
        public bool isTrigger;
        public float radius = 0.5f;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
    }

    public class SphereCollider : Collider
    {
    }

    public class CharacterController : Collider
    {
        public void SimpleMove(Vector3 speed)
        {
            Vector3 move = new Vector3(speed.x, 0, speed.z) * Time.deltaTime;
            transform.position += move;
            foreach (Collider other in Physics.Colliders())
            {
                if (other != this && !other.isTrigger && Physics.Touching(this, other))
                {
                    gameObject.Send("OnControllerColliderHit", new ControllerColliderHit { collider = other, moveDirection = move.normalized });
                }
            }
        }
    }

    public class ControllerColliderHit
    {
        public Collider collider;
        public Vector3 moveDirection;
    }

    public class Collision
    {
        public GameObject gameObject;
        public Rigidbody rigidbody;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;

        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    public struct LayerMask
    {
        int mask;

        public static implicit operator int(LayerMask layerMask) => layerMask.mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { mask = mask };

        // The layer names are those of Unity's settings file, ProjectSettings/TagManager.asset.
        public static int GetMask(params string[] layerNames)
        {
            string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset"));
            List<string> layers = lines.SkipWhile(l => l.Trim() != "layers:").Skip(1)
                .TakeWhile(l => l.TrimStart().StartsWith("-")).Select(l => l.Trim().TrimStart('-').Trim()).ToList();
            return layerNames.Where(layers.Contains).Sum(n => 1 << layers.IndexOf(n));
        }
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        // A body with detectCollisions off takes no part.
        internal static List<Collider> Colliders() =>
            Engine.Components<Collider>().Where(c => !c.attachedRigidbody || c.attachedRigidbody.detectCollisions).ToList();

        internal static bool Touching(Collider a, Collider b) =>
            Vector3.Distance(a.transform.position, b.transform.position) < a.radius + b.radius;

        internal static void Step()
        {
            List<Collider> colliders = Colliders();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody body = a.attachedRigidbody;
                    if (!a || !b || (body && body == b.attachedRigidbody) || !Touching(a, b))
                    {
                        continue;
                    }
                    if (a.isTrigger || b.isTrigger)
                    {
                        string message = touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                        now.Add((a, b));
                        a.gameObject.Send(message, b);
                        b.gameObject.Send(message, a);
                    }
                    else if (!(a is CharacterController || b is CharacterController))
                    {
                        Collision withB = new Collision { gameObject = b.gameObject, rigidbody = b.attachedRigidbody };
                        Collision withA = new Collision { gameObject = a.gameObject, rigidbody = body };
                        a.gameObject.Send("OnCollisionStay", withB);
                        b.gameObject.Send("OnCollisionStay", withA);
                    }
                }
            }
            foreach ((Collider a, Collider b) in touching.Except(now).Where(p => p.Item1 && p.Item2))
            {
                a.gameObject.Send("OnTriggerExit", b);
                b.gameObject.Send("OnTriggerExit", a);
            }
            touching = now;
        }

        // Hits the nearest sphere on a layer in the mask.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float nearest = maxDistance;
            foreach (Collider c in Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
            {
                Vector3 offset = ray.origin - c.transform.position;
                float b = Vector3.Dot(offset, ray.direction);
                float d = b * b - Vector3.Dot(offset, offset) + c.radius * c.radius;
                float distance = -b - MathF.Sqrt(d);
                if (d >= 0 && distance >= 0 && distance < nearest)
                {
                    nearest = distance;
                    hitInfo = new RaycastHit { collider = c, point = ray.origin + ray.direction * distance };
                }
            }
            return hitInfo.collider != null;
        }
    }
}
