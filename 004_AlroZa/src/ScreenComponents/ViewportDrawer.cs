/*
 * Keeps a camera framed on the living creatures of a playfield and draws the visible part of a
 * pre-rendered scene to the screen. Each Update finds the bounding box of living actors, pads it,
 * and fits it to a 16:9 area between 1280x720 and the playfield size. It stores that area's center
 * and zoom as the target. SetupCurrentCamera then moves the current center and zoom a fraction of
 * the way toward the target and publishes the resulting drawn rectangle through GameState.
 * DrawScene and GetScreenPosition read that GameState rectangle, so they reflect whatever the last
 * Update produced.
 */
using System.Collections.Generic;
using TorteNor;
using AlroZa.Creatures;
using MiroDor.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ScreenManagement;

namespace AlroZa.ScreenComponents
{
    class ViewportDrawer : ScreenComponent
    {
        /// <summary>
        /// Destination rectangle in the 1280x720 virtual resolution; the drawn playfield area is
        /// stretched into it.
        /// </summary>
        Rectangle viewportRectangle_ = new Rectangle(0, 0, 1280, 720);
        /// <summary>
        /// Fraction of the remaining distance covered per update for both center and zoom; the
        /// constructor replaces this default with cameraSpeed.
        /// </summary>
        float interpolationAmount_ = 0.032f;
        Rectangle targetArea_;

        /// <summary>
        /// Zoom is the drawn width divided by 1280, so 1.0 shows a 1280x720 area and 1.25 a
        /// 1600x900 one. Being static, it is shared by all instances and overwritten by each
        /// constructor.
        /// </summary>
        public static float CurrentZoomFactor;
        float targetZoomFactor_;
        /// <summary>
        /// currentCenter_ is the smoothed center that moves each frame; targetCenter_ is where it
        /// is heading.
        /// </summary>
        Vector2 currentCenter_;
        Vector2 targetCenter_;
        Vector2 viewportCenter_;

        /// <summary>
        /// Creatures to frame. Only the list reference is stored, so later additions or removals
        /// are seen by the camera; index 0 is treated as the player by
        /// CalculateDirectTargetCameraSettings.
        /// </summary>
        List<Creature> actors_;

		public ViewportDrawer(List<Creature> actors, Vector2 cameraCenter, float zoomFactor, float cameraSpeed)
		{
            actors_ = actors;
            currentCenter_ = cameraCenter;
            targetCenter_ = cameraCenter;
            CurrentZoomFactor = zoomFactor;
            targetZoomFactor_ = zoomFactor;
            interpolationAmount_ = cameraSpeed;
		}

        /// <summary>
        /// Recomputes the target and advances the camera once per frame.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            CalculateTargetCameraSettings();
        }

        /// <summary>
        /// Centers a fixed 1280x720 view at zoom 1 on actors_[0], keeping the center at least half
        /// a view from each playfield edge so the view stays inside; it needs a non-empty list. It
        /// does not touch the smoothed state used by SetupCurrentCamera.
        /// </summary>
        public void CalculateDirectTargetCameraSettings()
        {
            Vector2 playerPosition = actors_[0].Position;
            viewportCenter_.X = System.Math.Max(playerPosition.X, 1280 / 2);
            this.viewportCenter_.X = System.Math.Min(this.viewportCenter_.X, Playfield.Width - 1280 / 2);
            this.viewportCenter_.Y = System.Math.Max(playerPosition.Y, 720 / 2);
            this.viewportCenter_.Y = System.Math.Min(this.viewportCenter_.Y, Playfield.Height - 720 / 2);

            GameState.ViewportCenter = this.viewportCenter_;
            GameState.ViewportZoomFactor = 1.0f;
            GameState.DrawnArea.X = (int)this.viewportCenter_.X - 1280/2;
            GameState.DrawnArea.Y = (int)this.viewportCenter_.Y - 720/2;
            GameState.DrawnArea.Width = 1280;
            GameState.DrawnArea.Height = 720;
        }

