using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

namespace ContentPipeline
{
    /// <summary>
    /// Makes a blank sprite sheet from a short description (".sheet" file), one directive a line:
    ///   cell W H                 size of every sprite cell (default 64 64)
    ///   color R G B A            fill colour of the cells
    ///   cells N                  N cells used by index only
    ///   names tok ...            one cell per token; "bomb{0-3}" names bomb0..bomb3 in one cell
    ///   creatures KEY FILE       one cell per creature whose AnimationProfile@spriteSheet is KEY, named
    ///                            spriteName + every frame its animations reach (plus the heroes' shifts)
    ///   animations FILE          one cell per Animation@spriteName, named spriteName + each frame
    ///   projectiles FILE         the projectiles' animations with every damage-level frame block
    /// FILE is the game data XML (Content/Data/creatureData.xml), relative to the .sheet file.
    /// </summary>
    [ContentImporter(".sheet", DisplayName = "Blank Sprite Sheet Importer", DefaultProcessor = "PassThroughProcessor")]
    public class SpriteSheetImporter : ContentImporter<SpriteSheetContent>
    {
        #region Fields

        /// <summary>
        /// Frames past an animation's last frame that creatures may show: Hero shifts by 6 while
        /// shooting and by 6 more while the mage's flamethrower runs.
        /// </summary>
        private const int CreatureFrameShift = 12;

        /// <summary>
        /// Damage levels a projectile may reach: Weapon.DamageLevel is a byte.
        /// </summary>
        private const int DamageLevels = 256;

        #endregion

        #region Import

        /// <summary>
        /// Reads the description, collects the names and paints the sheet.
        /// </summary>
        public override SpriteSheetContent Import(string filename, ContentImporterContext context)
        {
            int cellWidth = 64, cellHeight = 64;
            Color fill = new Color(96, 96, 96, 255);
            List<List<string>> cells = new List<List<string>>();
            string folder = Path.GetDirectoryName(Path.GetFullPath(filename));

            foreach (string rawLine in File.ReadAllLines(filename))
            {
                string[] parts = rawLine.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                {
                    continue;
                }
                switch (parts[0])
                {
                    case "cell":
                        cellWidth = Int(parts[1]);
                        cellHeight = Int(parts[2]);
                        break;
                    case "color":
                        fill = new Color(Int(parts[1]), Int(parts[2]), Int(parts[3]), Int(parts[4]));
                        break;
                    case "cells":
                        for (int i = 0; i < Int(parts[1]); i++)
                        {
                            cells.Add(new List<string>());
                        }
                        break;
                    case "names":
                        foreach (string token in parts.Skip(1))
                        {
                            cells.Add(Expand(token));
                        }
                        break;
                    case "creatures":
                        cells.AddRange(CreatureCells(LoadData(folder, parts[2], context), parts[1]));
                        break;
                    case "animations":
                        cells.AddRange(AnimationCells(LoadData(folder, parts[1], context), false));
                        break;
                    case "projectiles":
                        cells.AddRange(AnimationCells(LoadData(folder, parts[1], context), true));
                        break;
                    default:
                        throw new InvalidContentException("Unknown directive \"" + parts[0] + "\" in " + filename);
                }
            }

            return Paint(cells, cellWidth, cellHeight, fill, filename);
        }

        #endregion

        #region Names from the data

        /// <summary>
        /// Loads a data file and makes the sheet rebuild when it changes.
        /// </summary>
        private static XDocument LoadData(string folder, string relativePath, ContentImporterContext context)
        {
            string path = Path.GetFullPath(Path.Combine(folder, relativePath));
            context.AddDependency(path);
            return XDocument.Load(path);
        }

        /// <summary>
        /// The last frame each animation id reaches (frameOffset + frameCount - 1), and its frame count.
        /// </summary>
        private static Dictionary<int, XElement> Animations(XDocument data)
        {
            Dictionary<int, XElement> animations = new Dictionary<int, XElement>();
            foreach (XElement animation in data.Descendants("Animation"))
            {
                animations[Int((string)animation.Attribute("id"))] = animation;
            }
            return animations;
        }

