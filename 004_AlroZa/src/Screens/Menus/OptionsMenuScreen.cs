/*
 * Lets the player change sound effects, music volume, in-game help, HUD placement and fullscreen.
 * Each change is written straight into the shared GameSettings and, for audio, into the Sound
 * service. The static GameSettings and Sound must be set before the screen is constructed, because
 * the constructor reads the stored volumes. Every handler flips or steps a value and then calls
 * SetMenuEntryText so all labels match. OnRemove saves the settings when the screen goes away.
 */
using AlroZa.Misc;
using MiroDor.Graphics;
using ScreenManagement;
using ScreenManagement.Services;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace AlroZa.Screens.Menus
{
    class OptionsMenuScreen : FancyMenuScreen
    {
        public OptionsMenuScreen()
            : base("Options")
        {
            this.TitleColor = Constants.MenuTitleColor;

            // Create our menu entries.
            sfxMenuEntry_ = new FancyMenuEntry(this, string.Empty);
            musicVolumeMenuEntry_ = new FancyMenuEntry(this, string.Empty);
            autoShowHelpMenuEntry_ = new FancyMenuEntry(this, string.Empty);
            titleSafeMenuEntry_ = new FancyMenuEntry(this, string.Empty);
            fullScreenMenuEntry_ = new FancyMenuEntry(this, string.Empty);
           

            // Hook up menu event handlers.
            sfxMenuEntry_.Selected += SfxSettingMenuEntrySelected;
            musicVolumeMenuEntry_.Selected += MusicMenuEntrySelected;
            // The left and right keys on the music entry step the volume down and up.
            musicVolumeMenuEntry_.KeyLeft += MusicVolumeDownSelected;
            musicVolumeMenuEntry_.KeyRight += MusicVolumeUpSelected;
            autoShowHelpMenuEntry_.Selected += AutoShowHelpMenuEntrySelected;
            titleSafeMenuEntry_.Selected += TitleSafeMenuEntrySelected;
            fullScreenMenuEntry_.Selected += FullScreenMenuEntrySelected;

            // Add entries to the menu.
            MenuEntries.Add(sfxMenuEntry_);
            MenuEntries.Add(musicVolumeMenuEntry_);
            MenuEntries.Add(autoShowHelpMenuEntry_);
            MenuEntries.Add(fullScreenMenuEntry_);
           
            // Volume is kept as a whole percentage, so a stored 0.5 becomes 50.
            float fVolume = GameSettings.MusicVolume * 100;
            musicVolume_ = (int)fVolume;
            // SFX counts as on only when the stored volume is exactly 1.0; any other value shows
            // as off.
            sfxSetting_ = (GameSettings.SfxVolume == 1.0f) ? true : false;
            SetMenuEntryText();
        }

        static void IncreaseMusicVolume()
        {
            // Steps of 10 that wrap, so 100 goes to 0. A start value off the grid keeps its
            // offset: 55 climbs to 95 and then wraps to 0.
            musicVolume_ += 10;

            if (musicVolume_ > 100)
            {
                musicVolume_ = 0;
            }

            float fVolume = (float)musicVolume_ / 100f;

            GameSettings.MusicVolume = fVolume;
            Sound.SetMusicVolume(fVolume);
        }

        static void DecreaseMusicVolume()
        {
            // Wraps the other way: 0 goes to 100, then steps down by 10.
            musicVolume_ -= 10;

            if (musicVolume_ < 0)
            {
                musicVolume_ = 100;
            }

            float fVolume = (float)musicVolume_ / 100f;

            GameSettings.MusicVolume = fVolume;
            Sound.SetMusicVolume(fVolume);
        }

        void MusicVolumeDownSelected(object sender, PlayerIndexEventArgs e)
        {
            DecreaseMusicVolume();
            SetMenuEntryText();
        }

        void MusicVolumeUpSelected(object sender, PlayerIndexEventArgs e)
        {
            IncreaseMusicVolume();
            SetMenuEntryText();
        }

        void SetMenuEntryText()
        {
            musicVolumeMenuEntry_.Text = "Music Volume: " + musicVolume_;
            sfxMenuEntry_.Text = "SFX: " + (sfxSetting_ ? "on" : "off");
            autoShowHelpMenuEntry_.Text = "Auto-Show Help: " + (GameSettings.ShowIngameHelp ? "on" : "off");
            titleSafeMenuEntry_.Text = "Title-Safe HUD: " + (GameSettings.TitleSafeHUD ? "on" : "off");
            fullScreenMenuEntry_.Text = "Fullscreen: " + (GameSettings.FullScreen ? "on" : "off");
        }

        void SfxSettingMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // sfxSetting_ is static, but the constructor resets it from GameSettings each time the
            // screen is built.
            sfxSetting_ = !sfxSetting_;

            if (sfxSetting_)
            {
                GameSettings.SfxVolume = 1.0f;
                Sound.SetSfxVolume(1.0f);
            }
            else
            {
                GameSettings.SfxVolume = 0.0f;
                Sound.SetSfxVolume(0.0f);
            }

            SetMenuEntryText();
        }

        void MusicMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Selecting the entry behaves like pressing the right key.
            IncreaseMusicVolume();            
            SetMenuEntryText();
        }

        void AutoShowHelpMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            GameSettings.ShowIngameHelp = !GameSettings.ShowIngameHelp;
            SetMenuEntryText();
        }

        void TitleSafeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {            
            GameSettings.TitleSafeHUD = !GameSettings.TitleSafeHUD;
            SetMenuEntryText();
        }


        void FullScreenMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            GameSettings.FullScreen = !GameSettings.FullScreen;
            SetMenuEntryText();
            // The setting is toggled first, so SetupScreen receives the new value.
            Resolution.SetupScreen(GameSettings.FullScreen);
        }

        public override void OnRemove()
        {
            // Any exception from the save is swallowed, so leaving the menu does not fail when the
            // settings cannot be written.
            try
            {
                GameSettings.Save();
            }
            catch
            {
                // ignored
            }
        }

        public static ISoundMaster Sound;
        public static GameSettings GameSettings;
        FancyMenuEntry sfxMenuEntry_;
        FancyMenuEntry musicVolumeMenuEntry_;
        FancyMenuEntry autoShowHelpMenuEntry_;
        FancyMenuEntry titleSafeMenuEntry_;
        FancyMenuEntry fullScreenMenuEntry_;
        static bool sfxSetting_ = true;
        /// <summary>
        /// Shared percentage from 0 to 100 behind the music entry; it is static because the volume
        /// helpers are static.
        /// </summary>
        private static int musicVolume_;
    }

}
