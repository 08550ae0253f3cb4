// Replacement for the maker's library Maximinus (MaximinusGame: the base game class and its time-based pulse), written from its callers in src/.
using System;
using Microsoft.Xna.Framework;

namespace Maximinus
{
    public class MaximinusGame : Game
    {
        public enum ID { Basket }

        private static GameTime lastGameTime;

        public MaximinusGame(ID id)
        {
        }

        protected override void Update(GameTime gameTime)
        {
            lastGameTime = gameTime;
            base.Update(gameTime);
        }

        public static float PulsingRatioSmooth(float periodSeconds)
        {
            if (lastGameTime == null || periodSeconds <= 0f)
            {
                return 0f;
            }
            double phase = lastGameTime.TotalGameTime.TotalSeconds / periodSeconds;
            return (float)(0.5 - 0.5 * Math.Cos(phase * 2.0 * Math.PI));
        }
    }
}
