/*
 * Draws one of two controls help panels: the gamepad mapping image, or a two-column mouse and
 * keyboard table. HelpCategory picks the panel each time Draw runs. Load must run before Draw,
 * because Draw reads the image size and both fonts. Vertical positions follow TopLeft, while the
 * titles and the image are centred at x 640 in the space set by Resolution's transformation
 * matrix.
 */
using MiroDor.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ScreenManagement;

namespace AlroZa.ScreenComponents
{
    class ControllerHelp : ScreenComponent
    {
        /// <summary>
        /// Selects which panel Draw shows; HelpCategory starts as Gamepad, the enum's zero value.
        /// </summary>
        public enum Category { Gamepad, Keyboard };


        public Vector2 TopLeft { get; set; }
        public Category HelpCategory;

        private Texture2D mapping_;
        private SpriteFont titleFont_;
        private SpriteFont font_;

        protected override void Load()
        {
            mapping_ = Parent.ContentManager.Load<Texture2D>("Graphics/Screens/gamepadMapping");
            titleFont_ = Parent.ContentManager.Load<SpriteFont>("Fonts/nightshade22");
            font_ = Parent.ContentManager.Load<SpriteFont>("Fonts/nightshade18");
        }
   

        public override void Draw()
        {
            SpriteBatch spriteBatch = Parent.ScreenManager.SpriteBatch;

             // The title sits 75 px below TopLeft and the image 50 px below the title. With
             // TopLeft.Y 100 and a 600 px wide image, the title is at y 175 and the image starts
             // at (340, 225).
             int y_pos = (int)TopLeft.Y + 75;
             Rectangle mapRectangle = new Rectangle(640 - mapping_.Width / 2, y_pos + 50, mapping_.Width, mapping_.Height);

            // Both panels draw inside this single batch, which applies the resolution matrix to
            // every position below.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null, Resolution.GetTransformationMatrix());

            if (HelpCategory == Category.Gamepad)
            {
                TextDrawing.DrawCenteredText(spriteBatch, titleFont_, "Gamepad Controls", new Vector2(640f, y_pos), Color.White, Color.Black);
                spriteBatch.Draw(mapping_, mapRectangle, null, Color.White);
            }
            else
            {
                DrawKeyboardHelp(spriteBatch);
            }

            spriteBatch.End();
        }

        private void DrawKeyboardHelp(SpriteBatch spriteBatch)
        {
            // Labels go in a column 190 px right of TopLeft.X and descriptions 525 px right of it.
            // The title uses TopLeft.Y plus 75, the same height as the gamepad title, so both
            // panels line up.
            int xLeft = (int)TopLeft.X;
            int y_pos = (int)TopLeft.Y + 165;
            int y_title = (int)TopLeft.Y + 75;
            int offset_left = xLeft + 190;
            int offset_right = xLeft + 525;

            TextDrawing.DrawCenteredText(spriteBatch, titleFont_, "Mouse/Keyboard Controls", new Vector2(640f, (float)y_title), Color.White, Color.Black);

            TextDrawing.DrawOutlinedText(spriteBatch, font_, "Cursor Keys / WASD", new Vector2(offset_left, y_pos), Color.White, Color.Black);
            TextDrawing.DrawOutlinedText(spriteBatch, font_, "Move Character", new Vector2(offset_right, y_pos), Color.DarkGray, Color.Black);

            // Rows are 60 px apart, so with TopLeft at (0, 0) they fall at y 165, 225, 285, 345
            // and 405.
            y_pos = y_pos + 60;

            TextDrawing.DrawOutlinedText(spriteBatch, font_, "Mouse", new Vector2(offset_left, y_pos), Color.White, Color.Black);
            TextDrawing.DrawOutlinedText(spriteBatch, font_, "Aim", new Vector2(offset_right, y_pos), Color.DarkGray, Color.Black);

            y_pos = y_pos + 60;

            TextDrawing.DrawOutlinedText(spriteBatch, font_, "Left Mouse Button", new Vector2(offset_left, y_pos), Color.White, Color.Black);
            TextDrawing.DrawOutlinedText(spriteBatch, font_, "Fire", new Vector2(offset_right, y_pos), Color.DarkGray, Color.Black);

            y_pos = y_pos + 60;

            TextDrawing.DrawOutlinedText(spriteBatch, font_, "Right Mouse Button", new Vector2(offset_left, y_pos), Color.White, Color.Black);
            TextDrawing.DrawOutlinedText(spriteBatch, font_, "2nd Attack (drains mana)", new Vector2(offset_right, y_pos), Color.DarkGray, Color.Black);

            y_pos = y_pos + 60;

            TextDrawing.DrawOutlinedText(spriteBatch, font_, "Space", new Vector2(offset_left, y_pos), Color.White, Color.Black);
            TextDrawing.DrawOutlinedText(spriteBatch, font_, "Activate Special", new Vector2(offset_right, y_pos), Color.DarkGray, Color.Black);

            // Only 30 px down, so the mana note reads as a second line of the Space row, in the
            // description column alone.
            y_pos = y_pos + 30;

            TextDrawing.DrawOutlinedText(spriteBatch, font_, "(80% mana required)", new Vector2(offset_right, y_pos), Color.DarkGray, Color.Black);

        }
    }
}
