/*
 * Base for menus that center each entry horizontally on x=640, stack entries downward by each
 * entry's own height, slide entries and the title while the screen transitions, and show the
 * highlighted entry's description below the list. Each Draw first recomputes entry positions. It
 * then opens one sprite batch with the resolution transform, lets every entry draw itself into
 * that batch, draws an outlined title and the description, and ends the batch. Selecting an entry
 * is handed to that entry, which raises its own Selected event, and cancel from either input route
 * exits the screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using ScreenManagement;
using MiroDor.Graphics;

namespace AlroZa.Screens.Menus
{
    abstract class FancyMenuScreen : MenuScreen
    {

        /// <summary>
        /// Every derived menu gets the same 0.3 second transition on and off.
        /// </summary>
        public FancyMenuScreen(string menuTitle)
            : base(menuTitle)
        {
            TransitionOnTime = TimeSpan.FromSeconds(.3);
            TransitionOffTime = TimeSpan.FromSeconds(.3);
        }

        /// <summary>
        /// Passing the call to the entry runs the handlers attached to that entry's Selected event;
        /// entryIndex must be a valid index into menuEntries_.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries_[entryIndex].OnSelectEntry(playerIndex);
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        /// <summary>
        /// The event-handler form forwards to the overload above, so both cancel routes end in
        /// ExitScreen.
        /// </summary>
        protected override void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }
		
		protected override void UpdateMenuEntryLocations()
        {
            // Squaring eases the slide: a TransitionPosition of 0.5 gives an offset of 0.25, which
            // moves entries 64 pixels left while transitioning on, or 128 pixels right in any
            // other state.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            var position = new Vector2(firstEntryPosition_.X, firstEntryPosition_.Y);
            
            // update each menu entry's location in turn
            for (int i = 0; i < menuEntries_.Count; i++)
            {
                var menuEntry = menuEntries_[i];

                // Centers the entry on x=640, and GetWidth returns an int, so a width of 201 gives
                // 201/2 = 100 and X = 540; only Y carries over between iterations.
                position.X = 640 - menuEntry.GetWidth() / 2;

                // each entry is to be off center based on new positioning
                if (ScreenState == ScreenState.TransitionOn)
                    position.X -= transitionOffset * 256;
                else
                    position.X += transitionOffset * 512;

                // set the entry's position
                menuEntry.Position = position;

                // move down for the next entry the size of the entry
                position.Y += menuEntry.GetHeight();
            }
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Update each nested MenuEntry object.
            for (int i = 0; i < menuEntries_.Count; i++)
            {
                // An entry counts as selected only while this screen is active.
                bool isSelected = IsActive && (i == selectedEntry_);

                menuEntries_[i].Update(isSelected, gameTime);
            }
        }


        
        public override void Draw(GameTime gameTime)
        {
            // Make sure our entries are in the right place before we draw them.
            UpdateMenuEntryLocations();

            var graphics = ScreenManager.GraphicsDevice;
            var spriteBatch = ScreenManager.SpriteBatch;
            var font = ScreenManager.Font;

            // Immediate sorting with the resolution matrix; MenuEntry.Draw writes into this same
            // SpriteBatch without calling Begin, so entries must be drawn before the End below.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null,
                MiroDor.Graphics.Resolution.GetTransformationMatrix());

            
            // Draw each menu entry in turn.
            int selectedEntry = 0;

            // The highlighted index is recorded for the description; when nothing is highlighted,
            // for example on an inactive screen, it stays 0 and the first entry's description is
            // used.
            for (int i = 0; i < menuEntries_.Count; i++)
            {
                var menuEntry = menuEntries_[i];

                bool isSelected = IsActive && (i == selectedEntry_);

                menuEntry.Draw(isSelected, gameTime);

                if (isSelected)
                { selectedEntry = i; }
            }

            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // The origin is half the unscaled text size, so the 1.25 scale grows the title around
            // titlePosition_ and keeps it centered there.
            Vector2 origin = font.MeasureString(menuTitle_) / 2;
            Color color = TitleColor * TransitionAlpha;
            Color colorBorder = Color.Black;
            float scale = 1.25f;
            var position = new Vector2(titlePosition_.X, titlePosition_.Y);
            // The title is lifted by 50 times the squared offset, so an offset of 0.25 raises it
            // 12.5 pixels.
            position.Y -= transitionOffset * 50;

            // Four black copies offset one pixel diagonally, with the colored text drawn last on
            // top, give the title a one-pixel outline.
            spriteBatch.DrawString(font, menuTitle_, new Vector2(position.X - 1, position.Y - 1), colorBorder, 0,
                                    origin, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, menuTitle_, new Vector2(position.X - 1, position.Y + 1), colorBorder, 0,
                                    origin, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, menuTitle_, new Vector2(position.X + 1, position.Y - 1), colorBorder, 0,
                                    origin, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, menuTitle_, new Vector2(position.X + 1, position.Y + 1), colorBorder, 0,
                                    origin, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, menuTitle_, position, color, 0,
                                    origin, scale, SpriteEffects.None, 0);

            // The description sits four and a half entry-font lines below the first entry,
            // truncated to whole pixels, so a LineSpacing of 40 gives 180 pixels lower; an empty
            // menu or a null description draws nothing.
            var description_pos = (int)(firstEntryPosition_.Y + MenuEntryFont.LineSpacing * 4.5f);

            // Description
            if (menuEntries_.Count > 0 && menuEntries_[selectedEntry].Description != null)
                TextDrawing.DrawCenteredText(spriteBatch, font, menuEntries_[selectedEntry].Description, 640,
                    description_pos,
                    SelectedMenuEntryColor * 0.7f * TransitionAlpha, .66f, 0);


            spriteBatch.End();
        }
    }
}
