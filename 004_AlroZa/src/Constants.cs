/*
 * Global tuning values shared across the game: version, tile, viewport and camera sizes, creature
 * and hero limits, ability costs and radii, animation timings, panel styling and GUI button
 * metrics. Most are compile-time consts. A few are static readonly because their types (TimeSpan,
 * Vector3, Color, Dictionary, Attributes) cannot be const. MaxSoundVector is computed from
 * Playfield's size and the viewport constants here, so changing either changes its value.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using TorteNor;
using Microsoft.Xna.Framework.Audio;
using AlroZa.Loader;
using AlroZa.Creatures;

namespace AlroZa
{
    /// <summary>
    /// collects various class-independent, global constant information
    /// </summary>
    static class Constants
    {
        #region constants
        // version information
        public const double GameVersion = 1.1;
        /// <summary>
        /// The version is kept as both a double and a hand-written string, so both must be edited
        /// together to stay in agreement.
        /// </summary>
        public const string GameVersionString = "1.1";

        // ground
        public const int GroundTileSize = 80;

        // powerups
        public const int PowerUpPickupRange = 35;
        public const int PowerUpLifeTime = 10000;

        // creatures
        public const int MaxCreatures = 100;
        public const double TargetSelectionInterval = 1500.0;
        public const float MaxPushableSizeDifferenceFactor = 1.25f;
        public const int CreatureXLSize = 10000;

        // rewards
        public const float OrbDropProbability = 0.03f;

        // game simulation
        public const float AmbientLightIntensity = 0.25f;
        public const double FlashTime = 300.0;

        // powerups
        public const int PowerUpSize = 100;

        // camera
        public const int CameraInterpolationTime = 500;

        // viewport
        public const int ViewportWidth = 1280;
        /// <summary>
        /// MaxSoundVector subtracts half of each viewport dimension from the playfield size, for
        /// example 1280 / 2 = 640 horizontally and 720 / 2 = 360 vertically.
        /// </summary>
        public const int ViewportHeight = 720;
        public const int ViewportPlayerMargin = 300;
        /// <summary>
        /// The standard playfield view currently matches the viewport at 1280 by 720, but it is
        /// declared separately, so the two can differ if either is changed.
        /// </summary>
        public const int StandardPlayfieldViewWidth = 1280;
        public const int StandardPlayfieldViewHeight = 720;

        // number of players
        public const int MaxPlayers = 4;
        /// <summary>
        /// Equals the four entries in MaxCharacterLife (Gunner, Mage, Priestess, Rogue), so adding
        /// a class means updating both.
        /// </summary>
        public const int NumberHeroClasses = 4; 

        // hero abilities
        public const int HealingAuraRadius = 220;
        /// <summary>
        /// The flat costs for explosive, spike trap and nova are 10 each, while the inferno cost of
        /// 0.075 is far smaller and has its own minimum of 2.5.
        /// </summary>
        public const float PercentageManaCostSpecial = 0.8f;
        public const float ManaCostExplosive = 10;
        public const float ManaCostSpikeTrap = 10;
        public const float ManaCostInferno = 0.075f;
        public const float ManaCostNova = 10;
        public const float MinManaInferno = 2.5f;
        public const int FrenzyRadius = 350;
        public const int MaxedUpgradePoints = 750;
        public const float StartupManaFraction = 0.3f;
        public const int ShieldAbsorption = 200;
        public const int DecoyLifeTime = 7000;
        public const int MageTowerLifeTime = 30000;
        public const int SpecialReadyFlagSignalTime = 7500;
        /// <summary>
        /// There are two warning thresholds, 0.2 and 0.25; the lower one must stay below the upper
        /// one for the pair to describe a range.
        /// </summary>
        public const float HealthWarningLowerThreshold = 0.2f;
        public const float HealthWarningUpperThreshold = 0.25f;
        public const float HeroReviveLifePercentage = 0.3f;
        public const int ReviveScorePenalty = 10000;
        public const float DamageCooldownFactor = 0.4f;
        public const double DamageCooldownDuration = 0.2;
        /// <summary>
        /// Equals the largest preset in MaxCharacterLife, the Gunner's 1075, compared with 875, 850
        /// and 675 for the other classes.
        /// </summary>
        public const int MaxOverallLife = 1075;
        public const int PauseBetweenWaves = 3000;

        // wave caption
        public const double WaveCaptionTime = 3500.0;

        // last wave
        public const char LastWavePattern = 'E';

        // damage vibration
        public const float DamageVibrationFactor = 0.5f;

        // creatures
        public const float WalkingSpeedAnimationFactor = 0.6f;
        public const int WalkingAnimationBaseDuration = 750;
        public const int WalkingAnimationMinDuration = 100;

        // player name
        public const int MaxPlayerNameLength = 20;
        #endregion

        #region static constants
        // attributes
        public static readonly Attributes MaxAttributes =
            new Attributes(0, 35.0f, 0, 15.0f, 0);

        // sack
        public static readonly TimeSpan GoblinSackAppearanceDuration =
            new TimeSpan(0, 0, 10);

        // sounds
        public static readonly Vector3 MaxSoundVector =
            new Vector3(Playfield.Width - ViewportWidth / 2, Playfield.Height - ViewportHeight / 2, 0);

        // powerups
        public static readonly TimeSpan FrenzyDuration = new TimeSpan(0, 0, 7);

        // char's hp presets
        public static readonly Dictionary<CharacterClass, int> MaxCharacterLife =
            new Dictionary<CharacterClass, int>
                            {
                                {CharacterClass.Gunner, 1075}, 
                                {CharacterClass.Mage, 675}, 
                                {CharacterClass.Priestess, 875}, 
                                {CharacterClass.Rogue, 850 }
                            };

        // animations
        public static readonly TimeSpan ShootingFrameShiftDuration = 
            new TimeSpan(0, 0, 0, 0, 100);

        public const int MaximalDrawOrder = 5;

        public const int PowerUpPickupLifeTime = 1000;

        // information panel
        public const int PanelFrameSize = 10;
        /// <summary>
        /// The int arguments convert to float, so this is black at 0.6 alpha.
        /// </summary>
        public static readonly Color PanelColor = 
            new Color(0, 0, 0, 0.6f);

        // bonus points
        public const int BonusPointsTimeSpan = 25;
        public const int TimeBonusPointsPerSecond = 100;

        /// <summary>
        /// Unlike the consts around it, this is a writable static field, so its value can be
        /// changed at run time.
        /// </summary>
        public static int ReservedCreatureSlots = 2;
        #endregion

        #region GUI constants
        // buttons
        public const float ButtonScaling = 0.5f;
        public const int ButtonSize = 40;
        public const int ButtonCenterToTextSpacing = 30;
        /// <summary>
        /// Both coordinates are 40, the same as ButtonSize.
        /// </summary>
        public static readonly Vector2 ButtonSpriteCenter = new Vector2(40, 40);

        // menu title
        public static readonly Color MenuTitleColor = Color.White;
        #endregion
    }
}
