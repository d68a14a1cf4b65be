/*
 * Shows one hiscore list at a time on a panel over a background and lets the player step through
 * the lists held in the static HiscoresSet. currentIndex_ picks the list. Keyboard and gamepad
 * left and right step without wrapping, while Tab and any mouse click outside the back area step
 * forward and wrap to the first list. Draw lays out the title, rows, arrows and back hint in the
 * virtual resolution space, and mouse positions are unprojected into that same space before hit
 * testing. HiscoresSet must be assigned before the screen is constructed.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;
using MiroDor.Graphics;
using AlroZa.Screens.Menus;
using AlroZa.Misc;

namespace AlroZa.Screens
{
    /// <summary>
    /// The hiscores screen. Allows the player to look at hiscores.
    /// </summary>
    class HiscoresScreen : GameScreen
    {
        #region Variables
        /// <summary>
        /// Index into HiscoresSet.Lists of the list on show, kept within 0..maxIndex_ by the two
        /// choose methods.
        /// </summary>
        private int currentIndex_;
        /// <summary>
        /// Read once in the constructor, so lists added to HiscoresSet afterwards cannot be
        /// reached.
        /// </summary>
        private int maxIndex_;
        private Texture2D background_, panel_, buttonB_, arrow_;
        private SpriteFont backFont_, font_, smallFont_;
        private Vector2 panelTopLeft_;
        private Rectangle backToMenuRectangle_;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the hiscores set of the game.
        /// </summary>
        public static HiscoresSet HiscoresSet { get; set; }
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public HiscoresScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.3);
            TransitionOffTime = TimeSpan.FromSeconds(0.3);

            // Reads the static HiscoresSet, which must already be set; with three lists maxIndex_
            // is 2.
            maxIndex_ = HiscoresSet.Lists.Count - 1;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            background_ = ContentManager.Load<Texture2D>(@"Graphics/Screens/localLobbyBackground");
            backFont_ = ContentManager.Load<SpriteFont>(@"Fonts/nightshade18");
            font_ = ContentManager.Load<SpriteFont>(@"Fonts/nightshade22");
            smallFont_ = ContentManager.Load<SpriteFont>(@"Fonts/nightshade15");
            panel_ = TextureGenerator.CreateBorderedPanelTexture(ScreenManager.GraphicsDevice, 900, 560, Constants.PanelColor, Color.Khaki, Color.Khaki, Constants.PanelFrameSize);
            arrow_ = ContentManager.Load<Texture2D>(@"Graphics/Screens/arrow");
            buttonB_ = ContentManager.Load<Texture2D>(@"Graphics/Buttons/xboxControllerButtonB");

            // Centres the 900 by 560 panel in the virtual viewport.
            panelTopLeft_ = new Vector2(Constants.ViewportWidth / 2 - panel_.Width / 2, Constants.ViewportHeight / 2 - panel_.Height / 2);
            // The click area for Back is 50 pixels square and sits 10 pixels left of and above
            // where DrawBackButton places the button, both measured from the background's
            // bottom-right corner.
            backToMenuRectangle_ = new Rectangle(background_.Width - 140, background_.Height - 65, 50, 50);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // The resolution matrix lets every position use Constants.ViewportWidth and ViewportHeight
            // whatever the window size.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null, Resolution.GetTransformationMatrix());

            spriteBatch.Draw(background_, Vector2.Zero, Color.White);

            spriteBatch.Draw(panel_, panelTopLeft_, Color.White);

            DrawScoreList(spriteBatch);

            DrawArrows(spriteBatch);

            DrawBackButton(spriteBatch);

            spriteBatch.End();

            // While the screen is transitioning, the back buffer is darkened in proportion to
            // TransitionPosition.
            if (TransitionPosition > 0)
            {
                ScreenManager.FadeBackBufferToBlack(TransitionPosition);
            }
        }
        /// <summary>
        /// Draws the scorelist.
        /// </summary>
        private void DrawScoreList(SpriteBatch spriteBatch)
        {
            // The title is drawn 60 below the panel top, and each row adds 40 before drawing, so
            // the first entry lands at panel top + 140 and each later one is 40 lower.
            int offset = 40;
            int top = (int)panelTopLeft_.Y + 60;

            TextDrawing.DrawCenteredText(spriteBatch, font_, "HISCORES - " + HiscoresSet.Lists[currentIndex_].ListName,
                Constants.ViewportWidth / 2, top, Color.White, Color.Black);
            top += 40;
            for (int i = 0; i < HiscoresSet.Lists[currentIndex_].Entries.Length; i++)
            {
                HiscoreEntry current = HiscoresSet.Lists[currentIndex_].Entries[i];
                top += offset;
                // The name goes through TextDrawing.RemoveIncompatibleChars for font_, is cut to
                // Constants.MaxPlayerNameLength, and is replaced by a fixed label when that leaves
                // it empty.
                string score = current.Score.ToString(), playerName = TextDrawing.RemoveIncompatibleChars(font_, current.PlayerName, true);
                playerName = playerName.Substring(0, Math.Min(playerName.Length, Constants.MaxPlayerNameLength));
                if (playerName == string.Empty) playerName = "The Unpronounceable";
                string waveString = "Wave #" + current.Wave;
                Color tempColor = GetClassColor(current.ClassName);

                // Columns are score at panel left + 100, wave at + 225, name just right of screen
                // centre, and class at + 795, each centred on its x.
                TextDrawing.DrawCenteredText(spriteBatch, font_, score, (int)panelTopLeft_.X + 100, top, Color.GhostWhite, Color.Black);
                TextDrawing.DrawCenteredText(spriteBatch, smallFont_, waveString, (int)panelTopLeft_.X + 225, top, Color.DarkGray, Color.Black);
                TextDrawing.DrawCenteredText(spriteBatch, font_, playerName, Constants.ViewportWidth / 2 + 58, top, Color.Khaki, Color.Black);
                TextDrawing.DrawCenteredText(spriteBatch, smallFont_, current.ClassName.ToUpper(), (int)panelTopLeft_.X + 795, top, tempColor, Color.Black);
            }
        }
        /// <summary>
        /// Gets the color of the specified class name.
        /// </summary>
        private Color GetClassColor(string className)
        {
            // The match is case-sensitive, so any other name, including one that differs only in
            // case, gets white.
            switch (className)
            {
                case "Gunner":
                    return Color.Yellow;
                case "Rogue":
                    return Color.Lime;
                case "Mage":
                    return Color.Red;
                case "Priestess":
                    return Color.Cyan;
            }
            return Color.White;
        }
        /// <summary>
        /// Draws the back button.
        /// </summary>
        private void DrawBackButton(SpriteBatch spriteBatch)
        {
            // The hint is placed relative to the background's size, drawn at 0.4 scale, with its
            // label 40 pixels to the right.
            int backX = background_.Width - 130, backY = background_.Height - 55;

            spriteBatch.Draw(buttonB_, new Vector2(backX, backY), null, Color.White, 0, Vector2.Zero, 0.4f, SpriteEffects.None, 1);
            spriteBatch.DrawString(backFont_, "Back", new Vector2(backX + 40, backY + 2), Color.White);
        }
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            //go back
            if (input.IsMenuCancel(null, out playerIndex))
            {
                LoadingScreen.Load(ScreenManager, false, ControllingPlayer, new GameScreen[] { new BackgroundScreen(), new MainMenuScreen() });
            }
            //previous hiscores
            else if (input.IsMenuLeft(ControllingPlayer) || input.IsNewButtonPress(Buttons.LeftShoulder, ControllingPlayer))
            {
                ChoosePreviousHiscores();
            }
            //next hiscores
            else if (input.IsMenuRight(ControllingPlayer) || input.IsNewButtonPress(Buttons.RightShoulder, ControllingPlayer))
            {
                ChooseNextHiscores(false);
            }//next hiscores with loop around
            else if (input.IsNewKeyPress(Keys.Tab, null))
            {
                ChooseNextHiscores(true);
            }

            HandleMouseInput(input);
        }
        /// <summary>
        /// Handles mouse input. Only used to detect clicking at back or to the right to pick the next hiscore.
        /// </summary>
        private void HandleMouseInput(InputState input)
        {
            // Mouse.GetState gives window pixels, and Resolution.Unproject maps them into the
            // virtual space that backToMenuRectangle_ uses.
            Vector2 mousePosition = Resolution.Unproject(new Vector2(Mouse.GetState().X, Mouse.GetState().Y));
            Point mousePoint = new Point((int)mousePosition.X, (int)mousePosition.Y);
            // Either button counts: a click on Back exits the screen, and a click anywhere else
            // moves to the next list with wrap-around.
            if (input.IsNewLeftMouseButtonPress() || input.IsNewRightMouseButtonPress())
            {
                if (backToMenuRectangle_.Contains(mousePoint))
                {
                    ExitScreen();
                }
                else
                {
                    ChooseNextHiscores(true); //Switch to next hiscore list
                }
            }
        }
        /// <summary>
        /// Chooses the next hiscores list.
        /// </summary>
        private void ChooseNextHiscores(bool loop)
        {
            // With maxIndex_ 2 and currentIndex_ 2, the increment gives 3, which becomes 0 when
            // looping and stays 2 otherwise.
            currentIndex_++;
            if (currentIndex_ > maxIndex_)
            {
                currentIndex_ = loop ? 0 : maxIndex_;
            }
        }
        /// <summary>
        /// Chooses the previous hiscores list.
        /// </summary>
        private void ChoosePreviousHiscores()
        {
            // Moving back stops at the first list, with no wrap to the last.
            currentIndex_--;
            if (currentIndex_ < 0)
            {
                currentIndex_ = 0;
            }
        }
        /// <summary>
        /// Draws the arrows that indicate which directions you can go.
        /// </summary>
        private void DrawArrows(SpriteBatch spriteBatch)
        {
            int arrowY = (int)panelTopLeft_.Y + 57;
            Vector2 leftArrowLocation = new Vector2(Constants.ViewportWidth / 2 - panel_.Width / 2 + 100, arrowY);
            Vector2 rightArrowLocation = new Vector2(Constants.ViewportWidth / 2 + panel_.Width / 2 - 100, arrowY);
            // The origin is the centre of the 100x100 source, so the left arrow is the same image
            // turned half a turn in place; both arrows draw at half size.
            Vector2 origin = new Vector2(50, 50);
            Rectangle sourceRectangle = new Rectangle(0, 0, 100, 100);
            // Each arrow shows only if a non-wrapping step in its direction would change the list.
            if (currentIndex_ > 0)
            {
                spriteBatch.Draw(arrow_, leftArrowLocation, sourceRectangle, Color.White, (float)Math.PI, origin, .5f, SpriteEffects.None, 0);
            }
            if (currentIndex_ < maxIndex_)
            {
                spriteBatch.Draw(arrow_, rightArrowLocation, sourceRectangle, Color.White, 0, origin, .5f, SpriteEffects.None, 0);
            }
        }
    }
}
