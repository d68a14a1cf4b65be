using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiroDor;
using TorteNor;
using SpriteSheetRuntime;

namespace AlroZa.ScreenComponents.PlayfieldDrawing
{
    /// <summary>
    /// This component is responsible for drawing the playfield in it's various forms
    /// </summary>
    class DecoDrawer
    {
        //Loaded decoration sprites
        SpriteSheet bottomLayerSprites_;
        SpriteSheet midLayerSprites_;
        SpriteSheet topLayerSprites_;

        int width_;
        int height_;

        #region Properties
        public Scenario Scenario { get; set; }
        #endregion

        //**************************************************************************************
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="scenario"></param>
        /// <param name="layer1Sprites"></param>
        /// <param name="layer2Sprites"></param>
        /// <param name="layer3Sprites"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public DecoDrawer(Scenario scenario, SpriteSheet layer1Sprites, SpriteSheet layer2Sprites, SpriteSheet layer3Sprites, int width, int height)
        {
            Scenario = scenario;

            bottomLayerSprites_ = layer1Sprites;
            midLayerSprites_ = layer2Sprites;
            topLayerSprites_ = layer3Sprites;

            width_ = width;
            height_ = height;
        }
        #endregion

        //**************************************************************************************
        #region Public methods

        public void DrawGroundDecoration(SpriteBatch spriteBatch)
        {
            // Grass bunches are drawn first so the three layer passes land on top; each pass is
            // its own Begin/End batch, and positions are rerolled on every call.
            DrawGrassbunchDecoration(spriteBatch);

            //Draw bottom layer decoration
            DrawDeco(spriteBatch, bottomLayerSprites_, 15, false, false);

            //Draw middle layer decoration
            DrawDeco(spriteBatch, midLayerSprites_, 30, false, false);

            //Draw top layer decoration
            DrawDeco(spriteBatch, topLayerSprites_, 45, false, false);
        }

        #endregion

        //**************************************************************************************
        #region Private methods

        private void DrawDeco(SpriteBatch spriteBatch, SpriteSheet decoSprites, int amount, bool mayOverlap, bool randomRotation)
        {
            // drawnAreas lives only for one call, so overlap is avoided within a layer but layers
            // may still cover each other.
            Vector2 spritePosition;
            List<Rectangle> drawnAreas = new List<Rectangle>();

            //Generate specified number of decoration objects
            spriteBatch.Begin();
            for (int i = 0; i < amount; i++)
            {
                //Get random position
                spritePosition = GetRandomPosition();

                //Get random sprite
                int spriteIndex = BpRandom.GetRandomInteger(0, decoSprites.SpriteCount - 1);
                // The source rectangle's size is used both for the overlap box and for the centre
                // origin.
                Rectangle decoArea = decoSprites.SourceRectangle(spriteIndex);

                //Check for overlap, if overlaping is avoigded
                if (!mayOverlap)
                {
                    bool overlap = false;

                    //Define area for sprite
                    Rectangle decoucedArea = new Rectangle((int)spritePosition.X, (int)spritePosition.Y, decoArea.Width, decoArea.Height);

                    //check for every pevious decoration
                    foreach (Rectangle existingDecoArea in drawnAreas)
                    {
                        //Check for intersection
                        if (CollisionDetection.CheckRectangleIntersection(existingDecoArea, decoucedArea))
                        {
                            //Found intersection
                            overlap = true;
                            break;
                        }
                    }

                    //Overlap found, retry
                    if (overlap)
                    {
                        // Undo the loop increment so the retry draws a fresh position and sprite;
                        // without it a rejected spot would reduce the drawn count below amount.
                        i--;
                        continue;
                    }

                    //Found overlapless position, address it as used
                    drawnAreas.Add(decoucedArea);
                }


                //Set rotation
                float rotation = 0;
                // All shown callers pass false, so layer decorations are drawn unrotated.
                if (randomRotation)
                {
                    rotation = BpRandom.GetRandomAngle();
                }

                //Set origin in the middle of the sprite
                Vector2 origin = new Vector2(decoArea.Width / 2, decoArea.Height / 2);

                //Set position to this sprite
                Vector2 position = new Vector2((int)spritePosition.X + decoArea.Width / 2, (int)spritePosition.Y + decoArea.Height / 2);

                //Draw sprite
                spriteBatch.Draw(decoSprites.Texture, position, decoArea, Color.White, rotation, origin, 1, 0, 0);
            }
            spriteBatch.End();
        }

        /// <summary>
        /// Draws 50 reeds from the middle-layer sheet, each with a random rotation and named "reed"
        /// plus a random number from 1 to 2.
        /// </summary>
        public void DrawReedDecoration(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            for (int i = 0; i < 50; i++)
            {
                // A 40x60 reed rolled at (0,0) is centred at (40,60) and covers (20,30) to
                // (60,90); rotation can still push corners past that.
                Vector2 position = GetRandomPosition();

                //Get random szene
                int randomSzene = BpRandom.GetRandomInteger(1, 2);
                //Get recangle for sprite
                Rectangle szeneArea = midLayerSprites_.SourceRectangle("reed" + randomSzene);
                //Set marginals, so decoration isn't truncated at Playfield edge
                Vector2 spritePosition = new Vector2(position.X + szeneArea.Width, position.Y + szeneArea.Height);

                //Set rotation to any
                float rotation = BpRandom.GetRandomAngle();
                //Set origin in the middle of the sprite
                Vector2 origin = new Vector2(szeneArea.Width / 2, szeneArea.Height / 2);

                //Write sprite
                spriteBatch.Draw(midLayerSprites_.Texture, spritePosition, szeneArea, Color.White, rotation, origin, 1, 0, 0);
            }
            spriteBatch.End();
        }

        /// <summary>
        /// Draws 300 grass bunches with no overlap check, each scaled by 0.8 to 1.5 around its
        /// centre.
        /// </summary>
        public void DrawGrassbunchDecoration(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            for (int i = 0; i < 300; i++)
            {
                //Get random position
                Vector2 position = GetRandomPosition();

                //Get random szene
                int randomSzene = BpRandom.GetRandomInteger(1, 11);
                //Get recangle for sprite
                Rectangle szeneArea = midLayerSprites_.SourceRectangle("grassbunch" + randomSzene);
                //Set marginals, so decoration isn't truncated at Playfield edge
                Vector2 spritePosition = new Vector2(position.X + szeneArea.Width, position.Y + szeneArea.Height);

                //Set rotation
                float rotation = 0;
                //Set origin in the middle of the sprite
                Vector2 origin = new Vector2(szeneArea.Width / 2, szeneArea.Height / 2);
                //Set random scaling
                float scaling = BpRandom.GetRandomFloat(0.8f, 1.5f);

                //Write sprite
                spriteBatch.Draw(midLayerSprites_.Texture, spritePosition, szeneArea, Color.White, rotation, origin, scaling, 0, 0);
            }
            spriteBatch.End();
        }

        /// <summary>
        /// Coordinates span 0 to width_ and 0 to height_; callers add their own offsets.
        /// </summary>
        private Vector2 GetRandomPosition()
        {
            return new Vector2(BpRandom.GetRandomInteger(0, width_), BpRandom.GetRandomInteger(0, height_));
        }

        #endregion
    }
}