        private void SetupCurrentCamera()
        {
            // Both values move the same fraction toward their targets, e.g. with amount 0.032,
            // zoom 1.0 heading for 2.0 becomes 1.032.
            float resultZoomFactor = MathHelper.Lerp(CurrentZoomFactor, targetZoomFactor_, interpolationAmount_);
            currentCenter_ = Vector2.Lerp(currentCenter_, targetCenter_, interpolationAmount_);

            // Near the target the step is quintupled so the last part of the approach does not
            // crawl: zoom 1.0 toward 1.01 first gives 1.00032, which is within 0.02, so it is
            // redone with 0.16 and becomes 1.0016.
            if (System.Math.Abs(resultZoomFactor - targetZoomFactor_) < 0.02f)
            {
                resultZoomFactor = MathHelper.Lerp(CurrentZoomFactor, targetZoomFactor_, interpolationAmount_ * 5.0f);
            }

            int resultWidth = 1280;
            int resultHeight = 720;

            int anticipatedViewportWidth = (int)(resultZoomFactor * 1280);
            int anticipatedViewportHeight = (int)(resultZoomFactor * 720);
            int anticipatedDrawnAreaY = (int)(currentCenter_.Y - anticipatedViewportHeight / 2);
            int anticipatedDrawnAreaX = (int)(currentCenter_.X - anticipatedViewportWidth / 2);
            // The new zoom is only accepted if the view it produces around the current center
            // stays fully inside the playfield; otherwise the previous zoom and its size are kept
            // for this frame.
            if (CheckCameraSetup(currentCenter_, resultZoomFactor, anticipatedViewportWidth, anticipatedViewportHeight))
            {
                CurrentZoomFactor = resultZoomFactor;
                resultWidth = anticipatedViewportWidth;
                resultHeight = anticipatedViewportHeight;
            }
            else
            {
                resultWidth = (int)(CurrentZoomFactor * 1280);
                resultHeight = (int)(CurrentZoomFactor * 720);
            }


            // The origin was computed from the new zoom's size and is now clamped with the size
            // actually kept, pushing the rectangle back inside the playfield.
            anticipatedDrawnAreaY = (int)MathHelper.Clamp(anticipatedDrawnAreaY, 0, Playfield.Height - resultHeight);
            anticipatedDrawnAreaX = (int)MathHelper.Clamp(anticipatedDrawnAreaX, 0, Playfield.Width - resultWidth);

            // The published center is the target, not the smoothed current center.
            GameState.ViewportCenter.X = targetCenter_.X;
            GameState.ViewportCenter.Y = targetCenter_.Y;
            GameState.ViewportZoomFactor = CurrentZoomFactor;
            GameState.DrawnArea.X = anticipatedDrawnAreaX;
            GameState.DrawnArea.Y = anticipatedDrawnAreaY;
            GameState.DrawnArea.Width = resultWidth;
            GameState.DrawnArea.Height = resultHeight;
        }

