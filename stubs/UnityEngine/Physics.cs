// Stand-in for Unity's 2D physics components; the host plays the physics engine through Physics2D.Contact.
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints2D
    {
        FreezeAll = 7
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        public float gravityScale = 1f;
        public Vector2 velocity;
        public float mass = 1f;
        public Vector2 centerOfMass;
        public RigidbodyConstraints2D constraints;

        /// <summary>
        /// Unity spreads a plain force over the physics step; this stub adds force / mass to
        /// velocity at once, as if it were an impulse, and AddTorque does nothing.
        /// </summary>
        public void AddForce(Vector2 force)
        {
            velocity += force / mass;
        }

        public void AddTorque(float torque)
        {
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = go.rt; !(t is null); t = t.parentT)
                {
                    Rigidbody2D r = t.go.GetComponent<Rigidbody2D>();
                    if (r)
                    {
                        return r;
                    }
                }
                return null;
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
    }

    public class PolygonCollider2D : Collider2D
    {
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Collider2D otherCollider;
    }

    public static class Physics2D
    {
        // Host side: colliders a and b touch, as the physics engine would report it.
        public static void Contact(Collider2D a, Collider2D b)
        {
            if (!a.enabled || !b.enabled || !a.go.activeInHierarchy || !b.go.activeInHierarchy)
            {
                return;
            }
            bool trigger = a.isTrigger || b.isTrigger;
            Send(a, b, trigger);
            Send(b, a, trigger);
        }

        static void Send(Collider2D self, Collider2D other, bool trigger)
        {
            string method = trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D";
            object arg = trigger ? other : new Collision2D { collider = other, otherCollider = self };
            Rigidbody2D body = self.attachedRigidbody;
            self.go.SendMessage(method, arg);
            if (body && body.go != self.go)
            {
                body.go.SendMessage(method, arg);
            }
        }
    }
}
