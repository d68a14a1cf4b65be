/*
 * Holds the player's audio, display and help preferences, a version number and unlock indexes, and
 * writes them to settings.xml through Savegame.
 */
using System;
using System.Collections.Generic;
using TorteNor;

namespace AlroZa.Misc
{
    public class GameSettings
    {
        public float MusicVolume { get; set; }
        public float SfxVolume { get; set; }
        public bool ShowIngameHelp { get; set; }
        public double Version { get; set; }
        public bool TitleSafeHUD { get; set; }
        public bool FullScreen { get; set; }
        public List<int> UnlockIndexes = new List<int>();


        public void Save()
        {
            // Any exception from saving is caught and discarded, so the caller never learns that a
            // save failed.
            try
            {
                Savegame.SaveData<GameSettings>(this, "settings.xml");
            }
            catch
            {
            }
        }

    }
}
