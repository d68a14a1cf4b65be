/*
 * Shows one page of power-up help, with an animated icon per item beside a caption and a
 * description, under a page title. Load fetches the sprite sheet and fonts and builds four
 * dictionaries. Each dictionary maps a PowerUp instance, used for its animation, to text holding a
 * caption and a description separated by a newline. Update advances the animations of every set,
 * shown or not. Draw picks the set and title from HelpCategory and hands them to DrawPowerUpHelp.
 * Load must run before Update or Draw, since both read the dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlroZa.Loader;
using SpriteSheetRuntime;
using TorteNor;
using MiroDor.Graphics;
using ScreenManagement;

namespace AlroZa.ScreenComponents
{
    /// <summary>
    /// A displaying component. Displays PowerUp help information (how to use things, what things can be picked up, etc.)
    /// </summary>
    class PowerUpHelp : ScreenComponent
    {
        /// <summary>
        /// A help category.
        /// </summary>
        public enum Category
        {
            /// <summary>
            /// Each value selects one dictionary and title in Draw; PowerUps, Others and BattleGear
            /// are shown as pages 1/3, 2/3 and 3/3.
            /// </summary>
            Upgrades,
            PowerUps,
            Others,
            BattleGear
        }
        #region Variables
        private SpriteSheet puSprites_;
        private SpriteFont titleFont_, captionFont_, descriptionFont_;
        /// <summary>
        /// Keys are the instances returned by PowerUpLoader.GetSignature; values are a caption and
        /// a description joined by a newline, which DrawPowerUpHelp splits.
        /// </summary>
        private Dictionary<TorteNor.PowerUp, string> upgradeInfo_, powerUpInfo_, battleGearInfo_, otherInfo_;
        #endregion
        #region Properties
        /// <summary>
        /// Gets or sets the help's topleft point.
        /// </summary>
        public Vector2 TopLeft { get; set; }
        /// <summary>
        /// Gets or sets the help category.
        /// </summary>
        public Category HelpCategory { get; set; }
        #endregion

        /// <summary>
        /// Loads the component.
        /// </summary>
        protected override void Load()
        {
            puSprites_ = Parent.ContentManager.Load<SpriteSheet>(@"Graphics/Spritesheets/gameObjects");
            titleFont_ = Parent.ContentManager.Load<SpriteFont>(@"Fonts/nightshade22");
            captionFont_ = Parent.ContentManager.Load<SpriteFont>(@"Fonts/nightshade18");
            descriptionFont_ = Parent.ContentManager.Load<SpriteFont>(@"Fonts/nightshade15");
            // The dictionaries are built only on the first load, so a later load keeps the same
            // PowerUp instances and their animation progress.
            if (upgradeInfo_ == null)
            {
                CreatePowerUpCollection();
            }
        }

        public override void Draw()
        {
            SpriteBatch spriteBatch = Parent.ScreenManager.SpriteBatch;

            // Positions below are in the virtual Constants.ViewportWidth space, which the
            // resolution matrix maps onto the window.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null, Resolution.GetTransformationMatrix());

            // A category outside the four cases draws nothing between Begin and End.
            switch (HelpCategory)
            {
                case Category.Upgrades:
                    DrawPowerUpHelp(spriteBatch, upgradeInfo_, "UPGRADES (Permanent)");
                    break;

                case Category.PowerUps:
                    DrawPowerUpHelp(spriteBatch, powerUpInfo_, "POWER UPS 1/3");
                    break;

                case Category.Others:
                    DrawPowerUpHelp(spriteBatch, otherInfo_, "POWER UPS 2/3");
                    break;

                case Category.BattleGear:
                    DrawPowerUpHelp(spriteBatch, battleGearInfo_, "POWER UPS 3/3");
                    break;
            }

            spriteBatch.End();
        }
        /// <summary>
        /// Draws the PowerUp help.
        /// </summary>
        /// <param name="spriteBatch">The sprite batch.</param>
        /// <param name="puSet">The PowerUp dictionary to draw.</param>
        /// <param name="title">The title.</param>
        public void DrawPowerUpHelp(SpriteBatch spriteBatch, Dictionary<PowerUp, string> puSet, string title)
        {
            // Rows start 95 to the right of and 110 below TopLeft and move down 80 per entry;
            // offset is the 50-pixel drop from a row's top to its icon centre.
            int topLeftX = (int)TopLeft.X + 95, topLeftY = (int)TopLeft.Y + 110, offset = 50;
            // Pages with exactly four entries move down 40, half a row, so they sit centred where
            // a five-entry page would be; the power-ups and battle gear sets have four entries,
            // upgrades and others five.
            if (puSet.Count() == 4)
            {
                topLeftY += 40;
            }
            TextDrawing.DrawCenteredText(spriteBatch, titleFont_, title, new Vector2(Constants.ViewportWidth / 2, TopLeft.Y + 75), Color.White, Color.Black);
            foreach (PowerUp p in puSet.Keys)
            {
                // The icon is the current animation frame, looked up by name in the sprite sheet,
                // so Update must advance these same instances for the icon to animate.
                string animationName = p.Animation.GetCurrentFrameName();
                Rectangle source = puSprites_.SourceRectangle(animationName);
                // The origin at half the source size centres the icon on (x+50, y+50) whatever the
                // frame size.
                spriteBatch.Draw(puSprites_.Texture, new Vector2(topLeftX + 50, topLeftY + 50), source, Color.White, 0,
                    new Vector2(source.Width / 2, source.Height / 2), 1, SpriteEffects.None, 0);
                // Text without a newline is drawn as one gray caption, vertically centred on half
                // the frame height below the row top.
                if (!puSet[p].Contains('\n'))
                {
                    int offSet = (int)captionFont_.MeasureString(puSet[p]).Y;
                    Vector2 pos = new Vector2(topLeftX + 125, topLeftY + source.Height / 2 - offSet / 2);
                    TextDrawing.DrawOutlinedText(spriteBatch, captionFont_, puSet[p], pos, Color.DarkGray, Color.Black);
                }
                else
                {
                    // Only the parts before and after the first newline are used: parts[0] as a
                    // white caption and parts[1] as a smaller gray description.
                    string[] parts = puSet[p].Split('\n');
                    string smallString = parts[0], bigString = parts[1];
                    int offSetTop = (int)captionFont_.MeasureString(smallString).Y; 
                    int offSetBottom = (int)descriptionFont_.MeasureString(bigString).Y; 
                    // The two heights are summed to centre the pair on the icon centre; with
                    // heights 20 and 16 the caption starts at y+50-18+3 = y+35 and the description
                    // at y+62.
                    int baseOffSet = offSetTop + offSetBottom; 
                    Vector2 posTop = new Vector2(topLeftX + 125, topLeftY + offset - baseOffSet / 2 + 3); 
                    Vector2 posBottom = new Vector2(topLeftX + 125, topLeftY + offset - baseOffSet / 2 + 30); 
                    TextDrawing.DrawOutlinedText(spriteBatch, captionFont_, smallString, posTop, Color.White, Color.Black); 
                    TextDrawing.DrawOutlinedText(spriteBatch, descriptionFont_, bigString, posBottom, Color.DarkGray, Color.Black);
                }
                topLeftY += 80;
            }
        }

        public override void Update(GameTime gameTime)
        {
            // All four sets are advanced each frame, not only the visible one, so switching
            // category shows animations already running.
            foreach (PowerUp pU in upgradeInfo_.Keys)
            {
                pU.Update(gameTime);
            }
            foreach (PowerUp pU in powerUpInfo_.Keys)
            {
                pU.Update(gameTime);
            }
            foreach (PowerUp pU in battleGearInfo_.Keys)
            {
                pU.Update(gameTime);
            }
            foreach (PowerUp pU in otherInfo_.Keys)
            {
                pU.Update(gameTime);
            }
        }
        /// <summary>
        /// Creates the PowerUp collections.
        /// </summary>
        public void CreatePowerUpCollection()
        {
            // Each value is a caption, a newline and a description, the form DrawPowerUpHelp
            // expects; Add throws if a key is already present.
            upgradeInfo_ = new Dictionary<PowerUp, string>();
            upgradeInfo_.Add(PowerUpLoader.GetSignature(1), "Damage Up\nUpgrades Weapon Damage and Projectile Count");
            upgradeInfo_.Add(PowerUpLoader.GetSignature(4), "Firerate Up\nUpgrades Weapon Firerate");
            upgradeInfo_.Add(PowerUpLoader.GetSignature(2), "Life Up\nUpgrades Life and Life Regeneration Rate");
            upgradeInfo_.Add(PowerUpLoader.GetSignature(5), "Mana Up\nUpgrades Mana Regeneration Rate");
            upgradeInfo_.Add(PowerUpLoader.GetSignature(3), "Speed Up\nUpgrades Movement Speed");

            powerUpInfo_ = new Dictionary<PowerUp, string>();
            powerUpInfo_.Add(PowerUpLoader.GetSignature(10), "Multishot\n+2 Weapon Projectiles For 10 Seconds");
            powerUpInfo_.Add(PowerUpLoader.GetSignature(11), "Haste\n+50% Movement Speed, +50% to Firerate For 5 Seconds");
            powerUpInfo_.Add(PowerUpLoader.GetSignature(12), "Piercing Shot\nProjectiles Are Piercing For 10 Seconds");
            powerUpInfo_.Add(PowerUpLoader.GetSignature(13), "Shield\n200 Damage Absorbed For 5 Seconds");

            otherInfo_ = new Dictionary<PowerUp, string>();
            otherInfo_.Add(PowerUpLoader.GetSignature(30), "Life Boost\nGives a Short Boost of Life Regeneration");
            otherInfo_.Add(PowerUpLoader.GetSignature(31), "Mana Boost\nGives a Short Boost of Mana Regeneration");
            otherInfo_.Add(PowerUpLoader.GetSignature(20), "Bronze Points\nAdds 75 Points to Your Score");
            otherInfo_.Add(PowerUpLoader.GetSignature(21), "Silver Points\nAdds 250 Points to Your Score");
            otherInfo_.Add(PowerUpLoader.GetSignature(22), "Gold Points\nAdds 1000 Points to Your Score");

            battleGearInfo_ = new Dictionary<PowerUp, string>();
            battleGearInfo_.Add(PowerUpLoader.GetSignature(14), "Power Bomb\nA Set of Bombs That Randomly Explode Around The Power Up");
            battleGearInfo_.Add(PowerUpLoader.GetSignature(15), "Nova Bomb\nThree Consecutive Bomb Circles That Explode Around The Power Up");
            battleGearInfo_.Add(PowerUpLoader.GetSignature(16), "Starfire\nLaunches 32 Starfire Projectiles Into All Directions");
            battleGearInfo_.Add(PowerUpLoader.GetSignature(17), "Galaxyfire\nLaunches 48 Galaxyfire Projectiles Into All Directions");
        }
    }
}
