/*
 * Builds a menu from a wave pattern and lets the user edit it: add a wave, delete one with X, open
 * a wave in SubwaveViewer, plot all waves, start gameplay from a wave with Y, and save the pattern
 * under a letter slot. Every change to wavePattern_ is followed by CreateMenu, which rebuilds all
 * entries from the current wave list. The same pattern object is handed to child screens and to
 * the static GameplayScreen. The Y action on a wave entry calls GameplayScreen, so that property
 * must be assigned first.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;

namespace AlroZa.Screens.Menus
{
    class WaveSelectMenu:MenuScreen
    {
        public static GameplayScreen GameplayScreen { get; set; }
        /// <summary>
        /// Set to true only when a wave is started from this menu; nothing here resets it.
        /// </summary>
        public  bool StartWaveTrigger { get; set; }

        private Texture2D backgroundPanel_;

        private Texture2D buttonX_;
        private Texture2D buttonY_;
      
        private TorteNor.WaveControl.WavePattern wavePattern_;

        public override void LoadContent()
        {
            base.LoadContent();
            TitleFont = ContentManager.Load<SpriteFont>("Fonts/nightshade15");
            MenuEntryFont = ContentManager.Load<SpriteFont>("Fonts/nightshade14");

            // The panel is 440 by 600; Draw centres it on (640, 360), and DrawButtons places the
            // hint row relative to its bottom edge.
            backgroundPanel_ = MiroDor.Graphics.TextureGenerator.CreateBorderedPanelTexture(ScreenManager.GraphicsDevice, 440, 600, 
                new Color(0.1f, 0.1f, 0.1f, 0.8f), Color.Khaki, Color.Khaki, 15);

            buttonX_ = ContentManager.Load<Texture2D>("Graphics/Buttons/xboxControllerButtonX" );
            buttonY_ = ContentManager.Load<Texture2D>("Graphics/Buttons/xboxControllerButtonY");
        }

        /// <summary>
        /// Slot letter used in the save entry's title and as the save key; SaveEntryActionY cycles
        /// it from A to E.
        /// </summary>
        char patternToken_  = 'A';

        public WaveSelectMenu(TorteNor.WaveControl.WavePattern wavePattern, char patternToken):base("Select Wave")
        {
            wavePattern_ = wavePattern;
            patternToken_ = patternToken;

            this.TitleColor = Color.Cyan;
            this.MenuEntryColor = Color.GhostWhite;
            this.SelectedMenuEntryColor = Color.Red;
            
            // CreateMenu reads wavePattern_ and patternToken_, so both must be assigned before
            // this call.
            CreateMenu();
        }

        /// <summary>
        /// Layout is Add Wave, Show Graphs, a separator, one entry per wave, another separator,
        /// then Save. With two waves that gives seven entries, with the waves at menu indices 3 and
        /// 4 and Save at 6. The separators get no handlers.
        /// </summary>
        private void CreateMenu()
        {
            menuEntries_.Clear();

            // Create our menu entries.
            MenuEntry addWaveEntry = new MenuEntry(this, "Add Wave");
            addWaveEntry.Selected += AddWaveEntrySelected;
            menuEntries_.Add(addWaveEntry);
            // Create our menu entries.
            MenuEntry createGraphsEntry = new MenuEntry(this, "Show Graphs");
            createGraphsEntry.Selected += ShowGraphsEntrySelected;
            menuEntries_.Add(createGraphsEntry);

            MenuEntry emptyEntry = new MenuEntry(this, "------------------------------");
            menuEntries_.Add(emptyEntry);
          

            for (int i = 0; i < wavePattern_.Waves.Count; i++)
            {
                // Create our menu entries.
                string title= "Wave #"+ wavePattern_.Waves[i].Id.ToString() + " (" + wavePattern_.Waves[i].GetDuration().ToString() +")";
                MenuEntry menuEntry = new MenuEntry(this, title);
                menuEntry.Selected += WaveEntrySelected;
                menuEntry.ActionX += EntryActionX;
                menuEntry.ActionY += EntryActionY;
                // Id is the wave's index in wavePattern_.Waves, which the handlers use; it is
                // three less than the entry's menu index.
                menuEntry.Id = i;
                menuEntries_.Add(menuEntry);
            }

            emptyEntry = new MenuEntry(this, "------------------------------");
            menuEntries_.Add(emptyEntry);

            MenuEntry saveEntry = new MenuEntry(this, "Save As Wave Pattern " + patternToken_.ToString() );
            saveEntry.Selected += SaveEntrySelected;
            saveEntry.ActionY += SaveEntryActionY;
            saveEntry.Id = 99;
            menuEntries_.Add(saveEntry);
        }

        private void AddWaveEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MenuEntry menuEntry = (MenuEntry)sender;

            TorteNor.WaveControl.Wave newWave = new TorteNor.WaveControl.Wave();
            // Numbered from the current count, so with three waves the new wave gets Id 4.
            newWave.Id = wavePattern_.Waves.Count + 1;
            wavePattern_.Waves.Add(newWave);
            
            CreateMenu();
        }
        private void ShowGraphsEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new WavePlotter( wavePattern_.Waves,0), ControllingPlayer);
        }
        private void WaveEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MenuEntry menuEntry = (MenuEntry)sender;

            SubwaveViewer subWaveViewer = new SubwaveViewer( wavePattern_.Waves[menuEntry.Id]);
            subWaveViewer.TitlePosition = new Vector2(640, 125);
            subWaveViewer.FirstEntryPosition = new Vector2(640, 175);
            ScreenManager.AddScreen(subWaveViewer, ControllingPlayer);
        }

        private void EntryActionX(object sender, PlayerIndexEventArgs e)
        {
            MenuEntry menuEntry = (MenuEntry)sender;

            // Removing shifts later waves down one index, so the menu must be rebuilt to give
            // every entry an Id that matches its wave's new index.
            wavePattern_.Waves.Remove( wavePattern_.Waves[menuEntry.Id]);
            CreateMenu();
            // Moves the highlight up one row, clamped at 0; deleting the wave at menu index 5
            // leaves index 4 selected.
            selectedEntry_ = Math.Max(0, selectedEntry_ - 1);
        }
        private void EntryActionY(object sender, PlayerIndexEventArgs e)
        {
            MenuEntry menuEntry = (MenuEntry)sender;

            // The pattern is passed to the game, the game is set up at the chosen wave index, the
            // pattern is saved, the flag is raised, and then the menu closes.
            GameplayScreen.ChangeWavePattern( this.wavePattern_);
            GameplayScreen.SetupGame( menuEntry.Id);

             SaveWavePattern();

             StartWaveTrigger = true;

             ExitScreen();

        }

        private void SaveEntryActionY(object sender, PlayerIndexEventArgs e)
        {
            // Incrementing a char steps through letters; after E it wraps to A, giving five slots,
            // and the rebuild updates the Save entry's title.
            patternToken_ ++;
            if (patternToken_ > 'E')
            {
                patternToken_ = 'A';
            }
            CreateMenu();
        }

        private void SaveEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            SaveWavePattern();
            
        }

       

        private void SaveWavePattern()
        {
            // A failed save is shown in a message box with the exception's message instead of
            // being thrown to the caller.
            try
            {
                AlroZa.Misc.Savegame.SaveWavePattern(wavePattern_, this.patternToken_.ToString());
            }
            catch (Exception e)
            {
                ScreenManager.AddScreen(new MessageBoxScreen("Saving the wave pattern failed:\n" + e.Message), ControllingPlayer);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            
            // The panel and button hints use their own batch with no transform and are drawn
            // before base.Draw, so the menu text lands on top of them.
            spriteBatch.Begin();
            spriteBatch.Draw(backgroundPanel_, 
                new Vector2(640 - backgroundPanel_.Width / 2, 360 - backgroundPanel_.Height / 2),
                Color.White);

            DrawButtons();
            
            spriteBatch.End();

            base.Draw(gameTime);
        }

        private void DrawButtons()
        {
            // With the 600-pixel panel this is 360 + 300 - 65 = 595.
            int buttonStartY = 360 + backgroundPanel_.Height / 2 - 65;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Draw(buttonX_,
                          new Vector2(450, buttonStartY),
                           null,
                          Color.White,0.0f,Vector2.Zero,
                          Constants.ButtonScaling,
                          SpriteEffects.None,
                         1.0f);
            // Each label sits 50 pixels right of its button icon and 8 pixels lower.
            spriteBatch.DrawString(MenuEntryFont, "Delete"                  ,
                          new Vector2(500, buttonStartY+8), Color.White);


            
            spriteBatch.Draw(buttonY_,
                          new Vector2(600, buttonStartY),
                           null,
                          Color.White, 0.0f, Vector2.Zero,
                          Constants.ButtonScaling,
                          SpriteEffects.None,
                         1.0f);
            spriteBatch.DrawString(MenuEntryFont, "Start From Selected"    ,
                          new Vector2(650, buttonStartY+8), Color.White);

        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // When gotFocus_ is set, the entries are rebuilt, which recomputes the titles that
            // show each wave's GetDuration value.
            if (gotFocus_)
            {
                CreateMenu();
            }
        }
    }
}
