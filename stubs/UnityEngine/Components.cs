// Stands in for the engine's built-in components: Camera, 2D colliders and Physics2D, renderers, audio, CanvasGroup and the inspector attributes.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Camera here is always orthographic with no rotation, maps points from orthographicSize and
    /// the Screen aspect alone, and main gives any enabled camera without checking for the
    /// MainCamera tag as Unity does.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Color backgroundColor;

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);

        private float aspect => (float)Screen.width / Screen.height;

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * 2f * orthographicSize * aspect, p.y + (v.y - 0.5f) * 2f * orthographicSize, p.z + v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var p = transform.position;
            return new Vector3(((w.x - p.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((w.y - p.y) / (2f * orthographicSize) + 0.5f) * Screen.height, w.z - p.z);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        /// <summary>Whether a circle of that radius around a world point touches this collider.</summary>
        internal abstract bool Touches(Vector2 point, float radius);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool Touches(Vector2 point, float r)
        {
            var s = transform.lossyScale;
            return Vector2.Distance(transform.position, point) <= r + radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override bool Touches(Vector2 point, float r)
        {
            var s = transform.lossyScale;
            var c = transform.position;
            // The box is kept axis-aligned and centred on the transform, ignoring rotation and the
            // collider's offset, while Unity's box turns with its object.
            float dx = Mathf.Max(Mathf.Abs(point.x - c.x) - size.x * Mathf.Abs(s.x) / 2f, 0f);
            float dy = Mathf.Max(Mathf.Abs(point.y - c.y) - size.y * Mathf.Abs(s.y) / 2f, 0f);
            return Mathf.Sqrt(dx * dx + dy * dy) <= r;
        }
    }

    /// <summary>Overlap queries over the active, enabled 2D colliders, sized by their objects' lossy scale.</summary>
    public static class Physics2D
    {
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) =>
            Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && c.Touches(point, radius)).ToArray();
        public static Collider2D[] OverlapPointAll(Vector2 point) => OverlapCircleAll(point, 0f);
        public static Collider2D OverlapPoint(Vector2 point) => OverlapPointAll(point).FirstOrDefault();
    }

    public class Sprite : Object { }
    public class Material : Object { }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class LineRenderer : Component
    {
        private Vector3[] positions = new Vector3[2];
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public float widthMultiplier = 1f;

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public Vector3 GetPosition(int index) => positions[index];

        public int GetPositions(Vector3[] buffer)
        {
            int n = Math.Min(buffer.Length, positions.Length);
            Array.Copy(positions, buffer, n);
            return n;
        }

        public void SetPositions(Vector3[] newPositions) { positions = (Vector3[])newPositions.Clone(); }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
    }

    public class AudioClip : Object { }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    /// <summary>Logs what it plays as "[audio] clip", marked muted while the listener's volume is 0.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float time;

        private static void Log(AudioClip clip) =>
            EngineHost.Log("[audio] " + clip?.name + (AudioListener.volume <= 0f ? " (muted)" : ""));

        public void Play()
        {
            time = 0;
            Log(clip);
        }

        /// <summary>
        /// Stop does nothing here, while Unity's halts the playing clip.
        /// </summary>
        public void Stop() { }
        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f) => Log(oneShot);
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }
}
