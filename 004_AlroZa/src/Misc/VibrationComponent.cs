/*
 * Collects rumble force for each gamepad and fades it out over time. Each Update sends the current
 * values to the pads, then cuts them by 25%. For example, 1.0 becomes 0.75 and then 0.5625.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace AlroZa.Misc
{
    public static class VibrationComponent
    {
        const float ABSORBTION_RATE = .25f;
        private static float[] large_ = new float[4];
        private static float[] small_ = new float[4];
 
        public static void AddForce(float large, float small, PlayerIndex playerIndex)
        {
            int index = (int)playerIndex;

            // Forces add up with no cap, so repeated hits in the same frame stack.
            large_[index] += large;
            small_[index] += small;
        }

        public static void Update(GameTime gt)
        {
            for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
            {
                int i = (int)index;
                GamePad.SetVibration(index, large_[i], small_[i]);

                large_[i] *= 1 - ABSORBTION_RATE;
                small_[i] *= 1 - ABSORBTION_RATE;
            }            
        }
    }
}
