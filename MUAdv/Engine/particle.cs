/*
 * A single point particle moved by simple Euler integration. Initialize sets every field,
 * including its age, so one Particle object can be reused. Update then advances the particle by a
 * time step, and Active turns false once its age reaches Lifetime.
 */
using System;
using Microsoft.Xna.Framework;

namespace Engine
{
    /// <summary>
    /// Represents a single particle in the particle system.
    /// </summary>
    public class Particle
    {
        public Vector2 Position, Velocity, Acceleration;

        private float lifetime;
        private float timeSinceStart;
        private float scale;
        private float rotation;
        private float rotationSpeed;

        public Particle() { }

        public float Lifetime { get { return lifetime; } set { lifetime = value; } }
        public float TimeSinceStart { get { return timeSinceStart; } set { timeSinceStart = value; } }
        public float Scale { get { return scale; } set { scale = value; } }
        public float Rotation { get { return rotation; } set { rotation = value; } }
        public float RotationSpeed { get { return rotationSpeed; } set { rotationSpeed = value; } }
        /// <summary>
        /// A lifetime of zero or less makes the particle inactive straight after Initialize.
        /// </summary>
        public bool Active { get { return TimeSinceStart < Lifetime; } }

        public void Initialize(Vector2 position, Vector2 velocity, Vector2 acceleration, float lifetime, float scale, float rotationSpeed)
        { 
            Position = position;
            Velocity = velocity;
            Acceleration = acceleration;
            Lifetime = lifetime;
            Scale = scale;
            RotationSpeed = rotationSpeed;

            TimeSinceStart = 0f;
            // The starting angle comes from ParticleHelpers.RandomBetween over 0 to 2π; the
            // rotationSpeed parameter only sets how the angle changes.
            Rotation = ParticleHelpers.RandomBetween(0f, (float)Math.PI * 2.0f);
        }

        public void Update(float dt)
        {
            // Velocity is updated before position, so the new velocity already moves the particle
            // in this step: acceleration (0,10) and dt 0.1 from rest give velocity (0,1) and a
            // move of 0.1.
            Velocity += Acceleration * dt;
            Position += Velocity * dt;
            Rotation += RotationSpeed * dt;
            TimeSinceStart += dt;
        }
    }
}