        /// <summary>
        /// One cell per creature drawn from the sheet with the given key.
        /// </summary>
        private static IEnumerable<List<string>> CreatureCells(XDocument data, string sheetKey)
        {
            Dictionary<int, XElement> animations = Animations(data);
            foreach (XElement profile in data.Descendants("AnimationProfile"))
            {
                if ((string)profile.Attribute("spriteSheet") != sheetKey)
                {
                    continue;
                }
                int lastFrame = 0;
                foreach (string role in new[] { "idle", "walking", "attack", "spawn", "special" })
                {
                    XElement animation;
                    string id = (string)profile.Attribute(role);
                    if (id != null && animations.TryGetValue(Int(id), out animation))
                    {
                        lastFrame = Math.Max(lastFrame, Offset(animation) + Count(animation) - 1);
                    }
                }
                string spriteName = (string)profile.Attribute("spriteName");
                yield return Enumerable.Range(0, lastFrame + CreatureFrameShift + 1).Select(n => spriteName + n).ToList();
            }
        }

        /// <summary>
        /// One cell per named animation; for projectiles, the frames of every damage level.
        /// </summary>
        private static IEnumerable<List<string>> AnimationCells(XDocument data, bool projectiles)
        {
            Dictionary<int, XElement> animations = Animations(data);
            IEnumerable<XElement> used = animations.Values;
            if (projectiles)
            {
                used = data.Descendants("Projectile")
                    .Select(p => Int((string)p.Attribute("animationId")))
                    .Where(id => animations.ContainsKey(id))
                    .Select(id => animations[id]);
            }
            foreach (XElement animation in used)
            {
                string spriteName = (string)animation.Attribute("spriteName");
                if (spriteName == null)
                {
                    continue;
                }
                int frames = projectiles ? DamageLevels * Count(animation) : Offset(animation) + Count(animation);
                yield return Enumerable.Range(0, frames).Select(n => spriteName + n).ToList();
            }
        }

        private static int Offset(XElement animation)
        {
            string offset = (string)animation.Attribute("frameOffset");
            return offset == null ? 0 : Int(offset);
        }

        private static int Count(XElement animation)
        {
            return Math.Max(1, Int((string)animation.Attribute("frameCount")));
        }

        /// <summary>
        /// "bomb{0-3}" gives bomb0, bomb1, bomb2, bomb3; a token without braces gives itself.
        /// </summary>
        private static List<string> Expand(string token)
        {
            Match m = Regex.Match(token, @"^(.*)\{(\d+)-(\d+)\}(.*)$");
            if (!m.Success)
            {
                return new List<string> { token };
            }
            int first = Int(m.Groups[2].Value), last = Int(m.Groups[3].Value);
            return Enumerable.Range(first, last - first + 1).Select(n => m.Groups[1].Value + n + m.Groups[4].Value).ToList();
        }

        private static int Int(string text)
        {
            return int.Parse(text, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Painting

        /// <summary>
        /// Lays the cells out in a square grid and paints each as a blank box.
        /// </summary>
        private static SpriteSheetContent Paint(List<List<string>> cells, int cellWidth, int cellHeight, Color fill, string filename)
        {
            if (cells.Count == 0)
            {
                throw new InvalidContentException("The sheet " + filename + " holds no sprites.");
            }
            int columns = (int)Math.Ceiling(Math.Sqrt(cells.Count));
            int rows = (cells.Count + columns - 1) / columns;

            SpriteSheetContent sheet = new SpriteSheetContent();
            PixelBitmapContent<Color> bitmap;
            sheet.Texture = BlankPainter.MakeTexture(columns * cellWidth, rows * cellHeight, out bitmap);
            sheet.Texture.Identity = new ContentIdentity(filename);

            for (int i = 0; i < cells.Count; i++)
            {
                Rectangle area = new Rectangle((i % columns) * cellWidth, (i / columns) * cellHeight, cellWidth, cellHeight);
                BlankPainter.PaintBox(bitmap, area, Color.Lerp(fill, Color.Black, (i % 3) * 0.15f));
                sheet.Rectangles.Add(area);
                foreach (string name in cells[i])
                {
                    if (!sheet.Names.ContainsKey(name))
                    {
                        sheet.Names.Add(name, i);
                    }
                }
            }
            return sheet;
        }

        #endregion
    }
}
