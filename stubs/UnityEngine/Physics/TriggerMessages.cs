// Stand-in for the trigger messages of Unity's physics (Unity engine): once a frame, a trigger collider whose
// world bounds overlap another collider's sends OnTriggerEnter, OnTriggerStay on each later frame they still
// overlap, and OnTriggerExit when they part; no forces.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Tracks which collider pairs touch and sends the trigger messages to both sides.
    /// </summary>
    internal static class TriggerMessages
    {
        #region Methods
        /// <summary>
        /// One physics pass (hooked into Engine.OnFrame by Collider): colliders on active objects, at least one of
        /// a pair a trigger, not two parts of the same rigidbody; a pair that stops existing because a collider
        /// was destroyed or deactivated gets no exit, as in Unity.
        /// </summary>
        internal static void Step()
        {
            List<Collider> colliders = new List<Collider>();
            List<Rigidbody> bodies = new List<Rigidbody>();
            foreach (GameObject go in GameObject.s_Live)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.m_Components)
                {
                    if (c is Collider collider && IsLive(collider) && !(c is MeshCollider m && m.sharedMesh == null))
                    {
                        colliders.Add(collider);
                        bodies.Add(collider.GetComponentInParent<Rigidbody>());
                    }
                }
            }

            List<(Collider, Collider)> touching = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    bool sameBody = bodies[i] is not null && ReferenceEquals(bodies[i], bodies[j]);
                    if ((a.isTrigger || b.isTrigger) && !sameBody && Overlap(a.bounds, b.bounds))
                    {
                        touching.Add((a, b));
                    }
                }
            }

            List<(Collider, Collider)> previous = s_Touching;
            s_Touching = touching;
            foreach ((Collider a, Collider b) in touching)
            {
                bool stays = previous.Contains((a, b)) || previous.Contains((b, a));
                Send(a, b, stays ? "OnTriggerStay" : "OnTriggerEnter");
            }
            foreach ((Collider a, Collider b) in previous)
            {
                if (!touching.Contains((a, b)) && !touching.Contains((b, a)) && IsLive(a) && IsLive(b) &&
                    a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy)
                {
                    Send(a, b, "OnTriggerExit");
                }
            }
        }

        private static bool IsLive(Collider c)
        {
            return !c.m_Destroyed && c.m_GameObject is not null && !c.m_GameObject.m_Destroyed;
        }

        private static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 d = a.center - b.center;
            Vector3 e = (a.size + b.size) * 0.5f;
            return System.Math.Abs(d.x) <= e.x && System.Math.Abs(d.y) <= e.y && System.Math.Abs(d.z) <= e.z;
        }

        /// <summary>
        /// The message goes to the components of each collider's object and of the object holding its rigidbody.
        /// </summary>
        private static void Send(Collider a, Collider b, string message)
        {
            SendTo(a, b, message);
            SendTo(b, a, message);
        }

        private static void SendTo(Collider self, Collider other, string message)
        {
            List<GameObject> receivers = new List<GameObject> { self.gameObject };
            Rigidbody body = self.GetComponentInParent<Rigidbody>();
            if (body is not null && body.gameObject != self.gameObject)
            {
                receivers.Add(body.gameObject);
            }
            foreach (GameObject go in receivers)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!c.m_Destroyed)
                    {
                        Engine.SendMessageTo(c, message, other);
                    }
                }
            }
        }
        #endregion

        #region Fields
        private static List<(Collider, Collider)> s_Touching = new List<(Collider, Collider)>();
        #endregion
    }
}
