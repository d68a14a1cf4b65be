/*
 * A menu screen that lists the loaded creatures with ids below 1000 and spawns a chosen number of
 * the selected one as enemies. Input moves the selection, adjusts the count and cycles the spawn
 * location. Confirming spawns the creatures on Team.Zombies at random positions in that location,
 * aims them at the heroes and closes the screen, while cancel closes it without spawning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorteNor;
using AlroZa.Creatures;
using AlroZa.Loader;
using MiroDor.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;

namespace AlroZa.Screens
{
	class CreatureSpawnerCenter : GameScreen
	{
		List<Creature> availableCreatures_ = new List<Creature>();
		int amount_ = 1;
		PlayfieldLocation location_;

		int screenTop_ = 175;
		int selectedIndex_ = 0;

        private Texture2D backgroundPanel_;
        private SpriteFont font_;
		
		public override void  LoadContent()
		{
 			 base.LoadContent();

             System.Collections.Generic.List<Creature> creatures = CreatureLoader.CreatureCollection;
             // Creatures with ids of 1000 or more are left out of the list.
             foreach (Creature c in creatures)
             {
                 if (c.Id >= 1000)
                     continue;
                 availableCreatures_.Add(c);
             }


             // The panel texture is generated here and disposed in UnloadContent, separately from
             // the content manager's assets.
             backgroundPanel_ = MiroDor.Graphics.TextureGenerator.CreateBorderedPanelTexture(ScreenManager.GraphicsDevice, 500, 500,
                 new Color(0.1f, 0.1f, 0.1f, 0.8f),
                 Color.Khaki, Color.Khaki, 15);

             font_ = ContentManager.Load<SpriteFont>("Fonts/nightshade15");
		}

        public override void UnloadContent()
        {
            ContentManager.Unload();
            backgroundPanel_.Dispose();
        }

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, 
            bool coveredByOtherScreen)
		{
			// coveredByOtherScreen is always passed on as false, whatever the caller reports.
			base.Update(gameTime, otherScreenHasFocus, false);
		}
		
		public override void Draw(GameTime gameTime)
		{
			SpriteBatch sb = ScreenManager.SpriteBatch;

			sb.Begin();


            // Centers the 500x500 panel on 640,360, the middle of a 1280x720 screen.
            sb.Draw(backgroundPanel_, new Vector2(640 - backgroundPanel_.Width / 2, 360 - backgroundPanel_.Height / 2), Color.White);
            TextDrawing.DrawCenteredText(sb, this.ScreenManager.Font, "Spawn Creature",
                new Vector2(640, screenTop_), Color.Cyan, Color.Black);
            
			DrawCreatureList();
			sb.End();					
		}

		void DrawCreatureList()
        {
			SpriteBatch sb = ScreenManager.SpriteBatch;
			// Rows start 60 pixels below the title and are 25 pixels apart; the selected row is
			// red and also shows the count and location.
			int y = screenTop_ + 60;
			int deltaY = 25;
			Color c = Color.White;
			for(int i = 0; i < availableCreatures_.Count; i++)
            {
				string t = availableCreatures_[i].Name;
				if(i == selectedIndex_)
                {
					c = Color.Red;
					t += " - " + amount_.ToString() + " (" + location_ + ")";
				} else {
					c = Color.White;
				}
				TextDrawing.DrawCenteredText(sb, font_, t, new Vector2(640, y), c, Color.Black);
				y+=deltaY;
			}
		}

        /// <summary>
        /// Both selection moves wrap around the ends of the list and reset the count to 1.
        /// </summary>
        void ChooseNextCreature()
        {
            selectedIndex_++;
            if (selectedIndex_ >= availableCreatures_.Count)
                selectedIndex_ = 0;

            amount_ = 1;
        }

        void ChoosePreviousCreature()
        {
            selectedIndex_--;
            if (selectedIndex_ < 0)
                selectedIndex_ = availableCreatures_.Count - 1;

            amount_ = 1;
        }

        void SpawnSelectedCreature()
        {
            // Creates up to amount_ creatures, stopping at the first null from CreateCreature; a
            // count of 0 spawns nothing.
            for (int i = 0; i < amount_; i++)
            {
                int id = availableCreatures_[selectedIndex_].Id;

                Creature creature = Playfield.CreatureManager.CreateCreature(id,
                    Team.Zombies, 1, 1.0f, 1.0f, Playfield.GetRandomPosition(location_));

                if (creature == null)
                    break;

                // Each new creature is given the current hero team list as its targets.
                creature.SetTargets(Playfield.CreatureManager.TeamMembers[Team.Heroes]);
            }
        }

        void ChangeLocation()
        {
            // Cycles through the integer values 0 to 6 and wraps back to 0.
            location_ = (PlayfieldLocation)((int)location_ + 1);
            if ((int)location_ > 6)
                location_ = (PlayfieldLocation)0;
        }

        /// <summary>
        /// Only the first matching input is handled per call, in this priority order.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input.IsMenuSelect(ControllingPlayer))
            {
                SpawnSelectedCreature();
                ExitScreen();
                return;
            }

            if (input.IsMenuCancel(ControllingPlayer))
            {
                ExitScreen();
                return;
            }

            if (input.IsNewButtonPress(Buttons.Y, ControllingPlayer))
            {
                ChangeLocation();
                return;
            }

            if (input.IsMenuDown(ControllingPlayer))
            {
                ChooseNextCreature();
                return;
            }

            if (input.IsMenuUp(ControllingPlayer))
            {
                ChoosePreviousCreature();
                return;
            }

            // Count changes step by 1 or by 10 and are floored at 0; there is no upper limit.
            if (input.IsMenuLeft(ControllingPlayer))
            {
                amount_--;
                amount_ = Math.Max(amount_, 0);
                return;
            }

            if (input.IsMenuRight(ControllingPlayer))
            {
                amount_++;
                return;
            }

            if (input.IsNewButtonPress(Buttons.RightShoulder, ControllingPlayer))
            {
                amount_ += 10;
                return;
            }

            if (input.IsNewButtonPress(Buttons.LeftShoulder, ControllingPlayer))
            {
                amount_ -= 10;
                amount_ = Math.Max(amount_, 0);
                return;
            }
        }
	}
}
