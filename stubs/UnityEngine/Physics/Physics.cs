// Stand-in for UnityEngine.Physics: sphere casts, plus the fixed-step motion and contact messages run by the frame loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        /// <summary>Every layer but Ignore Raycast.</summary>
        public const int DefaultRaycastLayers = -5;

        /// <summary>Overlapping collider pairs of the last step (creation order), true for trigger pairs.</summary>
        private static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();

        /// <summary>The nearest hit of the swept sphere; colliders it already overlaps at the origin are ignored.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            bool found = false;
            foreach (RaycastHit hit in Cast(origin, radius, direction, maxDistance, layerMask, false))
            {
                if (!found || hit.distance < hitInfo.distance)
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        /// <summary>Every hit of the swept sphere, in no set order; overlaps at the origin come as distance 0, point zero, normal -direction.</summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, radius, direction, maxDistance, layerMask, true).ToArray();
        }

        private static List<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, bool withOverlaps)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            foreach (Collider col in World.ActiveComponents<Collider>())
            {
                if (!col.enabled || (layerMask & (1 << col.gameObject.layer)) == 0)
                {
                    continue;
                }
                col.GetWorldShape(out Vector3 a, out Vector3 b, out float r);
                ClosestPoints(origin, origin, a, b, out _, out Vector3 q);
                if ((origin - q).magnitude <= radius + r)
                {
                    if (withOverlaps)
                    {
                        hits.Add(new RaycastHit { point = Vector3.zero, normal = -dir, distance = 0f, collider = col });
                    }
                    continue;
                }
                double t = Sweep(origin, dir, radius + r, a, b);
                if (t <= maxDistance && !double.IsInfinity(t))
                {
                    Vector3 centre = origin + dir * (float)t;
                    ClosestPoints(centre, centre, a, b, out _, out q);
                    Vector3 normal = (centre - q).normalized;
                    hits.Add(new RaycastHit { point = q + normal * r, normal = normal, distance = (float)t, collider = col });
                }
            }
            return hits;
        }

        /// <summary>First distance along the (unit, up to rounding) direction at which a point comes within rr of segment a..b (infinity if never).</summary>
        private static double Sweep(Vector3 o, Vector3 d, double rr, Vector3 a, Vector3 b)
        {
            double best = Math.Min(RaySphere(o, d, a, rr), RaySphere(o, d, b, rr));
            var dd = Sub(d, Vector3.zero);
            var ba = Sub(b, a);
            var oa = Sub(o, a);
            double baba = Dot(ba, ba), bard = Dot(ba, dd), baoa = Dot(ba, oa);
            double qa = baba * Dot(dd, dd) - bard * bard;
            if (baba > 1e-12 && qa > 1e-12 * baba)
            {
                // The infinite cylinder around the segment, kept where the touch lies between the ends.
                double qb = baba * Dot(dd, oa) - baoa * bard;
                double qc = baba * Dot(oa, oa) - baoa * baoa - rr * rr * baba;
                double h = qb * qb - qa * qc;
                if (h >= 0)
                {
                    double t = (-qb - Math.Sqrt(h)) / qa;
                    double y = baoa + t * bard;
                    if (t >= -1e-6 && y >= 0 && y <= baba)
                    {
                        best = Math.Min(best, Math.Max(0, t));
                    }
                }
            }
            return best;
        }

        private static double RaySphere(Vector3 o, Vector3 d, Vector3 c, double rr)
        {
            var dd = Sub(d, Vector3.zero);
            var oc = Sub(o, c);
            double a = Dot(dd, dd), b = Dot(dd, oc);
            double h = b * b - a * (Dot(oc, oc) - rr * rr);
            double t = h >= 0 && a > 0 ? (-b - Math.Sqrt(h)) / a : -1;
            return t >= -1e-6 ? Math.Max(0, t) : double.PositiveInfinity;
        }

        private static (double, double, double) Sub(Vector3 a, Vector3 b)
        {
            return ((double)a.x - b.x, (double)a.y - b.y, (double)a.z - b.z);
        }

        private static double Dot((double x, double y, double z) a, (double x, double y, double z) b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        private static double Dot(Vector3 a, Vector3 b)
        {
            return (double)a.x * b.x + (double)a.y * b.y + (double)a.z * b.z;
        }

        /// <summary>The closest points c1 on p1..q1 and c2 on p2..q2 (Ericson, Real-Time Collision Detection 5.1.9).</summary>
        private static void ClosestPoints(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            double a = Dot(d1, d1), e = Dot(d2, d2), f = Dot(d2, r);
            double s = 0, t = 0;
            if (a <= 1e-12 && e > 1e-12)
            {
                t = Clamp01(f / e);
            }
            else if (a > 1e-12)
            {
                double c = Dot(d1, r);
                if (e <= 1e-12)
                {
                    s = Clamp01(-c / a);
                }
                else
                {
                    double b = Dot(d1, d2), denom = a * e - b * b;
                    s = denom > 1e-12 * a * e ? Clamp01((b * f - c * e) / denom) : 0;
                    t = (b * s + f) / e;
                    if (t < 0)
                    {
                        t = 0;
                        s = Clamp01(-c / a);
                    }
                    else if (t > 1)
                    {
                        t = 1;
                        s = Clamp01((b - c) / a);
                    }
                }
            }
            c1 = p1 + d1 * (float)s;
            c2 = p2 + d2 * (float)t;
        }

        private static double Clamp01(double v)
        {
            return v < 0 ? 0 : v > 1 ? 1 : v;
        }

        /// <summary>
        /// One fixed step: moves every awake, non-kinematic body, then finds the overlapping collider pairs
        /// (at least one side with a body) and sends Enter/Stay/Exit messages once all pairs are known.
        /// </summary>
        internal static void Simulate(float dt)
        {
            foreach (Rigidbody body in new List<Rigidbody>(World.ActiveComponents<Rigidbody>()))
            {
                body.Step(dt);
            }

            var colliders = new List<Collider>();
            foreach (Collider col in World.ActiveComponents<Collider>())
            {
                if (col.enabled)
                {
                    colliders.Add(col);
                }
            }

            var now = new Dictionary<(Collider, Collider), bool>();
            var messages = new List<(GameObject, string, object)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider x = colliders[i];
                Rigidbody xBody = x.attachedRigidbody;
                x.GetWorldShape(out Vector3 xa, out Vector3 xb, out float xr);
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider y = colliders[j];
                    Rigidbody yBody = y.attachedRigidbody;
                    // Only pairs with the same body are skipped here, and there is no kinematic
                    // check. A kinematic body touching a static collider, or touching another
                    // kinematic body, therefore gets OnCollision messages in this stub, where
                    // Unity sends none for such pairs.
                    if (xBody == yBody)
                    {
                        continue;
                    }
                    y.GetWorldShape(out Vector3 ya, out Vector3 yb, out float yr);
                    ClosestPoints(xa, xb, ya, yb, out Vector3 px, out Vector3 py);
                    Vector3 gap = px - py;
                    float distance = gap.magnitude;
                    if (distance > xr + yr)
                    {
                        continue;
                    }
                    var key = (x, y);
                    bool trigger = x.isTrigger || y.isTrigger;
                    now[key] = trigger;
                    bool stay = touching.TryGetValue(key, out bool wasTrigger);
                    if (stay && wasTrigger != trigger)
                    {
                        QueuePair(messages, x, y, wasTrigger, "Exit", Vector3.zero, false);
                        stay = false;
                    }
                    // The normal points from y towards x; the contact lies midway between the two surfaces.
                    Vector3 normal = distance > 0f ? gap / distance : Vector3.up;
                    // Each touching pair reports this single midpoint as its contact, while Unity
                    // can report several contact points, each with its own normal.
                    Vector3 point = (px - normal * xr + py + normal * yr) * 0.5f;
                    QueuePair(messages, x, y, trigger, stay ? "Stay" : "Enter", point, true);
                }
            }
            foreach (KeyValuePair<(Collider, Collider), bool> pair in touching)
            {
                (Collider x, Collider y) = pair.Key;
                if (!now.ContainsKey(pair.Key) && Live(x) && Live(y))
                {
                    QueuePair(messages, x, y, pair.Value, "Exit", Vector3.zero, false);
                }
            }
            touching = now;

            foreach ((GameObject go, string method, object arg) in messages)
            {
                if (go != null && go.activeInHierarchy)
                {
                    World.SendMessage(go, method, arg);
                }
            }
        }

        private static bool Live(Collider col)
        {
            return col != null && col.enabled && col.gameObject.activeInHierarchy;
        }

        private static void QueuePair(List<(GameObject, string, object)> messages, Collider x, Collider y, bool trigger, string phase, Vector3 point, bool contact)
        {
            Queue(messages, x, y, trigger, phase, contact ? new[] { new ContactPoint(point) } : Array.Empty<ContactPoint>());
            Queue(messages, y, x, trigger, phase, contact ? new[] { new ContactPoint(point) } : Array.Empty<ContactPoint>());
        }

        /// <summary>Queues the message for self's object, and for its body's object when that is another one.</summary>
        private static void Queue(List<(GameObject, string, object)> messages, Collider self, Collider other, bool trigger, string phase, ContactPoint[] contacts)
        {
            Rigidbody mine = self.attachedRigidbody;
            object arg = other;
            if (!trigger)
            {
                Rigidbody theirs = other.attachedRigidbody;
                Vector3 relative = (mine != null ? mine.velocity : Vector3.zero) - (theirs != null ? theirs.velocity : Vector3.zero);
                arg = new Collision(other, theirs, relative, contacts);
            }
            string method = (trigger ? "OnTrigger" : "OnCollision") + phase;
            messages.Add((self.gameObject, method, arg));
            if (mine != null && mine.gameObject != self.gameObject)
            {
                messages.Add((mine.gameObject, method, arg));
            }
        }
    }
}
