// Stand-in for UnityEngine.Rigidbody: plain physics state, moved by Physics.Simulate.
using System;

namespace UnityEngine
{
    /// <summary>Moved by its velocities each fixed step; no gravity and no collision response.</summary>
    public class Rigidbody : Component
    {
        private Vector3 linear;
        private Vector3 angular;
        private bool sleeping;

        /// <summary>Setting it wakes the body.</summary>
        public Vector3 velocity
        {
            get => linear;
            set { linear = value; sleeping = false; }
        }

        /// <summary>In radians per second, world space. Setting it wakes the body.</summary>
        public Vector3 angularVelocity
        {
            get => angular;
            set { angular = value; sleeping = false; }
        }

        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float maxAngularVelocity { get; set; } = 7f;
        public float maxDepenetrationVelocity { get; set; } = 1e32f;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        /// <summary>Stops the body moving until a velocity is set or a force added; the velocities are kept.</summary>
        public void Sleep()
        {
            sleeping = true;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic)
            {
                velocity += Change(force, mode);
            }
        }

        /// <summary>As AddForce on the angular velocity, with the mass standing in for the inertia.</summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic)
            {
                angularVelocity += Change(torque, mode);
            }
        }

        /// <summary>Pushes away from the explosion, falling off linearly to zero at the radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 away = transform.position - explosionPosition;
            float distance = away.magnitude;
            float falloff = explosionRadius > 0f && explosionRadius < float.MaxValue ? 1f - distance / explosionRadius : 1f;
            if (falloff > 0f && distance > 0f)
            {
                AddForce(away / distance * (explosionForce * falloff));
            }
        }

        /// <summary>A force plus the torque it gives about the body's position.</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            AddForce(force);
            AddTorque(Vector3.Cross(position - transform.position, force));
        }

        private Vector3 Change(Vector3 v, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: return v * (Time.fixedDeltaTime / mass);
                default: return v;
            }
        }

        /// <summary>One fixed step: drag, the angular speed cap, then the move and the turn.</summary>
        internal void Step(float dt)
        {
            if (isKinematic || sleeping)
            {
                return;
            }
            linear *= Math.Max(0f, 1f - drag * dt);
            // 0.05 is Unity's default angular drag.
            angular *= Math.Max(0f, 1f - 0.05f * dt);
            float spin = angular.magnitude;
            if (spin > maxAngularVelocity)
            {
                angular *= maxAngularVelocity / spin;
                spin = maxAngularVelocity;
            }
            if (linear.sqrMagnitude > 0f)
            {
                transform.position += linear * dt;
            }
            if (spin > 0f)
            {
                transform.rotation = Quaternion.AngleAxis(spin * dt * (180f / MathF.PI), angular / spin) * transform.rotation;
            }
        }
    }
}
