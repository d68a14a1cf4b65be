/*
 * A popup screen that edits a subwave through a private clone and writes the changes back only
 * when the player confirms. The constructor clones the given subwave, builds the list of
 * selectable creatures and syncs the clone to the chosen creature through CreatureChanged.
 * HandleInput moves a selection over eight property rows and steps the selected value by 1, or by
 * 10 with the shoulder buttons. Select copies the clone into the original and closes the screen,
 * and cancel closes it with the original unchanged. Draw shows the panel, the rows with the
 * selected one in red, the animated creature and the button hints, so LoadContent must run before
 * the first Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;

namespace AlroZa.Screens
{
    using SpriteSheetRuntime;
    using TorteNor;
    using TorteNor.WaveControl;
    using AlroZa.Creatures;
    using AlroZa.Loader;
    using MiroDor.Graphics;

    class SubwaveEditor : GameScreen
    {
        /// <summary>
        /// Number of editable rows. It must match cases 0 to 7 in DrawProperty, DecreaseProperty
        /// and IncreaseProperty, and it sets where the selection wraps.
        /// </summary>
        private const int NPROPERTIES = 8;

        #region Fields

        PlayfieldLocation location_;

        /// <summary>
        /// Currently highlighted row, kept in 0..NPROPERTIES-1 by ChooseNextProperty and
        /// ChoosePreviousProperty.
        /// </summary>
        int selectedIndex_;
        /// <summary>
        /// Position in availableCreatures_, not a creature Id; CreatureChanged turns it into an Id.
        /// </summary>
        int creatureIndex_;
        
        /// <summary>
        /// A fresh creature from CreatureLoader, used only for the preview: Update advances its
        /// animation and DrawCreature renders it.
        /// </summary>
        Creature currentCreature_;
        List<Creature> availableCreatures_ = new List<Creature>();

        /// <summary>
        /// Written only once, when the player confirms in HandleInput.
        /// </summary>
        SubWave originalSubWave_;
        /// <summary>
        /// Receives every edit, so cancelling simply drops it.
        /// </summary>
        SubWave subWaveClone_;

        Texture2D backgroundPanel_;
        Texture2D okButton_;
        Texture2D cancelButton_;
        SpriteFont font_;

        /// <summary>
        /// Vertical anchor for the layout: the title sits here, the rows start 45 below it and the
        /// creature is drawn 320 below it.
        /// </summary>
        int titleTop_ = 150;

        /// <summary>
        /// Keyed by AnimationProfile.SpriteSheet. Only the three sheets loaded in LoadContent
        /// exist, so a creature whose profile names any other sheet cannot be looked up in
        /// DrawCreature.
        /// </summary>
        Dictionary<string, SpriteSheet> creatureSpriteSheets_ = new Dictionary<string, SpriteSheet>();

        #endregion

        #region Constructor

        public SubwaveEditor(SubWave subWave)
        {
            // Marks the screen as a popup over the screen below it.
            IsPopup = true;

            originalSubWave_ = subWave;
            subWaveClone_ = originalSubWave_.Clone();

            SetupCreaturePool();

            // Finds the subwave's creature in the filtered list. If its Id is missing,
            // creatureIndex_ stays 0 and CreatureChanged below moves the clone to the first
            // available creature.
            for (int i = 0; i < availableCreatures_.Count; ++i)
                if (availableCreatures_[i].Id == subWave.CreatureId)
                {
                    creatureIndex_ = i;
                    break;
                }

            // Needs at least one creature with an Id below 1000, because CreatureChanged indexes
            // availableCreatures_ directly.
            CreatureChanged();
        }

        #endregion

        #region Load/Unload Content

        public override void LoadContent()
        { 
            base.LoadContent();

            //Common images
            backgroundPanel_  = MiroDor.Graphics.TextureGenerator.CreateBorderedPanelTexture(ScreenManager.GraphicsDevice, 500, 550, new Color(0.05f, 0.05f, 0.05f, 0.95f), Color.Khaki, Color.Khaki, 15);
            // Font for the property rows and button labels; the title uses the screen manager's
            // font instead.
            font_             = ContentManager.Load<SpriteFont>("Fonts/nightshade15");

            //Spritesheets, which are used to draw the current creature
            creatureSpriteSheets_["creatures"]  = ContentManager.Load<SpriteSheet>("Graphics/Spritesheets/creatures");
            // The keys must equal the SpriteSheet names in the creatures' animation profiles.
            creatureSpriteSheets_["creaturesXL"]      = ContentManager.Load<SpriteSheet>("Graphics/Spritesheets/creaturesXL");
            creatureSpriteSheets_["sp_undead_overlord"]   = ContentManager.Load<SpriteSheet>("Graphics/Spritesheets/sp_undead_overlord");

            //Buttons
            okButton_       = ContentManager.Load<Texture2D>("Graphics/Buttons/xboxControllerButtonA");
            // Button textures are drawn at half scale in DrawButtons.
            cancelButton_   = ContentManager.Load<Texture2D>("Graphics/Buttons/xboxControllerButtonB");
        }

        /// <summary>
        /// Only creatures with an Id below 1000 can be chosen, in the order CreatureLoader gives
        /// them. The list is filled once, from the constructor.
        /// </summary>
        private void SetupCreaturePool()
        {
            List<Creature> allCreatures = CreatureLoader.CreatureCollection;

            foreach (Creature c in allCreatures)
                if (c.Id < 1000)
                    availableCreatures_.Add(c);
        }

        public override void UnloadContent()
		{           
            // Releases everything loaded through this screen's ContentManager, including the
            // sprite sheets and button textures. The generated panel is disposed apart.
            ContentManager.Unload();
            backgroundPanel_.Dispose();
		}

        #endregion

        #region Update

        /// <summary>
        /// Passes false for coveredByOtherScreen whatever the caller says, then advances the
        /// preview animation.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			// Call the base::Update
			base.Update(gameTime, otherScreenHasFocus, false);

            // Update current creature's animation
            if (currentCreature_ != null)
                currentCreature_.Animation.Update(gameTime);
		}

        /// <summary>
        /// Loads the creature at creatureIndex_, copies its walking animation model into its
        /// animation so the preview walks, and writes the new Id and name into the clone. Row 1
        /// reads its name from availableCreatures_, not from the clone.
        /// </summary>
        private void CreatureChanged()
        {
            currentCreature_ = CreatureLoader.GetCreature(availableCreatures_[creatureIndex_].Id);
            currentCreature_.Animation.CloneFrom(AnimationLoader.GetAnimationModel(currentCreature_.AnimationProfile.WalkingAnimation));

            subWaveClone_.CreatureId = currentCreature_.Id;
            subWaveClone_.CreatureName = currentCreature_.Name;
        }

        #endregion Update

        #region Draw

        /// <summary>
        /// Layout is centred on (640, 360). For the 500 by 550 panel this puts its top-left corner
        /// at (390, 85).
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // to draw the font
		    SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

		    spriteBatch.Begin();
            
            //Panel
            spriteBatch.Draw(backgroundPanel_, new Vector2(640 - backgroundPanel_.Width / 2, 360 - backgroundPanel_.Height / 2), Color.White);
            
            //Title
            spriteBatch.DrawCenteredText(ScreenManager.Font, "Edit Subwave", new Vector2(640, titleTop_), Color.Cyan, Color.Black, false);

            DrawProperties();
            DrawCreature(currentCreature_);
            DrawButtons();

		    spriteBatch.End();
        }

        private void DrawCreature(Creature c)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            //Calculate angle (always look in the same direction)
            float rotationAngle = (float)Math.Atan2(-c.Orientation.X, c.Orientation.Y);

            //The drawing rectangle, size defined by the width and height of the creature
            Rectangle sourceRect = creatureSpriteSheets_[c.AnimationProfile.SpriteSheet].SourceRectangle((c.AnimationProfile.SpriteName + c.Animation.CurrentFrame));
            // The sprite is placed at (640, 470) with the default titleTop_, and the draw call
            // rotates it about AnimationProfile.Center.
            Rectangle drawRect = new Rectangle(640, ((titleTop_ + 320)), sourceRect.Width, sourceRect.Height);

            //Draw
            spriteBatch.Draw(creatureSpriteSheets_[c.AnimationProfile.SpriteSheet].Texture, drawRect, sourceRect, Color.White, rotationAngle, c.AnimationProfile.Center, SpriteEffects.None, 0);
        }

        private void DrawProperties()
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            for (int i = 0; i < NPROPERTIES; ++i)
                DrawProperty(i);
        }

        //Text drawing
        private void DrawProperty(int index)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // Row y is rowsTop + index * space; with titleTop_ 150, row 0 is at 195 and row 7 at
            // 363.
            int rowsTop = titleTop_ + 45;
            int space = 24;

            Color color = Color.White;

            if (index == selectedIndex_)
                color = Color.Red;
            
            string output;
            string name;

            switch (index)
            {
                case 0: //Timepoint:
                    output = "Timepoint: " + subWaveClone_.TimePoint.ToString();
                    spriteBatch.DrawCenteredText(font_, output, new Vector2(640, rowsTop + index * space), color, Color.Black, false);
                    break;
                case 1: //Creature
                    name = availableCreatures_[creatureIndex_].Name;
                    output = "Creature: " + name;
                    spriteBatch.DrawCenteredText(font_, output, new Vector2(640, rowsTop + index * space), color, Color.Black, false);
                    break;
                case 2: //Level
                    output = "Level: " + subWaveClone_.CreatureLevel.ToString();
                    spriteBatch.DrawCenteredText(font_, output, new Vector2(640, rowsTop + index * space), color, Color.Black, false);
                    break;
                case 3: //Amount
                    output = "Amount: " + subWaveClone_.Amount.ToString();
                    spriteBatch.DrawCenteredText(font_, output, new Vector2(640, rowsTop + index * space), color, Color.Black, false);
                    break;
                case 4: //Location
                    output = "Location: " + subWaveClone_.SpawnLocation.ToString();
                    spriteBatch.DrawCenteredText(font_, output, new Vector2(640, rowsTop + index * space), color, Color.Black, false);
                    break;
                case 5: //Interval
                    output = "Interval: " + subWaveClone_.Interval.ToString();
                    spriteBatch.DrawCenteredText(font_, output, new Vector2(640, rowsTop + index * space), color, Color.Black, false);
                    break;
                case 6: //Repetitions
                    output = "Repetitions: " + subWaveClone_.Repetitions.ToString();
                    spriteBatch.DrawCenteredText(font_, output, new Vector2(640, rowsTop + index * space), color, Color.Black, false);
                    break;
                case 7: //PlayerMultiplicationMode
                    output = "Mult. Mode: " + subWaveClone_.PlayerMultiplicationMode.ToString();
                    spriteBatch.DrawCenteredText(font_, output, new Vector2(640, rowsTop + index * space), color, Color.Black, false);
                    break;
                default:
                    break;
            }
            
        }

        private void DrawButtons()
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            
            // For the 550-high panel: 360 + 275 - 60 gives 575.
            int buttonsY = 360 + backgroundPanel_.Height / 2 - 60;
            
            // Ok icon at x 640 - 250 + 30 = 420, with its label 50 pixels to the right at 470.
            spriteBatch.Draw(okButton_, 
                 new Vector2(640 - backgroundPanel_.Width / 2 + 30, buttonsY), 
                 null, 
                 Color.White, 
                 0.0f, 
                 Vector2.Zero, 
                 0.5f, 
                 SpriteEffects.None, 
                 1);

            spriteBatch.DrawString(
                    font_, 
                    "Ok", 
                    new Vector2(640 - backgroundPanel_.Width / 2 + 80, buttonsY + 8), 
                    Color.White
                );

            // Cancel icon at x 640 + 250 - 146 = 744, with its label at 794.
            spriteBatch.Draw(cancelButton_, 
                 new Vector2(640 + backgroundPanel_.Width / 2 - 146, buttonsY), 
                 null, 
                 Color.White, 
                 0.0f, 
                 Vector2.Zero, 
                 0.5f, 
                 SpriteEffects.None, 
                 1);

            spriteBatch.DrawString(
                    font_, 
                    "Cancel", 
                    new Vector2(640 + backgroundPanel_.Width / 2 - 96, buttonsY + 8), 
                    Color.White
                );

        }

        //Left or Right
        private void DecreaseProperty(int index, int amount)
        {
            // Numeric fields stop at 0 and Level stops at 1; the creature index stops at 0 and
            // calls CreatureChanged again even when it did not move.
            switch (index)
            {
                case 0: //Timepoint:
                    subWaveClone_.TimePoint = Math.Max(0, subWaveClone_.TimePoint - amount);
                    break;
                case 1: //Creature
                    // Don't loop
                    creatureIndex_ = Math.Max(0, creatureIndex_ - amount);
                    CreatureChanged();
                    break;
                case 2: //Level
                    // Don't go below 1
                    subWaveClone_.CreatureLevel = Math.Max(1, subWaveClone_.CreatureLevel - amount);
                    break;
                case 3: //Amount
                    subWaveClone_.Amount = Math.Max(0, subWaveClone_.Amount - amount);
                    break;
                case 4: //Location
                    // Ignores amount and steps one location, wrapping from 0 to 6; a shoulder
                    // press moves one step like a left press.
                    subWaveClone_.SpawnLocation = (PlayfieldLocation)((int)(subWaveClone_.SpawnLocation - 1) < 0 ? 6 : (int)subWaveClone_.SpawnLocation - 1);
                    break;
                case 5: //Interval
                    subWaveClone_.Interval = Math.Max(0, subWaveClone_.Interval - amount);
                    break;
                case 6: //Repetitions
                    subWaveClone_.Repetitions = Math.Max(0, subWaveClone_.Repetitions - amount);
                    break;
                case 7: //PlayerMultiplicationMode
                    // Ignores amount and stops at 0.
                    subWaveClone_.PlayerMultiplicationMode = (PlayerMultiplicationMode)Math.Max(0, (int)subWaveClone_.PlayerMultiplicationMode - 1);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only the creature index (last entry) and the multiplication mode (2) have upper limits
        /// here; TimePoint, Level, Amount, Interval and Repetitions grow without a cap.
        /// </summary>
        private void IncreaseProperty(int index, int amount)
        {
            switch (index)
            {
                case 0: //Timepoint:
                    subWaveClone_.TimePoint += amount;
                    break;
                case 1: //Creature
                    // Don't loop
                    creatureIndex_ = Math.Min(creatureIndex_ + amount, availableCreatures_.Count - 1);
                    CreatureChanged();
                    break;
                case 2: //Level
                    subWaveClone_.CreatureLevel += amount;
                    break;
                case 3: //Amount
                    subWaveClone_.Amount += amount;
                    break;
                case 4: //Location
                    // Wraps from 6 to 0 and ignores amount.
                    subWaveClone_.SpawnLocation = (PlayfieldLocation)((int)(subWaveClone_.SpawnLocation + 1) > 6 ? 0 : (int)subWaveClone_.SpawnLocation + 1);
                    break;
                case 5: //Interval
                    subWaveClone_.Interval += amount;
                    break;
                case 6: //Repetitions
                    subWaveClone_.Repetitions += amount;
                    break;
                case 7: //PlayerMultiplicationMode
                    // Ignores amount and stops at 2.
                    subWaveClone_.PlayerMultiplicationMode = (PlayerMultiplicationMode)Math.Min((int)subWaveClone_.PlayerMultiplicationMode + 1, 2);
                    break;
                default:
                    break;
            }
        }

        #endregion Draw

        #region ChooseProperty

        /// <summary>
        /// Wraps past the last row back to row 0.
        /// </summary>
        private void ChooseNextProperty()
        {
            ++selectedIndex_;
            if (selectedIndex_ >= NPROPERTIES)
                selectedIndex_ = 0;
        }

        /// <summary>
        /// Wraps from row 0 to the last row.
        /// </summary>
        private void ChoosePreviousProperty()
        {
            --selectedIndex_;
            if (selectedIndex_ < 0)
                selectedIndex_ = NPROPERTIES - 1;
        }
        #endregion ChooseProperty

        #region HandleInput

        /// <summary>
        /// Checks run in order and only the first match acts, so one call performs at most one
        /// action.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input.IsMenuSelect(ControllingPlayer))
            {
                // Apply changes to stage
                originalSubWave_.CopyDataFrom(subWaveClone_);
                // The original must be updated before ExitScreen, because after that nothing else
                // writes to it.
                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer))
            {
                // Discard changes, return
                ExitScreen();
            }
            else if (input.IsMenuDown(ControllingPlayer))
            {
                ChooseNextProperty();
            }
            else if (input.IsMenuUp(ControllingPlayer))
            {
                ChoosePreviousProperty();
            }
            else if (input.IsMenuLeft(ControllingPlayer))
            {
                DecreaseProperty(selectedIndex_, 1);
            }
            else if (input.IsMenuRight(ControllingPlayer))
            {
                IncreaseProperty(selectedIndex_, 1);
            }
            else if (input.IsNewButtonPress(Buttons.LeftShoulder, ControllingPlayer))
            {
                // Shoulder buttons step by 10, but Location and Mult. Mode still move one step.
                DecreaseProperty(selectedIndex_, 10);
            }
            else if (input.IsNewButtonPress(Buttons.RightShoulder, ControllingPlayer))
            {
                IncreaseProperty(selectedIndex_, 10);
            }
        }


        #endregion
    }
}
