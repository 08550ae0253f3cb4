/*
 * Loads and plays the game's sound: a looping background song, one-shot global effects chosen by
 * enum, and per-player rebound sounds with their own pooled instances. LoadContent must run first.
 * It fills the global lists, builds a PerPlayer set for player slots 0 to 3 from shared
 * SoundEffects, and starts the song. Update is meant to be called each frame so every PerPlayer
 * can re-prime and pause its instances. The PlaySFX overloads send a request either to one
 * player's set or to a random entry of a global list.
 */
using Maximinus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;

namespace Basket
{
    class Audio
    {
        /// <summary>
        /// Prefix joined to every asset name passed to the ContentManager, so the files are read
        /// from the Audio subfolder of the content root.
        /// </summary>
        const string contentDir = "Audio/";
        /// <summary>
        /// Volume applied to the looping song, on the 0 to 1 scale of SoundEffectInstance.Volume.
        /// </summary>
        const float MusicVolume = 0.6f;

        /// <summary>
        /// COUNT is a sentinel, not a sound: its integer value sizes soundsGlobal, so new ids must
        /// be added before it.
        /// </summary>
        public enum SFXIDGlobal { Jingle1, Laugh, Net, Buzz, CheersSmall, CheersBig, Dunk, MenuOn, MenuOff, Click, Organ1, Organ2, Organ3, ReboundBackboardLeft, ReboundBackboardRight, COUNT }

        /// <summary>
        /// One list of interchangeable variants per global id, indexed by the enum's integer value;
        /// PlaySFX picks one of them at random.
        /// </summary>
        static List<SoundEffect>[] soundsGlobal = new List<SoundEffect>[(int)SFXIDGlobal.COUNT];
        public static bool loaded = false;

        /// <summary>
        /// Holds one player's rebound instances. Each instance is started early, paused after a
        /// fixed real-time delay and later resumed on demand, so a request continues an instance
        /// already under way instead of starting a new one.
        /// </summary>
        public class PerPlayer
        {
            public enum SFXID { ReboundFloor, Rebound }
            const int nbRO = 5;

            SoundEffectInstance
                ReboundFloor1, ReboundFloor2, ReboundFloor3;
            /// <summary>
            /// True from the moment Play resumes a floor track until Update finds it stopped; while
            /// it is true, Update will not pause that track and Play will not pick it.
            /// </summary>
            bool[] reboundFloorPlaying = new bool[3];
            double[] reboundFloorStartTime = new double[3];
            const double TimeGap = 0.0166;

            /// <summary>
            /// Ring of instances of the same rebound sound; currentRO is the next slot to resume,
            /// wrapping after nbRO.
            /// </summary>
            SoundEffectInstance[] reboundO = new SoundEffectInstance[nbRO];
            bool[] reboundOPlaying = new bool[nbRO];
            double[] reboundOStartTime = new double[nbRO];
            int currentRO;

            /// <summary>
            /// Each SoundEffect yields a separate instance here, so the four players that share the
            /// same SoundEffects in LoadContent still get separate playback state.
            /// </summary>
            public PerPlayer(SoundEffect rf1, SoundEffect rf2, SoundEffect rf3, SoundEffect rebound)
            {
                this.ReboundFloor1 = rf1.CreateInstance();
                this.ReboundFloor1.IsLooped = false;
                this.reboundFloorPlaying[0] = false;
                this.ReboundFloor2 = rf2.CreateInstance();
                this.ReboundFloor2.IsLooped = false;
                this.reboundFloorPlaying[1] = false;
                this.ReboundFloor3 = rf3.CreateInstance();
                this.ReboundFloor3.IsLooped = false;
                this.reboundFloorPlaying[2] = false;
                for (int i = 0; i < nbRO; i++)
                {
                    this.reboundO[i] = rebound.CreateInstance();
                    this.reboundOPlaying[i] = false;
                }
                this.currentRO = 0;
            }

