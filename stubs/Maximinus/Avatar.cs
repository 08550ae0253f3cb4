// Replacement for the maker's library Maximinus (avatar animation players and blending), written from its callers in src/.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Maximinus
{
    public class Keyframe
    {
        public int Bone { get; set; }
        public TimeSpan Time { get; set; }
        public Matrix Transform { get; set; }
    }

    public class CustomAvatarAnimationData
    {
        public string Name { get; set; }
        public TimeSpan Length { get; set; }
        public List<Keyframe> Keyframes { get; set; } = new List<Keyframe>();
    }

    public class CustomAvatarAnimationPlayer
    {
        private readonly IList<Keyframe> keyframes;
        private readonly Matrix[] boneTransforms = new Matrix[(int)AvatarBone.Count];
        private TimeSpan position;

        public string Name { get; private set; }
        public TimeSpan Length { get; private set; }

        public CustomAvatarAnimationPlayer(string name, TimeSpan length, IList<Keyframe> keyframes)
        {
            Name = name;
            Length = length;
            this.keyframes = keyframes ?? new List<Keyframe>();
            CurrentPosition = TimeSpan.Zero;
        }

        public TimeSpan CurrentPosition
        {
            get { return position; }
            set
            {
                position = value;
                for (int i = 0; i < boneTransforms.Length; i++)
                    boneTransforms[i] = Matrix.Identity;
                TimeSpan[] latest = new TimeSpan[boneTransforms.Length];
                foreach (Keyframe k in keyframes)
                {
                    if (k.Time <= position && k.Time >= latest[k.Bone])
                    {
                        latest[k.Bone] = k.Time;
                        boneTransforms[k.Bone] = k.Transform;
                    }
                }
            }
        }

        public IList<Matrix> BoneTransforms
        {
            get { return boneTransforms; }
        }

        public void Update(TimeSpan elapsed, bool loop)
        {
            TimeSpan p = position + elapsed;
            if (p >= Length)
                p = loop && Length > TimeSpan.Zero ? TimeSpan.FromTicks(p.Ticks % Length.Ticks) : Length;
            CurrentPosition = p;
        }
    }

    public class AvatarAnimationAnyType
    {
        private readonly AvatarAnimation preset;
        private readonly CustomAvatarAnimationPlayer custom;

        public AvatarAnimationAnyType(AvatarAnimationPreset animationPreset)
        {
            preset = new AvatarAnimation(animationPreset);
        }

        public AvatarAnimationAnyType(CustomAvatarAnimationPlayer player)
        {
            custom = player;
        }

        public TimeSpan CurrentPosition
        {
            get { return preset != null ? preset.CurrentPosition : custom.CurrentPosition; }
            set
            {
                if (preset != null)
                    preset.CurrentPosition = value;
                else
                    custom.CurrentPosition = value;
            }
        }

        public TimeSpan Length
        {
            get { return preset != null ? preset.Length : custom.Length; }
        }

        public IList<Matrix> BoneTransforms
        {
            get { return preset != null ? preset.BoneTransforms : custom.BoneTransforms; }
        }

        public AvatarExpression Expression
        {
            get { return preset != null ? preset.Expression : new AvatarExpression(); }
        }

        public void Update(TimeSpan elapsed, bool loop)
        {
            if (preset != null)
                preset.Update(elapsed, loop);
            else
                custom.Update(elapsed, loop);
        }

        public static List<int> FindInfluencedBones(AvatarBone root, IList<int> parentBones)
        {
            List<int> bones = new List<int>();
            for (int i = 0; i < parentBones.Count; i++)
            {
                int b = i;
                while (b != -1 && b != (int)root)
                    b = parentBones[b];
                if (b == (int)root)
                    bones.Add(i);
            }
            return bones;
        }
    }

    public class AvatarBlendedAnimation
    {
        private readonly Matrix[] pose = new Matrix[(int)AvatarBone.Count];
        private Matrix[] previousPose;
        private AvatarAnimationAnyType current;
        private AvatarAnimationAnyType partial;
        private List<int> partialBones;
        private TimeSpan blendTime;
        private TimeSpan blendElapsed;

        public AvatarBlendedAnimation(int milliseconds)
        {
            ChangeBlendTime(milliseconds);
            for (int i = 0; i < pose.Length; i++)
                pose[i] = Matrix.Identity;
        }

        public void ChangeBlendTime(int milliseconds)
        {
            blendTime = TimeSpan.FromMilliseconds(milliseconds);
        }

        public void Play(AvatarAnimationAnyType animation)
        {
            if (current != null)
            {
                ComputePose();
                previousPose = (Matrix[])pose.Clone();
            }
            current = animation;
            current.CurrentPosition = TimeSpan.Zero;
            partial = null;
            blendElapsed = TimeSpan.Zero;
        }

        public void OverwritePartialAnimation(AvatarAnimationAnyType animation, List<int> bones, bool reset)
        {
            partial = animation;
            partialBones = bones;
            if (reset)
                partial.CurrentPosition = TimeSpan.Zero;
        }

        public void Update(TimeSpan elapsed, bool loop)
        {
            if (current == null)
                return;
            current.Update(elapsed, loop);
            if (partial != null)
                partial.Update(elapsed, true);
            blendElapsed += elapsed;
        }

        public double PartialAnimPosSeconds
        {
            get { return partial != null ? partial.CurrentPosition.TotalSeconds : 0; }
        }

        public double PartialAnimLength
        {
            get { return partial != null ? partial.Length.TotalSeconds : 0; }
        }

        public bool AlmostFinished
        {
            get { return current != null && current.CurrentPosition >= current.Length - blendTime; }
        }

        public AvatarExpression Expression
        {
            get { return current != null ? current.Expression : new AvatarExpression(); }
        }

        public IList<Matrix> BoneTransforms
        {
            get
            {
                ComputePose();
                return pose;
            }
        }

        private void ComputePose()
        {
            if (current == null)
                return;
            current.BoneTransforms.CopyTo(pose, 0);
            if (partial != null)
            {
                IList<Matrix> partialPose = partial.BoneTransforms;
                foreach (int bone in partialBones)
                    pose[bone] = partialPose[bone];
            }
            if (previousPose != null && blendElapsed < blendTime)
            {
                float amount = (float)(blendElapsed.TotalMilliseconds / blendTime.TotalMilliseconds);
                for (int i = 0; i < pose.Length; i++)
                    pose[i] = Matrix.Lerp(previousPose[i], pose[i], amount);
            }
        }
    }
}
