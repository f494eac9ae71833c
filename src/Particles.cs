/*
 * Two particle effects, smoke and a ball-hit burst, each supply their tuning to the ParticleSystem
 * base through the InitializeSettings override. Smoke uses ordinary alpha blending and a constant
 * push along +Z, while the ball hit is a short radial burst drawn with additive blending.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;


namespace AdvancedTennis
{
    /// <summary>
    /// A one-second smoke puff whose particles grow from 100-200 to 200-400 in size and do not
    /// spin.
    /// </summary>
    class Smoke_ParticleSystem : ParticleSystem
    {
        public Smoke_ParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "image/particles_smoke";

            settings.MaxParticles = 500;

            settings.Duration = TimeSpan.FromSeconds(1);

            settings.DurationRandomness = 0.3f;

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 200;
            // Gravity points along +Z, the same axis as the 3D scene's depth, so the smoke drifts
            // along Z over its lifetime.
            settings.Gravity = new Vector3(0, 0, 100);
            settings.MinColor = new Color(255, 255, 255, 200);
            settings.MaxColor = new Color(255, 255, 255, 255);
            settings.MinStartSize = 100;
            settings.MaxStartSize = 200;
            settings.MinEndSize = 200;
            settings.MaxEndSize = 400;
            settings.MinRotateSpeed = 0;
            settings.MaxRotateSpeed = 0;

            // SourceAlpha with InverseSourceAlpha is standard alpha blending, so the smoke covers
            // what lies behind it.
            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.InverseSourceAlpha;
        }
    }
    /// <summary>
    /// A bright 0.3-second burst with horizontal speeds up to 2000 and no gravity.
    /// </summary>
    class BallHit_ParticleSystem : ParticleSystem
    {
        public BallHit_ParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "image/particles_ball_hit";

            settings.MaxParticles = 500;

            settings.Duration = TimeSpan.FromSeconds(0.3);

            settings.DurationRandomness = 0.3f;

            // Marked radial, and its minimum colour alpha is 10, so some sparks are nearly
            // transparent.
            settings.isRadial = true;


            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 2000;
            settings.Gravity = new Vector3(0, 0, 0);
            settings.MinColor = new Color(255, 255, 0, 10);
            settings.MaxColor = new Color(255, 255, 200, 255);
            settings.MinStartSize = 200;
            settings.MaxStartSize = 400;
            settings.MinEndSize = 400;
            settings.MaxEndSize = 800;

            settings.SourceBlend = Blend.SourceAlpha;
            // A destination factor of One adds the particle colour to the background, so
            // overlapping sparks brighten rather than cover.
            settings.DestinationBlend = Blend.One;
        }
    }
}
