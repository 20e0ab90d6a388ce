// Stand-in for Unity's physics, with spheres that move only when set; not Unity's code.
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

        // The mass is 1.
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;

        // Fades to nothing at the radius; the upwards modifier lowers the apparent centre.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
        {
            float distance = Vector3.Distance(transform.position, explosionPosition);
            if (distance < explosionRadius)
            {
                Vector3 away = transform.position - explosionPosition + Vector3.up * upwardsModifier;
                velocity += away.normalized * (explosionForce * (1 - distance / explosionRadius));
            }
        }
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor;
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public float radius = 0.5f;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>
        /// Treats every collider, CharacterController too, as a sphere whose radius ignores
        /// transform scale, unlike Unity.
        /// </summary>
        internal bool Touches(Collider other) =>
            Vector3.Distance(transform.position, other.transform.position) < radius + other.radius;
    }

    public class SphereCollider : Collider
    {
    }

    public class CharacterController : Collider
    {
        public void SimpleMove(Vector3 speed)
        {
            Vector3 move = new Vector3(speed.x, 0, speed.z) * Time.deltaTime;
            // Moves straight through colliders and adds no gravity, unlike Unity's SimpleMove;
            // touching solid colliders are only reported.
            transform.position += move;
            foreach (Collider other in Physics.Colliders().Where(c => c != this && !c.isTrigger && Touches(c)))
            {
                gameObject.Send("OnControllerColliderHit", new ControllerColliderHit { collider = other, moveDirection = move.normalized });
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

        // Reads the layer names from Unity's settings file.
        public static int GetMask(params string[] layerNames)
        {
            List<string> layers = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset"))
                .SkipWhile(l => l.Trim() != "layers:").Skip(1).TakeWhile(l => l.TrimStart().StartsWith("-"))
                .Select(l => l.Trim(' ', '-')).ToList();
            return layerNames.Where(layers.Contains).Sum(n => 1 << layers.IndexOf(n));
        }
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static List<Collider> Colliders() =>
            Engine.Components<Collider>().Where(c => c.attachedRigidbody?.detectCollisions != false).ToList();

        internal static void Step()
        {
            List<Collider> colliders = Colliders();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (Collider a in colliders)
            {
                foreach (Collider b in colliders.Skip(colliders.IndexOf(a) + 1).Where(b => a && b && a.Touches(b)))
                {
                    Rigidbody bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
                    // Trigger messages go out for any touching pair, where Unity needs a rigidbody
                    // or CharacterController on one side.
                    if (a.isTrigger || b.isTrigger)
                    {
                        string message = touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                        now.Add((a, b));
                        a.gameObject.Send(message, b);
                        b.gameObject.Send(message, a);
                    }
                    else if (!(a is CharacterController || b is CharacterController || (bodyA && bodyA == bodyB)))
                    {
                        // Solid contacts send only OnCollisionStay, never Enter or Exit, and need
                        // no rigidbody, unlike Unity.
                        a.gameObject.Send("OnCollisionStay", new Collision { gameObject = b.gameObject, rigidbody = bodyB });
                        b.gameObject.Send("OnCollisionStay", new Collision { gameObject = a.gameObject, rigidbody = bodyA });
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

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            foreach (Collider c in Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
            {
                Vector3 offset = ray.origin - c.transform.position;
                float b = Vector3.Dot(offset, ray.direction);
                float distance = -b - MathF.Sqrt(b * b - Vector3.Dot(offset, offset) + c.radius * c.radius);
                if (distance >= 0 && distance < maxDistance)
                {
                    maxDistance = distance;
                    hitInfo = new RaycastHit { collider = c, point = ray.origin + ray.direction * distance };
                }
            }
            return hitInfo.collider != null;
        }
    }
}
