/*
 * Draws the per-player HUDs, a boss health bar and an optional mouse crosshair on top of the game
 * screen. Load creates one HUD for each occupied player slot, registers it as a component of the
 * parent screen, and records in hudSlots_ which slot each HUD belongs to. Draw moves every HUD to
 * its title-safe or normal position each frame before drawing it, then draws the boss bar and the
 * crosshair in one sprite batch. OnRemove takes the HUDs off the parent again. The static
 * GameSettings must be assigned before Draw runs.
 */
using TorteNor;
using AlroZa.Misc;
using ScreenManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace AlroZa.ScreenComponents
{
    class MultiHUD : ScreenComponent
    {
        List<HUD> huds_ = new List<HUD>();
        /// <summary>
        /// Parallel to huds_: hudSlots_[i] is the player slot of huds_[i], which is needed because
        /// empty slots are skipped.
        /// </summary>
        List<int> hudSlots_ = new List<int>();
        public static GameSettings GameSettings;
        public static bool DoDrawCrosshair = false;

        private Texture2D portraits_;
        private Texture2D crosshair_;
        private Vector2[] hudPositions_;
        private Vector2[] safeHudPositions_;
        private Texture2D healthBar_;
        private Texture2D healthBarFrame_;

        protected override void Load()
        {           
            portraits_ = Parent.ContentManager.Load<Texture2D>("Graphics/Screens/portraits");
            crosshair_ = Parent.ContentManager.Load<Texture2D>("Graphics/Screens/crosshair");

            CalculateHudPositions();

            for (int i = 0; i < Constants.MaxPlayers; i++)
            {
                if (PlayerState.Players[i] == null)
                    continue;
                // Slots 2 and 3 are the bottom-row positions, and only they pass mirror as true.
                bool mirror = i > 1 ? true : false;
                huds_.Add(new HUD(PlayerState.Players[i].ControllingHero, hudPositions_[i], mirror));
                hudSlots_.Add(i);
            }

            foreach (HUD hud in huds_)
            {
                Parent.AddComponent(hud);
            }



            // A 2x2 texture that is stretched over the inner bar rectangle in DrawBossStats.
            healthBar_ = MiroDor.Graphics.TextureGenerator.CreatePanelTexture(Parent.ScreenManager.GraphicsDevice,
                                                                               2, 2,
                                                                               new Color(0.4f, 0f, 0f, 0.5f));
            healthBarFrame_ = MiroDor.Graphics.TextureGenerator.CreateBorderedPanelTexture(Parent.ScreenManager.GraphicsDevice,
                                                                                             675, 25, new Color(0f, 0f, 0f, 0.6f), Color.Khaki);



        }

        private void CalculateHudPositions()
        {
            // Positions assume a 1280x720 layout: slots 0 and 1 at top left and top right, slots 2
            // and 3 at bottom left and bottom right. The title-safe set is inset 100 units from
            // the sides instead of 30, and its bottom row sits 60 units above the bottom edge
            // instead of 27.
            int hudWidth = portraits_.Width / 4;

            hudPositions_ = new Vector2[Constants.MaxPlayers];
            safeHudPositions_ = new Vector2[Constants.MaxPlayers];

            safeHudPositions_[0] = new Vector2(100, 30);
            // With a portraits texture 800 wide, hudWidth is 200 and slot 1's x is 1280 - 200 -
            // 100 = 980.
            safeHudPositions_[1] = new Vector2(1280 - hudWidth - 100, 30);

            safeHudPositions_[2] = new Vector2(100, 720 - portraits_.Height - 60);
            safeHudPositions_[3] = new Vector2(1280 - hudWidth - 100, 720 - portraits_.Height - 60);



            hudPositions_[0] = new Vector2(30, 30);
            hudPositions_[1] = new Vector2(1280 - hudWidth - 30, 30);

            hudPositions_[2] = new Vector2(30, 720 - portraits_.Height - 27);
            hudPositions_[3] = new Vector2(1280 - hudWidth - 30, 720 - portraits_.Height - 27);
        }

        public override void Draw()
        {
            // Positions are taken by the player slot each HUD was made for.
            for (int i = 0; i < huds_.Count; i++)
            {
                if (GameSettings.TitleSafeHUD)
                    huds_[i].TopLeft = safeHudPositions_[hudSlots_[i]];
                else
                {
                    huds_[i].TopLeft = hudPositions_[hudSlots_[i]];
                }
                huds_[i].Draw();
            }

            SpriteBatch spriteBatch = Parent.ScreenManager.SpriteBatch;
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null, MiroDor.Graphics.Resolution.GetTransformationMatrix());

            DrawBossStats(spriteBatch);

            if (DoDrawCrosshair)
                DrawCrosshair(spriteBatch);

            spriteBatch.End();
        }

        private void DrawBossStats(SpriteBatch spriteBatch)
        {
            if (Playfield.CreatureManager.CurrentBoss == null)
                return;

            if (Playfield.CreatureManager.CurrentBoss.IsOffPlayfield)
                return;
            var boss = Playfield.CreatureManager.CurrentBoss;

            float lifesRatio = (float)boss.Attributes.Life / boss.Attributes.MaxLife;

            // The frame is centered on x 640 at y 650. The red bar is inset 4 units on each side
            // and scaled by life: with the 675-wide frame a full bar is 667 wide, and at half life
            // it is (int)(0.5 * 667) = 333.
            Rectangle bossFrame = new Rectangle(640 - healthBarFrame_.Width / 2, 650, healthBarFrame_.Width,
                                                healthBarFrame_.Height);
            Rectangle bossHealthBar = new Rectangle(bossFrame.X + 4, bossFrame.Y + 4, (int)(lifesRatio * (bossFrame.Width - 8)),
                                                    bossFrame.Height - 8);

            spriteBatch.Draw(healthBarFrame_, bossFrame, Color.White);
            spriteBatch.Draw(healthBar_, bossHealthBar, Color.White);
        }

        private void DrawCrosshair(SpriteBatch spriteBatch)
        {
            MouseState state = Mouse.GetState();
            Vector2 position = new Vector2(state.X, Mouse.GetState().Y);
            Vector2 origin = new Vector2(crosshair_.Width / 2, crosshair_.Height / 2);
            // With the origin at the texture's center, the middle of the crosshair sits on the
            // mouse position; it is drawn at quarter size.
            spriteBatch.Draw(crosshair_, position, null, Color.White, 0f, origin, 0.25f, SpriteEffects.None, 0);
        }

        public override void OnRemove()
        {
            foreach (HUD hud in huds_)
            {
                Parent.RemoveComponent(hud);
            }
        }
    }


}
