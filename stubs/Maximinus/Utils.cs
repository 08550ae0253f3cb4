// Replacement for the maker's library Maximinus (Utils: random, ratios, interpolations, angles, events, device setup), written from its callers in src/.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Maximinus
{
    public static partial class Utils
    {
        public const string newLine = "\n";

        public static readonly System.Random Random = new System.Random();

        public static float RandomRatio
        {
            get { return (float)Random.NextDouble(); }
        }

        public static float RandomBetween(float a, float b)
        {
            return a + (b - a) * RandomRatio;
        }

        public static bool OneChanceOutOf(int n)
        {
            return Random.Next(n) == 0;
        }

        public static float incrementRatio(float ratio, int nbFrames)
        {
            return nbFrames <= 0 ? 1f : clampRatio(ratio + 1f / nbFrames);
        }

        public static float decrementRatio(float ratio, int nbFrames)
        {
            return nbFrames <= 0 ? 0f : clampRatio(ratio - 1f / nbFrames);
        }

        public static float clampRatio(float ratio)
        {
            return ratio < 0f ? 0f : (ratio > 1f ? 1f : ratio);
        }

        public static double clampRatio(double ratio)
        {
            return ratio < 0.0 ? 0.0 : (ratio > 1.0 ? 1.0 : ratio);
        }

        public static float SmoothStep(float ratio)
        {
            float r = clampRatio(ratio);
            return r * r * (3f - 2f * r);
        }

        public static Vector3 SmoothStep(Vector3 a, Vector3 b, float ratio)
        {
            return LerpVector3(a, b, SmoothStep(ratio));
        }

        public static Vector3 SmoothStepVector3(Vector3 a, Vector3 b, float ratio)
        {
            return SmoothStep(a, b, ratio);
        }

        public static float SmoothStepInverse(float ratio)
        {
            float r = clampRatio(ratio);
            return (float)(0.5 - Math.Sin(Math.Asin(1.0 - 2.0 * r) / 3.0));
        }

        public static float SmoothStep_Lessened(float ratio, float amount)
        {
            return MathHelper.Lerp(SmoothStep(ratio), clampRatio(ratio), amount);
        }

        public static float SmoothStepInverse_Lessened(float ratio)
        {
            return MathHelper.Lerp(SmoothStepInverse(ratio), clampRatio(ratio), 0.5f);
        }

        public static Vector2 LerpVector2(Vector2 a, Vector2 b, float ratio)
        {
            return a + (b - a) * ratio;
        }

        public static Vector3 LerpVector3(Vector3 a, Vector3 b, float ratio)
        {
            return a + (b - a) * ratio;
        }

        public static Color LerpColor(Color a, Color b, float ratio)
        {
            return new Color(a.ToVector4() + (b.ToVector4() - a.ToVector4()) * ratio);
        }

        public static Vector3 CatmullRom3D(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float t2 = t * t;
            float t3 = t2 * t;
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }

        public static double AngleRadInPiRange(double angle)
        {
            angle = Math.IEEERemainder(angle, 2.0 * Math.PI);
            return angle <= -Math.PI ? angle + 2.0 * Math.PI : angle;
        }

        public static bool IsXboxGuideActive
        {
            get { return Guide.IsVisible; }
        }

        public static void ShowMarketPlace_DontRaiseException(PlayerIndex playerIndex)
        {
            try
            {
                Guide.ShowMarketplace(playerIndex);
            }
            catch (Exception)
            {
            }
        }

        public class EventArgsInteger : EventArgs
        {
            public int value;

            public EventArgsInteger(int value)
            {
                this.value = value;
            }
        }

        public class EventArgs2Integers : EventArgs
        {
            public int value1;
            public int value2;

            public EventArgs2Integers(int value1, int value2)
            {
                this.value1 = value1;
                this.value2 = value2;
            }
        }

        public static class AspectRatio
        {
            public static void InitializeDevice(GraphicsDeviceManager graphics, int width, int height, string name, float ratio)
            {
                graphics.PreferredBackBufferWidth = width;
                graphics.PreferredBackBufferHeight = height;
            }
        }
    }
}
