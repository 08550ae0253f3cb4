/*
 * Runs menu and trial-mode scenarios end to end on the shared game: pausing and resuming solo
 * play, the credits, the quit prompt, the trial limits and the purchase button. One test also
 * starts the built game as a separate process and steers it through standard input and output
 * until it exits. Each test starts and ends on the main menu. Tests that change shared settings
 * (the AfterTick hook, the exit flag, trial simulation, console output) put them back in finally
 * blocks, so a failure does not leak into later tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Basket.Tests.GameDriver;

namespace Basket.Tests
{
    public class MenuTests
    {
        [Fact]
        public void PauseStopsTheCountdownResumeGoesOnMainMenuDropsThePlayers()
        {
            ToMainMenu();
            // Main menu entry 1, then the first entry of the next menu, lead to the avatar choice
            // and solo play.
            MenuChoose(1);
            MenuChoose(0);
            ChooseAvatarAndPlay();
            Press(Buttons.Start);
            Assert.True(Shows("Pause | [Resume] | Main Menu"));
            double paused = Managers.countdown.RemainingSeconds(Time);
            Tick(120);
            // 120 frames spent in the pause menu leave the remaining time unchanged, to three
            // decimals.
            Assert.Equal(paused, Managers.countdown.RemainingSeconds(Time), 3);
            Press(Buttons.A);
            Assert.Equal(GameState.ID.PLAYING_SOLO, GameState.Current);
            Tick(60);
            // Resume runs the 12 frames of the A press plus 60 more. At 1/60 s per frame that is
            // 1.2 s, inside the 1 to 1.25 s allowed.
            Assert.InRange(Managers.countdown.RemainingSeconds(Time), paused - 1.25, paused - 1);
            Press(Buttons.Start);
            // Down moves from Resume to Main Menu, whose players and countdown must then be reset.
            Press(Buttons.DPadDown);
            Press(Buttons.A);
            ToMainMenu();
            Assert.False(Player.GetSinglePlayer.Enabled);
            Assert.False(Managers.countdown.IsTimerStarted);
        }

        [Fact]
        public void CreditsShowTheTextAndPictureAndReturn()
        {
            ToMainMenu();
            MenuChoose(2);
            TickUntil(() => Shows("Design & Execution by Sample Studio"));
            Assert.Contains("Models/maximinus", SpriteBatch.LastScreen);
            // DPadUp does not leave the credits; B and, in the second visit, A both return to the
            // main menu.
            Press(Buttons.DPadUp);
            Assert.True(Shows("Design & Execution"));
            Press(Buttons.B);
            ToMainMenu();
            MenuChoose(2);
            TickUntil(() => Shows("Design & Execution") && Managers.menus.AnyActivatedScreen);
            Press(Buttons.A);
            ToMainMenu();
        }

        [Fact]
        public void BackOnTheMainMenuAsksToQuitAndAEndsTheProgram()
        {
            ToMainMenu();
            // Back on the main menu opens the exit prompt, and B closes it again.
            Press(Buttons.Back);
            Assert.True(Shows("Models/Exit"));
            Press(Buttons.B);
            ToMainMenu();

            // Runs the built Basket.dll with dotnet, with standard input and output redirected so
            // the test can read the game's output and send it keys.
            ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Basket.dll"))
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
            };
            using (Process game = Process.Start(start))
            {
                foreach (var step in new[] { ("Models/PressA", "a"), ("Slam Dunk", "e"), ("Models/Exit", "a") })
                {
                    string line;
                    // Reads output until a line contains the awaited text. A null line means the
                    // output ended first, and the assert fails.
                    do line = game.StandardOutput.ReadLine(); while (line != null && !line.Contains(step.Item1));
                    Assert.NotNull(line);
                    System.Threading.Thread.Sleep(500);
                    // After a 500 ms wait, sends one key: "a" on the title, "e" once "Slam Dunk"
                    // appears, and "a" on the exit prompt.
                    game.StandardInput.Write(step.Item2);
                    game.StandardInput.Flush();
                }
                // The process must end on its own within 20 s, with exit code 0.
                Assert.True(game.WaitForExit(20000));
                Assert.Equal(0, game.ExitCode);
            }
        }

        [Fact]
        public void TrialEndsAfterSixMinutesAndOnlyBackLeavesIt()
        {
            ToMainMenu();
            // Total real time is set to 6.5 minutes while the game times are copied from now.
            // AfterTick renders the menus with it on every frame.
            GameTime late = new GameTime(TimeSpan.FromMinutes(6.5), TimeSpan.Zero, Time.TotalGameTime, Time.ElapsedGameTime);
            AfterTick = () => Managers.menus.render(late);
            try
            {
                MenuChoose(1);
                TickUntil(() => Shows("End of trial") && Managers.menus.AnyActivatedScreen);
                Press(Buttons.A);
                // Neither A nor B leaves the end-of-trial screen, and neither sets the exit flag;
                // only Back does.
                Press(Buttons.B);
                Assert.True(Shows("End of trial"));
                Assert.False(GameState.Exit);
                Press(Buttons.Back);
                Assert.True(GameState.Exit);
            }
            finally
            {
                AfterTick = null;
                GameState.Exit = false;
                // Trial simulation is turned off for 30 frames and then back on, before the return
                // to the main menu.
                Guide.SimulateTrialMode = false;
                Tick(30);
                Guide.SimulateTrialMode = true;
            }
            ToMainMenu();
        }

        [Fact]
        public void TwoSlamDunkContestsReachTheTrialLimit()
        {
            ToMainMenu();
            // The counter is reset so the limit is reached after exactly two contests, whatever
            // earlier tests played.
            Managers.dunk.contestNumber = 0;
            for (int contest = 0; contest < 2; contest++)
            {
                MenuChoose(0);
                MenuChoose(0);
                TickUntil(() => Shows("Models/ChooseAvatarSolo") && Managers.menus.AnyActivatedScreen);
                Press(Buttons.A);
                TickUntil(() => Shows("Slam Dunk Results") && Managers.menus.AnyActivatedScreen);
                Press(Buttons.A);
                ToMainMenu();
            }
            MenuChoose(0);
            // The third try at the same menu entry shows the limit message in place of the avatar
            // choice.
            TickUntil(() => Shows("You have reached the slam dunk limits") && Managers.menus.AnyActivatedScreen);
            Press(Buttons.A);
            ToMainMenu();
        }

        [Fact]
        public void PurchaseButtonGoesToTheMarketplaceAndTheGameStaysInTrial()
        {
            ToMainMenu();
            TextWriter screen = Console.Out;
            StringWriter output = new StringWriter();
            // Console output is captured only while Y is handled. The finally block restores it
            // even if Press fails.
            Console.SetOut(output);
            try
            {
                Press(Buttons.Y);
            }
            finally
            {
                Console.SetOut(screen);
            }
            Assert.Contains("Marketplace: not reachable", output.ToString());
            Assert.True(Guide.IsTrialMode);
            Tick();
            // After the marketplace message the game is still in trial mode, and the next frame
            // shows "Trial Mode".
            Assert.True(Shows("Trial Mode"));
        }
    }
}
