// Replacement for the maker's library Maximinus (digit display and countdown timer), written from its callers in src/.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Maximinus
{
    public class DigitTexture
    {
        private static Texture2D[] digits;
        public static Texture2D texDot;
        public static Texture2D texPlus;

        public Texture2D[] Textures;

        private readonly bool withDot;
        private double seconds;
        private TimeSpan start;
        private TimeSpan pauseStart;
        private TimeSpan pausedTotal;
        private bool started;
        private bool paused;
        private double lastRemaining;

        public static void Initialize(Texture2D[] digitTextures, Texture2D dot, Texture2D plus)
        {
            digits = digitTextures;
            texDot = dot;
            texPlus = plus;
        }

        public DigitTexture(Color color, int nbDigits, float size) : this(color, nbDigits, size, true)
        {
        }

        public DigitTexture(Color color, int nbDigits, float size, bool withDot)
        {
            this.withDot = withDot;
            Textures = new Texture2D[nbDigits];
            Update(0);
        }

        public void Update(int value)
        {
            int max = (int)Math.Pow(10, Textures.Length) - 1;
            value = Math.Max(0, Math.Min(max, value));
            for (int i = Textures.Length - 1; i >= 0; i--)
            {
                Textures[i] = digits[value % 10];
                value /= 10;
            }
        }

        public void InitTimer(GameTime gameTime, float seconds)
        {
            this.seconds = seconds;
            start = gameTime.TotalGameTime;
            pausedTotal = TimeSpan.Zero;
            started = true;
            paused = false;
            UpdateTimer(gameTime);
        }

        public double RemainingSeconds(GameTime gameTime)
        {
            TimeSpan now = paused ? pauseStart : gameTime.TotalGameTime;
            return Math.Max(0, seconds - (now - start - pausedTotal).TotalSeconds);
        }

        public void UpdateTimer(GameTime gameTime)
        {
            lastRemaining = RemainingSeconds(gameTime);
            Update((int)lastRemaining);
        }

        public bool IsTimerFinished(GameTime gameTime)
        {
            return started && RemainingSeconds(gameTime) <= 0;
        }

        public void StopTimer()
        {
            started = false;
            paused = false;
        }

        public bool IsTimerStarted
        {
            get { return started; }
        }

        public bool Paused
        {
            get { return paused; }
        }

        public void PauseTimer(GameTime gameTime)
        {
            if (!started || paused)
                return;
            pauseStart = gameTime.TotalGameTime;
            paused = true;
        }

        public void UnpauseTimer(GameTime gameTime)
        {
            if (!paused)
                return;
            pausedTotal += gameTime.TotalGameTime - pauseStart;
            paused = false;
        }

        public bool DrawDot
        {
            get { return withDot && started && !paused && lastRemaining < 10; }
        }
    }
}
