/*
 * Seeds fog particles along the playfield border once, on the first Update, and adds no more
 * afterwards. Each GenerateFog call places one burst in the next border division.
 * GetRandomLocation turns that division number into a point, measured as a distance walked around
 * the perimeter. The bursts go to the "borderFogSystem" of the IParticleMultiSystem service.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ScreenManagement.Services;
using MiroDor;

namespace AlroZa.Generators
{
    class BorderFogGenerator:ParticleGenerator
    {
        private bool initialized_;
        private int fogSize_ = 30;
        private int currentDivision_;

        public override void Initialize()
        {
            for (int i = 0; i < InitialParticleCount; i++)
            {
                GenerateFog();
            }

        }



        public override void Update(GameTime gameTime)
        {
            if (!initialized_)
            {
                Initialize();
                initialized_ = true;
            }
       }

        

        private void GenerateFog()
        {
            Vector2 fogPosition;
            float fogHeading;
            GetRandomLocation(currentDivision_, out fogPosition, out fogHeading);

            IParticleMultiSystem pms = GameServices.GetService(typeof(IParticleMultiSystem)) as IParticleMultiSystem;
            pms.AddParticles("borderFogSystem", fogPosition, Vector2.Zero, fogHeading, false);

            // The counter persists across calls and wraps modulo BorderBlockCount, so an
            // InitialParticleCount above the block count puts extra bursts in divisions already
            // used.
            currentDivision_ = (++currentDivision_) % Playfield.BorderBlockCount;
            
            
        }

        private void GetRandomLocation(int divisionNumber, out Vector2 position, out float heading)
        {
            // The distance runs along the bottom with x rising, then the right with y rising, then
            // the top with x falling, then the left with y falling. For example, with Width 800
            // and Height 600, offset 1500 is over 1400 but not 2200, so it lands on the top at x =
            // 700.
            float offsetMagnitude = divisionNumber * Playfield.BorderBlockSize;
            offsetMagnitude += 64f;
            
            
            float x = 0;
            float y = 0;

            if (offsetMagnitude > Playfield.Width * 2 + Playfield.Height) //left border
            {
                float rest = offsetMagnitude - (Playfield.Width * 2 + Playfield.Height);
                y = Playfield.Height - rest;
                x = fogSize_;
                // fogSize_ insets each point 30 units from its edge, and the heading is randomly
                // one of the two directions along that edge.
                heading = BpRandom.FlipCoin() ? 90 : 270;
            }
            else if (offsetMagnitude > Playfield.Width + Playfield.Height) //top border
            {
                float rest = offsetMagnitude - (Playfield.Width + Playfield.Height);
                x = Playfield.Width - rest;
                y = Playfield.Height - fogSize_;
                heading = BpRandom.FlipCoin() ? 0 : 180;
            }
            else if (offsetMagnitude > Playfield.Width) //right border
            {
                y = offsetMagnitude - Playfield.Width;
                x = Playfield.Width - fogSize_;
                heading = BpRandom.FlipCoin() ? 90 : 270;
            }
            else //bottom border
            {
                x = offsetMagnitude;
                y = fogSize_;
                heading = BpRandom.FlipCoin() ? 0 : 180;
            }
           
            position = new Vector2(x, y);
        }
    }
}
