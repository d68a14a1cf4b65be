/*
 * Checks the built sound and shader content. The audio test plays every effect cue taken from
 * fixed lists and from the data files through a real SoundMaster. It then reads the music names
 * from the bank's bytes and follows a muted fade-out to its stop mode. The effect test parses each
 * built effect's parameter table and checks that the names the game sets carry float or texture
 * types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using AlroZa.Sound;
using Xunit;

namespace AlroZa.Tests
{
    /// <summary>
    /// The generated XACT banks and the GLSL effects, as built into the output's Content folder.
    /// </summary>
    public class ContentEffectsAudioTests
    {
        /// <summary>
        /// Native setenv from the C library; it is called only on Linux.
        /// </summary>
        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        [Fact]
        public void SoundMasterPlaysEveryCueTheCodeAndTheDataAskFor()
        {
            // OpenAL Soft reads its driver from the native environment; its null device needs no sound card.
            if (OperatingSystem.IsLinux())
                setenv("ALSOFT_DRIVERS", "null", 0);
            SoundMaster sound = new SoundMaster();

            string data = Path.Combine(AppContext.BaseDirectory, "Content/Data/");
            // Every soundSet attribute anywhere in the creature data, plus the standard set.
            IEnumerable<string> soundSets = XDocument.Load(data + "creatureData.xml").Descendants()
                .Attributes("soundSet").Select(a => a.Value).Append("standard");
            // Fixed cues come first, then seven suffixed cues per sound set (standard gives
            // standard-special through standard-stomp), then every sound attribute in the power-up
            // data.
            IEnumerable<string> cues = new[] { "wave-start", "heroselect", "select-hero", "priestess-choir",
                "placeExplosive", "starfire", "galaxyfire", "lowhealth", "pickupA", "pickupB", "Nova_Explosion",
                "spikesnap", "explosive", "bomberExplosive", "bomb-gentle", "arrow", "standard-takeshit" }
                .Concat(soundSets.SelectMany(s => new[] { "-special", "-impact", "-splatter", "-appears", "-moan",
                    "-ouch", "-stomp" }.Select(suffix => s + suffix)))
                .Concat(XDocument.Load(data + "PowerUps.xml").Descendants().Attributes("sound").Select(a => a.Value));
            // Distinct plays each cue once even when creatures share a sound set; the test passes
            // only if none of these calls throws.
            foreach (string cue in cues.Distinct())
                sound.PlaySfx(cue, Vector2.Zero);
            sound.PlayLoop("flamethrower", new AudioEmitter());
            sound.StopLoop();
            // The music cues (the generator takes them from the code's PlayMusic calls) from the bank's name table.
            byte[] musicBank = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Content/Music.xsb"));
            // A 32-bit start and a 16-bit length are read from fixed header positions; that span
            // is decoded and split on null characters, with empty parts dropped.
            string[] music = Encoding.UTF8.GetString(musicBank, BitConverter.ToInt32(musicBank, 42),
                BitConverter.ToUInt16(musicBank, 30)).Split('\0', StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, music.Length);
            foreach (string cue in music)
                sound.PlayMusic(cue, false);
            sound.SetMusicVolume(0.5f);
            sound.SetSfxVolume(0.5f);
            sound.Update(new GameTime());

            // Music muted after it has faded in fades out at once and stops.
            sound.PlayMusic(music[0], true);
            for (int i = 0; i < 200; i++)
                sound.Update(new GameTime());
            sound.SetMusicVolume(0);
            sound.FadeOutMusic();
            sound.Update(new GameTime());
            // The private mode_ field is read by reflection; after one update its text must be
            // Stop.
            Assert.Equal("Stop", typeof(SoundMaster).GetField("mode_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sound).ToString());

            // As in XNA, an unknown cue throws.
            Assert.Throws<ArgumentException>(() => sound.PlayMusic("no such cue", false));
        }

        [Fact]
        public void EffectsHoldEveryParameterTheCodeSets()
        {
            string[] sizes = { "screenWidth", "screenHeight", "textureWidth", "textureHeight" };
            // Each effect is listed with the float and texture parameters the code sets on it.
            AssertParameters("SpriteFlash", new[] { "Percentage" }, new string[0]);
            AssertParameters("SelectionFlashToGrey", new[] { "Progress" }, new string[0]);
            AssertParameters("combinedShader", sizes.Append("ambientLight"), new[] { "colorMap", "lightMap" });
            AssertParameters("Lighting", sizes, new string[0]);
        }

        /// <summary>
        /// Reads the parameter table of a built effect (MGFX inside the .xnb) and checks the float and
        /// texture parameters are there with the types SetValue needs.
        /// </summary>
        private static void AssertParameters(string asset, IEnumerable<string> floats, IEnumerable<string> textures)
        {
            byte[] xnb = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Content/Shader/" + asset + ".xnb"));
            // Parsing starts a fixed 10 bytes after the first MGFX marker in the file.
            int start = Encoding.ASCII.GetString(xnb).IndexOf("MGFX") + 10;
            using BinaryReader reader = new BinaryReader(new MemoryStream(xnb, start, xnb.Length - start));
            // The two tables before the parameters are skipped entry by entry, reading only enough
            // to stay aligned.
            for (int c = reader.ReadInt32(); c > 0; c--)
            {
                reader.ReadString();
                reader.ReadInt16();
                reader.ReadBytes(6 * reader.ReadInt32());
            }
            for (int s = reader.ReadInt32(); s > 0; s--)
            {
                reader.ReadBoolean();
                reader.ReadBytes(reader.ReadInt32());
                for (int n = reader.ReadByte(); n > 0; n--)
                {
                    reader.ReadBytes(3);
                    if (reader.ReadBoolean())
                        reader.ReadBytes(20);
                    reader.ReadString();
                    reader.ReadByte();
                }
                reader.ReadBytes(reader.ReadByte());
                for (int n = reader.ReadByte(); n > 0; n--)
                {
                    reader.ReadString();
                    reader.ReadBytes(4);
                }
            }
            Dictionary<string, EffectParameterType> parameters = new Dictionary<string, EffectParameterType>();
            // Each parameter's type byte is kept under its name; a repeated name overwrites the
            // earlier one.
            for (int p = reader.ReadInt32(); p > 0; p--)
            {
                reader.ReadByte();
                EffectParameterType type = (EffectParameterType)reader.ReadByte();
                string name = reader.ReadString();
                reader.ReadString();
                reader.ReadInt32();
                // The element count is the product of two bytes; for example, 1 × 4 for a
                // four-float vector.
                int size = reader.ReadByte() * reader.ReadByte();
                reader.ReadBytes(8);
                // Values follow only for types ordered at or before Single, at 4 bytes per
                // element, so a 1 × 4 float skips 16 bytes.
                if (type <= EffectParameterType.Single)
                    reader.ReadBytes(4 * size);
                parameters[name] = type;
            }
            foreach (string name in floats)
                Assert.Equal(EffectParameterType.Single, parameters.GetValueOrDefault(name));
            foreach (string name in textures)
                Assert.Equal(EffectParameterType.Texture2D, parameters.GetValueOrDefault(name));
            // The value after the parameter table must read 1, which also shows the walk stayed
            // aligned.
            Assert.Equal(1, reader.ReadInt32());
        }
    }
}
