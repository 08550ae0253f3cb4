// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Audio sound effects: they keep their playing state and make no sound.
namespace Microsoft.Xna.Framework.Audio
{
    public enum SoundState { Playing = 0, Paused = 1, Stopped = 2 }

    public class SoundEffect
    {
        internal SoundEffect()
        {
        }

        /// <summary>
        /// Plays nothing and always returns true, unlike XNA's SoundEffect.Play, which plays the
        /// sound and returns false when it cannot.
        /// </summary>
        public bool Play()
        {
            return true;
        }

        public SoundEffectInstance CreateInstance()
        {
            return new SoundEffectInstance();
        }
    }

    public class SoundEffectInstance
    {
        internal SoundEffectInstance()
        {
            State = SoundState.Stopped;
            Volume = 1f;
        }

        public SoundState State { get; private set; }
        public bool IsLooped { get; set; }
        public float Volume { get; set; }

        public void Play()
        {
            State = SoundState.Playing;
        }

        public void Pause()
        {
            if (State == SoundState.Playing)
            {
                State = SoundState.Paused;
            }
        }

        public void Resume()
        {
            if (State == SoundState.Paused)
            {
                State = SoundState.Playing;
            }
        }
    }
}
