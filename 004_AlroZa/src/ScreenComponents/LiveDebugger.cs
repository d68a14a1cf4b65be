/*
 * Draws a debug overlay with the game mode, the current monster count, the free slots left in the
 * projectile and creature pools, and one line per occupied player slot. Load must run before Draw
 * because every string uses the font it loads. The player list is drawn into the same sprite batch
 * that Draw begins and ends.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ScreenManagement;
using MiroDor;
using MiroDor.Graphics;
using AlroZa.Creatures;

namespace AlroZa.ScreenComponents
{
    class LiveDebugger : ScreenComponent
    {
        SpriteFont font_;
        /// <summary>
        /// The monster and pool counts stack down from here, 15 pixels apart, at Y 25, 40 and 55.
        /// </summary>
        Vector2 firstLinePosition_ = new Vector2(900, 25);
        public string GameMode { get; set; }

        protected override void Load()
        {
            font_ = Parent.ContentManager.Load<SpriteFont>("Fonts/Font12");
        }

        public override void Draw()
        {
            SpriteBatch spriteBatch = Parent.ScreenManager.SpriteBatch;

            // All text in this pass, including the player list, goes through the matrix from
            // Resolution.
            spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend, null, null, null, null, Resolution.GetTransformationMatrix());
            spriteBatch.DrawString(font_, GameMode, new Vector2(640, 20), Color.Magenta);

            string numberMonstersMessage = "#Monsters: " + Playfield.CreatureManager.Creatures.Count;
            string numberProjectilesMessage = "Free Projectiles: " + Playfield.ProjectilePool.RemainingObjects;
            string numberCreaturesMessage = "Free Creatures: " + Playfield.CreatureManager.CreaturePool.RemainingObjects;
            
            Vector2 position = firstLinePosition_;

            spriteBatch.DrawString(font_, numberMonstersMessage, position, Color.Cyan);
            position.Y += 15;
            spriteBatch.DrawString(font_, numberProjectilesMessage, position, Color.Cyan);
            position.Y += 15;
            spriteBatch.DrawString(font_, numberCreaturesMessage, position, Color.Cyan);
            // Must stay between Begin and End, because it draws into this batch without starting
            // its own.
            DrawActivePlayerList();
            spriteBatch.End();
        }
        
       
        private Vector2 DrawPlayerStats(SpriteBatch spriteBatch, Vector2 currentPos)
        {
            // Reads only slot 0, so that slot must be filled. The passed-in position is replaced
            // by (300, 25), and that is the value returned.
            Hero p1 = PlayerState.Players[0].ControllingHero;
            string Mana ="";
            string playerStats;

            // The ".00" format prints two decimals and drops the leading zero below one, so 0.5
            // shows as ".50".
            Mana = p1.Attributes.Mana.ToString(".00") + " / " + p1.Attributes.MaxMana.ToString(".00") + " (Reg.: " + p1.Attributes.ManaRechargeRate.ToString(".0000") + ")";

            currentPos = new Vector2(300, firstLinePosition_.Y);

            playerStats = "Life: " + p1.Attributes.Life.ToString() + " / " + p1.Attributes.MaxLife + "\n" +
                         "Speed: " + p1.Attributes.Speed.ToString() + "\n" +
                            "AttackRate: " + p1.Attributes.AttackRate.ToString() + "\n" +
                            "Projectiles: " + p1.EquippedWeapon.ProjectileCount.ToString() + "\n" +
                            "Damage: " + p1.EquippedWeapon.DamageSphere.Damage.ToString() + "\n" +
                            "Mana: " + Mana;

            spriteBatch.DrawString(font_, playerStats, currentPos, Color.Cyan);
           
            return currentPos;
        }

        public void DrawActivePlayerList()
        {
            SpriteBatch spriteBatch = Parent.ScreenManager.SpriteBatch;
            
            // Lines start at Y 180 and move down 20 pixels per listed player. Empty slots leave no
            // gap, but the printed number is still the slot index.
            int yPos = 180;

            for (int i = 0; i < PlayerState.Players.Length; i++)
            {
                if (PlayerState.Players[i] != null)
                {
                    Hero player = PlayerState.Players[i].ControllingHero;

                    string typeFlag = "Dummy";
                    string controller = "Keyboard";
                    // The label stays "Keyboard" unless the player has a gamepad index set.
                    if (player.Player.XboxPlayerIndex != null) controller = player.Player.XboxPlayerIndex.ToString();

                    string playerState = typeFlag + " - Player " + i.ToString() + " (" + controller + "): " + player.State;
                    spriteBatch.DrawString(font_, playerState, new Vector2(25, yPos), Color.Cyan);
                    yPos += 20;
                }
            }
        }
    }
}
