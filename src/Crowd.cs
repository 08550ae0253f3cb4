/*
 * Shows a crowd of four avatar spectators, each with its own animator, renderer, world matrix,
 * animation set and cheering flag, held in parallel lists that share one index. The constructor
 * fills every list in one loop, then builds a second world matrix per spectator so Draw renders
 * each avatar twice. Update advances the animators, copies the shared camera's view matrix and
 * swaps idle animations. Cheers and Laugh switch animations when the game calls them.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Basket {
    public class Crowd {
        /// <summary>
        /// Translation by XCorrection along X, the same shift that goes into each spectator's X in
        /// the constructor.
        /// </summary>
        public static readonly Matrix XCorrectionMat = Matrix.CreateTranslation(Vector3.UnitX*XCorrection);

        /// <summary>
        /// Count of spectators; every per-spectator list is filled to this size and all loops index
        /// 0 to number-1.
        /// </summary>
        private const int number = 4;

        private List<Vector3> pos = new List<Vector3>();
        private readonly Vector2 Xlim = new Vector2(0f, 40f);
        private const float Zlim = -25f;

        //Double rendering stuff
        public const float doubleOffset = 21f;
        public const float XCorrection = -10f;

        /// <summary>
        /// Animations for one spectator; AnimIdle and AnimWin pick a random entry on every read, so
        /// repeated reads can differ.
        /// </summary>
        private class Anims {
            private List<Maximinus.AvatarAnimationAnyType> animStand;
            private List<Maximinus.AvatarAnimationAnyType> animWin;
            public Maximinus.AvatarAnimationAnyType AnimLaugh;
            public Maximinus.AvatarAnimationAnyType AnimIdle { get { return animStand[Maximinus.Utils.Random.Next(animStand.Count)]; } }
            public Maximinus.AvatarAnimationAnyType AnimWin { get { return animWin[Maximinus.Utils.Random.Next(animWin.Count)]; } }

            public Anims() {
                animStand = new List<Maximinus.AvatarAnimationAnyType>();
                animStand.Add(new Maximinus.AvatarAnimationAnyType(AvatarAnimationPreset.Stand0));
                animStand.Add(new Maximinus.AvatarAnimationAnyType(AvatarAnimationPreset.Stand1));
                animStand.Add(new Maximinus.AvatarAnimationAnyType(AvatarAnimationPreset.Stand2));
                animStand.Add(new Maximinus.AvatarAnimationAnyType(AvatarAnimationPreset.Stand3));
                animStand.Add(new Maximinus.AvatarAnimationAnyType(AvatarAnimationPreset.Stand4));
                animStand.Add(new Maximinus.AvatarAnimationAnyType(AvatarAnimationPreset.Stand6));

                animWin = new List<Maximinus.AvatarAnimationAnyType>();
                animWin.Add(new Maximinus.AvatarAnimationAnyType(AvatarAnimationPreset.Celebrate));
                animWin.Add(new Maximinus.AvatarAnimationAnyType(AvatarAnimationPreset.Clap));

                AnimLaugh = new Maximinus.AvatarAnimationAnyType(AvatarAnimationPreset.MaleLaugh);
            }
        }


        // Setup renderers and init positions
        public Crowd() {

            for (int i = 0; i < number; i++) {
                // Worked positions: i=0 gives (-3,2,-25); i=1 gives (5,2,-25), then +4 makes X 9;
                // i=2 gives (1,4,-27), then +2 makes X 3; i=3 is replaced by (5,6,-29) but still
                // gets the i>=2 shift to X 7.
                Vector3 clientPos = new Vector3(7 + 8 * (i % 2) + i / 2 % 2 * 4 + XCorrection, 2 + 2 * (i / 2), Zlim - 2 * (i / 2));
                if (i == 3)
                    clientPos = new Vector3(5f, 6, Zlim - 4f);
                if (i >= 2)
                    clientPos.X += 2;
                if (i == 1)
                    clientPos.X += 4;
                pos.Add(clientPos);

                anims.Add(new Anims());

                //Setup animator
                animators.Add(new Maximinus.AvatarBlendedAnimation(milliseconds: 250));
                // Each spectator starts on a randomly chosen idle animation.
                animators[animators.Count - 1].Play(anims[anims.Count - 1].AnimIdle);

                //Setup renderer
                AvatarRenderer renderer = new AvatarRenderer(AvatarDescription.CreateRandom(), asSpectator: false);

                renderer.LightColor = Color.White.ToVector3()*0.75f;
                renderer.LightDirection = Vector3.Normalize(new Vector3(1, -2, -2));

                renderer.Projection = BasketGame.cam.ProjMatrix;

                // Scales the avatar, turns it half a turn about Y, then moves it to its spot; the
                // multiplication order applies scale first and translation last.
                Matrix world = Matrix.CreateScale(3.85f) * Matrix.CreateRotationY(MathHelper.Pi) *
                               Matrix.CreateTranslation(clientPos);
                renderer.World = world;

                renderers.Add(renderer);

                worldMatrixes.Add(world);

                IsCheering.Add(false);
            }
            
            for (int i = 0; i < number; i++) {
                // The second copy of spectator i uses spectator (i+2)%4's world, moved 21 along X
                // (i=1 moves 8 back). For example, i=0 takes spectator 2's X of 3 to 24, and i=1
                // takes spectator 3's X of 7 to 20.
                worldMatrixesAlt.Add(worldMatrixes[(i + 2) % number] *
                    Matrix.CreateTranslation(Vector3.UnitX * doubleOffset) *
                    (i == 1 ? Matrix.CreateTranslation(Vector3.UnitX * -8) : Matrix.Identity));
            }
        }


        //Animators and renderer stuff
        private List<Maximinus.AvatarBlendedAnimation> animators = new List<Maximinus.AvatarBlendedAnimation>();
        private List<AvatarRenderer> renderers = new List<AvatarRenderer>();

        private List<Matrix> worldMatrixesAlt = new List<Matrix>();
        
        private List<Matrix> worldMatrixes = new List<Matrix>();
        private List<Anims> anims = new List<Anims>();
        private List<bool> IsCheering = new List<bool>();

        public bool LoadingFinished {
            get {
                bool result = true;
                // Stops at the first renderer that is not yet loaded.
                for (int i = 0; result && i < number; i++)
                    if (!renderers[i].IsLoaded)
                        result = false;

                return result;
            }
        }

        public void Update(GameTime gameTime) {
            for (int i = 0; i < number; i++) {

                // The second argument is true only while this spectator is not cheering.
                animators[i].Update(gameTime.ElapsedGameTime, !IsCheering[i]);


                // The view follows the camera every frame, while the projection was set only once
                // in the constructor.
                renderers[i].View = BasketGame.cam.ViewMatrix;

                if (!IsCheering[i]) {
                    // Near the end of an idle or laugh animation, half the time a new random idle
                    // starts; otherwise the current one carries on.
                    if (animators[i].AlmostFinished) {
                        if (animators[i].AlmostFinished && Maximinus.Utils.OneChanceOutOf(2)) {
                            animators[i].Play(anims[i].AnimIdle);
                        }
                    }
                }
                else {
                    //end of cheering
                    if (animators[i].AlmostFinished) {
                        // Cheering lasts one win animation, then the spectator goes back to idle.
                        animators[i].Play(anims[i].AnimIdle);
                        IsCheering[i] = false;
                    }
                }
            }
        }


        public void Draw(GameTime gameTime) {
            for (int i = 0; i < number; i++) {
                // Draws at the spectator's own spot, then at the alternate spot, and then restores
                // World so that the next frame starts from the right matrix.
                renderers[i].Draw(animators[i].BoneTransforms, animators[i].Expression);

                renderers[i].World = worldMatrixesAlt[i];
                renderers[i].Draw(animators[i].BoneTransforms, animators[i].Expression);
                renderers[i].World = worldMatrixes[i];
            }
        }

        //Events
        //Occasional cheers
        public void Cheers() {
            // Picks one spectator at random; if that spectator is already cheering, a win
            // animation starts again.
            int cheering = Maximinus.Utils.Random.Next(number);

            animators[cheering].Play(anims[cheering].AnimWin);
            IsCheering[cheering] = true;
        }

        //Mocking: laughs
        public void Laugh() {
            // The sound plays once. Each spectator then laughs with even odds, so anywhere from
            // zero to four laugh. The flag is not set, so Update treats a laugh as idle.
            Audio.PlaySFX(Audio.SFXIDGlobal.Laugh);

            for (int i = 0; i < number; i++) {
                if (Maximinus.Utils.OneChanceOutOf(2))
                    animators[i].Play(anims[i].AnimLaugh);
            }
        }
    }
}
