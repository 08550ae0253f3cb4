/*
 * Holds the camera matrices and a set of static shared game services. Camera builds a fixed
 * perspective projection once in its constructor, with a near plane of 0.1 and a far plane of
 * 10000. It rebuilds its view matrix whenever Pos or LookAt is set, always using world up.
 * Managers.Initialize creates the countdown, callbacks, menus, input and dunk objects and then
 * calls GameState.Initialize. The crowd is created separately through InitializeCrowd, so each
 * static field stays null until the method that creates it has run.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Maximinus;
namespace Basket
{
    public class Camera
    {
        private Vector3 pos;
        private Vector3 lookAt;
        private Matrix viewMatrix;
        private Matrix projMatrix;

        public Vector3 Pos
        {
            get { return pos; }
            set
            {
                pos = value;
                updateViewMatrix();
            }
        }

        public Vector3 LookAt
        {
            get { return lookAt; }
            set
            {
                lookAt = value;
                updateViewMatrix();
            }
        }

        public Matrix ViewMatrix { get { return viewMatrix; } }

        public Matrix ProjMatrix { get { return projMatrix; } }

        public Camera(Vector3 pos, Vector3 lookAt, float fieldOfViewDeg, float aspectRatio)
        {
            this.pos = pos;
            this.lookAt = lookAt;

            // The field of view is given in degrees and converted to radians here.
            projMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(fieldOfViewDeg), aspectRatio, 0.1f, 10000.0f);

            updateViewMatrix();
        }

        private void updateViewMatrix()
        {
            viewMatrix = Matrix.CreateLookAt(pos, lookAt, Vector3.Up);
        }
    }

    public class Managers
    {
        public static Countdown countdown;
        public static Callbacks callbacks;
        public static GameMenus menus;
        public static Input input;
        public static Dunk dunk;
        public static Crowd crowd;

        public static void InitializeCrowd()
        {
            crowd = new Crowd();
        }

        public static void Initialize(Drawing2D draw2D, Microsoft.Xna.Framework.Content.ContentManager Content)
        {
            countdown = new Countdown( draw2D);
            callbacks = new Callbacks();
            menus = new GameMenus(draw2D);
            input = new Input();
            // Dunk receives seven textures loaded from content paths, in this order, plus the
            // shared draw2D.
            dunk = new Dunk(Content.Load<Texture2D>("Models/DunkStart"), Content.Load<Texture2D>("Models/buttons/A"), Content.Load<Texture2D>("Models/buttons/B"), Content.Load<Texture2D>("Models/buttons/X"), Content.Load<Texture2D>("Models/buttons/Y"), Content.Load<Texture2D>("Models/check/checkYes"), Content.Load<Texture2D>("Models/check/checkNo"), draw2D);
            GameState.Initialize();
        }
    }
}
