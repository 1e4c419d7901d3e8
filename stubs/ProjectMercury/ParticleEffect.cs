// Stand-in for ProjectMercury 3.x (a particle library that is not available): a particle effect
// read from its content file (Content/Emitters/<name>.xnb, read by ParticleEffectReader) that
// emits a burst of particles flying out from the point it is triggered at.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectMercury
{
    public class ParticleEffect
    {
        static readonly Random _random = new Random();

        internal string TextureAssetName;
        /// <summary>Particles emitted by each Trigger.</summary>
        internal int ReleaseQuantity;
        /// <summary>Life of a particle in seconds.</summary>
        internal float Term;
        /// <summary>Mean speed of a new particle, in units per second.</summary>
        internal float ReleaseSpeed;
        /// <summary>Sprite scale of a particle (1 draws the texture at its own size).</summary>
        internal float ReleaseScale;
        internal Color ReleaseColour;

        internal Texture2D Texture;
        internal List<Particle> Particles;

        /// <summary>The name stored in the effect's content file.</summary>
        public string Name { get; internal set; }

        /// <summary>Makes an empty particle buffer.</summary>
        public void Initialise()
        {
            Particles = new List<Particle>();
        }

        public void LoadContent(ContentManager content)
        {
            Texture = content.Load<Texture2D>(TextureAssetName);
        }

        /// <summary>Emits ReleaseQuantity particles at the position, each in a random direction.</summary>
        public void Trigger(Vector2 position)
        {
            for (int i = 0; i < ReleaseQuantity; i++)
            {
                float angle = (float)(_random.NextDouble() * MathHelper.TwoPi);
                float speed = ReleaseSpeed * (0.5f + (float)_random.NextDouble());
                Particle p;
                p.Position = position;
                p.Velocity = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * speed;
                p.Age = 0;
                Particles.Add(p);
            }
        }

        /// <summary>Moves and ages the particles; those older than Term die.</summary>
        public void Update(float seconds)
        {
            for (int i = Particles.Count - 1; i >= 0; i--)
            {
                Particle p = Particles[i];
                p.Age += seconds;
                if (p.Age >= Term)
                {
                    Particles.RemoveAt(i);
                    continue;
                }
                p.Position += p.Velocity * seconds;
                Particles[i] = p;
            }
        }

        /// <summary>Removes every live particle.</summary>
        public void Terminate()
        {
            Particles.Clear();
        }

        internal struct Particle
        {
            public Vector2 Position;
            public Vector2 Velocity;
            public float Age;
        }
    }

    /// <summary>
    /// Reads a ParticleEffect: Name, TextureAssetName (strings), ReleaseQuantity (int), Term,
    /// ReleaseSpeed, ReleaseScale (floats), ReleaseColour (Color).
    /// </summary>
    public class ParticleEffectReader : ContentTypeReader<ParticleEffect>
    {
        protected override ParticleEffect Read(ContentReader input, ParticleEffect existingInstance)
        {
            return new ParticleEffect
            {
                Name = input.ReadString(),
                TextureAssetName = input.ReadString(),
                ReleaseQuantity = input.ReadInt32(),
                Term = input.ReadSingle(),
                ReleaseSpeed = input.ReadSingle(),
                ReleaseScale = input.ReadSingle(),
                ReleaseColour = input.ReadColor()
            };
        }
    }
}
