/*
 * Keeps short-lived particles in a fixed array and draws each one as a screen sprite placed by
 * projecting its 3D position through the camera. Subclasses fill ParticleSettings in
 * InitializeSettings, which Initialize calls before sizing the array. AddParticle stores only a
 * particle's start state; Draw works out its place, size, spin and fade from its age. Update just
 * advances the clock and drops expired particles, so a system that is not updated keeps its
 * particles frozen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace AdvancedTennis
{
    /// <summary>
    /// A game component that keeps up to MaxParticles particles: AddParticle starts one, Update
    /// ages them and removes those past their lifetime, Draw shows each as its settings' texture,
    /// seen through the camera given by SetCamera.
    /// </summary>
    public abstract class ParticleSystem : DrawableGameComponent
    {
        struct Particle
        {
            public Vector3 Position;
            public Vector3 Velocity;
            /// <summary>
            /// Measured on now_seconds, which starts at 0 and advances only in Update.
            /// </summary>
            public double BornSeconds;
            public double LifeSeconds;
            public float StartSize, EndSize, RotateSpeed;
            public Color Color;
        }

        ParticleSettings settings = new ParticleSettings();
        ContentManager content;
        Texture2D texture;
        SpriteBatch spriteBatch;
        Particle[] particles;
        int particle_count;
        double now_seconds;
        Random random = new Random();
        /// <summary>
        /// Identity until SetCamera is called.
        /// </summary>
        Matrix view = Matrix.Identity;
        Matrix projection = Matrix.Identity;

        protected ParticleSystem(Game game, ContentManager content)
            : base(game)
        {
            this.content = content;
        }

        protected abstract void InitializeSettings(ParticleSettings settings);

        public override void Initialize()
        {
            InitializeSettings(settings);
            // The size is fixed from here on.
            particles = new Particle[settings.MaxParticles];
            base.Initialize();
        }

        protected override void LoadContent()
        {
            texture = content.Load<Texture2D>(settings.TextureName);
            spriteBatch = new SpriteBatch(GraphicsDevice);
        }

        public int ParticleCount
        {
            get { return particle_count; }
        }

        public void SetCamera(Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
        }

        float Between(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        /// <summary>
        /// Starts a particle at position; it moves with velocity plus a random push of the
        /// settings' horizontal speed. When the system is full the particle is dropped.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            // When the array is full, the new particle is dropped.
            if (particle_count == particles.Length)
                return;

            double angle = random.NextDouble() * Math.PI * 2;
            // For a radial system, climb is the asin of a uniform value in -1..1, so the z part is
            // uniform and directions spread evenly over a sphere. Otherwise the push lies flat in
            // x-y.
            double climb = settings.isRadial ? Math.Asin(random.NextDouble() * 2 - 1) : 0;
            float speed = Between(settings.MinHorizontalVelocity, settings.MaxHorizontalVelocity);
            Vector3 push = new Vector3((float)(Math.Cos(angle) * Math.Cos(climb)),
                (float)(Math.Sin(angle) * Math.Cos(climb)), (float)Math.Sin(climb));

            Particle p = new Particle();
            p.Position = position;
            p.Velocity = velocity + push * speed;
            p.BornSeconds = now_seconds;
            // The lifetime is shortened by up to DurationRandomness; for example, 1 s with 0.5
            // gives 0.5 to 1 s.
            p.LifeSeconds = settings.Duration.TotalSeconds * (1 - random.NextDouble() * settings.DurationRandomness);
            p.StartSize = Between(settings.MinStartSize, settings.MaxStartSize);
            p.EndSize = Between(settings.MinEndSize, settings.MaxEndSize);
            p.RotateSpeed = Between(settings.MinRotateSpeed, settings.MaxRotateSpeed);
            // One mix for all four channels keeps the colour on the line between MinColor and
            // MaxColor.
            float mix = (float)random.NextDouble();
            Color min = settings.MinColor, max = settings.MaxColor;
            p.Color = new Color((int)(min.R + mix * (max.R - min.R)), (int)(min.G + mix * (max.G - min.G)),
                (int)(min.B + mix * (max.B - min.B)), (int)(min.A + mix * (max.A - min.A)));
            particles[particle_count++] = p;
        }

        public override void Update(GameTime gameTime)
        {
            now_seconds += gameTime.ElapsedGameTime.TotalSeconds;

            // Survivors are compacted to the front, in order, without reallocating.
            int kept = 0;
            for (int i = 0; i < particle_count; i++)
                if (now_seconds - particles[i].BornSeconds < particles[i].LifeSeconds)
                    particles[kept++] = particles[i];
            particle_count = kept;
        }

        public override void Draw(GameTime gameTime)
        {
            if (particle_count == 0)
                return;

            Viewport viewport = GraphicsDevice.Viewport;
            // A destination blend of One is drawn additively; anything else is drawn as alpha
            // blend.
            SpriteBlendMode blend = (settings.DestinationBlend == Blend.One) ? SpriteBlendMode.Additive
                                                                            : SpriteBlendMode.AlphaBlend;
            spriteBatch.Begin(blend, SpriteSortMode.FrontToBack, SaveStateMode.SaveState, Matrix.Identity);
            for (int i = 0; i < particle_count; i++)
            {
                Particle p = particles[i];
                float age = (float)(now_seconds - p.BornSeconds);
                float life = age / (float)p.LifeSeconds;
                // The position comes from the start place, velocity and gravity at this age; no
                // motion is stored per frame.
                Vector3 at = p.Position + p.Velocity * age + settings.Gravity * (0.5f * age * age);
                float size = p.StartSize + (p.EndSize - p.StartSize) * life;

                // Projecting the centre and a point size units above it gives the sprite's
                // on-screen size, at least 1 pixel. For example, at half its life a particle
                // between start size 100 and end size 300 is 200 units tall.
                Vector3 centre = viewport.Project(at, projection, view, Matrix.Identity);
                Vector3 top = viewport.Project(at + new Vector3(0, 0, size), projection, view, Matrix.Identity);
                // Depth outside 0..1 means the particle is behind the camera or past the far
                // plane, so it is skipped.
                if (centre.Z < 0 || centre.Z > 1)
                    continue;
                int pixels = Math.Max(1, (int)Math.Abs(centre.Y - top.Y));

                Color faded = p.Color;
                // Alpha fades linearly to 0 at the end of the particle's life.
                faded.A = (byte)(p.Color.A * (1 - life));
                // The rotation is RotateSpeed times age, and the projected depth feeds the
                // FrontToBack sort.
                spriteBatch.Draw(texture, new Rectangle((int)centre.X, (int)centre.Y, pixels, pixels), null, faded,
                    p.RotateSpeed * age, new Vector2(texture.Width / 2f, texture.Height / 2f), SpriteEffects.None, centre.Z);
            }
            spriteBatch.End();
        }
    }
}
