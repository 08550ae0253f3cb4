/*
 * Turns player input and game flow events into state changes on players, managers and the global
 * game state. Steering reaches a ball only while the countdown runs, the player is choosing and
 * its avatar has loaded; Activate starts a shot or ends the end-game wait depending on player
 * state. Pause stores the current game state and SetPause/ResumePause must pair so ResumePause can
 * restore it. The ResetGame_* methods decide which players are human, bot or disabled, then share
 * ResetGame, which resets score and shot for every enabled player.
 */
using System;
using Microsoft.Xna.Framework;

namespace Basket
{
    public class Callbacks
    {
        /// <summary>
        /// Written by SetPause and read by ResumePause; before any pause it holds the enum's
        /// default value.
        /// </summary>
        private GameState.ID stateBeforePause;

        public Callbacks()
        {
        }

        public void NewPadRegistered(PlayerIndex p)
        {
        }

        /// <summary>
        /// A zero stick is ignored, so releasing the stick sends nothing to the ball.
        /// </summary>
        public void HandleInput_Steering_Analog(PlayerIndex p, Vector2 stick)
        {
            if (stick != Vector2.Zero)
            {
                if (Managers.countdown.IsTimerStarted)
                {
                    if (Player.ByIndex(p).state.Current == PlayerState.ID.CHOOSING)
                    {
                        if (!Player.ByIndex(p).avatar.IsLoaded) return;
                        Player.ByIndex(p).ball.HandleInput(stick);
                    }
                }
            }
        }

        public void HandleInput_Steering_Digital(PlayerIndex p, Vector2 stick)
        {
            // Digital = back to analog
            HandleInput_Steering_Analog(p, stick);
        }

        /// <summary>
        /// Exit is handled before the avatar-loaded check so it works even while an avatar is still
        /// loading.
        /// </summary>
        public void HandleAction(Input.Action a, PlayerIndex p, GameTime gameTime)
        {
            if (a == Input.Action.EXIT)
            {
                GameState.Exit = true;
                return;
            }

            if (!Player.ByIndex(p).avatar.IsLoaded) return;

            switch (a)
            {
                case Input.Action.PAUSE:
                    GameState.SetPause(gameTime);
                    break;

                case Input.Action.ACTIVATE:
                    switch (Player.ByIndex(p).state.Current)
                    {
                        case PlayerState.ID.CHOOSING:
                            InitShoot(p);
                            break;

                        case PlayerState.ID.WATCHING_SHOT:
                            break;

                        case PlayerState.ID.TRANSITION:
                            break;

                        case PlayerState.ID.END_GAME:
                            // Pressing during the end-game wait only ends it once the dunk manager
                            // allows it.
                            if (Managers.dunk.CanStopWaiting)
                            {
                                Managers.dunk.StopWaiting = true;
                            }
                            break;
                    }
                    break;
            }
        }

        public void EndGame(GameTime gameTime, int winnerIndex)
        {
            EndGame(gameTime, winnerIndex, false, Dunk.Mode.EndGame);
        }

        /// <summary>
        /// Contest modes start the contest and clear its results before the dunk sequence begins.
        /// </summary>
        public void EndGame(GameTime gameTime, int winnerIndex, bool skipWaitAndSplash, Dunk.Mode mode)
        {
            GameState.Current = GameState.ID.END_GAME;

            if (mode == Dunk.Mode.ContestMulti || mode == Dunk.Mode.ContestSingle)
            {
                Managers.dunk.StartContest();
                Dunk.ContestResults.Reset();
            }

            Managers.dunk.Start(gameTime, winnerIndex, skipWaitAndSplash, mode);
        }

        public void GotoMainMenu()
        {
            Managers.menus.WantedScreenId = (int)GameMenus.ScreenID.Main;
            Managers.menus.Enable();
            GameState.Current = GameState.ID.IN_MENU;
        }

        public void SetPause(GameTime gameTime)
        {
            Managers.menus.WantedScreenId = (int)GameMenus.ScreenID.Pause;
            Managers.menus.Enable();
            // Saved after the menu is enabled but before the state changes to IN_MENU, so the
            // pre-pause state is kept.
            stateBeforePause = GameState.Current;
            GameState.Current = GameState.ID.IN_MENU;

            Managers.countdown.PauseTimer(gameTime);

            foreach (var p in Player.All)
            {
                if (p.Enabled)
                {
                    // Pausing throws away each enabled player's score in progress.
                    p.score.DiscardCurrent();
                }
            }
        }

