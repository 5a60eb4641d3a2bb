// Plain stand-in of Unity's 2D physics: bodies fall and move with scaled time, and a body's collider
// that first overlaps a trigger sends OnTriggerEnter2D to both objects. Movement is swept, so a fast
// body does not pass through a trigger between two steps. Colliders overlap as axis-aligned boxes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType;
        /// <summary>
        /// angularVelocity is never applied here, so bodies never turn, unlike Unity, which rotates
        /// them by it.
        /// </summary>
        public float mass = 1, gravityScale = 1, angularVelocity;
        public Vector2 linearVelocity;
        public void AddForce(Vector2 force)
        {
            if (bodyType == RigidbodyType2D.Dynamic) linearVelocity += force / mass * Physics2D.step;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        internal virtual Vector2 Extent => Vector2.zero;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Vector2 Extent => new Vector2(1, 1) * radius * Mathf.Abs(transform.lossyScale.x);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new(1, 1);
        internal override Vector2 Extent => Vector2.Scale(size, transform.lossyScale) * 0.5f;
    }

    public static class Physics2D
    {
        internal const float step = 1 / 60f;
        static readonly HashSet<(Collider2D, Collider2D)> touching = new();
        internal static void Reset() => touching.Clear();

        internal static void Step(float dt)
        {
            if (dt <= 0) return;
            var live = Host.SceneObjects().Where(g => g.activeInHierarchy).ToList();
            var triggers = live.SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled && c.isTrigger).ToList();
            foreach (var body in live.Select(g => g.GetComponent<Rigidbody2D>()).Where(b => b != null).ToList())
            {
                // Gravity is a fixed 9.81 downward times gravityScale; this stub has no settable
                // Physics2D.gravity as Unity has.
                if (body.bodyType == RigidbodyType2D.Dynamic) body.linearVelocity += new Vector2(0, -9.81f * body.gravityScale * dt);
                Vector2 from = body.transform.position, move = body.linearVelocity * dt;
                body.transform.position += (Vector3)move;
                // Solid colliders are tested only against triggers and never block one another,
                // unlike Unity.
                foreach (var col in body.gameObject.components.OfType<Collider2D>().Where(c => c.enabled && !c.isTrigger).ToList())
                    foreach (var trig in triggers.Where(t => t.gameObject != body.gameObject))
                    {
                        bool hit = Swept(col, from, move, trig);
                        if (!hit) { touching.Remove((col, trig)); continue; }
                        if (!touching.Add((col, trig))) continue;
                        // Only OnTriggerEnter2D is sent; Unity also sends OnTriggerStay2D and
                        // OnTriggerExit2D.
                        foreach (var b in body.gameObject.components.OfType<MonoBehaviour>().ToList()) b.Send("OnTriggerEnter2D", trig);
                        foreach (var b in trig.gameObject.components.OfType<MonoBehaviour>().ToList()) b.Send("OnTriggerEnter2D", col);
                    }
            }
        }

        static bool Swept(Collider2D col, Vector2 from, Vector2 move, Collider2D trig)
        {
            Vector2 e = col.Extent, te = trig.Extent, tc = trig.transform.position;
            int n = 1 + (int)(move.magnitude / System.MathF.Max(0.05f, System.MathF.Min(e.x, e.y)));
            for (int i = 0; i <= n; i++)
            {
                Vector2 c = from + move * ((float)i / n);
                if (Mathf.Abs(c.x - tc.x) <= e.x + te.x && Mathf.Abs(c.y - tc.y) <= e.y + te.y) return true;
            }
            return false;
        }
    }
}
