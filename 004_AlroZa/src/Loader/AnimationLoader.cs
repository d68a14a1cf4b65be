/*
 * Reads animation templates from an XML file into a static dictionary keyed by id, and returns
 * them by id. Initialize creates the dictionary and loads the creature data file. It must run
 * before GetAnimationModel or any later Load, and calling it again discards everything loaded
 * before. Lookups return the stored object itself, not a new copy per call.
 */
using System;
using System.Collections.Generic;
using TorteNor;
using System.Xml;
using Microsoft.Xna.Framework;

namespace AlroZa.Loader
{
    static class AnimationLoader
    {
        private static Dictionary<int, Animation> animations_;

        public static void Initialize()
        {
            animations_ = new Dictionary<int, Animation>();

            LoadFromFile("Content/Data/creatureData.xml");
        }

        public static Animation GetAnimationModel(int id)
        {
            if (animations_.ContainsKey(id))
            {
                return animations_[id];
            }

            return null;
        }


        public static void LoadFromFile(string filename)
        {
            using (XmlReader reader = XmlReader.Create(filename))
            {
                Load(reader);
            }
        }

        public static void Load(XmlReader reader)
        {
            // ReadToFollowing moves forward through the whole document, so Animation elements are
            // found at any depth. The loop ends at the end of the input.
            while (reader.ReadToFollowing("Animation"))
            {
                Animation template = new Animation();

                // id, frameCount and frameDuration are required: int.Parse throws on a missing or
                // non-numeric value, and a repeated id makes Dictionary.Add throw.
                template.Id = int.Parse(reader.GetAttribute("id"));
                template.SpriteName = reader.GetAttribute("spriteName");
                if (reader.GetAttribute("spriteSheet") != null)
                        template.SpriteSheet = "Graphics/Spritesheets/" + reader.GetAttribute("spriteSheet");
                if (reader.GetAttribute("frameOffset") != null)
                    template.FrameOffset = int.Parse(reader.GetAttribute("frameOffset"));
                template.FrameCount = int.Parse(reader.GetAttribute("frameCount"));
                template.FrameDuration = int.Parse(reader.GetAttribute("frameDuration"));

                if (reader.GetAttribute("duration") != null)
                {
                    template.Duration = int.Parse(reader.GetAttribute("duration"));
                }

                string frameSizeString = reader.GetAttribute("frameSize");
                string[] parts = null;

                if (frameSizeString != null)
                {
                    // frameSize is written as width x height, so "64x32" gives Vector2(64, 32). A
                    // value without an 'x' has no parts[1] and throws here.
                    parts = frameSizeString.Split('x');
                    template.FrameSize = new Vector2(float.Parse(parts[0]), float.Parse(parts[1]));
                }

                if (reader.GetAttribute("randomLifeTime") != null)
                {
                    template.RandomAnimationLifeTime = bool.Parse(reader.GetAttribute("randomLifeTime"));
                }

                animations_.Add(template.Id, template);
            }
        }
    }
}
