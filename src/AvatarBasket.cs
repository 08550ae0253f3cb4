/*
 * Drives one avatar's animation for the basketball game: picking the clip for each game action,
 * advancing and blending it every frame, and turning bone poses into world matrices for drawing
 * and ball placement. Keyframe data is loaded once into a static table by LoadContentPre and
 * LoadContentPost and shared by all avatars, while each instance plays it through its own players.
 * Setup needs an order: construct, then LoadPost after both content loads, then Reset to create
 * the renderer, then one of the Reset* methods for the blender. After that, GotoAnimState switches
 * clips and Update advances them, fills the bone matrices and applies automatic transitions such
 * as finished shot to waiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;

namespace Basket
{
    /// <summary>
    /// Per-player avatar; Update must be called every frame before Draw, since Draw uses the bone
    /// transforms Update produces.
    /// </summary>
    public class AvatarBasket
    {
        /// <summary>
        /// Values index both animData and Anims, and COUNT sizes those arrays, so a new animation
        /// must be added before COUNT.
        /// </summary>
        public enum AnimID
        {
            Idle_Dribble = 0,
            Idle_Spin,
            Shooting_Kid,
            Shooting_Layback,
            Shooting_Jabar,
            Shooting_Jump,
            Idle_Waiting,
            Walk,
            Run,
            DunkLand1,
            Crouch,
            Win,
            Lose,
            LoseAlt1,
            LoseAlt2,
            Dunk1,
            Dunk2,
            Dunk3,
            Dunk4Bis,
            Dunk5,
            Dunk6,
            Dunk7,
            Dunk8,
            Dunk9,
            Dunk10,
            Dunk11,
            DunkFail1,
            DunkLand2,
            COUNT
        }

        /// <summary>
        /// Playback positions, in seconds, after which ShootAnimAlmostFinished reports a shot as
        /// nearly done; for example 35.0 / 60 is about 0.583 s.
        /// </summary>
        private const double ShootAnimTimer_Jabar = 35.0 / 60;
        private const double ShootAnimTimer_Kid = 500.0 / 1000; // 15 frames at 30 fps
        private const double ShootAnimTimer_Layback = 500.0 / 1000;  // 15 frames at 30 fps
        private const double ShootAnimTimer_Jump = 19.0 / 30; // 19 frames at 30 fps

        /// <summary>
        /// Scales the Z-rotation pivot height: 3.5 * 0.75 gives a pivot 2.625 units up the Y axis.
        /// </summary>
        private const float RotationOffset = 0.75f;

        private const string contentDir = "Anims/";

        /// <summary>
        /// Built-in animations used by the constructor in place of custom keyframe data.
        /// </summary>
        private const AvatarAnimationPreset WaitingPreset = (AvatarAnimationPreset)2;
        private const AvatarAnimationPreset WinPreset = (AvatarAnimationPreset)10;
        private const AvatarAnimationPreset LosePreset = (AvatarAnimationPreset)26;
        private const AvatarAnimationPreset LoseAlt1Preset = (AvatarAnimationPreset)28;
        private const AvatarAnimationPreset LoseAlt2Preset = (AvatarAnimationPreset)25;

        /// <summary>
        /// LeftArmRootBone selects the bones that keep dribbling while walking or running; the hand
        /// and finger bones give the matrices Update returns for placing the ball.
        /// </summary>
        private const AvatarBone LeftArmRootBone = (AvatarBone)20;
        public const AvatarBone LeftHandBone = (AvatarBone)41;
        private const AvatarBone LeftFingerBone = (AvatarBone)61;

        /// <summary>
        /// Translate down by 2.625, rotate about Z, translate back up, so a Z rotation pivots
        /// around the point (0, 2.625, 0) rather than the origin.
        /// </summary>
        private static readonly Matrix RotationZPre = Matrix.CreateTranslation(Vector3.UnitY * 3.5f * (-RotationOffset));
        private static readonly Matrix RotationZPost = Matrix.CreateTranslation(Vector3.UnitY * 3.5f * RotationOffset);

        public static readonly Vector3 StartPos = new Vector3(Ball.Xlim.Y + 7.0f, 0, 0);

        /// <summary>
        /// Static and shared by every avatar; entries stay null until the content loaders fill
        /// them.
        /// </summary>
        private static Maximinus.CustomAvatarAnimationData[] animData = new Maximinus.CustomAvatarAnimationData[(int)AnimID.COUNT];

        /// <summary>
        /// Per-instance players, so each avatar keeps its own playback position over the shared
        /// keyframe data.
        /// </summary>
        private Maximinus.AvatarAnimationAnyType[] Anims = new Maximinus.AvatarAnimationAnyType[(int)AnimID.COUNT];

        public const int BlendTimeMillisec = 250;
        /// <summary>
        /// Starts at -1 after each GotoAnimState and reaches 0 on the first looping Update, so it
        /// counts completed loops.
        /// </summary>
        private int CurrentAnimLoopCount;

        private Maximinus.AvatarBlendedAnimation blendedAnimation;
        private AnimID currentType;
        private AnimID previousType;

        private AvatarDescription avatarDescription;
        private AvatarRenderer avatarRenderer;
        private Matrix baseMat;
        /// <summary>
        /// Bone indices influenced by the left arm root, computed in SetRenderer and needed by
        /// GotoAnimState for walk and run.
        /// </summary>
        private List<int> leftArmBones;

        private Vector3 position = Vector3.Zero;
        /// <summary>
        /// One world matrix per avatar bone, rewritten in place each Update.
        /// </summary>
        private List<Matrix> bonesWorldSpace;

        /// <summary>
        /// First content batch: the shots plus idle and walk clips.
        /// </summary>
        public static void LoadContentPre(ContentManager Content)
        {
            animData[(int)AnimID.Shooting_Kid] = Content.Load<Maximinus.CustomAvatarAnimationData>(contentDir + "shootKid");
            animData[(int)AnimID.Shooting_Layback] = Content.Load<Maximinus.CustomAvatarAnimationData>(contentDir + "shootLayback");
            animData[(int)AnimID.Shooting_Jabar] = Content.Load<Maximinus.CustomAvatarAnimationData>(contentDir + "shootJabar");
            animData[(int)AnimID.Idle_Dribble] = Content.Load<Maximinus.CustomAvatarAnimationData>(contentDir + "idleDribble");
            animData[(int)AnimID.Idle_Spin] = Content.Load<Maximinus.CustomAvatarAnimationData>(contentDir + "idleSpin");
            animData[(int)AnimID.Walk] = Content.Load<Maximinus.CustomAvatarAnimationData>(contentDir + "walk");
        }

        /// <summary>
        /// Second content batch; some dunk IDs reuse another dunk's data instead of loading their
        /// own file.
        /// </summary>
        public static void LoadContentPost(ContentManager Content)
        {
            animData[(int)AnimID.Run] = Content.Load<Maximinus.CustomAvatarAnimationData>(contentDir + "run");
            animData[(int)AnimID.Dunk1] = Content.Load<Maximinus.CustomAvatarAnimationData>(contentDir + "dunk1");
            animData[(int)AnimID.Dunk2] = Content.Load<Maximinus.CustomAvatarAnimationData>(contentDir + "dunk2");
            animData[(int)AnimID.Dunk3] = Content.Load<Maximinus.CustomAvatarAnimationData>(contentDir + "dunk3");
            animData[(int)AnimID.Dunk4Bis] = Content.Load<Maximinus.CustomAvatarAnimationData>(contentDir + "dunk4bis");
            animData[(int)AnimID.Dunk5] = Content.Load<Maximinus.CustomAvatarAnimationData>(contentDir + "dunk5");
            // Dunk6 shares Dunk5's data, so it must be assigned after Dunk5 is loaded.
            animData[(int)AnimID.Dunk6] = animData[(int)AnimID.Dunk5];
            animData[(int)AnimID.Dunk7] = Content.Load<Maximinus.CustomAvatarAnimationData>(contentDir + "dunk7");
            animData[(int)AnimID.Dunk8] = Content.Load<Maximinus.CustomAvatarAnimationData>(contentDir + "dunk8");
            animData[(int)AnimID.Dunk9] = animData[(int)AnimID.Dunk4Bis];
            animData[(int)AnimID.Dunk10] = animData[(int)AnimID.Dunk3];
            animData[(int)AnimID.Dunk11] = Content.Load<Maximinus.CustomAvatarAnimationData>(contentDir + "dunk11");
            animData[(int)AnimID.DunkFail1] = Content.Load<Maximinus.CustomAvatarAnimationData>(contentDir + "dunkFail1");

            animData[(int)AnimID.DunkLand2] = Content.Load<Maximinus.CustomAvatarAnimationData>(contentDir + "dunkLand2");
            animData[(int)AnimID.DunkLand1] = Content.Load<Maximinus.CustomAvatarAnimationData>(contentDir + "dunkLand1");
            animData[(int)AnimID.Crouch] = Content.Load<Maximinus.CustomAvatarAnimationData>(contentDir + "crouch");
        }

        public bool CurrentTypeIsShooting
        {
            get
            {
                return (currentType == AnimID.Shooting_Jabar || currentType == AnimID.Shooting_Kid
                    || currentType == AnimID.Shooting_Layback || currentType == AnimID.Shooting_Jump);
            }
        }

        /// <summary>
        /// Looping clips: the three lose variants, dribble idle, waiting, crouch and win. Walk and
        /// run are restarted by hand in Update instead.
        /// </summary>
        private bool ShouldLoop
        {
            get
            {
                if (IsLose(currentType))
                {
                    return true;
                }

                switch (currentType)
                {
                    case AnimID.Idle_Dribble:
                    case AnimID.Idle_Waiting:
                    case AnimID.Crouch:
                    case AnimID.Win:
                        return true;
                }
                return false;
            }
        }

        private static bool IsLose(AnimID id)
        {
            return id == AnimID.Lose || id == AnimID.LoseAlt1 || id == AnimID.LoseAlt2;
        }

        public Vector3 Position
        {
            get { return position; }
        }

        public float Height
        {
            get { return avatarDescription.Height; }
        }

        private int currentTypeIndex
        {
            get { return (int)currentType; }
        }

        public AnimID CurrentType
        {
            get { return currentType; }
        }

        public AnimID PreviousType
        {
            get { return previousType; }
        }

        public int LoopCount
        {
            get
            {
                return CurrentAnimLoopCount;
            }
        }

        public double CurrentAnimPositionSeconds
        {
            get
            {
                return Anims[currentTypeIndex].CurrentPosition.TotalSeconds;
            }
        }

        public float CurrentAnimRatio
        {
            get
            {
                // Playback fraction of the current clip, e.g. 0.5 s into a 2 s clip gives 0.25.
                return (float)CurrentAnimPositionSeconds / (float)Anims[currentTypeIndex].Length.TotalSeconds;
            }
        }

        /// <summary>
        /// While walking or running the left arm plays the partial dribble layer, so the hand's
        /// timing follows that layer, not the leg clip.
        /// </summary>
        public double CurrentAnimHandPositionSeconds
        {
            get
            {
                if (WalkOrRun)
                    return blendedAnimation.PartialAnimPosSeconds;
                else
                    return CurrentAnimPositionSeconds;
            }
        }

        /// <summary>
        /// Builds only the preset-based players here; keyframe players are created later by
        /// LoadPost. Shooting_Jump is left without a player by both.
        /// </summary>
        public AvatarBasket(float aspectRatio, Matrix baseMat)
        {
            this.baseMat = baseMat;

            for (var i = 0; i < (int)AnimID.COUNT; i++)
            {
                if (i == (int)AnimID.Idle_Waiting)
                {
                    Anims[i] = new Maximinus.AvatarAnimationAnyType(WaitingPreset);
                }
                else if (i == (int)AnimID.Win)
                {
                    Anims[i] = new Maximinus.AvatarAnimationAnyType(WinPreset);
                }
                else if (i == (int)AnimID.Lose)
                {
                    Anims[i] = new Maximinus.AvatarAnimationAnyType(LosePreset);
                }
                else if (i == (int)AnimID.LoseAlt1)
                {
                    Anims[i] = new Maximinus.AvatarAnimationAnyType(LoseAlt1Preset);
                }
                else if (i == (int)AnimID.LoseAlt2)
                {
                    Anims[i] = new Maximinus.AvatarAnimationAnyType(LoseAlt2Preset);
                }
                else if (i == (int)AnimID.Shooting_Jump)
                {
                    continue;
                }
                else if (LoadPre(i))
                {
                    Anims[i] = new Maximinus.AvatarAnimationAnyType(new Maximinus.CustomAvatarAnimationPlayer(animData[i].Name, animData[i].Length, animData[i].Keyframes));
                }
            }

            // Filled with identity so BonesToWorldSpace can write by index without growing the
            // list.
            bonesWorldSpace = new List<Matrix>((int)AvatarBone.Count);
            for (var i = 0; i < (int)AvatarBone.Count; i++)
                bonesWorldSpace.Add(Matrix.Identity);
        }

        /// <summary>
        /// Creates keyframe players for every ID outside LoadPre, which reads animData entries from
        /// both LoadContentPre and LoadContentPost, so both must have run first.
        /// </summary>
        public void LoadPost()
        {
            for (var i = 0; i < (int)AnimID.COUNT; i++)
            {
                if (!LoadPre(i))
                {
                    Anims[i] = new Maximinus.AvatarAnimationAnyType(new Maximinus.CustomAvatarAnimationPlayer(animData[i].Name, animData[i].Length, animData[i].Keyframes));
                }
            }
        }

        /// <summary>
        /// True for IDs that LoadPost skips: the preset-based ones plus Shooting_Jump.
        /// </summary>
        private static bool LoadPre(int i)
        {
            switch ((AnimID)i)
            {
                case AnimID.Shooting_Jump:
                case AnimID.Idle_Waiting:
                case AnimID.Win:
                case AnimID.Lose:
                case AnimID.LoseAlt1:
                case AnimID.LoseAlt2:
                    return true;
            }
            return false;
        }

        public bool IsLoaded
        {
            get { return avatarRenderer != null && avatarRenderer.IsLoaded; }
        }

        private bool WalkOrRun
        {
            get { return currentType == AnimID.Walk || currentType == AnimID.Run; }
        }

        /// <summary>
        /// Sets the blend time before the switch so the new blend uses it; blendedAnimation must
        /// already exist.
        /// </summary>
        public void GotoAnimState(AnimID newId, int overrideBlendTimeMillisecs)
        {
            blendedAnimation.ChangeBlendTime(overrideBlendTimeMillisecs);
            GotoAnimState(newId);
        }

        /// <summary>
        /// Switching records the outgoing clip as previousType, even when the same clip is
        /// restarted.
        /// </summary>
        public void GotoAnimState(AnimID newId)
        {
            previousType = currentType;
            currentType = newId;
            // Rewinds the target clip so it always starts from its beginning, even if it was
            // played before.
            Anims[currentTypeIndex].CurrentPosition = new TimeSpan(0);
            CurrentAnimLoopCount = -1;
            blendedAnimation.Play(Anims[currentTypeIndex]);
            // Walk and run only drive the body; the dribble clip is laid over the left arm bones
            // so the avatar keeps bouncing the ball.
            if (WalkOrRun)
            {
                blendedAnimation.OverwritePartialAnimation(Anims[(int)AnimID.Idle_Dribble],
                        leftArmBones, /*reset*/true);
            }
        }

        /// <summary>
        /// Each Reset* variant replaces the blender, discarding any blend in progress, before
        /// entering its starting clip.
        /// </summary>
        public void ResetShoot()
        {
            blendedAnimation = new Maximinus.AvatarBlendedAnimation(BlendTimeMillisec);
            GotoAnimState(AnimID.Walk);
        }

        public void ResetForChooseScreen()
        {
            blendedAnimation = new Maximinus.AvatarBlendedAnimation(BlendTimeMillisec);
            GotoAnimState(AnimID.Idle_Dribble);
        }

        public void ResetForDunk()
        {
            blendedAnimation = new Maximinus.AvatarBlendedAnimation(BlendTimeMillisec);
            GotoAnimState(AnimID.Run);
        }

        public void Reset()
        {
            avatarDescription = AvatarDescription.CreateRandom();
            SetRenderer();
        }

        public void Reset(AvatarDescription desc)
        {
            this.avatarDescription = desc;
            SetRenderer();
        }

        /// <summary>
        /// Builds a renderer for the current description; leftArmBones depends on its bone
        /// hierarchy, so it is rebuilt here too.
        /// </summary>
        private void SetRenderer()
        {
            avatarRenderer = new AvatarRenderer(avatarDescription);
            leftArmBones = Maximinus.AvatarAnimationAnyType.FindInfluencedBones(LeftArmRootBone, avatarRenderer.ParentBones);
            // White light scaled to 0.75 per channel, from above and behind.
            avatarRenderer.LightColor = Color.White.ToVector3() * 0.75f;
            avatarRenderer.LightDirection = Vector3.Normalize(new Vector3(1, -2, -2));
        }

        /// <summary>
        /// Called every frame; returns identity ball matrices until the renderer has finished
        /// loading.
        /// </summary>
        public void Update(GameTime gameTime, Vector3 pos, Vector3 rotations, Matrix view, Matrix projection, bool isTransitionning, out Matrix matrixBallTransformsFinger, out Matrix matrixBallTransformsHand)
        {
            matrixBallTransformsFinger = Matrix.Identity;
            matrixBallTransformsHand = Matrix.Identity;

            position = pos;

            Matrix tmpMat = Matrix.Identity;
            // Skips the pivot matrices when there is no Z rotation.
            if (rotations.Z != 0)
            {
                tmpMat = RotationZPre * Matrix.CreateRotationZ(rotations.Z) * RotationZPost;
            }

            // Row-vector order: base matrix first, then Z pivot rotation, X, Y, and translation to
            // pos last.
            avatarRenderer.World = baseMat
                * tmpMat
                * Matrix.CreateRotationX(rotations.X)
                * Matrix.CreateRotationY(rotations.Y)
                * Matrix.CreateTranslation(pos)
                ;

            avatarRenderer.View = view;
            avatarRenderer.Projection = projection;

            if (avatarRenderer.IsLoaded)
            {
                // Checked before the animation advances, so the fresh-start position of 0 turns
                // the count from -1 to 0.
                if (ShouldLoop && CurrentAnimFirstFrame)
                    CurrentAnimLoopCount++;

                // While debug-frozen the clip does not advance, but bones are still recomputed so
                // the avatar follows pos and rotations.
                if (!GameState.DebugFreeze)
                {
                    blendedAnimation.Update(gameTime.ElapsedGameTime, ShouldLoop);
                }

                // Bone matrices use renderer.World, so World must be set first as above.
                BonesToWorldSpace(avatarRenderer, blendedAnimation.BoneTransforms, bonesWorldSpace);
                matrixBallTransformsFinger = bonesWorldSpace[(int)LeftFingerBone];
                matrixBallTransformsHand = bonesWorldSpace[(int)LeftHandBone];

                // At the start of each dribble loop after at least two loops, a 1-in-2 chance
                // starts the spin.
                if ((currentType == AnimID.Idle_Dribble)
                    && CurrentAnimFirstFrame)
                {
                    if (CurrentAnimLoopCount >= 2)
                    {
                        if (Maximinus.Utils.OneChanceOutOf(2))
                        {
                            GotoAnimState(AnimID.Idle_Spin);
                        }
                    }
                }
                else if (CurrentType == AnimID.Idle_Spin
                    && CurrentAnimPositionSeconds > 1.533f)
                {
                    GotoAnimState(AnimID.Idle_Dribble);
                }
                else if (CurrentTypeIsShooting
                    && CurentAnimFinished)
                {
                    GotoAnimState(AnimID.Idle_Waiting);
                }
                else if (currentType == AnimID.Walk
                    && !isTransitionning)
                {
                    GotoAnimState(AnimID.Idle_Dribble);
                }
                else if (WalkOrRun
                    && CurentAnimFinished)
                {
                    // Restarting via GotoAnimState resets the count to -1, so the saved count plus
                    // one is restored to track completed cycles.
                    int loopCount = CurrentAnimLoopCount;
                    GotoAnimState(currentType);
                    CurrentAnimLoopCount = loopCount + 1;
                }
            }
        }

        /// <summary>
        /// Offset of a bone from the avatar position at a clip's last instant.
        /// </summary>
        public Vector3 TranslationEndAnim(AnimID id, AvatarBone bone)
        {
            return TranslationAnim(id, animData[(int)id].Length.TotalSeconds, bone);
        }

        /// <summary>
        /// Poses a throwaway player at timeSeconds and returns the bone's world origin minus
        /// position, using the renderer's current World; playback state of this avatar is not
        /// touched.
        /// </summary>
        private Vector3 TranslationAnim(AnimID id, double timeSeconds, AvatarBone bone)
        {
            Vector3 transl = Vector3.Zero;
            Maximinus.CustomAvatarAnimationData anim = animData[(int)id];
            Maximinus.CustomAvatarAnimationPlayer player = new Maximinus.CustomAvatarAnimationPlayer(anim.Name, anim.Length, anim.Keyframes);
            player.CurrentPosition = TimeSpan.FromSeconds(timeSeconds);
            // A zero-length update computes bone transforms for the seeked time without advancing
            // it.
            player.Update(TimeSpan.Zero, false);

            List<Matrix> bonesWsSpace = new List<Matrix>((int)AvatarBone.Count);
            for (var i = 0; i < (int)AvatarBone.Count; i++)
                bonesWsSpace.Add(Matrix.Identity);

            BonesToWorldSpace(avatarRenderer, player.BoneTransforms, bonesWsSpace);

            Matrix bonePerAnim = bonesWsSpace[(int)bone];
            transl = Vector3.Transform(Vector3.Zero, bonePerAnim);
            return transl - position;
        }

        public Vector3 TranslationCurrentAnim(AvatarBone bone)
        {
            return Vector3.Transform(Vector3.Zero, bonesWorldSpace[(int)bone]) - position;
        }

        /// <summary>
        /// True within the last 0.05 s of the dribble layer's cycle.
        /// </summary>
        public bool DribbleAlmostNeutral
        {
            get { return blendedAnimation.PartialAnimPosSeconds >= blendedAnimation.PartialAnimLength - 0.05; }
        }

        /// <summary>
        /// Composes each bone as anim pose × bind pose × parent's world matrix, with root bones
        /// (parent -1) using renderer.World. Because the parent's entry is read from this same
        /// pass, a result is current only if every parent's index is below its children's.
        /// </summary>
        private static void BonesToWorldSpace(AvatarRenderer renderer, IList<Matrix> BoneTransforms, List<Matrix> boneToUpdate)
        {
            IList<Matrix> bindPose = renderer.BindPose;
            IList<Matrix> animPoses = BoneTransforms;
            IList<int> parentBones = renderer.ParentBones;

            for (int bone = 0; bone < (int)AvatarBone.Count; bone++)
            {
                Matrix parentBoneAbsoluteTransform = parentBones[bone] != -1 ? boneToUpdate[parentBones[bone]] : renderer.World;
                boneToUpdate[bone] = Matrix.Multiply(Matrix.Multiply(animPoses[bone], bindPose[bone]), parentBoneAbsoluteTransform);
            }
        }

        public IList<Matrix> BoneTransforms
        {
            get { return blendedAnimation.BoneTransforms; }
        }

        /// <summary>
        /// X &gt; 0 always gives the Jabar shot. Otherwise |X| below cos(π/4) ≈ 0.707 gives Jabar
        /// one time in three, else Kid; e.g. X = -0.5 gives Kid or Jabar, X = -0.9 gives Layback.
        /// </summary>
        public void Shoot(Vector3 launchVector)
        {
            AnimID id = AnimID.Shooting_Kid;
            if (launchVector.X > 0)
                id = AnimID.Shooting_Jabar;
            else
            {
                if (Math.Abs(launchVector.X) < Math.Cos(MathHelper.PiOver4))
                {
                    if (Maximinus.Utils.OneChanceOutOf(3))
                        id = AnimID.Shooting_Jabar;
                    else
                        id = AnimID.Shooting_Kid;
                }
                else
                    id = AnimID.Shooting_Layback;
            }
            GotoAnimState(id);
        }

        public void Draw(GameTime gameTime)
        {
            // The facial expression comes from the current clip alone, not from the blend.
            avatarRenderer.Draw(blendedAnimation.BoneTransforms, Anims[currentTypeIndex].Expression);
        }

        /// <summary>
        /// Exact equality, so this is true only when playback sits precisely at Length.
        /// </summary>
        public bool CurentAnimFinished
        {
            get { return Anims[currentTypeIndex].CurrentPosition == Anims[currentTypeIndex].Length; }
        }

        /// <summary>
        /// True within the blend time of the end, e.g. from 1.75 s in a 2 s clip with 250 ms
        /// blending.
        /// </summary>
        public bool CurentAnimFinishedMinusBlendTime
        {
            get { return Anims[currentTypeIndex].CurrentPosition.TotalSeconds >= Anims[currentTypeIndex].Length.TotalSeconds - (double)AvatarBasket.BlendTimeMillisec / 1000; }
        }

        /// <summary>
        /// Anything under 1/60 s (about 0.0167 s) counts as the first frame.
        /// </summary>
        public bool CurrentAnimFirstFrame
        {
            get { return Anims[currentTypeIndex].CurrentPosition.TotalSeconds < 1.0 / 60; }
        }

        /// <summary>
        /// Returns true outside shooting so callers need not check the state first.
        /// </summary>
        public bool ShootAnimAlmostFinished
        {
            get
            {
                if (!CurrentTypeIsShooting)
                    return true;
                if (CurentAnimFinished)
                    return true;

                switch (currentType)
                {
                    case AnimID.Shooting_Jabar:
                        return Anims[currentTypeIndex].CurrentPosition.TotalSeconds >= ShootAnimTimer_Jabar;
                    case AnimID.Shooting_Kid:
                        return Anims[currentTypeIndex].CurrentPosition.TotalSeconds >= ShootAnimTimer_Kid;
                    case AnimID.Shooting_Layback:
                        return Anims[currentTypeIndex].CurrentPosition.TotalSeconds >= ShootAnimTimer_Layback;
                    case AnimID.Shooting_Jump:
                        return Anims[currentTypeIndex].CurrentPosition.TotalSeconds >= ShootAnimTimer_Jump;
                    default:
                        throw new Exception("not supported " + currentType);
                }
            }
        }

        public AvatarDescription Description
        {
            get { return avatarDescription; }
        }
    }
}
