using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AdvancedTennis
{
    /// <summary>
    /// How a ParticleSystem looks and moves; each system fills it in InitializeSettings.
    /// Velocities are per second, sizes are in world units, Gravity is an acceleration.
    /// </summary>
    public class ParticleSettings
    {
        public string TextureName = null;
        public int MaxParticles = 100;
        public TimeSpan Duration = TimeSpan.FromSeconds(1);

        // Each particle lives Duration shortened by up to this fraction.
        public float DurationRandomness = 0;

        // A radial system throws its particles in every direction, not only across the ground.
        public bool isRadial = false;

        public float MinHorizontalVelocity = 0;
        public float MaxHorizontalVelocity = 0;
        public Vector3 Gravity = new Vector3(0, 0, 0);
        public Color MinColor = new Color(255, 255, 255, 255);
        public Color MaxColor = new Color(255, 255, 255, 255);
        public float MinStartSize = 100;
        public float MaxStartSize = 100;
        public float MinEndSize = 100;
        public float MaxEndSize = 100;

        // Radians per second.
        public float MinRotateSpeed = 0;
        public float MaxRotateSpeed = 0;

        public Blend SourceBlend = Blend.SourceAlpha;
        public Blend DestinationBlend = Blend.InverseSourceAlpha;
    }
}
