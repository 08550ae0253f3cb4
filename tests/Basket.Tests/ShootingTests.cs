/*
 * Plays whole games through GameDriver by ticking frames and pressing pad buttons, then checks the
 * game state, screens and scores that result. In the solo game each shot is aimed with Aim, which
 * picks d-pad presses from the ball's launch and ghost positions, and the expected total is
 * recomputed from launch distance and rebounds after every basket. The versus and party games let
 * CPU players shoot and then check the ranking and who dunks. Each test starts and ends at the
 * main menu, because players and managers are shared.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Basket.Tests.GameDriver;

namespace Basket.Tests
{
    public class ShootingTests
    {
        /// <summary>
        /// The distance Aim assumes one d-pad press moves the ghost, in both x and y.
        /// </summary>
        const float PressStep = 4 * 0.42f;

        // Picks the d-pad presses whose ghost (the top of the throw) makes the ball come down through the ring.
        static void Aim(Player player)
        {
            Vector3 launch = player.ball.LaunchPos, ghost = player.ball.GhostPos;
            int bestLeft = 0, bestUp = 0;
            float bestError = float.MaxValue;
            // Tries every pair of left presses from -6 to 14, where negative means right, with up
            // presses from 1 to 6, clamping the candidate ghost x between 1 and Ball.Xlim.Y.
            for (int left = -6; left <= 14; left++)
                for (int up = 1; up <= 6; up++)
                {
                    float x = MathHelper.Clamp(ghost.X - left * PressStep, 1, Ball.Xlim.Y), y = ghost.Y + up * PressStep;
                    // Only ghosts left of the launch point are kept, so the ball travels left past
                    // its apex.
                    if (x >= launch.X) continue;
                    // Treats the throw as a parabola symmetric about the ghost, where the
                    // horizontal run after the apex scales with the square root of the drop; s is
                    // the run down to height 8.826 over the run up from launch, and the error is
                    // how far from x = 1.208 the ball is then predicted to pass.
                    float s = (float)Math.Sqrt((y - 8.826f) / (y - launch.Y));
                    float error = Math.Abs(x + s * (x - launch.X) - 1.208f);
                    if (error < bestError) { bestError = error; bestLeft = left; bestUp = up; }
                }
            // Up presses go first, then the horizontal ones, each as a separate press.
            for (int i = 0; i < bestUp; i++) Press(Buttons.DPadUp);
            for (int i = 0; i < Math.Abs(bestLeft); i++) Press(bestLeft > 0 ? Buttons.DPadLeft : Buttons.DPadRight);
        }

        [Fact]
        public void PlaySoloScoresBasketsUntilTheBuzzerThenTheWinnerDunks()
        {
            ToMainMenu();
            MenuChoose(1);
            // With LoadingFinished held false the loading screen stays up; starting on a second
            // that is 1 modulo 4 lets the captured text and the text 30 frames later be expected
            // as [Loading] and [Loading .].
            GameState.LoadingFinished = false;
            TickUntil(() => (int)Time.TotalGameTime.TotalSeconds % 4 == 1);
            MenuChoose(0);
            string loading = SpriteBatch.LastScreen;
            Tick(30);
            GameState.LoadingFinished = true;
            Assert.Contains("[Loading]", loading);
            Assert.Contains("[Loading .]", SpriteBatch.LastScreen);
            ChooseAvatarAndPlay();
            Player player = Player.GetSinglePlayer;
            Assert.Equal(GameState.ID.PLAYING_SOLO, GameState.Current);
            int shots = 0, expected = 0;
            float lastLaunch = -1;
            while (!Managers.countdown.IsTimerFinished)
            {
                Tick();
                // Acts only on frames where the player is choosing and at least 8 seconds remain,
                // so no new shot starts just before the buzzer.
                if (player.state.Current != PlayerState.ID.CHOOSING || Managers.countdown.RemainingSeconds(Time) < 8) continue;
                // Every shot must come from a new launch spot.
                Assert.NotEqual(lastLaunch, player.ball.LaunchPos.X);
                lastLaunch = player.ball.LaunchPos.X;
                Aim(player);
                Press(Buttons.A);
                shots++;
                // While the shot is in flight, each score change is matched against a lerp from 5
                // to 50 over the Xlim range, truncated, plus 25 with no rebound; a launch in the
                // middle of Xlim with no rebound gives 27 + 25 = 52.
                while (player.state.Current == PlayerState.ID.WATCHING_SHOT || player.state.Current == PlayerState.ID.SHOOTING)
                {
                    int before = player.score.Total;
                    Tick();
                    if (player.score.Total == before) continue;
                    expected += (int)MathHelper.Lerp(5, 50, (lastLaunch - Ball.Xlim.X) / (Ball.Xlim.Y - Ball.Xlim.X)) + (player.ball.Rebounds == 0 ? 25 : 0);
                    Assert.True(GameState.SuccessNeon.IsActive(Time));
                }
                Assert.Equal(expected, player.score.Total);
            }
            // After the buzzer at least five shots must have been taken, points scored and the
            // ending played.
            Assert.True(shots >= 5 && player.score.Total > 0 && GameState.OrganEndPlayed);

            TickUntil(() => Managers.dunk.Enabled && Shows("Models/PressA"));
            Press(Buttons.A);
            // Both dunk prompts are answered correctly, which must then show two check marks.
            AnswerPrompt(true);
            AnswerPrompt(true);
            TickUntil(() => Shows("Models/check/checkYes | Models/check/checkYes"));
            ToMainMenu();
            Assert.False(Player.GetSinglePlayer.Enabled);
        }

        [Fact]
        public void PlayVersusCpuOpponentsShootByThemselvesAndTheBestDunks()
        {
            ToMainMenu();
            MenuChoose(1);
            MenuChoose(1);
            TickUntil(() => Shows("How many opponents"));
            Press(Buttons.DPadRight);
            Press(Buttons.DPadRight);
            Press(Buttons.DPadRight);
            // Only the text after the prompt is searched, so the 3 must belong to the opponent
            // count.
            Assert.Contains("3", SpriteBatch.LastScreen.Substring(SpriteBatch.LastScreen.IndexOf("How many opponents")));
            Press(Buttons.A);
            ChooseAvatarAndPlay();
            Assert.Equal(GameState.ID.PLAYING_VERSUS, GameState.Current);
            Assert.Equal(3, Array.FindAll(Player.All, p => p.Enabled && p.Control == Player.ControlType.Cpu).Length);
            TickUntil(() => Managers.dunk.Enabled);
            Player[] ranked = Array.FindAll(Player.All, p => p.Enabled);
            // Players are sorted by rank; totals must not rise down the list, and the human, who
            // never shot, stays at zero.
            Array.Sort(ranked, (a, b) => Player.GetRank(a.Index).CompareTo(Player.GetRank(b.Index)));
            for (int i = 1; i < ranked.Length; i++) Assert.True(ranked[i - 1].score.Total >= ranked[i].score.Total);
            Assert.True(ranked[0].score.Total > 0);
            Assert.Equal(0, Player.GetSinglePlayer.score.Total);
            Assert.Equal((int)ranked[0].Index, Player.WinnerIndex);
            TickUntil(() => Shows("Models/PressA"));
            Press(Buttons.A);
            TickUntil(() => !Managers.dunk.Enabled);
            Assert.Equal(ranked[0].Index, Managers.dunk.DunkerIndex);
            Assert.True(Managers.dunk.IsFinished);
            ToMainMenu();
        }

        [Fact]
        public void PartyPlayPadsJoinGetReadyAndPlayWithTheAddedCpu()
        {
            ToMainMenu();
            MenuChoose(1);
            MenuChoose(2);
            TickUntil(() => Shows("Models/ChooseAvatarMulti") && Managers.menus.AnyActivatedScreen);
            Assert.Contains("Models/PressAToJoin", SpriteBatch.LastScreen);
            Press(Buttons.A, PlayerIndex.One);
            Press(Buttons.A, PlayerIndex.Two);
            Press(Buttons.A, PlayerIndex.Three);
            // One and Two press A a second time to become ready, while Three has only joined, so
            // 180 frames later the CPU prompt must still be absent until Three leaves with B.
            Press(Buttons.A, PlayerIndex.One);
            Press(Buttons.A, PlayerIndex.Two);
            Assert.True(Player.ByIndex(PlayerIndex.Two).state.JoinMultiReady && Player.ByIndex(PlayerIndex.Three).state.JoinMulti);
            Tick(180);
            Assert.False(Shows("Add CPU players"));
            Press(Buttons.B, PlayerIndex.Three);
            Assert.False(Player.ByIndex(PlayerIndex.Three).state.JoinMulti);
            TickUntil(() => Shows("Add CPU players ?") && Managers.menus.AnyActivatedScreen);
            Press(Buttons.DPadRight);
            // Choosing the option to the right and confirming must leave two humans followed by
            // one CPU enabled.
            Press(Buttons.A);
            TickUntil(() => GameState.IsPlaying && Managers.countdown.IsTimerStarted);
            Assert.Equal(GameState.ID.PLAYING_VERSUS, GameState.Current);
            Assert.Equal(new[] { Player.ControlType.Human, Player.ControlType.Human, Player.ControlType.Cpu },
                Array.ConvertAll(Array.FindAll(Player.All, p => p.Enabled), p => p.Control));
            Player two = Player.ByIndex(PlayerIndex.Two);
            TickUntil(() => two.state.Current == PlayerState.ID.CHOOSING);
            // A press while choosing must start player Two's shot and take it out of the choosing
            // state.
            Press(Buttons.A, PlayerIndex.Two);
            Assert.NotEqual(PlayerState.ID.CHOOSING, two.state.Current);
            TickUntil(() => Managers.dunk.Enabled && Shows("Models/PressA"));
            Press(Buttons.A, PlayerIndex.Two);
            TickUntil(() => !Managers.dunk.Enabled);
            Assert.Equal(Player.WinnerIndex, (int)Managers.dunk.DunkerIndex);
            ToMainMenu();
        }
    }
}
