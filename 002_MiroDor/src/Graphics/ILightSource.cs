
/*
 * Describes a light's position, strength, reach, color and attenuation coefficients, so lighting
 * code can treat every light source the same way.
 */
using MiroDor.Graphics;
using Microsoft.Xna.Framework;

namespace MiroDor.Graphics
{
    public interface ILightSource
    {
        Vector3 Position { get; set; }
        float Intensity { get; set; }
        int Radius { get; set; }
        int MaxRadius { get; set; }
        Vector3 Color { get; set; }
        TAttenuation Attenuation { get; set; }
    }

    public struct TAttenuation
    {
        public float Constant;
        public float Linear;
        public float Quadratic;
    }
}
