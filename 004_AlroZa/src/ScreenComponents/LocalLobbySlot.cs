/*
 * Draws and drives one player's slot in the local lobby. The slot shows a scroll with the chosen
 * hero class's stats, that class's figure from a four-column sheet, and left and right arrows for
 * cycling through classes. The parent LocalLobby supplies AvailableClasses, which decides whether
 * the current class is drawn normally or as taken. Load must run before Draw, because it loads the
 * textures and works out the arrow hit rectangles from their sizes. NextClass, PreviousClass,
 * SelectClass, UnselectClass and MouseClick change the selection, and Update then advances the
 * ready fade, sets Ready once it completes, and picks which arrows show and blink.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TorteNor;
using MiroDor;
using MiroDor.Graphics;
using ScreenManagement;
using AlroZa.Creatures;
using AlroZa.Screens;
using ScreenManagement.Services;

namespace AlroZa.ScreenComponents
{
    class LocalLobbySlot : ScreenComponent
    {
        /// <summary>
        /// Shared by every slot and assigned from outside. NextClass, PreviousClass and SelectClass
        /// fetch the ISoundMaster from it, so it must be set before any of them runs.
        /// </summary>
        public static GameServiceContainer GameServices;

        #region Textures and Fonts
        private Texture2D lobbySlotTexture_;
        private Texture2D heroFigures_;
        private Texture2D scrollTexture_; 

        private Texture2D leftArrow_;
        private Texture2D rightArrow_;

        private SpriteFont font_;
        private SpriteFont bigFont_;
        private SpriteFont hugeFont_;
        #endregion
        
        #region Effects
        private Effect flashEffect_;
        /// <summary>
        /// Grows by 2 per second while readying. Once it passes 1, about half a second after
        /// SelectClass, Update sets ready_. UnselectClass resets it to 0.
        /// </summary>
        private float selectEffectProgress_;
        /// <summary>
        /// Passed to the flash shader's Progress parameter. It is 0 for a normal figure, rises to
        /// at most 0.5 while readying or once ready, and is 0.75 when the class is unavailable.
        /// </summary>
        private float effectValue_;
        #endregion

        #region Positions

        private Vector2 topLeft_;
        /// <summary>
        /// These offsets are relative to topLeft_, and every draw position adds topLeft_ to them.
        /// </summary>
        private Vector2 figureCenter_ = new Vector2(142, 450);
        private Vector2 scrollCenter_ = new Vector2(142, 150);
        private Vector2 attributesTopLeft_ = new Vector2(50, 78);
#endregion

        private LocalLobby parent_;
        private int playerIndex_;

        #region Arrow Variables
        private Rectangle leftArrowRectangle_;
        private Rectangle rightArrowRectangle_;

        private ArrowStatus arrowStatus_;
        /// <summary>
        /// Set on each Update from selectedClass_. The first class shows only the right arrow, the
        /// last class only the left, and any other class shows both.
        /// </summary>
        private enum ArrowStatus : int { ShowingLeft, ShowingRight, ShowingBoth };

        private CharacterClass selectedClass_;
        public CharacterClass SelectedClass
        {
            get { return selectedClass_; }
            set { selectedClass_ = value; }
        }
        #endregion


        private Color textColor_;
        public bool Active { get; set; }
        /// <summary>
        /// ready_ only becomes true in Update after the fade finishes. readying_ stays true
        /// alongside it until UnselectClass clears both.
        /// </summary>
        private bool ready_;
        public bool Ready
        {
            get { return ready_; }
        }
        private bool readying_;

        #region Sprite Animations
        /// <summary>
        /// Frame index into the three-frame arrow sheets. It is 0 at rest and alternates between 1
        /// and 2 while the matching blink time runs.
        /// </summary>
        private int arrowLeftSpriteIndex_;
        private int arrowRightSpriteIndex_;
        private TimeSpan arrowLeftBlinkTime_;
        private TimeSpan arrowRightBlinkTime_;

        #endregion

        public LocalLobbySlot(int playerIndex, Vector2 topLeft, LocalLobby parent)
        {
            parent_ = parent;
            playerIndex_ = playerIndex;

            // Each of the four player indices gets its own text colour. Any other index leaves
            // textColor_ at its default value.
            switch (playerIndex)
            {
                case 0:
                    textColor_ = Color.Cyan;
                    break;
                case 1:
                    textColor_ = Color.Red;
                    break;
                case 2:
                    textColor_ = Color.LawnGreen;
                    break;
                case 3:
                    textColor_ = Color.Yellow;
                    break;
            }
            topLeft_ = topLeft;
            
        }

        protected override void Load()
        {
            ContentManager content = Parent.ContentManager;

            lobbySlotTexture_ = content.Load<Texture2D>(@"Graphics/Screens/lobbySlot");
            heroFigures_ = content.Load<Texture2D>(@"Graphics/Screens/heroFigures");
            scrollTexture_ = content.Load<Texture2D>(@"Graphics/Screens/scroll");
            
            leftArrow_ = content.Load<Texture2D>(@"Graphics/Screens/leftarrow");
            rightArrow_ = content.Load<Texture2D>(@"Graphics/Screens/rightarrow");

            font_ = content.Load<SpriteFont>(@"Fonts/nightshade15");
            bigFont_ = content.Load<SpriteFont>(@"Fonts/nightshade22");
            hugeFont_ = content.Load<SpriteFont>(@"Fonts/nightshade28");
            flashEffect_ = content.Load<Effect>("Shader/SelectionFlashToGrey");
            // Each arrow box is one frame wide (a third of the sheet), centred vertically on the
            // figure, and placed 110 pixels left or right of the figure's centre. Subtracting
            // Width / 6, which is half a frame, centres the box on that point. MouseClick tests
            // clicks against these same rectangles.
            leftArrowRectangle_ = new Rectangle((int)(topLeft_.X + figureCenter_.X) - 110 - (leftArrow_.Width / 6), (int)(topLeft_.Y + figureCenter_.Y) - leftArrow_.Height / 2, rightArrow_.Width / 3, rightArrow_.Height);
            rightArrowRectangle_ = new Rectangle((int)(topLeft_.X + figureCenter_.X) + 110 - (rightArrow_.Width / 6), (int)(topLeft_.Y + figureCenter_.Y) - rightArrow_.Height / 2, rightArrow_.Width / 3, rightArrow_.Height);

        }

        public override void Draw()
        {
            SpriteBatch spriteBatch = Parent.ScreenManager.SpriteBatch;

            // The scroll background is drawn in every state, before the state-specific content on
            // top of it.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null,
            Resolution.GetTransformationMatrix());
            spriteBatch.Draw(scrollTexture_, topLeft_ + scrollCenter_, null, Color.White, 0, new Vector2(scrollTexture_.Width / 2, scrollTexture_.Height / 2), 1f, SpriteEffects.None, 1);
            spriteBatch.End();

            if (Active)
            {
                // A class missing from AvailableClasses is shown as unavailable only while this
                // slot has not committed to it. Once the slot is readying or ready, it keeps the
                // normal active view.
                if (!parent_.AvailableClasses.Contains(selectedClass_) && !(readying_ || ready_))
                {
                    DrawUnavailable(spriteBatch);
                }
                else
                {
                    DrawActive(spriteBatch);
                }
            }
            else
            {
                DrawInactive(spriteBatch);
            }

        }

        private void DrawActive(SpriteBatch spriteBatch)
        {
            ClassDescription cd = PlayerState.GetClassDescription(selectedClass_);
            // Stats, figure and overlay each open and close their own batch, because DrawFigurine
            // may need a batch that uses the flash shader.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null,
            Resolution.GetTransformationMatrix());
     
            cd = DrawStats(cd);

            spriteBatch.End();

            DrawFigurine(spriteBatch);

            if (readying_)
            {
                // TotalSeconds * 10 changes its integer value every 0.1 s, so READY is drawn on
                // even tenths and hidden on odd ones. For example, at 3.47 s the value is 34,
                // which is even, so the text shows.
                int blink = (int)(GameState.GameTime.TotalGameTime.TotalSeconds * 10) % 2;
                if (blink == 0)
                {
                    spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null,
                    Resolution.GetTransformationMatrix());
                    DrawCenteredText(hugeFont_, "READY", figureCenter_ + topLeft_, textColor_, Color.Black);

                    spriteBatch.End();
                }
            }
            else
            {
                // Arrows are hidden once the slot is readying, and readying_ stays true after
                // Ready. This matches NextClass and PreviousClass, which change no class then.
                DrawArrows(spriteBatch);
            }
        }

        /// <summary>
        /// Expects a batch that has already begun. It draws the class name centred above the
        /// scroll, then six label rows 27 pixels apart, with the values 110 pixels to the right of
        /// the labels. It returns cd unchanged.
        /// </summary>
        private ClassDescription DrawStats(ClassDescription cd)
        {
            DrawCenteredText(bigFont_, cd.ClassName, (int)(scrollCenter_.X + topLeft_.X), (int)topLeft_.Y + 55, textColor_, Color.Black);
            
            int yStep = 27;
            Vector2 textPos = topLeft_ + attributesTopLeft_;
            
            DrawOutlinedText(font_, "Damage", textPos, textColor_, Color.Black);

            textPos.Y += yStep;
            DrawOutlinedText(font_, "Firerate", textPos, textColor_, Color.Black);
            textPos.Y += yStep;
            DrawOutlinedText(font_, "Speed", textPos, textColor_, Color.Black);
            textPos.Y += yStep;
            DrawOutlinedText(font_, "Life", textPos, textColor_, Color.Black);
            textPos.Y += yStep;
            DrawOutlinedText(font_, "Secondary", textPos, textColor_, Color.Black);
            textPos.Y += yStep;
            DrawOutlinedText(font_, "Special", textPos, textColor_, Color.Black);

            textPos = topLeft_ + attributesTopLeft_;
            textPos.X += 110;
            DrawOutlinedText(font_, cd.Damage, textPos, Color.White, Color.Black);
            textPos.Y += yStep;

            DrawOutlinedText(font_, cd.Firerate, textPos, Color.White, Color.Black);
            textPos.Y += yStep;
            DrawOutlinedText(font_, cd.Speed, textPos, Color.White, Color.Black);
            textPos.Y += yStep;
            DrawOutlinedText(font_, cd.Life, textPos, Color.White, Color.Black);
            textPos.Y += yStep;
            DrawOutlinedText(font_, cd.Secondary, textPos, Color.White, Color.Black);
            textPos.Y += yStep;
            DrawOutlinedText(font_, cd.Special, textPos, Color.White, Color.Black);

            return cd;
        }

        private void DrawArrows(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null,
            Resolution.GetTransformationMatrix());
            // ShowingBoth passes both tests, so both arrows are drawn, the right one first.
            if ((arrowStatus_ == ArrowStatus.ShowingRight) || (arrowStatus_ == ArrowStatus.ShowingBoth))
            {
                DrawArrow(spriteBatch, false);
            }
            if ((arrowStatus_ == ArrowStatus.ShowingLeft) || (arrowStatus_ == ArrowStatus.ShowingBoth))
            {
                DrawArrow(spriteBatch, true);
            }
            spriteBatch.End();
        }

        private void DrawArrow(SpriteBatch spriteBatch, bool left)
        {
            Rectangle arrowSource;
            Rectangle arrowRectangle;
         
            if (left)
            {
                // The source frame is picked by the sprite index in 57-pixel steps. Both arrows
                // take their frame width and height from the right arrow sheet.
                arrowSource = new Rectangle(57 * arrowLeftSpriteIndex_, 0, rightArrow_.Width / 3, rightArrow_.Height);
                arrowRectangle = leftArrowRectangle_;
                spriteBatch.Draw(leftArrow_, arrowRectangle, arrowSource, Color.White);
            }
            else
            {
                arrowSource = new Rectangle(57 * arrowRightSpriteIndex_, 0, rightArrow_.Width / 3, rightArrow_.Height);
                arrowRectangle = rightArrowRectangle_;
                spriteBatch.Draw(rightArrow_, arrowRectangle, arrowSource, Color.White);
            }         
        }

        private void DrawFigurine(SpriteBatch spriteBatch)
        {
            // The sheet holds four figures side by side, indexed by class. For example, on an
            // 800-pixel-wide sheet each figure is 200 wide, and class 2 starts at x = 400.
            int drawWidth = heroFigures_.Width / 4;
            Vector2 drawOrigin = new Vector2(drawWidth / 2, heroFigures_.Height / 2);
            Rectangle drawSource = new Rectangle((int)selectedClass_ * drawWidth, 0, drawWidth, heroFigures_.Height);
            
            // A figure that is readying or unavailable goes through the flash shader, with
            // Progress taken from effectValue_. Otherwise a plain alpha-blended batch draws it
            // unchanged.
            if (readying_ || !parent_.AvailableClasses.Contains(selectedClass_))
            {
                flashEffect_.Parameters["Progress"].SetValue(effectValue_);
                spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, flashEffect_,
                MiroDor.Graphics.Resolution.GetTransformationMatrix());
                spriteBatch.Draw(heroFigures_, topLeft_ + figureCenter_, drawSource, Color.White, 0, drawOrigin, 1f, SpriteEffects.None, 1);
                spriteBatch.End();
            }
            else
            {
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null,
                MiroDor.Graphics.Resolution.GetTransformationMatrix());
                spriteBatch.Draw(heroFigures_, topLeft_ + figureCenter_, drawSource, Color.White, 0, drawOrigin, 1f, SpriteEffects.None, 1);
                spriteBatch.End();
            }
        }

        private void DrawInactive(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null,
            Resolution.GetTransformationMatrix());
            string[] texts;
            // Outside trial mode the empty slot invites the player to join. In trial mode it says
            // co-op is not offered.
            if (!GameState.IsTrialMode)
            {
                texts = new string[] { "PLAYER " + (playerIndex_ + 1), "", "PRESS START", "TO JOIN" };
            }
            else
            {
                texts = new string[] { "NO CO-OP", "IN TRIAL", "", "BUY FULL", "VERSION" };
            }
            // The lines are centred on a point 15 pixels above the scroll centre.
            DrawCenteredTextLines(font_, texts, 0, scrollCenter_ + topLeft_ + new Vector2(0, -15), Color.White);



            spriteBatch.End();
       
        }

        private void DrawUnavailable(SpriteBatch spriteBatch)
        {
            // Uses the same layers as the active view (stats, shaded figure, arrows), so the
            // player can keep browsing. A label over the figure then says why the class can't be
            // picked.
            ClassDescription cd = PlayerState.GetClassDescription(selectedClass_);

            // Text
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null,
            Resolution.GetTransformationMatrix());
            cd = DrawStats(cd);
            spriteBatch.End();


            // Figurine
            DrawFigurine(spriteBatch);

            // Arrows
            DrawArrows(spriteBatch);

            // Text
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null,
            Resolution.GetTransformationMatrix());
            // In trial mode the label reads NOT IN TRIAL. Otherwise the class is labelled TAKEN.
            if(GameState.IsTrialMode)
                base.DrawCenteredTextLines(bigFont_, new string[] { "NOT", "IN TRIAL"}, 0, figureCenter_ + topLeft_, Color.White);
            else DrawCenteredText(bigFont_, "TAKEN", figureCenter_ + topLeft_, Color.White, Color.Black);
            spriteBatch.End();
        }

        public void NextClass()
        {
            // Priestess is the last class (3) and Gunner the first (0). The Math.Min and
            // Math.Max clamps keep the cast within that range.
            if (selectedClass_ != CharacterClass.Priestess)
            {
                // effectValue_ is set even when the change is refused, and the next Update
                // overwrites it.
                effectValue_ = 0.75f;
                if (!(readying_ || ready_))
                {
                    // Starts a 300 ms blink on the right arrow and stops any left blink, so only
                    // the pressed side flashes.
                    arrowRightBlinkTime_ = new TimeSpan(0, 0, 0, 0, 300);
                    arrowLeftBlinkTime_ = TimeSpan.Zero;
                    selectedClass_ = (CharacterClass)Math.Min((int)(selectedClass_) + 1, 3);
                    ISoundMaster sm = (GameServices.GetService(typeof(ISoundMaster)) as ISoundMaster);
                    sm.PlaySfx("heroselect", Vector2.Zero);
                }
            }
        }

        public void PreviousClass()
        {
            // Mirrors NextClass. It does nothing at the first class, and while readying or ready
            // it only sets effectValue_.
            if (selectedClass_ != CharacterClass.Gunner)
            {
                effectValue_ = 0.75f;
                if (!(readying_ || ready_))
                {
                    arrowLeftBlinkTime_ = new TimeSpan(0, 0, 0, 0, 300);
                    arrowRightBlinkTime_ = TimeSpan.Zero;
                    selectedClass_ = (CharacterClass)Math.Max(0, (int)(selectedClass_) - 1);
                    ISoundMaster sm = (GameServices.GetService(typeof(ISoundMaster)) as ISoundMaster);
                    sm.PlaySfx("heroselect", Vector2.Zero);
                }
            }
        }

        public void SelectClass()
        {
            // Only a class in AvailableClasses can be picked. Picking it sets readying_, and
            // Update turns the slot Ready about half a second later.
            if (parent_.AvailableClasses.Contains(selectedClass_))
            {
                ISoundMaster sm = (GameServices.GetService(typeof(ISoundMaster)) as ISoundMaster);
                sm.PlaySfx("select-hero", Vector2.Zero);
                readying_ = true;
            }
        }

        public void UnselectClass()
        {
            // Resetting selectEffectProgress_ makes the next SelectClass restart the fade from
            // zero instead of going straight to Ready.
            readying_ = false;
            ready_ = false;
            selectEffectProgress_ = 0;
        }

        public override void Update(GameTime gameTime)
        {
            if (readying_)
            {
                // Progress rises by 2 per second, and the shader value follows it but stops at
                // 0.5. For example, after 0.3 s progress is 0.6 and effectValue_ is 0.5.
                selectEffectProgress_ += (float)gameTime.ElapsedGameTime.TotalSeconds * 2;
                effectValue_ = Math.Min(selectEffectProgress_, 0.5f);
            }
            else if(ready_)
            {
                effectValue_ = 0.5f;
            }
            else if (!ready_)
            {
                effectValue_ = 0f;
            }

            // This is checked after the increment, so Ready is set on the first Update where
            // progress passes 1, just over half a second into readying.
            if (selectEffectProgress_ > 1)
            {
                ready_ = true;
            }

            // This runs last, so an unavailable class always shows 0.75 and overrides the fade
            // values above.
            if (!parent_.AvailableClasses.Contains(selectedClass_))
            {
                effectValue_ = 0.75f;
            }
            UpdateArrowSprites(gameTime);
        }

        private void UpdateArrowSprites(GameTime gameTime)
        {
            if (arrowLeftBlinkTime_ > TimeSpan.Zero)
            {
                arrowLeftBlinkTime_ -= gameTime.ElapsedGameTime;
                // Remaining time times 20 changes parity every 50 ms, so the index alternates
                // between 1 and 2. For example, with 0.27 s left, 5.4 truncates to 5, 5 % 2 is 1,
                // and the result is frame 2. Once the time runs out, the next Update shows frame
                // 0.
                arrowLeftSpriteIndex_ = (int)(arrowLeftBlinkTime_.TotalSeconds * 20) % 2 + 1;
            }
            else
            {
                arrowLeftSpriteIndex_ = 0;
            }


            if (arrowRightBlinkTime_ > TimeSpan.Zero)
            {
                arrowRightBlinkTime_ -= gameTime.ElapsedGameTime;
                arrowRightSpriteIndex_ = (int)(arrowRightBlinkTime_.TotalSeconds * 20) % 2 + 1;
            }
            else
            {
                arrowRightSpriteIndex_ = 0;
            }

            // arrowStatus_ is only refreshed here, so MouseClick and DrawArrows use the value from
            // the last Update.
            if (selectedClass_ == CharacterClass.Gunner)
            {
                arrowStatus_ = ArrowStatus.ShowingRight;
            }
            else if (selectedClass_ == CharacterClass.Priestess)
            {
                arrowStatus_ = ArrowStatus.ShowingLeft;
            }
            else
            {
                arrowStatus_ = ArrowStatus.ShowingBoth;
            }
        }

        public bool MouseClick(Vector2 position)
        {
            // A slot with no Player, or whose Player is not on the keyboard, ignores clicks and
            // returns false.
            if (Player == null)
                return false;
            if (!Player.IsUsingKeyboard)
                return false;
            Point screenPosition = new Point((int)position.X, (int)position.Y);
            // A click on a visible arrow changes the class and returns false.
            if (arrowStatus_ == ArrowStatus.ShowingLeft || arrowStatus_ == ArrowStatus.ShowingBoth)
            {
                if (leftArrowRectangle_.Contains(screenPosition))
                {
                    this.PreviousClass();
                    return false;
                }
            }
            if (arrowStatus_ == ArrowStatus.ShowingRight || arrowStatus_ == ArrowStatus.ShowingBoth)
            {
                if (rightArrowRectangle_.Contains(screenPosition))
                {
                    this.NextClass();
                    return false;
                }
            }
            // Returns true only for a click in the horizontal band between the arrows, keeping 10
            // pixels clear of each. The vertical position is not checked.
            if (position.X > leftArrowRectangle_.X + leftArrowRectangle_.Width + 10 &&
                position.X < rightArrowRectangle_.X - 10)
            {
                return true;
            }
            
            return false;
        }

        public Player Player
        {
            get;
            set;
        }
    }
}
