/*
 * Shows one wave as a stacked bar chart of how many monsters spawn at each second, with a second
 * page that gives each monster type's color. CalculateGraph turns every sub-wave and its
 * repetitions into colored segments stacked per second. It must run after LoadContent has sized
 * the panel, because the bar width comes from the graph width. Draw turns those segments into
 * rectangles above a baseline. HandleInput exits, steps through the wave list with wrap-around and
 * recalculates, or toggles between the graph and key pages.
 */
using System;
using System.Collections.Generic;
using ScreenManagement;
using Microsoft.Xna.Framework;
using TorteNor.WaveControl;
using Microsoft.Xna.Framework.Graphics;
using MiroDor.Graphics;
using Microsoft.Xna.Framework.Input;
using AlroZa.Creatures;
using AlroZa.Loader;

namespace AlroZa.Screens.Menus
{
    class WavePlotter : GameScreen
    {
        struct Value
        {
            /// <summary>
            /// Bottom and top of one stacked segment, counted in monsters rather than pixels.
            /// </summary>
            public int y1, y2;
            public Color color;

            public Value(int y1, int y2, Color color)
                :this()
            {
                this.y1 = y1;
                this.y2 = y2;
                this.color = color;
            }
        }

        enum Page{Graph, Key};
        SpriteFont font_;
        Texture2D backgroundPanel_, cancelButton_,buttonY_, blankTexture_;

        Wave currentWave_;
        int currentWaveIndex_;
        List<Wave> waves_;

        /// <summary>
        /// Maps each second of the wave to the segments spawned at that second, in stacking order.
        /// </summary>
        Dictionary<int, List<Value>> values_ = new Dictionary<int, List<Value>>();

        int barSpacing_ = 3;
        /// <summary>
        /// At 12 pixels per monster, the 400-pixel grid holds about 33 monsters; taller stacks rise
        /// above the grid lines.
        /// </summary>
        float yScaling_ = 12; // Pixels per monster
        Vector2 zeroPos_; // Bottom left of graph
        int graphWidth_;

        /// <summary>
        /// Total numbers of timepoints. Each timpoint takes one second in the wave.
        /// </summary>
        int timepoints_;

        Page currentPage_;

        int barWidth_;
        int barDistance_;

