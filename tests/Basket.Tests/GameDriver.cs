/*
 * Runs one BasketGame frame by frame for all tests and lets them wait for on-screen text, press
 * pad buttons and walk the menus. After every frame, the text of the last screen from the
 * SpriteBatch stub is recorded in Screens whenever it changes. Tests run one at a time because
 * they all drive this one game. Press always runs 12 frames after the press, so callers check the
 * screen right after it returns.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Basket.Tests
{
    // One game for the whole run: the game keeps its state in statics, as on the console.
    public static class GameDriver
    {
        /// <summary>
        /// Created when the class is first used, so the first test pays for startup and loading.
        /// </summary>
        public static readonly BasketGame Game = new BasketGame();
        /// <summary>
        /// Only changes are kept: the screens A, A, B, A are stored as A, B, A.
        /// </summary>
        public static readonly List<string> Screens = new List<string>();
        /// <summary>
        /// Runs after every frame and before the screen text is read, so its drawing is part of
        /// what Shows sees.
        /// </summary>
        public static Action AfterTick;
        /// <summary>
        /// Reads the private gameTime field of the XNA Game base class by reflection. If the field
        /// is not there, GetField gives null and this getter throws.
        /// </summary>
        public static GameTime Time { get { return (GameTime)typeof(Microsoft.Xna.Framework.Game).GetField("gameTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Game); } }

        public static void Tick(int count = 1)
        {
            for (int i = 0; i < count; i++)
            {
                Game.Tick();
                if (AfterTick != null) AfterTick();
                string screen = SpriteBatch.LastScreen;
                if (screen != null && (Screens.Count == 0 || Screens[Screens.Count - 1] != screen)) Screens.Add(screen);
            }
        }

        public static void TickUntil(Func<bool> condition, int maxTicks = 20000)
        {
            // The condition is checked before each frame, so a condition that already holds costs
            // no frame. After at most maxTicks frames it is checked once more and the test fails
            // with the current screen text.
            for (int i = 0; i < maxTicks && !condition(); i++) Tick();
            Assert.True(condition(), "not reached in " + maxTicks + " ticks; screen: " + SpriteBatch.LastScreen);
        }

        public static void Press(Buttons button, PlayerIndex pad = PlayerIndex.One)
        {
            GamePad.Press(pad, button);
            Tick(12);
        }

        public static bool Shows(string text)
        {
            return SpriteBatch.LastScreen != null && SpriteBatch.LastScreen.Contains(text);
        }

        public static void ToMainMenu()
        {
            // Loading is waited out only on the first call: up to 30000 frames with a 1 ms sleep
            // each, then the title prompt is dismissed with A.
            if (!GameState.LoadingFinished)
            {
                for (int i = 0; i < 30000 && !GameState.LoadingFinished; i++)
                {
                    Tick();
                    System.Threading.Thread.Sleep(1);
                }
                TickUntil(() => Shows("Models/PressA"));
                Press(Buttons.A);
            }
            // The main menu counts as reached only when it is active and neither the avatar choice
            // nor a dunk is still enabled.
            TickUntil(() => GameState.Current == GameState.ID.IN_MENU && Managers.menus.ActiveScreenId == (int)GameMenus.ScreenID.Main
                && Managers.menus.AnyActivatedScreen && !ChooseAvatar.Enabled && !Managers.dunk.Enabled);
        }

        // Waits for the dunk's button prompt and presses it, or another button.
        public static void AnswerPrompt(bool right)
        {
            TickUntil(() => Shows("Models/buttons/"));
            string shown = SpriteBatch.LastScreen;
            // 15 is the length of "Models/buttons/", so this reads the button letter that follows
            // the prefix in the first prompt shown.
            char letter = shown[shown.IndexOf("Models/buttons/") + 15];
            Buttons[] buttons = { Buttons.A, Buttons.B, Buttons.X, Buttons.Y };
            int index = "ABXY".IndexOf(letter);
            // A wrong answer is the next button in the A, B, X, Y cycle: for Y, (3 + 1) % 4 gives
            // A. The press goes to the pad of the current dunker.
            Press(buttons[right ? index : (index + 1) % 4], Managers.dunk.DunkerIndex);
        }

        public static void ChooseAvatarAndPlay()
        {
            TickUntil(() => Shows("Models/ChooseAvatar") && Managers.menus.AnyActivatedScreen);
            Press(Buttons.A);
            // Returns once play has started and the countdown is running.
            TickUntil(() => GameState.IsPlaying && Managers.countdown.IsTimerStarted);
        }

        public static void MenuChoose(int downPresses)
        {
            // Every press goes to pad One and is followed by 12 frames.
            for (int i = 0; i < downPresses; i++) Press(Buttons.DPadDown);
            Press(Buttons.A);
        }
    }
}