        public void ResumePause(GameTime gameTime)
        {
            GameState.Current = stateBeforePause;
            Managers.menus.Disable();

            Managers.countdown.UnpauseTimer(gameTime);
        }

        /// <summary>
        /// Bots reinit their CPU logic first; the avatar then restarts in Walk, which
        /// AvatarBasket.Update keeps only while a transition is reported, then switches to
        /// dribbling.
        /// </summary>
        public void ResetShoot(PlayerIndex p, Vector3 startPos, bool useTransition)
        {
            var player = Player.ByIndex(p);
            if (player.Control == Player.ControlType.Cpu)
            {
                player.CpuStateInit();
            }

            player.ball.Reset(p, true, 0);

            player.state.ResetRotations();
            player.avatar.ResetShoot();
            if (useTransition)
            {
                // Walks the avatar from startPos to the ball's launch position before choosing
                // begins; otherwise choosing starts at once.
                player.state.Transition(PlayerState.ID.CHOOSING, startPos, player.ball.LaunchPosForAvatar);
            }
            else
            {
                player.state.ChangeTo(PlayerState.ID.CHOOSING);
            }
        }

        /// <summary>
        /// The single-player index becomes human and the first nbOpponents others in Player.All
        /// order become bots; e.g. one opponent among four players gives a human, one bot and two
        /// disabled.
        /// </summary>
        public void ResetGame_Single_Versus(int nbOpponents)
        {
            var nb = 0;
            foreach (var p in Player.All)
            {
                if (p.Index == Managers.input.PlayerIndexSingle)
                {
                    p.Enable(Player.ControlType.Human, Player.ColorOrangeDefault);
                }
                else
                {
                    if (nb < nbOpponents)
                    {
                        p.Enable(Player.ControlType.Cpu, Player.ColorBot);
                        p.ChangeAvatarRandom();
                        nb++;
                    }
                    else
                    {
                        p.Disable();
                    }
                }
            }
            ResetGame();
        }

        public void ResetGame_Solo()
        {
            foreach (var p in Player.All)
            {
                if (p.Index == Managers.input.PlayerIndexSingle)
                    p.Enable(Player.ControlType.Human, Player.ColorOrangeDefault);
                else
                    p.Disable();
            }
            ResetGame();
        }

        public void ResetGame_Multi(int wantedBots)
        {
            var nbBot = 0;
            foreach (var p in Player.All)
            {
                // Enabled humans are kept as they are; every other slot, including existing bots,
                // is refilled as a bot until wantedBots is reached, then disabled.
                if (!p.Enabled || p.Control != Player.ControlType.Human)
                {
                    if (nbBot < wantedBots)
                    {
                        nbBot++;
                        p.Enable(Player.ControlType.Cpu, Player.ColorBot);
                        p.ChangeAvatarRandom();
                    }
                    else
                    {
                        p.Disable();
                    }
                }
            }
            ResetGame();
        }

        private void ResetGame()
        {
            Managers.countdown.StopTimer();
            GameState.OrganEndPlayed = false;
            Audio.PlaySFX(Audio.SFXIDGlobal.Organ3);

            foreach (var p in Player.All)
            {
                if (p.Enabled)
                {
                    p.score.ResetTotal();
                    // Every enabled player starts with a transition from AvatarBasket.StartPos.
                    this.ResetShoot(p.Index, AvatarBasket.StartPos, true);
                }
            }
            Player.ResetGame();
        }

        public void InitShoot(PlayerIndex p)
        {
            // The ball's shot is set up before LaunchVector is read, so the avatar picks its shot
            // animation from the new vector.
            Player.ByIndex(p).ball.InitShoot();

            Player.ByIndex(p).avatar.Shoot(Player.ByIndex(p).ball.LaunchVector);
            Player.ByIndex(p).state.ChangeTo(PlayerState.ID.SHOOTING);
        }

        public void Purchase()
        {
            Maximinus.Utils.ShowMarketPlace_DontRaiseException(Managers.input.PlayerIndex);
        }
    }
}
