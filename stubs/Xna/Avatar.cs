// Stand-in for XNA 3.1's Xbox LIVE avatars (Microsoft.Xna.Framework.GamerServices): random descriptions, renderers loaded at once that draw nothing, preset animations that keep time.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarBone { Root = 0, Count = 71 }

    public enum AvatarAnimationPreset
    {
        Stand0, Stand1, Stand2, Stand3, Stand4, Stand5, Stand6, Stand7, Clap, Wave, Celebrate,
        FemaleAngry, FemaleConfused, FemaleCry, FemaleLaugh, FemaleShocked, FemaleYawn,
        MaleAngry, MaleConfused, MaleCry, MaleLaugh, MaleSurprised, MaleYawn,
        FemaleIdleCheckNails, FemaleIdleFixShoe, FemaleIdleLookAround, FemaleIdleShiftWeight,
        MaleIdleCheckHand, MaleIdleLookAround, MaleIdleShiftWeight, MaleIdleStretch
    }

    public struct AvatarExpression
    {
    }

    public class AvatarDescription
    {
        private AvatarDescription(float height)
        {
            Height = height;
        }

        public bool IsValid { get { return true; } }
        public float Height { get; private set; }

        public static AvatarDescription CreateRandom()
        {
            return new AvatarDescription(1.6f + 0.3f * Random.Shared.NextSingle());
        }
    }

    public class AvatarRenderer
    {
        private static readonly ReadOnlyCollection<Matrix> bindPose;
        private static readonly ReadOnlyCollection<int> parentBones;

        static AvatarRenderer()
        {
            Matrix[] pose = new Matrix[(int)AvatarBone.Count];
            int[] parents = new int[(int)AvatarBone.Count];
            pose[0] = Matrix.Identity;
            parents[0] = -1;
            for (int bone = 1; bone < pose.Length; bone++)
            {
                // Unlike XNA, whose bind pose and parents describe the real avatar skeleton, these
                // bones form a binary tree where each parent, (bone-1)/2, comes before its child;
                // bone 5 has depth 2, parent 2, and offset -0.4/4 = -0.1 in x and 0.15 in y.
                int depth = (int)Math.Log2(bone + 1);
                pose[bone] = Matrix.CreateTranslation((bone % 2 == 1 ? -0.4f : 0.4f) / (1 << depth), 0.15f, 0);
                parents[bone] = (bone - 1) / 2;
            }
            bindPose = Array.AsReadOnly(pose);
            parentBones = Array.AsReadOnly(parents);
        }

        public AvatarRenderer(AvatarDescription avatarDescription) : this(avatarDescription, false)
        {
        }

        public AvatarRenderer(AvatarDescription avatarDescription, bool asSpectator)
        {
            World = Matrix.Identity;
            View = Matrix.Identity;
            Projection = Matrix.Identity;
        }

        public bool IsLoaded { get { return true; } }
        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Vector3 LightColor { get; set; }
        public Vector3 LightDirection { get; set; }
        public IList<Matrix> BindPose { get { return bindPose; } }
        public IList<int> ParentBones { get { return parentBones; } }

        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }
    }

    public class AvatarAnimation
    {
        private static readonly ReadOnlyCollection<Matrix> identity = Array.AsReadOnly(Array.ConvertAll(new Matrix[(int)AvatarBone.Count], m => Matrix.Identity));

        public AvatarAnimation(AvatarAnimationPreset animationPreset)
        {
            // Length is 2 s plus half a second per preset index mod 5, not the preset's real
            // length: Wave, index 9, lasts 2 + 4·0.5 = 4 s.
            Length = TimeSpan.FromSeconds(2 + (int)animationPreset % 5 * 0.5);
        }

        public TimeSpan Length { get; private set; }
        public TimeSpan CurrentPosition { get; set; }
        public ReadOnlyCollection<Matrix> BoneTransforms { get { return identity; } }
        public AvatarExpression Expression { get { return new AvatarExpression(); } }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            TimeSpan position = CurrentPosition + elapsedAnimationTime;
            if (position >= Length)
            {
                position = loop ? TimeSpan.FromTicks(position.Ticks % Length.Ticks) : Length;
            }
            CurrentPosition = position;
        }
    }
}