            public void Update(GameTime gameTime)
            {
                // A stopped instance, whether never started or finished, is restarted and marked
                // idle; the time noted here is what the pause checks below measure from.
                if (ReboundFloor1.State == SoundState.Stopped)
                {
                    ReboundFloor1.Play();
                    reboundFloorStartTime[0] = gameTime.TotalRealTime.TotalSeconds;
                    reboundFloorPlaying[0] = false;
                }
                if (ReboundFloor2.State == SoundState.Stopped)
                {
                    ReboundFloor2.Play();
                    reboundFloorStartTime[1] = gameTime.TotalRealTime.TotalSeconds;
                    reboundFloorPlaying[1] = false;
                }
                if (ReboundFloor3.State == SoundState.Stopped)
                {
                    ReboundFloor3.Play();
                    reboundFloorStartTime[2] = gameTime.TotalRealTime.TotalSeconds;
                    reboundFloorPlaying[2] = false;
                }
                for (int i = 0; i < nbRO; i++)
                {
                    if (reboundO[i].State == SoundState.Stopped)
                    {
                        reboundO[i].Play();
                        reboundOStartTime[i] = gameTime.TotalRealTime.TotalSeconds;
                        reboundOPlaying[i] = false;
                    }
                }
                // Pause checks run after the restarts, so an instance started in this same call
                // has zero elapsed time and keeps playing. Each track has its own delay. The pause
                // lands on the first Update after that delay passes, so its exact point depends on
                // how often Update is called.
                var sec = gameTime.TotalRealTime.TotalSeconds;
                if (!reboundFloorPlaying[0] && ReboundFloor1.State == SoundState.Playing && (sec - reboundFloorStartTime[0]) > 0.3784)
                    ReboundFloor1.Pause();
                if (!reboundFloorPlaying[1] && ReboundFloor2.State == SoundState.Playing && (sec - reboundFloorStartTime[1]) > 0.2804)
                    ReboundFloor2.Pause();
                if (!reboundFloorPlaying[2] && ReboundFloor3.State == SoundState.Playing && (sec - reboundFloorStartTime[2]) > 0.1934)
                    ReboundFloor3.Pause();
                for (int i = 0; i < nbRO; i++)
                {
                    if (!reboundOPlaying[i] && reboundO[i].State == SoundState.Playing && (sec - reboundOStartTime[i]) > 0.3684)
                    {
                        reboundO[i].Pause();
                    }
                }
            }

            public void Play(SFXID id)
            {
                if (id == SFXID.ReboundFloor)
                {
                    int reboundFloorTrack = 0;
                    // With all three floor tracks idle, one is picked at random. Otherwise the
                    // loop keeps the highest idle index: if track 0 is busy and tracks 1 and 2 are
                    // idle, track 2 is used.
                    if (!reboundFloorPlaying[0] && !reboundFloorPlaying[1] && !reboundFloorPlaying[2])
                    {
                        reboundFloorTrack = Utils.Random.Next(3);
                    }
                    else
                    {
                        var foundTrack = false;
                        for (int i = 0; i < 3; i++)
                        {
                            if (!reboundFloorPlaying[i])
                            {
                                foundTrack = true;
                                reboundFloorTrack = i;
                            }
                        }
                        // All three floor tracks are already resumed, so the request is dropped
                        // rather than cutting one off.
                        if (!foundTrack)
                            return;
                    }

                    if (reboundFloorTrack == 0)
                    {
                        ReboundFloor1.Resume();
                        reboundFloorPlaying[0] = true;
                    }
                    else if (reboundFloorTrack == 1)
                    {
                        ReboundFloor2.Resume();
                        reboundFloorPlaying[1] = true;
                    }
                    else
                    {
                        ReboundFloor3.Resume();
                        reboundFloorPlaying[2] = true;
                    }
                }
                else if (id == SFXID.Rebound)
                {
                    // Resumes the next ring slot whether or not it is still marked playing, then
                    // advances; with five slots, the sixth request in a row reuses slot 0.
                    reboundO[currentRO].Resume();
                    reboundOPlaying[currentRO] = true;
                    currentRO = (currentRO + 1) % nbRO;
                }
            }
        }

        static PerPlayer[] playerSounds = new PerPlayer[Player.MaxPlayers];
        static SoundEffectInstance song;

