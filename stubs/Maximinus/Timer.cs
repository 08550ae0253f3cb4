// Replacement for the maker's library Maximinus (Timer: a duration measured in game time), written from its callers in src/.
using Microsoft.Xna.Framework;

namespace Maximinus
{
    public class Timer
    {
        private readonly double startSeconds;
        private readonly double durationSeconds;
        private readonly bool started;

        public Timer(GameTime gameTime, float seconds)
        {
            startSeconds = gameTime.TotalGameTime.TotalSeconds;
            durationSeconds = seconds;
            started = true;
        }

        public bool Started
        {
            get { return started; }
        }

        public double ElapsedRatio(GameTime gameTime)
        {
            if (durationSeconds <= 0.0)
            {
                return 1.0;
            }
            return Utils.clampRatio((gameTime.TotalGameTime.TotalSeconds - startSeconds) / durationSeconds);
        }

        public bool IsFinished(GameTime gameTime)
        {
            return gameTime.TotalGameTime.TotalSeconds - startSeconds >= durationSeconds;
        }
    }
}
