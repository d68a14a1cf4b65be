/*
 * Shows an information image over a background and closes on menu cancel or on any left or right
 * mouse click. Draw puts both textures at the origin through the resolution transform, and during
 * the 0.3 s transitions it fades the back buffer toward black by TransitionPosition.
 */
using System;
using MiroDor;
using MiroDor.Graphics;
using ScreenManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace AlroZa.Screens
{
    class OtherGamesScreen : GameScreen
    {

        public OtherGamesScreen()
        {
            this.TransitionOnTime = TimeSpan.FromSeconds(0.3);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.3);
        }


        public override void LoadContent()
        {
            base.LoadContent();
            background_ = base.ContentManager.Load<Texture2D>("Graphics/Screens/localLobbyBackground");
            gameInfoTexture_ = base.ContentManager.Load<Texture2D>("Graphics/Screens/otherGames");

            smallFont_ = base.ContentManager.Load<SpriteFont>("Fonts/nightshade15");
            backFont_ = base.ContentManager.Load<SpriteFont>("Fonts/nightshade18");
            font_ = base.ContentManager.Load<SpriteFont>("Fonts/nightshade22");
            buttonB_ = base.ContentManager.Load<Texture2D>("Graphics/Buttons/xboxControllerButtonB");
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            SpriteBatch spriteBatch = base.ScreenManager.SpriteBatch;
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null, Resolution.GetTransformationMatrix());

            spriteBatch.Draw(background_, Vector2.Zero, Color.White);
            spriteBatch.Draw(gameInfoTexture_, Vector2.Zero, Color.White);

            spriteBatch.End();
            // TransitionPosition is 0 when the screen is fully shown, so the fade applies only
            // while the screen is transitioning.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(TransitionPosition);
        }

        private void DrawBackButton(SpriteBatch spriteBatch)
        {
            const int screenOffset = 130;
            const float buttonScale = 0.4f;
            // Places the B button relative to the info texture's size: for a 1280x720 texture it
            // lands at (1150, 665), with the label at (1190, 667).
            int buttonPositionX = gameInfoTexture_.Width - screenOffset;
            int buttonPositionY = gameInfoTexture_.Height - 55;
            // Drawn at 0.4 scale with layer depth 1.0, which under BackToFront sorting puts it
            // behind sprites with a lower depth.
            spriteBatch.Draw(buttonB_, new Vector2(buttonPositionX, buttonPositionY), null, Color.White, 0.0f,
                Vector2.Zero, buttonScale, SpriteEffects.None, 1.0f);
            spriteBatch.DrawString(backFont_, "Back", new Vector2(buttonPositionX + 40, buttonPositionY + 2),
                Color.White);
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndexInControl;
            // IsMenuCancel with null accepts the cancel input from any player, and either mouse
            // button also closes the screen.
            if (input.IsMenuCancel(null, out playerIndexInControl) || 
                input.IsNewLeftMouseButtonPress() ||
                input.IsNewRightMouseButtonPress())
            {
                ExitScreen();
            }
        }

        readonly Vector2 panelTopLeft_ = new Vector2(325, 80);
        readonly Color panelColor_ = new Color(0.2f, 0.2f, 0.2f, 0.75f);

        private Texture2D background_;
        private Texture2D gameInfoTexture_;
        Texture2D buttonB_;

        SpriteFont smallFont_;
        SpriteFont backFont_;
        SpriteFont font_;
    }

}
