/*
 * Counts Update calls in windows of just over one second and draws the last full count as "N FPS"
 * in cyan at (20, 20).
 */
using ScreenManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace AlroZa.ScreenComponents
{
    class FpsCounter : ScreenComponent
    {
        int frames_;
        int lastFPS_;
        double timePassed_;
        double timeStarted_;
        Vector2 position_ = new Vector2(20, 20);

        SpriteFont font_;

        protected override void Load()
        {
            font_ = Parent.ContentManager.Load<SpriteFont>("Fonts/Font12");
        }

        public override void Update(GameTime gameTime)
        {
            // Once more than 1000 ms have passed since the window began, the count becomes the
            // shown value and a new window starts. The update that closes a window counts toward
            // the next one: after 60 updates the display shows 60 and frames_ restarts at 1.
            timePassed_ = gameTime.TotalGameTime.TotalMilliseconds - timeStarted_;
            if (timePassed_ > 1000)
            {
                lastFPS_ = frames_;
                frames_ = 0;
                timeStarted_ = gameTime.TotalGameTime.TotalMilliseconds;
            }
            frames_++;
        }

        public override void Draw()
        {
            SpriteBatch spriteBatch = Parent.ScreenManager.SpriteBatch;

            string fps = lastFPS_.ToString() + " FPS";
            spriteBatch.Begin();
            spriteBatch.DrawString(font_, fps, position_, Color.Cyan);
            spriteBatch.End();
        }
    }
}
