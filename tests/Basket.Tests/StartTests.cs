/*
 * Starts the game to its main menu through GameDriver, then checks the splash screens, the
 * detected pad and the trial-mode menu entries.
 */
using Xunit;
using static Basket.Tests.GameDriver;

namespace Basket.Tests
{
    public class StartTests
    {
        [Fact]
        public void PressAPicksThePadAndShowsTheMainMenuWithTheTrialOverlay()
        {
            ToMainMenu();
            Assert.Contains(Screens, s => s.Contains("Models/maximinus"));
            Assert.Contains(Screens, s => s.Contains("Models/PressA"));
            Assert.True(Managers.input.PadIndexFound);
            Assert.Equal(Microsoft.Xna.Framework.PlayerIndex.One, Managers.input.PlayerIndexSingle);
            // Waits for the trial overlay before checking the other menu entries.
            TickUntil(() => Shows("Trial Mode"), 60);
            Assert.True(Shows("Slam Dunk") && Shows("Shooting") && Shows("Credits") && Shows("Models/purchaseButton"));
        }
    }
}
