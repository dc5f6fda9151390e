// Stands in for the Unity engine's physics, rendering, audio, UI and scene loading. Physics is one
// shape: each collider is an axis-aligned box of its size round its object's position.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Rigidbody : Component {
        public Vector3 velocity { get; set; }

        /// <summary>A force in local space, over one physics step, on a mass of 1.</summary>
        public void AddRelativeForce(Vector3 force) {
            velocity += transform.rotation * force * Time.fixedDeltaTime;
        }

        public void MoveRotation(Quaternion rotation) {
            transform.rotation = rotation;
        }
    }

    public class PhysicMaterial : Object {
        public float dynamicFriction = 0.6f;
        public float staticFriction = 0.6f;
    }

    public class Collider : Component {
        public bool isTrigger;
        public Vector3 size = Vector3.one;
        public PhysicMaterial material { get; set; } = new PhysicMaterial();

        internal bool Contains(Vector3 point, int axis) {
            return Math.Abs(point[axis] - transform.position[axis]) * 2 < size[axis];
        }
    }

    public class BoxCollider : Collider {
    }

    /// <summary>
    /// Has a box size here, unlike Unity's CapsuleCollider, which has a radius, height and
    /// direction instead.
    /// </summary>
    public class CapsuleCollider : Collider {
    }

    public class Collision {
        public GameObject gameObject { get; internal set; }
    }

    public struct RaycastHit {
        public Transform transform { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics {
        private static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        private static List<Collider> Colliders() => Object.FindObjectsOfType<Collider>().ToList();

        /// <summary>Moves each body by its velocity, then sends the enter and exit messages of the
        /// overlaps that began or ended.</summary>
        internal static void Step() {
            foreach (var body in Object.FindObjectsOfType<Rigidbody>()) {
                // Bodies move by velocity alone, with no gravity, drag or push-back, so solid
                // boxes pass into each other and only get OnCollisionEnter. Unity, by contrast,
                // applies gravity by default and separates colliding bodies.
                body.transform.position += body.velocity * Time.fixedDeltaTime;
            }

            var colliders = Colliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++) {
                for (int j = i + 1; j < colliders.Count; j++) {
                    var (a, b) = (colliders[i], colliders[j]);
                    var overlap = Enumerable.Range(0, 3).All(k =>
                        Math.Abs(a.transform.position[k] - b.transform.position[k]) * 2 < a.size[k] + b.size[k]);
                    if (a.gameObject == b.gameObject || !overlap ||
                        a.GetComponent<Rigidbody>() == null && b.GetComponent<Rigidbody>() == null) continue;
                    now.Add((a, b));
                    if (contacts.Contains((a, b))) continue;
                    if (a.isTrigger || b.isTrigger) {
                        Engine.SendMessage(a.gameObject, "OnTriggerEnter", b);
                        Engine.SendMessage(b.gameObject, "OnTriggerEnter", a);
                    } else {
                        Engine.SendMessage(a.gameObject, "OnCollisionEnter", new Collision {gameObject = b.gameObject});
                        Engine.SendMessage(b.gameObject, "OnCollisionEnter", new Collision {gameObject = a.gameObject});
                    }
                }
            }

            // Only trigger exits are sent, unlike Unity, which also sends OnCollisionExit and the
            // Stay messages.
            foreach (var (a, b) in contacts.Where(c => !now.Contains(c) && (c.Item1.isTrigger || c.Item2.isTrigger))) {
                Engine.SendMessage(a.gameObject, "OnTriggerExit", b);
                Engine.SendMessage(b.gameObject, "OnTriggerExit", a);
            }

            contacts = now;
        }

        /// <summary>Hits the nearest box in reach that the ray starts outside of.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) {
            hit = default;
            direction = direction.normalized;
            foreach (var collider in Colliders()) {
                float near = 0, far = maxDistance;
                for (int k = 0; k < 3 && near <= far; k++) {
                    float low = collider.transform.position[k] - collider.size[k] / 2;
                    float high = low + collider.size[k];
                    if (Math.Abs(direction[k]) < 1e-6f) {
                        if (!collider.Contains(origin, k)) far = -1;
                        continue;
                    }

                    float t1 = (low - origin[k]) / direction[k], t2 = (high - origin[k]) / direction[k];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }

                bool inside = Enumerable.Range(0, 3).All(k => collider.Contains(origin, k));
                if (near <= far && !inside && (hit.transform == null || near < hit.distance)) {
                    hit = new RaycastHit {transform = collider.transform, point = origin + direction * near, distance = near};
                }
            }

            return hit.transform != null;
        }
    }

    public class Material : Object {
        public Color color = new Color(1, 1, 1);
    }

    public class MeshRenderer : Component {
        public Material material { get; set; } = new Material();
    }

    /// <summary>Draws nothing.</summary>
    public class LineRenderer : Component {
        public void SetColors(Color start, Color end) {
        }

        public void SetWidth(float start, float end) {
        }

        public void SetPosition(int index, Vector3 position) {
        }
    }

    public class AudioClip : Object {
    }

    /// <summary>Plays nothing: logs the clip it is asked to play.</summary>
    public class AudioSource : Behaviour {
        public float pitch = 1f;

        public void PlayOneShot(AudioClip clip) {
            Debug.Log("sound: " + clip.name);
        }
    }
}

namespace UnityEngine.UI {
    public class Text : Behaviour {
        public string text = "";
    }
}

namespace UnityEngine.Audio {
    public class AudioMixer : Object {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);

        /// <summary>
        /// Any name is stored and true is returned, unlike Unity, where SetFloat sets only exposed
        /// parameters and returns false for any other name.
        /// </summary>
        public bool SetFloat(string name, float value) {
            values[name] = value;
            return true;
        }
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public string name { get; internal set; }
    }

    public static class SceneManager {
        private static Scene active;

        /// <summary>The stand-in's own: the host lays out the scene of this name.</summary>
        public static Action<string> Loader;

        public static Scene GetActiveScene() => active;

        /// <summary>Destroys the objects of the last scene, then has the host lay the new one out.</summary>
        public static void LoadScene(string sceneName) {
            // Clears the old scene and lays out the new one within this call, unlike Unity, where
            // LoadScene finishes in the next frame.
            Engine.Clear();
            active = new Scene {name = sceneName};
            Loader?.Invoke(sceneName);
        }
    }
}
