/*
 * Shows up to 25 short-lived floating texts held in parallel arrays used as a ring buffer. AddText
 * writes into the next slot, Update moves every live entry and counts its remaining time down, and
 * Draw renders live entries at their positions, fading over their last 250 ms while blinking. A
 * slot is live while its duration is above zero, and expired slots are skipped until they are
 * overwritten.
 */
using ScreenManagement;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TorteNor;
using AlroZa.Loader;
using MiroDor;

namespace AlroZa.ScreenComponents
{
    public class TextDrawer : ScreenComponent
    {
        private const int MAX_STRINGS = 25;
        private int currentIndex_;
        private string[] stringsToDraw_ = new string[MAX_STRINGS];
        private Vector2[] positions_ = new Vector2[MAX_STRINGS];
        /// <summary>
        /// X and Y give the drift direction, and Z gives the distance moved per Update call.
        /// </summary>
        private Vector3[] floatDirections_ = new Vector3[MAX_STRINGS];
        private int[] drawDurations_ = new int[MAX_STRINGS];

        private SpriteFont font_;


        protected override void Load()
        {
            font_ = Parent.ScreenManager.ContentManager.Load<SpriteFont>("Fonts/nightshade22");
        }

        public void AddText(string text, Vector2 position, Vector3 floatDirection, short duration)
        {
            // The index advances before writing, so the first text lands in slot 1 and slot 0 is
            // used only after the wrap. After 25 additions the next text overwrites a slot even if
            // it is still showing.
            currentIndex_++;
            if (currentIndex_ >= MAX_STRINGS)
            {
                currentIndex_ = 0;
            }

            stringsToDraw_[currentIndex_] = text;
            positions_[currentIndex_] = position;
            floatDirections_[currentIndex_] = floatDirection;
            drawDurations_[currentIndex_] = duration;
        }

        public override void Update(GameTime gameTime)
        {
            Vector2 floatDirection = new Vector2();
            for (int i = 0; i < MAX_STRINGS; i++)
            {
                if (drawDurations_[i] > 0)
                {
                    // Duration counts down in milliseconds and may drop below zero, which ends the
                    // entry. The drift is applied once per call and is not scaled by elapsed time.
                    drawDurations_[i] -= gameTime.ElapsedGameTime.Milliseconds;
                    floatDirection.X = floatDirections_[i].X;
                    floatDirection.Y = floatDirections_[i].Y;
                    positions_[i] += (floatDirection * floatDirections_[i].Z);
                }
            }
        }

        public override void Draw()
        {
            SpriteBatch spritebatch = Parent.ScreenManager.SpriteBatch;
            float colorFactor = 1f;
            bool isBlinking = false;
            Color myColor;
            Color outlineColor;
            Color blinkingColor;
            
            spritebatch.Begin();

            for (int i = 0; i < MAX_STRINGS; i++)
            {
                if (drawDurations_[i] > 0)
                {
                    // RGB is multiplied by the same factor as alpha, which matches premultiplied
                    // blending. With 175 ms left the factor is 0.7, while 250 ms or more gives 1
                    // or above.
                    colorFactor = (float)drawDurations_[i] / 250;
                    myColor = new Color(colorFactor * 0.9f, colorFactor * 0.9f, colorFactor * 1f, colorFactor);
                    blinkingColor = new Color(colorFactor * 0.96f, colorFactor * 0.94f, colorFactor * 0.55f, colorFactor);
                    outlineColor = new Color(0, 0, 0, colorFactor);

                    // Integer division switches the colour every 50 ms: 175/50 is 3, which is odd,
                    // so the base colour is used, and 120/50 is 2, which is even, so the blinking
                    // colour is used.
                    isBlinking = (drawDurations_[i] / 50) % 2 == 0;
                    if (isBlinking)
                    {
                        DrawCenteredText(font_, stringsToDraw_[i], (int)positions_[i].X, (int)positions_[i].Y, blinkingColor, outlineColor, false);
                    }
                    else
                    {
                        DrawCenteredText(font_, stringsToDraw_[i], (int)positions_[i].X, (int)positions_[i].Y, myColor, outlineColor, false);
                    }
                    
                    
                }
            }

            spritebatch.End();
        }
    }
}
