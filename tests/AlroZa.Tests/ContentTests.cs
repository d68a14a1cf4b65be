using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using AlroZa.Misc;
using ParticleEngine;
using SpriteSheetRuntime;
using Xunit;

namespace AlroZa.Tests
{
    /// <summary>
    /// Checks the content built from 004_AlroZa/Content/Content.mgcb without a graphics device:
    /// the files the code loads, the sprite names in the sheets, and the XML assets.
    /// </summary>
    public class ContentTests
    {
        #region Fields

        private static readonly string Root = FindRoot();
        private static readonly string ContentDir = Path.Combine(Root, "004_AlroZa", "Content", "bin", "DesktopGL", "Content");
        private static readonly string DataDir = Path.Combine(Root, "004_AlroZa", "Content", "Data");

        /// <summary>
        /// A literal asset name passed to Load&lt;T&gt;, SetStandardFont or a game object manager.
        /// </summary>
        private static readonly Regex AssetCall = new Regex(@"(?:Load<\w+>|SetStandardFont|GameObjectManager(?:<\w+>)?)\s*\(\s*(?:\w+\s*,\s*)?@?""([^""]+)""");

        #endregion

        #region Tests

        [Fact]
        public void EveryAssetTheCodeLoadsIsBuilt()
        {
            List<string> names = new[] { "001_TorteNor", "003_ScreenManagement", "004_AlroZa", "ParticleEngine" }
                .SelectMany(part => Directory.GetFiles(Path.Combine(Root, part, "src"), "*.cs", SearchOption.AllDirectories))
                .SelectMany(file => AssetCall.Matches(File.ReadAllText(file)).Select(m => m.Groups[1].Value))
                .Distinct().ToList();

            Assert.True(names.Count > 50);
            Assert.DoesNotContain(names, name => !File.Exists(Path.Combine(ContentDir, name + ".xnb")));
        }

        [Fact]
        public void SheetsHoldEveryNameTheDataAndCodeAsk()
        {
            XDocument data = XDocument.Load(Path.Combine(DataDir, "creatureData.xml"));
            Dictionary<int, XElement> animations = data.Descendants("Animation").ToDictionary(a => (int)a.Attribute("id"));
            Func<int, int> lastFrame = id => ((int?)animations[id].Attribute("frameOffset") ?? 0) + (int)animations[id].Attribute("frameCount") - 1;

            // Creatures: sprite name + every frame of their animations; heroes also shift by 6 twice.
            foreach (XElement creature in data.Descendants("Creature"))
            {
                XElement profile = creature.Element("AnimationProfile");
                SpriteSheet sheet = ReadSheet((string)profile.Attribute("spriteSheet"));
                int shift = (int)creature.Attribute("id") >= 1000 ? 12 : 0;
                foreach (string role in new[] { "idle", "walking", "attack", "spawn", "special" })
                {
                    int? id = (int?)profile.Attribute(role);
                    if (id.HasValue && animations.ContainsKey(id.Value))
                    {
                        sheet.SourceRectangle((string)profile.Attribute("spriteName") + (lastFrame(id.Value) + shift));
                    }
                }
            }

            // Projectiles: one frame block per damage level.
            SpriteSheet projectiles = ReadSheet("projectiles");
            foreach (int id in data.Descendants("Projectile").Select(p => (int)p.Attribute("animationId")).Where(id => id != 0))
            {
                projectiles.SourceRectangle((string)animations[id].Attribute("spriteName") + (20 * (int)animations[id].Attribute("frameCount")));
            }

            // Power-ups, and the frames TorteNor names in code.
            SpriteSheet gameObjects = ReadSheet("gameObjects");
            foreach (XElement powerUp in XDocument.Load(Path.Combine(DataDir, "PowerUps.xml")).Descendants("Powerup"))
            {
                int id = (int)powerUp.Attribute("animationId");
                gameObjects.SourceRectangle((string)animations[id].Attribute("spriteName") + lastFrame(id));
            }
            foreach (string name in new[] { "bomb3", "overlordbomb3", "trap3", "priestess_nova0" })
            {
                gameObjects.SourceRectangle(name);
            }
            ReadSheet("groundpatches/groundpatches").SourceRectangle("earth06");
            ReadSheet("deco/layer1").SourceRectangle("grassbunch11");
            ReadSheet("playerCircles").SourceRectangle(3);
        }

        [Fact]
        public void XmlAssetsLoadThroughTheContentManager()
        {
            ContentManager content = new ContentManager(new GameServiceContainer(), ContentDir);

            // The systems the code names, and the effects the creature data names.
            XDocument data = XDocument.Load(Path.Combine(DataDir, "creatureData.xml"));
            IEnumerable<string> systems = new[] { "fogSystem", "borderFogSystem", "healingAura", "flamethrowerSystem" }
                .Concat(data.Descendants().Attributes().Where(a => a.Name.LocalName.EndsWith("Effect") || a.Name == "effect")
                    .SelectMany(a => a.Value.Split(',')));
            foreach (string system in systems.Distinct())
            {
                ParticleSystemSettings settings = content.Load<ParticleSystemSettings>("Graphics/Particles/AirSystems/" + system);
                Assert.True(File.Exists(Path.Combine(ContentDir, settings.TextureName + ".xnb")), system);
            }

            // The whole folder at once, keyed by asset name.
            Assert.Contains("fogSystem", content.LoadContent<ParticleSystemSettings>("Graphics/Particles/AirSystems").Keys);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The repository root: two folders above this source file.
        /// </summary>
        private static string FindRoot([CallerFilePath] string sourceFile = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(sourceFile), "..", ".."));
        }

        /// <summary>
        /// Reads a built sheet's rectangles and names (the texture needs a device and is left out).
        /// </summary>
        private static SpriteSheet ReadSheet(string name)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(Path.Combine(ContentDir, "Graphics", "Spritesheets", name + ".xnb"))))
            {
                reader.ReadBytes(10); // "XNB", platform, version, flags (uncompressed), file size
                int readerCount = reader.Read7BitEncodedInt();
                for (int i = 0; i < readerCount; i++)
                {
                    reader.ReadString();
                    reader.ReadInt32();
                }
                reader.Read7BitEncodedInt(); // shared resources
                reader.Read7BitEncodedInt(); // reader of the sheet
                List<Rectangle> rectangles;
                Dictionary<string, int> names;
                SpriteSheetReader.ReadSprites(reader, out rectangles, out names);
                return new SpriteSheet(null, rectangles, names);
            }
        }

        #endregion
    }
}
