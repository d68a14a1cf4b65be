/*
 * Shows a menu of power ups taken from PowerUpLoader.PowerUpSignatures. The controlling player
 * moves a highlighted row, and the selected power up goes to the hero given at construction. The
 * list is built once in the constructor, skipping names already listed. Selecting does not close
 * the screen, only cancel does, so several power ups can be taken in one visit.
 */
using System.Collections.Generic;
using TorteNor;
using AlroZa.Creatures;
using AlroZa.Loader;
using MiroDor.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ScreenManagement;

namespace AlroZa.Screens
{
    class PowerUpCenter : GameScreen
    {
        private List<PowerUp> powerUps_ = new List<PowerUp>();
        private int screenTop_ = 175;
        private int selectedIndex_ = 0;
        private Texture2D backgroundPanel_;
        private SpriteFont font_;
        private Hero hero_;

        public PowerUpCenter(Hero hero)
        {
            hero_ = hero;

            bool exists;

            // A signature is skipped if one with the same Name is already listed. The count check
            // passes while 12 or fewer are listed, so up to 13 entries are kept.
            foreach (PowerUp pup in PowerUpLoader.PowerUpSignatures)
            {
                exists = false;

                foreach (PowerUp powerUp in powerUps_)
                {
                    if (powerUp.Name == pup.Name)
                    {
                        exists = true;
                    }
                }

                if (!exists && powerUps_.Count <= 12)
                {
                    powerUps_.Add(pup);
                }
            }
        }

        public override void LoadContent()
        {
            base.LoadContent();

            backgroundPanel_ = TextureGenerator.CreateBorderedPanelTexture(ScreenManager.GraphicsDevice, 500, 500, new Color(0.1f, 0.1f, 0.1f, 0.8f), Color.Khaki, Color.Khaki, 15);
            font_ = ContentManager.Load<SpriteFont>("Fonts/nightshade15");
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passing false for coveredByOtherScreen makes the base update treat this screen as
            // uncovered, even when another screen lies above it.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle screenRectangle = new Rectangle(0, 0, viewport.Width, viewport.Height);

            spriteBatch.Begin();

            // The 500 by 500 panel is centred on (640, 360), spanning y 110 to 610, and the title
            // sits at screenTop_, y 175.
            spriteBatch.Draw(backgroundPanel_, new Vector2(640 - backgroundPanel_.Width / 2, 360 - backgroundPanel_.Height / 2), Color.White);

            TextDrawing.DrawCenteredText(spriteBatch, ScreenManager.Font, "Pick PowerUp", new Vector2(640f, screenTop_), Color.Cyan, Color.Black);

            DrawPowerUpList();

            spriteBatch.End();
        }

        private void DrawPowerUpList()
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // Rows start 60 px below the title and step 25 px, so a full list of 13 ends at y 535,
            // inside the panel.
            int rowY = screenTop_ + 60;
            int verticalSpacer = 25;
            Color col = Color.White;

            for (int i=0; i < powerUps_.Count; i++)
            {
                string name = powerUps_[i].Name;
                // The selected row is drawn red and the others white.
                if (i == selectedIndex_)
                {
                    col = Color.Red;
                }
                else
                {
                    col = Color.White;
                }

                TextDrawing.DrawCenteredText(spriteBatch, font_, name, new Vector2(640f, rowY), col, Color.Black);

                rowY = rowY + verticalSpacer;
            }
        }

        private void ChooseNextPowerUp()
        {
            selectedIndex_++;

            // Wraps from the last row to the first; ChoosePreviousPowerUp wraps the other way,
            // from 0 to the last index.
            if (selectedIndex_ >= powerUps_.Count)
            {
                selectedIndex_ = 0;
            }
        }

        private void ChoosePreviousPowerUp()
        {
            selectedIndex_--;

            if (selectedIndex_ < 0)
            {
                selectedIndex_ = powerUps_.Count - 1;
            }
        }

        private void TakeSelectedPowerUp()
        {
            // Passes the listed entry from the loader's signatures; no copy is made here.
            hero_.TakePowerUp(powerUps_[selectedIndex_], true);
        }

        public override void HandleInput(InputState input)
        {
            // The checks run in the order select, cancel, down, up, and at most one of them acts
            // per call.
            if (input.IsMenuSelect(ControllingPlayer))
            {
                TakeSelectedPowerUp();
                return;
            }
            else if (input.IsMenuCancel(ControllingPlayer))
            {
                ExitScreen();
                return;
            }
            else if (input.IsMenuDown(ControllingPlayer))
            {
                ChooseNextPowerUp();
            }
            else if (input.IsMenuUp(ControllingPlayer))
            {
                ChoosePreviousPowerUp();
            }
        }


    }
}
