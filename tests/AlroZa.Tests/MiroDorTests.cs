using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiroDor;
using MiroDor.Graphics;
using Xunit;

namespace AlroZa.Tests
{
    public class MiroDorTests
    {
        [Fact]
        public void GetRandomIntegerIncludesBothBounds()
        {
            HashSet<int> seen = new HashSet<int>();
            for (int i = 0; i < 1000; i++)
            {
                int value = BpRandom.GetRandomInteger(1, 4);
                Assert.InRange(value, 1, 4);
                seen.Add(value);
            }
            Assert.Equal(4, seen.Count);
            // An empty range (e.g. SpriteCount 0 gives (0, -1)) answers the lower bound.
            Assert.Equal(0, BpRandom.GetRandomInteger(0, -1));
        }

        [Fact]
        public void ResolutionLetterboxesAndUnprojectInvertsTheMatrix()
        {
            try
            {
                // A 16:10 window: the 16:9 screen fills the width and is centred vertically.
                Resolution.SetScreenSize(1920, 1200);
                Matrix matrix = Resolution.GetTransformationMatrix();
                Assert.Equal(1.5f, matrix.M11);
                Assert.Equal(1.5f, matrix.M22);

                Vector2 virtualPos = new Vector2(100, 700);
                Vector2 windowPos = Vector2.Transform(virtualPos, matrix) + new Vector2(0, 60);
                Assert.Equal(new Vector2(150, 1110), windowPos);
                Assert.Equal(virtualPos, Resolution.Unproject(windowPos));

                // A 4:3 window keeps the 16:9 screen: 1024x576 centred, 96 pixels from the top.
                Resolution.SetScreenSize(1024, 768);
                Assert.Equal(new Vector2(640, 360), Resolution.Unproject(new Vector2(512, 384)));
                Assert.Equal(new Vector2(0, 0), Resolution.Unproject(new Vector2(0, 96)));
            }
            finally
            {
                Resolution.SetScreenSize(1280, 720);
            }
        }

        [Fact]
        public void RemoveIncompatibleCharsDropsWhatTheFontLacks()
        {
            SpriteFont font = CreateFont('*', ' ', '*', 'A', 'B');
            Assert.Equal("AB A", TextDrawing.RemoveIncompatibleChars(font, "Aé\u00dfB A\u4e00", true));
            // Without the flag, a font with a default character can draw everything.
            Assert.Equal("Aé", TextDrawing.RemoveIncompatibleChars(font, "Aé", false));
        }

        /// <summary>
        /// A font without a texture (chars ascending): enough for its character set, no GraphicsDevice needed.
        /// </summary>
        private static SpriteFont CreateFont(char defaultCharacter, params char[] chars)
        {
            List<Rectangle> rects = new List<Rectangle>();
            List<Vector3> kerning = new List<Vector3>();
            foreach (char c in chars)
            {
                rects.Add(new Rectangle(0, 0, 8, 8));
                kerning.Add(new Vector3(0, 8, 0));
            }
            return new SpriteFont(null, rects, rects, new List<char>(chars), 10, 0, kerning, defaultCharacter);
        }
    }
}