        public static void LoadContent(ContentManager content)
        {
            var ReboundFloor1 = content.Load<SoundEffect>(contentDir + "reboundFloor1");
            var ReboundFloor2 = content.Load<SoundEffect>(contentDir + "reboundFloor2");
            var ReboundFloor3 = content.Load<SoundEffect>(contentDir + "reboundFloor3");
            var Rebound = content.Load<SoundEffect>(contentDir + "rebound");
            var cheersBig = content.Load<SoundEffect>(contentDir + "cheersBig");
            var cheersSmall = content.Load<SoundEffect>(contentDir + "cheersSmall");
            // Only slots 0 to 3 are filled, matching PlayerIndex.One through Four as cast to int
            // in PlaySFX.
            playerSounds[0] = new PerPlayer(ReboundFloor1, ReboundFloor2, ReboundFloor3, Rebound);
            playerSounds[1] = new PerPlayer(ReboundFloor1, ReboundFloor2, ReboundFloor3, Rebound);
            playerSounds[2] = new PerPlayer(ReboundFloor1, ReboundFloor2, ReboundFloor3, Rebound);
            playerSounds[3] = new PerPlayer(ReboundFloor1, ReboundFloor2, ReboundFloor3, Rebound);

            soundsGlobal[(int)SFXIDGlobal.Buzz] = new List<SoundEffect>();
            soundsGlobal[(int)SFXIDGlobal.Buzz].Add(content.Load<SoundEffect>(contentDir + "buzz"));
            soundsGlobal[(int)SFXIDGlobal.Net] = new List<SoundEffect>();
            soundsGlobal[(int)SFXIDGlobal.Net].Add(content.Load<SoundEffect>(contentDir + "net"));
            soundsGlobal[(int)SFXIDGlobal.Laugh] = new List<SoundEffect>();
            soundsGlobal[(int)SFXIDGlobal.Laugh].Add(content.Load<SoundEffect>(contentDir + "laugh"));
            soundsGlobal[(int)SFXIDGlobal.CheersBig] = new List<SoundEffect>();
            soundsGlobal[(int)SFXIDGlobal.CheersBig].Add(cheersBig);
            soundsGlobal[(int)SFXIDGlobal.CheersSmall] = new List<SoundEffect>();
            soundsGlobal[(int)SFXIDGlobal.CheersSmall].Add(cheersSmall);
            soundsGlobal[(int)SFXIDGlobal.Dunk] = new List<SoundEffect>();
            soundsGlobal[(int)SFXIDGlobal.Dunk].Add(content.Load<SoundEffect>(contentDir + "dunk"));
            soundsGlobal[(int)SFXIDGlobal.MenuOn] = new List<SoundEffect>();
            soundsGlobal[(int)SFXIDGlobal.MenuOn].Add(content.Load<SoundEffect>(contentDir + "menuOn"));
            soundsGlobal[(int)SFXIDGlobal.MenuOff] = new List<SoundEffect>();
            soundsGlobal[(int)SFXIDGlobal.MenuOff].Add(content.Load<SoundEffect>(contentDir + "menuOff"));
            soundsGlobal[(int)SFXIDGlobal.Click] = new List<SoundEffect>();
            soundsGlobal[(int)SFXIDGlobal.Click].Add(content.Load<SoundEffect>(contentDir + "click"));
            soundsGlobal[(int)SFXIDGlobal.Organ1] = new List<SoundEffect>();
            soundsGlobal[(int)SFXIDGlobal.Organ1].Add(content.Load<SoundEffect>(contentDir + "organ1"));
            soundsGlobal[(int)SFXIDGlobal.Organ2] = new List<SoundEffect>();
            soundsGlobal[(int)SFXIDGlobal.Organ2].Add(content.Load<SoundEffect>(contentDir + "organ2"));
            soundsGlobal[(int)SFXIDGlobal.Organ3] = new List<SoundEffect>();
            soundsGlobal[(int)SFXIDGlobal.Organ3].Add(content.Load<SoundEffect>(contentDir + "organ3"));
            soundsGlobal[(int)SFXIDGlobal.ReboundBackboardLeft] = new List<SoundEffect>();
            soundsGlobal[(int)SFXIDGlobal.ReboundBackboardLeft].Add(content.Load<SoundEffect>(contentDir + "reboundBackboardLeft"));
            soundsGlobal[(int)SFXIDGlobal.ReboundBackboardRight] = new List<SoundEffect>();
            soundsGlobal[(int)SFXIDGlobal.ReboundBackboardRight].Add(content.Load<SoundEffect>(contentDir + "reboundBackboardRight"));

            // The song is a looped instance started here, so music begins as soon as content is
            // loaded.
            song = content.Load<SoundEffect>(contentDir + "song").CreateInstance();
            song.Volume = MusicVolume;
            song.IsLooped = true;
            song.Play();
        }

        public static void Update(GameTime gameTime)
        {
            // Does nothing until loaded is set; once it is, every playerSounds slot is expected to
            // hold a PerPlayer.
            if (!loaded)
                return;
            foreach (var ps in playerSounds)
            {
                ps.Update(gameTime);
            }
        }

        public static void PlaySFX(PlayerIndex pIndex, PerPlayer.SFXID id)
        {
            var isOk = true;
            // Floor rebounds are muted while ChooseAvatar is both enabled and transitioning; every
            // other per-player sound goes through.
            if (id == PerPlayer.SFXID.ReboundFloor && ChooseAvatar.Enabled && ChooseAvatar.Transitionning)
                isOk = false;

            if (isOk)
                playerSounds[(int)pIndex].Play(id);
        }

        public static void PlaySFX(SFXIDGlobal id)
        {
            var sfx = soundsGlobal[(int)id];
            // Picks a random variant from the id's list; every list loaded here has one entry, so
            // that entry is always the one played.
            sfx[Utils.Random.Next(sfx.Count)].Play();
        }
    }
}
