/*
 * Plays slam dunk contests through the shared game, solo and with two pads, by answering each
 * on-screen button prompt right or wrong and then checking the results screen text and the stored
 * contest results. StartContest resets the contest counter and makes the menu choices. Each test
 * ends back on the main menu, which is where ToMainMenu expects the next test to start.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Basket.Tests.GameDriver;

namespace Basket.Tests
{
    public class DunkTests
    {
        /// <summary>
        /// menuEntry is the number of DPadDown presses in the second menu: 0 starts the solo
        /// contest and 1 the party contest, as the tests use it.
        /// </summary>
        static void StartContest(int menuEntry)
        {
            ToMainMenu();
            Managers.dunk.contestNumber = 0;
            MenuChoose(0);
            MenuChoose(menuEntry);
        }

        [Fact]
        public void PlaySoloThreeDunksWithPromptsThenResults()
        {
            StartContest(0);
            TickUntil(() => Shows("Models/ChooseAvatarSolo") && Managers.menus.AnyActivatedScreen);
            Press(Buttons.A);
            TickUntil(() => Shows("Dunk 1 / Get Ready"));
            AvatarBasket avatar = Player.GetSinglePlayer.avatar;
            // The first prompt is answered only after the avatar's run animation has completed at
            // least one loop.
            TickUntil(() => avatar.CurrentType == AvatarBasket.AnimID.Run && avatar.LoopCount >= 1);
            AnswerPrompt(true);
            AnswerPrompt(true);
            TickUntil(() => Shows("Dunk 2 / Get Ready"));
            // Dunk 2 gets one wrong answer, and the test then waits for the checkNo mark before
            // dunk 3.
            AnswerPrompt(false);
            TickUntil(() => Shows("Models/check/checkNo"));
            TickUntil(() => Shows("Dunk 3 / Get Ready"));
            AnswerPrompt(true);
            TickUntil(() => Shows("Models/check/checkYes | Models/check/checkNo"));
            TickUntil(() => Shows("Slam Dunk Results") && Shows("Success 1/3 / Best Time"));
            Dunk.ContestResults.Result result = Dunk.ContestResults.SortedResults.Find(r => r.index == 0);
            // Dunk 1 had two right answers and succeeds. Dunk 2 had a wrong answer. Dunk 3 had one
            // right answer and no further press. Both of the last two are expected to count as
            // failed, which gives 1/3.
            Assert.Equal(new[] { true, false, false }, result.dunks);
            // Best time is in seconds, shown as whole milliseconds with at least three digits:
            // 0.734 becomes "734 MS".
            Assert.Contains((result.besttime * 1000).ToString("000") + " MS", SpriteBatch.LastScreen);
            // The counter was reset to 0 by StartContest, so one finished contest leaves it at 1.
            Assert.Equal(1, Managers.dunk.contestNumber);
            TickUntil(() => Managers.menus.AnyActivatedScreen);
            Press(Buttons.B);
            ToMainMenu();
        }

        [Fact]
        public void PartyPlayReadyPlayersDunkInTurnAndAreRanked()
        {
            StartContest(1);
            TickUntil(() => Shows("Models/ChooseAvatarMulti") && Managers.menus.AnyActivatedScreen);
            // Pads One and Two press A in the order One, Two, Two, One. The rest of the test
            // expects both of them to end up dunking, player 1 before player 2.
            Press(Buttons.A, PlayerIndex.One);
            Press(Buttons.A, PlayerIndex.Two);
            Press(Buttons.A, PlayerIndex.Two);
            Press(Buttons.A, PlayerIndex.One);
            for (int round = 1; round <= 3; round++)
            {
                // Each round, player 1 answers two prompts right and player 2 answers one wrong,
                // so the ranks should be 3/3 and 0/3.
                TickUntil(() => Shows("Player 1 / Dunk " + round));
                AnswerPrompt(true);
                AnswerPrompt(true);
                TickUntil(() => Shows("Player 2 / Dunk " + round));
                AnswerPrompt(false);
            }
            TickUntil(() => Shows("Slam Dunk Results"));
            Assert.Contains("Rank 1 / Success 3/3", SpriteBatch.LastScreen);
            // A player with no successful dunk shows XX in place of a best time.
            Assert.Contains("Rank 2 / Success 0/3 / Best Time / XX", SpriteBatch.LastScreen);
            // The sorted results, filtered to the dunkers in this contest, must list index 0
            // (ranked first) before index 1.
            Assert.Equal(new[] { 0, 1 }, Dunk.ContestResults.SortedResults.FindAll(r => Managers.dunk.IsDunkerInContest(r.index)).ConvertAll(r => r.index));
            TickUntil(() => Managers.menus.AnyActivatedScreen);
            Press(Buttons.A, PlayerIndex.Two);
            ToMainMenu();
        }
    }
}
