/*
 * Shows a two-digit countdown in the 3D scene by wrapping a DigitTexture timer. UpdateTimer
 * advances that timer, recomputes IsTimerFinished and copies its two digit textures into two
 * textured meshes. Draw renders those meshes side by side at a fixed spot near
 * BasketGame.CountDownPos, and adds a dot between them when the timer asks for one. Because Draw
 * swaps the dot texture into the first mesh, UpdateTimer has to run before each Draw to put the
 * first digit back.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Maximinus;
namespace Basket
{
    public class Countdown
    {
        private const float countdownScale = .004f;
        private const float offsetCenter_X = 1.2f;

        private static readonly Vector3 digitPos = BasketGame.CountDownPos + new Vector3(0, -0.1f, 0.05f);
        private static readonly Color countdownColor = new Color(Color.Red.ToVector3());
        /// <summary>
        /// Each digit mesh is flipped half a turn about X, shrunk by countdownScale, then shifted
        /// 1.2 units left (first digit) or right (second digit) of digitPos; the dot mesh gets no
        /// sideways shift and is stretched to twice its width instead.
        /// </summary>
        private static readonly Matrix countdownTexMat1 = Matrix.CreateRotationX(MathHelper.Pi) * Matrix.CreateScale(countdownScale) * Matrix.CreateTranslation(-offsetCenter_X, 0, 0) * Matrix.CreateTranslation(digitPos);
        private static readonly Matrix countdownTexMat2 = Matrix.CreateRotationX(MathHelper.Pi) * Matrix.CreateScale(countdownScale) * Matrix.CreateTranslation(offsetCenter_X, 0, 0) * Matrix.CreateTranslation(digitPos);
        private static readonly Matrix countdownTexDot = Matrix.CreateRotationX(MathHelper.Pi) * Matrix.CreateScale(countdownScale) * Matrix.CreateScale(2f, 1, 1) * Matrix.CreateTranslation(digitPos);

        private DigitTexture countdown;
        private TexturedMesh countdownTex1;
        private TexturedMesh countdownTex2;

        public bool IsTimerFinished;

        public Countdown(Drawing2D draw2D)
        {
            countdown = new DigitTexture(new Color(Color.Red.ToVector3() * 0.95f), 2, 75f);
            countdownTex1 = new TexturedMesh(draw2D, ref countdown.Textures[0]);
            countdownTex2 = new TexturedMesh( draw2D, ref countdown.Textures[1]);
        }

        public void InitTimer(GameTime gameTime)
        {
            countdown.InitTimer(gameTime, 60.99f);
        }

        public void UpdateTimer(GameTime gameTime)
        {
            // The wrapped timer only advances once it has been started and while the game is not
            // paused.
            if (IsTimerStarted && !GameState.Paused)
                countdown.UpdateTimer(gameTime);

            // Recomputed on every call; it stays false while the wrapped timer is paused, even if
            // its time has run out.
            IsTimerFinished = !countdown.Paused && countdown.IsTimerFinished(gameTime);

            countdownTex1.UpdateTexture(ref countdown.Textures[0]);
            countdownTex2.UpdateTexture(ref countdown.Textures[1]);
        }

        public double RemainingSeconds(GameTime gameTime)
        {
            // Before the timer starts, this reports 0 instead of asking the wrapped timer.
            if (IsTimerStarted)
                return countdown.RemainingSeconds(gameTime);
            else
                return 0;
        }

        public void StopTimer()
        {
            countdown.StopTimer();
        }

        public bool IsTimerStarted { get { return countdown.IsTimerStarted; } }

        public void PauseTimer(GameTime gameTime)
        {
            countdown.PauseTimer(gameTime);
        }

        public void UnpauseTimer(GameTime gameTime)
        {
            countdown.UnpauseTimer(gameTime);
        }

        public void Draw(Matrix camViewMat, Matrix camProjMat)
        {
            if (!IsTimerStarted) return;

            countdownTex1.SetCamera(camViewMat, camProjMat);
            countdownTex2.SetCamera(camViewMat, camProjMat);

            countdownTex1.render(countdownTexMat1, countdownColor, CullMode.CullClockwiseFace);
            countdownTex2.render(countdownTexMat2, countdownColor, CullMode.CullClockwiseFace);

            if (countdown.DrawDot)
            {
                countdownTex1.UpdateTexture(ref DigitTexture.texDot);
                countdownTex1.render(countdownTexDot, false,Color.White, true, CullMode.CullClockwiseFace);
            }
        }
    }
}