        /// <summary>
        /// Initializes a new instance of the <see cref="WavePlotter"/> class.
        /// </summary>
        /// <param name="waves">List containing the waves</param>
        /// <param name="waveId">Wave ID</param>
        public WavePlotter(List<Wave> waves, int waveId)
        {
            IsPopup = false;
            // waveId is used directly as a list index. The loop then sets currentWaveIndex_ to the
            // last position whose entry compares equal to that wave.
            currentWave_ = waves[waveId];
            waves_ = waves;
            for (int i = 0; i < waves_.Count; i++)
            {
                if (waves_[i] == currentWave_)
                {
                    currentWaveIndex_ = i;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WavePlotter"/> class.
        /// If a wave is directly specified instead of a wave list, the "Next wave" and "Previous wave"
        /// features are disabled.
        /// </summary>
        /// <param name="wave">Wave.</param>
        public WavePlotter(Wave wave)
        {
            currentWave_ = wave;
            waves_ = null;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            font_ = ContentManager.Load<SpriteFont>("Fonts/nightshade15");
            backgroundPanel_ = TextureGenerator.CreateBorderedPanelTexture(ScreenManager.GraphicsDevice, 880, 600, new Color(0.1f,0.1f,0.1f,0.8f), Color.Khaki, Color.Khaki, 15);
            cancelButton_ = ContentManager.Load<Texture2D>("Graphics/Buttons/xboxControllerButtonB");
            buttonY_ = ContentManager.Load<Texture2D>("Graphics/Buttons/xboxControllerButtonY");
            blankTexture_ = TextureGenerator.CreatePanelTexture(ScreenManager.GraphicsDevice, 2, 2, Color.White);

            // With the 880 by 600 panel centered on (640, 360), the graph origin is (230, 560): 30
            // pixels in from the panel's left edge and 100 up from its bottom.
            zeroPos_ = new Vector2(640 - backgroundPanel_.Width / 2 + 30,
                                    360 + backgroundPanel_.Height / 2- 100);
            // 30 pixels of padding on each side leaves 820 pixels for the bars.
            graphWidth_ = backgroundPanel_.Width - 60;
            // Must come after the panel is created, since the bar width is derived from
            // graphWidth_.
            CalculateGraph();
        }

        /// <summary>
        /// Calculates the coordinates to draw.
        /// </summary>
        private void CalculateGraph()
        {
            // Cleared so that switching waves does not mix in the previous wave's bars.
            values_.Clear();
            // One slot per started second plus slot 0, so a 60.4-second wave gives 61 timepoints.
            timepoints_ = (int)currentWave_.GetDuration().TotalSeconds + 1;
            
            foreach (SubWave subWave in currentWave_.SubWaves)
            {
                int time = subWave.TimePoint;
                SumUpValues(subWave, time);

                time = subWave.TimePoint;
                // repetitions
                for (int i = 1; i <= subWave.Repetitions; i++)
                {
                    time += subWave.Interval;
                    SumUpValues(subWave, time);
                }
            }
            
            // Fits all bars and the gaps between them into the graph width. With 61 timepoints,
            // (820 - 60*3) / 61 = 10 pixels, so bars sit 13 pixels apart; integer division leaves
            // the remainder unused.
            barWidth_ = (graphWidth_ - (timepoints_ - 1)*barSpacing_) / timepoints_;
            barDistance_ = barWidth_ + barSpacing_;
        }

        private void SumUpValues(SubWave subWave, int t)
        {
            int start = 0;
            int end = 0;

            if (!values_.ContainsKey(t))
            {
                values_.Add(t, new List<Value>());
            }
            // The new segment starts on top of the highest one already at this second. Amounts 3
            // then 5 at the same second become segments 0 to 3 and 3 to 8.
            foreach (Value value in values_[t])
            {
                start = Math.Max(start, value.y2);
            }
            end = start + subWave.Amount;
            values_[t].Add(new Value(start, end, GetValueColor(subWave.CreatureId)));

        }

        private Color GetValueColor(int creatureId)
        {
            // Ids without a case come out Black. Some ids share a color: 8 and 17, 9 and 18, and
            // 13 and 20.
            switch (creatureId)
            {
                case 1:
                    return Color.Gray;
                case 2:
                    return Color.DarkGreen;
                case 3:
                    return Color.Lime;
                case 4:
                    return Color.DarkSlateGray;
                case 8:
                    return Color.Gold;
                case 9:
                    return Color.GhostWhite;
                case 10:
                    return Color.BlueViolet;
                case 11:
                    return Color.DarkRed;
                case 12:
                    return Color.Red;
                case 13:
                    return Color.Magenta;
                case 14:
                    return Color.DarkBlue;
                case 15:
                    return Color.Blue;
                case 16:
                    return Color.Cyan;
                case 17:
                    return Color.Gold;
                case 18:
                    return Color.GhostWhite;
                case 20:
                    return Color.Magenta;
                default:
                    return Color.Black;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            // The default Begin draws in call order, so the grid drawn after the bars lies on top
            // of them.
            spriteBatch.Begin();
            // Centering the panel on (640, 360) puts its top-left corner at (200, 60).
            spriteBatch.Draw(backgroundPanel_,
                new Vector2(640 - backgroundPanel_.Width / 2,
                                    360 - backgroundPanel_.Height / 2), Color.White);
            if (currentPage_== Page.Graph)
	        {
                TextDrawing.DrawCenteredText(spriteBatch, ScreenManager.Font, "Graph for Wave #" + currentWave_.Id,
                                    new Vector2(640, 360 - 235), Color.Cyan, Color.Black);

                DrawBars(spriteBatch);
                DrawGrid(spriteBatch);
	        }else{

                TextDrawing.DrawCenteredText(spriteBatch, ScreenManager.Font, "Monster Key",
                                    new Vector2(640, 360 - 235), Color.Cyan, Color.Black);
                DrawKey(spriteBatch);

            }
            
            DrawButtons(spriteBatch);
            spriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws the bars.
        /// </summary>
        /// <param name="spriteBatch">Sprite batch.</param>
        private void DrawBars(SpriteBatch spriteBatch)
        {
            // Dictionary order does not matter, because each bar's X comes from its timepoint.
            foreach (int timepoint in values_.Keys)
            {
                foreach (Value value in values_[timepoint])
                {
                    DrawBar(timepoint, value);
                }
            }            
        }

        /// <summary>
        /// Draws the bar.
        /// </summary>
        /// <param name="x">Time point.</param>
        /// <param name="y">Y value.</param>
        private void DrawBar(int x, int y)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            // Draws a white bar y monsters tall, standing on the baseline at time x.
            Rectangle rect = new Rectangle((int)zeroPos_.X + x * barDistance_,
                                            (int)(zeroPos_.Y - y * yScaling_),
                                            barWidth_,
                                            (int)(y * yScaling_));
            spriteBatch.Draw(blankTexture_, rect, Color.White);
        }

        /// <summary>
        /// Draws the bar.
        /// </summary>
        /// <param name="timepoint">Time point.</param>
        /// <param name="value">Y values.</param>
        private void DrawBar(int timepoint, Value value)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            // Screen Y grows downward, so the top is y2 scaled above the baseline and the height
            // is the segment's size. Segment 3 to 8 gets top 560 - 96 = 464 and height 60.
            Rectangle rect = new Rectangle((int)zeroPos_.X + timepoint * barDistance_,
                                            (int)(zeroPos_.Y - value.y2 * yScaling_),
                                            barWidth_,
                                            (int)((value.y2-value.y1) * yScaling_));
            spriteBatch.Draw(blankTexture_, rect, value.color);
        }

        private void DrawGrid(SpriteBatch spriteBatch)
        {

            // Half the 3-pixel gap, rounded up to 2, puts each vertical line inside the gap just
            // left of its bar.
            int halfSpacing = (int)Math.Ceiling((double)barSpacing_ / 2);
            // vertical lines
            for (int i = 0; i < timepoints_+1; i++)
            {
                // timepoints_ + 1 lines enclose every bar, each one 400 pixels tall above the
                // baseline.
                int offset = barDistance_ * i - halfSpacing;
                int lineX = (int)zeroPos_.X + offset;
                Rectangle lineRect = new Rectangle(lineX, (int)zeroPos_.Y-400, 1, 400);
                spriteBatch.Draw(blankTexture_, lineRect, new Color(0.2f, 0.4f, 0.4f, 0.4f));
                // x axis
                if (i % 5 == 0 && i > 0)
                {
                    TextDrawing.DrawCenteredText(spriteBatch, font_, i.ToString(), new Vector2(lineX + halfSpacing + barWidth_ / 2, zeroPos_.Y + 15), Color.GhostWhite);
                }
            }
            //horizontal line (to see where 0 rows are)
            Rectangle xLine = new Rectangle((int)zeroPos_.X - halfSpacing, (int)zeroPos_.Y, graphWidth_ + halfSpacing, 1);
            spriteBatch.Draw(blankTexture_, xLine, new Color(0.2f, 0.4f, 0.4f, 0.4f));
            spriteBatch.DrawString(font_, "t =", new Vector2((int)zeroPos_.X, (int)zeroPos_.Y), Color.GhostWhite);
        }

        private void DrawButtons(SpriteBatch spriteBatch)
        {
            // With the 600-pixel panel, the button row is at Y 600 and its labels sit 8 pixels
            // lower.
            int rowY = 360 + backgroundPanel_.Height / 2 - 60;
            int textY = rowY + 8;
            spriteBatch.Draw(buttonY_, new Vector2(640 - backgroundPanel_.Width / 2 + 30, rowY), null, Color.White, 0, Vector2.Zero, Constants.ButtonScaling, SpriteEffects.None, 1);
            spriteBatch.DrawString(font_, "Key on/off", new Vector2(640 - backgroundPanel_.Width / 2 + 80, textY), Color.White);
            spriteBatch.Draw(cancelButton_, new Vector2(640 + backgroundPanel_.Width / 2 - 128, rowY), null, Color.White, 0, Vector2.Zero, Constants.ButtonScaling, SpriteEffects.None, 1);
            spriteBatch.DrawString(font_, "Back", new Vector2(640 + backgroundPanel_.Width / 2 - 78, textY), Color.White);
        }

        private void DrawKey(SpriteBatch spriteBatch)
        {
            // Swatches start at (240, 185).
            int rowY = 360 - backgroundPanel_.Height / 2 + 125;
            int rowX = 640 - backgroundPanel_.Width / 2 + 50;
            int size = 30;
            int rows = 7;
            int yDist = 50; //distance between two rectangles (y)
            int xDist = 275; //distance between two columns (x)
            int textXOffset = 50;
            int blockCounter = 0;


            List<Creature> list = CreatureLoader.CreatureCollection;

            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Id <= 999) //only normal enemies, no bosses
                {
                    // Fills column by column: the first 7 shown creatures go down the first
                    // column, and the 8th starts a new column 275 pixels to the right.
                    // blockCounter counts only shown creatures, so skipped ids leave no holes.
                    int offY = blockCounter % rows; 
                    int offX = blockCounter / rows;

                    blockCounter++;
                    Rectangle rect = new Rectangle(rowX + offX * xDist, rowY + offY * yDist, size, size);
                    // Uses the same color lookup as the bars, so the key matches the graph.
                    spriteBatch.Draw(blankTexture_, rect, GetValueColor(list[i].Id));
                    spriteBatch.DrawString(font_, list[i].Name, new Vector2(rowX + offX * xDist + textXOffset, rowY + offY * yDist), Color.White);
                }
            }
            
        }

        private void NextWave()
        {
            if (waves_ == null) return;
            // Wraps from the last wave back to the first, then recalculates the graph for the new
            // wave.
            currentWaveIndex_ = (currentWaveIndex_ + 1) == waves_.Count ? 0 : currentWaveIndex_ + 1;
            currentWave_ = waves_[currentWaveIndex_];
            CalculateGraph();
        }

        private void PreviousWave()
        {
            if (waves_ == null) return;
            // Wraps from the first wave to the last.
            currentWaveIndex_ = (currentWaveIndex_ - 1) < 0 ? waves_.Count - 1 : currentWaveIndex_ - 1;
            currentWave_ = waves_[currentWaveIndex_];
            CalculateGraph();
        }

        public override void HandleInput(InputState input)
        {
            // Cancel, right and left exclude each other within one call. The Y check below runs
            // separately, so one input can both change the wave and switch the page.
            if (input.IsMenuCancel(ControllingPlayer))
            {
                ExitScreen();
            }
            else if (input.IsMenuRight(ControllingPlayer))
            {
                NextWave();
            }
            else if (input.IsMenuLeft(ControllingPlayer))
            {
                PreviousWave();
            }

            // Only the gamepad Y button switches pages.
            if (input.IsNewButtonPress(Buttons.Y, ControllingPlayer))
            {
                SwitchView();
            }
        }

        private void SwitchView()
        {
            // currentPage_ starts at Graph, the enum's first value.
            switch (currentPage_)
            {
                case Page.Graph:
                    currentPage_ = Page.Key;
                    break;
                case Page.Key:
                    currentPage_ = Page.Graph;
                    break;
                default:
                    break;
            }
        }
    }
}
