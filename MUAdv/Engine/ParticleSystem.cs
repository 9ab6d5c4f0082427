using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Engine
{
    public static class ParticleHelpers
    {
        private static readonly Random random = new Random();

        public static float RandomBetween(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }
    }

    /// <summary>
    /// What one effect emits: particles per effect, speed in pixels per second, acceleration,
    /// lifetime in seconds, scale and rotation speed (radians per second, either way).
    /// </summary>
    class ParticleSettings
    {
        public int minNum, maxNum;
        public float minSpeed, maxSpeed;
        public Vector2 acceleration;
        public float minLifetime, maxLifetime, minScale, maxScale, rotationSpeed;
        public BlendState blend;

        public ParticleSettings(int minN, int maxN, float minS, float maxS, Vector2 acc, float minL, float maxL, float minSc, float maxSc, float rot, BlendState bl)
        {
            minNum = minN; maxNum = maxN;
            minSpeed = minS; maxSpeed = maxS;
            acceleration = acc;
            minLifetime = minL; maxLifetime = maxL;
            minScale = minSc; maxScale = maxSc;
            rotationSpeed = rot;
            blend = bl;
        }

        // The effects the game names. The texture of each is the content "particles/" + name.
        public static readonly Dictionary<string, ParticleSettings> byName = new Dictionary<string, ParticleSettings>
        {
            { "BoostSettings", new ParticleSettings(1, 2, 10, 40, Vector2.Zero, 0.3f, 0.5f, 0.3f, 0.6f, 2f, BlendState.Additive) },
            { "JewelSettings", new ParticleSettings(8, 12, 60, 160, Vector2.Zero, 0.4f, 0.8f, 0.3f, 0.7f, 3f, BlendState.Additive) },
            { "skullsSettings", new ParticleSettings(5, 8, 30, 100, new Vector2(0, -40), 1f, 2f, 0.5f, 1f, 1f, BlendState.AlphaBlend) },
            { "cloudPuffSettings", new ParticleSettings(3, 5, 10, 40, Vector2.Zero, 0.5f, 1f, 0.6f, 1f, 1f, BlendState.AlphaBlend) },
            { "snowSettings", new ParticleSettings(1, 1, 0, 10, new Vector2(0, 30), 8f, 10f, 0.2f, 0.5f, 1f, BlendState.AlphaBlend) },
            { "bombFuseFire", new ParticleSettings(1, 2, 10, 30, new Vector2(0, -60), 0.2f, 0.4f, 0.2f, 0.4f, 2f, BlendState.Additive) },
            { "rainSettings", new ParticleSettings(1, 1, 0, 0, new Vector2(0, 800), 1.2f, 1.5f, 0.5f, 0.8f, 0f, BlendState.AlphaBlend) },
            { "loseDiamondsSettings", new ParticleSettings(10, 10, 100, 250, new Vector2(0, 400), 1f, 1.5f, 0.5f, 0.8f, 3f, BlendState.AlphaBlend) },
            { "snowStepSettings", new ParticleSettings(3, 5, 40, 100, new Vector2(0, 200), 0.3f, 0.6f, 0.2f, 0.4f, 1f, BlendState.AlphaBlend) },
        };
    }

    /// <summary>
    /// Emits, moves and draws the particles of one named effect, on top of the game, with the
    /// given transform.
    /// </summary>
    public class ParticleSystem : DrawableGameComponent
    {
        private readonly string settingsName;
        private readonly ParticleSettings settings;
        private readonly List<Particle> particles;
        private readonly Matrix transform;
        private SpriteBatch spriteBatch;
        private Texture2D texture;
        private Vector2 origin;
        private bool paused;
        private int minNum, maxNum;
        private float minAngle = 0, maxAngle = 360; //emission directions, in degrees

        /// <summary>
        /// howManyEffects sizes the pool for that many effects at once; it grows if more are
        /// alive.
        /// </summary>
        public ParticleSystem(Game game, string settingsName, int howManyEffects, Matrix transform) : base(game)
        {
            this.settingsName = settingsName;
            this.transform = transform;
            settings = ParticleSettings.byName[settingsName];
            minNum = settings.minNum;
            maxNum = settings.maxNum;
            particles = new List<Particle>(howManyEffects * maxNum);
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            texture = Game.Content.Load<Texture2D>("particles/" + settingsName);
            origin = new Vector2(texture.Width / 2f, texture.Height / 2f);
        }

        public void AddParticles(Vector2 where, Vector2 velocity)
        {
            AddParticles(where, velocity, 1f);
        }

        /// <summary>
        /// Each particle leaves at velocity plus a random speed of the settings times spread, in
        /// a random direction between the angles: spread 0 sends them all at velocity.
        /// </summary>
        public void AddParticles(Vector2 where, Vector2 velocity, float spread)
        {
            int count = (int)ParticleHelpers.RandomBetween(minNum, maxNum + 1);
            int j = 0;
            for (int i = 0; i < count; i++)
            {
                // Spent particles are reused before the pool grows.
                while (j < particles.Count && particles[j].Active)
                    j++;
                if (j == particles.Count)
                    particles.Add(new Particle());
                float angle = MathHelper.ToRadians(ParticleHelpers.RandomBetween(minAngle, maxAngle));
                Vector2 direction = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
                particles[j].Initialize(where, velocity + direction * ParticleHelpers.RandomBetween(settings.minSpeed, settings.maxSpeed) * spread,
                    settings.acceleration, ParticleHelpers.RandomBetween(settings.minLifetime, settings.maxLifetime),
                    ParticleHelpers.RandomBetween(settings.minScale, settings.maxScale), ParticleHelpers.RandomBetween(-settings.rotationSpeed, settings.rotationSpeed));
            }
        }

        /// <summary>
        /// Shifts every particle; with wrap, those leaving 0..width come back on the other side.
        /// </summary>
        public void MoveParticles(Vector2 move, bool wrap, float width)
        {
            foreach (Particle p in particles)
            {
                p.Position += move;
                if (wrap && p.Position.X < 0)
                    p.Position.X += width;
                else if (wrap && p.Position.X > width)
                    p.Position.X -= width;
            }
        }

        /// <summary>
        /// Nudges every particle by a random amount within the ranges: its velocity when
        /// toVelocity, else its position.
        /// </summary>
        public void MoveParticlesRandom(float minX, float maxX, float minY, float maxY, ref Random random, bool toVelocity)
        {
            foreach (Particle p in particles)
            {
                Vector2 nudge = new Vector2(minX + (float)random.NextDouble() * (maxX - minX), minY + (float)random.NextDouble() * (maxY - minY));
                if (toVelocity)
                    p.Velocity += nudge;
                else
                    p.Position += nudge;
            }
        }

        public void setPause(bool pause)
        {
            paused = pause;
        }

        public void pauseToggle()
        {
            paused = !paused;
        }

        /// <summary>
        /// Directions of the next particles, in degrees: 0 is right, 90 down.
        /// </summary>
        public void setAngles(float min, float max)
        {
            minAngle = min;
            maxAngle = max;
        }

        /// <summary>
        /// Exactly this many particles per effect from now on.
        /// </summary>
        public void setParticlesNumberLimits(int number)
        {
            minNum = number;
            maxNum = number;
        }

        public override void Update(GameTime gameTime)
        {
            if (paused)
                return;
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            foreach (Particle p in particles)
                if (p.Active)
                    p.Update(dt);
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, settings.blend, null, null, null, null, transform);
            foreach (Particle p in particles)
            {
                if (!p.Active)
                    continue;
                // Over its life a particle fades in and out (full at half life) and grows from
                // 3/4 to its full scale.
                float life = p.TimeSinceStart / p.Lifetime;
                spriteBatch.Draw(texture, p.Position, null, Color.White * (4 * life * (1 - life)), p.Rotation, origin,
                    p.Scale * (0.75f + 0.25f * life), SpriteEffects.None, 0f);
            }
            spriteBatch.End();
        }
    }
}