        /// <summary>
        /// Returns false when a rectangle of the given size around center crosses any playfield
        /// edge; the half sizes use integer division.
        /// </summary>
        private bool CheckCameraSetup(Vector2 center, float anticipatedZoomFactor, int anticipatedViewportWidth, int anticipatedViewportHeight)
        {
            if (center.X + anticipatedViewportWidth / 2 > Playfield.Width)
            {
                return false;
            }
            if (center.X - anticipatedViewportWidth / 2 < 0)
            {
                return false;
            }
            if (center.Y + anticipatedViewportHeight / 2 > Playfield.Height)
            {
                return false;
            }
            if (center.Y - anticipatedViewportHeight / 2 < 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clears to black, then stretches the GameState.DrawnArea part of the scene into the
        /// 1280x720 rectangle under the resolution transform, so a larger drawn area shows more of
        /// the playfield at a smaller scale.
        /// </summary>
        public void DrawScene(RenderTarget2D scene, SpriteBatch spriteBatch)
        {
            this.Parent.ScreenManager.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null, Resolution.GetTransformationMatrix());
            spriteBatch.Draw(scene, viewportRectangle_, GameState.DrawnArea, Color.White);
            spriteBatch.End();
        }


        /// <summary>
        /// Finds the bounding box of all living actors while summing their positions.
        /// </summary>
        private void CalculateTargetCameraSettings()
        {
            Vector2 currentCenterPosition = Vector2.Zero;

            float minX = int.MaxValue;
            float maxX = 0;

            float minY = int.MaxValue;
            float maxY = 0;

            foreach (Creature actor in actors_)
            {
                if (actor.State != CreatureState.Dead)
                {
                    currentCenterPosition += actor.Position;

                    if (actor.Position.X < minX)
                        minX = actor.Position.X;

                    if (actor.Position.X > maxX)
                        maxX = actor.Position.X;

                    if (actor.Position.Y < minY)
                        minY = actor.Position.Y;

                    if (actor.Position.Y > maxY)
                        maxY = actor.Position.Y;
                }
            }

            // A zero sum means no living actor was found (or their positions summed to exactly
            // zero); the previous target and camera state are then left as they were and
            // SetupCurrentCamera is skipped this frame.
            if (currentCenterPosition == Vector2.Zero)
                return;

            currentCenterPosition /= actors_.Count;

            // Pixels of padding on every side of the box, cut off at the playfield edges.
            const float BORDER_MARGIN = 300;

            minX = System.Math.Max(0, minX - BORDER_MARGIN);
            maxX = System.Math.Min((float)Playfield.Width, maxX + BORDER_MARGIN);

            minY = System.Math.Max(0, minY - BORDER_MARGIN);
            maxY = System.Math.Min((float)Playfield.Height, maxY + BORDER_MARGIN);

            float screenWidth = maxX - minX;
            float screenHeight = maxY - minY;

            float x = screenWidth;
            float y = screenHeight;
            // Aspect correction: the smaller side is grown so the box matches 16:9. A 1600x600 box
            // has ratio 2.67 and gameratio 1.5, so its height becomes 900; an 800x600 box has
            // gameratio 0.75, so its width becomes about 1067.
            float roomRatio = screenWidth / screenHeight;
            float gameratio = roomRatio / 1.7777778f;

            if (roomRatio > 1.7777778f)
            {
                y = screenHeight * gameratio;
            }
            else if (roomRatio < 1.7777778f)
            {
                x = screenWidth / gameratio;
            }

            // The size is then scaled, keeping its ratio, to at least 1280x720 and at most the
            // playfield size: the 1067x600 result becomes 1280x720.
            if (x < 1280)
            {
                float factor = 1280f / x;
                x = 1280;
                y *= factor;
            }
            else if (x > Playfield.Width)
            {
                float factor = (float)Playfield.Width / x;
                x = Playfield.Width;
                y *= factor;
            }

            if (y < 720)
            {
                float factor = 720f / y;
                y = 720;
                x *= factor;
            }
            else if (y > Playfield.Height)
            {
                float factor = (float)Playfield.Height / y;
                y = Playfield.Height;
                x *= factor;
            }

            // Any growth is split evenly on both sides so the box stays centered, then the area is
            // shifted back inside the playfield if it sticks out.
            float widthBorder = (x - screenWidth) / 2;
            float heightBorder = (y - screenHeight) / 2;

            float targetX = minX - widthBorder;
            float targetY = minY - heightBorder;

            if (targetX < 0)
            {
                targetX = 0;
            }
            else if ((targetX + x) > Playfield.Width)
            {
                targetX = Playfield.Width - x;
            }

            if (targetY < 0)
            {
                targetY = 0;
            }
            else if ((targetY + y) > Playfield.Height)
            {
                targetY = Playfield.Height - y;
            }

            this.targetArea_.X = (int)targetX;
            this.targetArea_.Y = (int)targetY;
            this.targetArea_.Width = (int)x;
            this.targetArea_.Height = (int)y;

            this.targetCenter_.X = targetX + x / 2;
            this.targetCenter_.Y = targetY + y / 2;

            // Target zoom from the width; the 1600x900 example gives 1.25.
            this.targetZoomFactor_ = x / 1280f;

            SetupCurrentCamera();
        }

        public static Vector2 GetScreenPosition(Vector2 playfieldPosition)
        {
            Vector2 playfieldPositionV2 = new Vector2(playfieldPosition.X, playfieldPosition.Y);
            return new Vector2(playfieldPositionV2.X - GameState.DrawnArea.X, playfieldPositionV2.Y - GameState.DrawnArea.Y);
        }


    }
}
