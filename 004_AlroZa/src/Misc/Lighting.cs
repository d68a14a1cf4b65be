/*
 * Reads the next LightSource element from an XML reader into a light source. The color attribute
 * is three comma-separated floats parsed with the invariant culture, so "0.5" parses on any
 * locale. If no such element follows, the light source is left unchanged.
 */
using System;
using System.Globalization;
using System.Xml;
using Microsoft.Xna.Framework;
using MiroDor.Graphics;

namespace AlroZa.Misc
{
    public static class Lighting
    {
        public static void ReadDataFromXML(XmlReader reader, ILightSource lightSource)
        {
            if (reader.ReadToFollowing("LightSource"))
            {
                string colorData = reader.GetAttribute("color");
                string[] colors = colorData.Split(',');

                float r = 0, g = 0, b = 0;
                r = float.Parse(colors[0], CultureInfo.InvariantCulture.NumberFormat);
                g = float.Parse(colors[1], CultureInfo.InvariantCulture.NumberFormat);
                b = float.Parse(colors[2], CultureInfo.InvariantCulture.NumberFormat);

                lightSource.Color = new Vector3(r, g, b);

                // The integer intensity becomes the maximum radius, and the current radius starts
                // at that maximum.
                lightSource.MaxRadius = int.Parse(reader.GetAttribute("intensity"));
                lightSource.Radius = lightSource.MaxRadius;
            }
        }
    }
}
