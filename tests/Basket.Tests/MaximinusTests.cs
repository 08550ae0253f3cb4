/*
 * Tests menu screens, pad input, the digit countdown and avatar animations by calling them
 * directly with built GameTime values, checking the events they raise and the values they report.
 * Menu tests build a MenuScreen and a Manager of their own and feed actions to HandleInput. The
 * input and digit tests first bring the shared game to the main menu and tick it where pad state
 * must advance. The animation tests need no game at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Maximinus;
using Maximinus.Menus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using ActionMenu = Maximinus.Utils.Input.ActionMenu;

namespace Basket.Tests
{
    public class MaximinusTests
    {
        static GameTime At(double seconds)
        {
            // Total game time is the given number of seconds; each frame is 1/60 s (TicksPerSecond
            // / 60); real time stays zero.
            return new GameTime(TimeSpan.Zero, TimeSpan.Zero, TimeSpan.FromSeconds(seconds), TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60));
        }

        static MenuScreen Menu(int defaultSelection)
        {
            // The drawing object gets the same font twice and null for its other services; the
            // screen gets id 0 and an empty title.
            SpriteFont font = new ContentManager(null).Load<SpriteFont>("Font");
            return new MenuScreen(0, "", new Drawing2D(null, null, null, font, font, Matrix.Identity), AlignX.Middle, true, defaultSelection);
        }

        /// <summary>
        /// Registers the screen as id 0, enables the manager and updates it at 1 s and then 2 s.
        /// The assert stops the test early if two updates do not make the screen active.
        /// </summary>
        static Manager Show(MenuScreen screen)
        {
            Manager manager = new Manager(null);
            manager.AddScreen(screen);
            manager.WantedScreenId = 0;
            manager.Enable();
            manager.Update(At(1));
            manager.Update(At(2));
            Assert.True(manager.AnyActivatedScreen);
            return manager;
        }

        static string Shown(DigitTexture display)
        {
            // Keeps the last character of each texture name: names ending in "6" and "0" give
            // "60".
            return string.Concat(display.Textures.Select(t => t.Name.Substring(t.Name.Length - 1)));
        }

        [Fact]
        public void MenuSelectionSkipsUnselectableEntries()
        {
            MenuScreen screen = Menu(0);
            screen.AddEntry("Play", 10);
            screen.AddEntry("Locked", 11);
            screen.AddEntry("Credits", 12);
            screen.entries[1].Selectable = false;
            Manager manager = Show(screen);
            List<int> activated = new List<int>();
            screen.Activated += (s, e) => activated.Add(e.value);
            // Down from Play skips Locked and activates Credits (12). Down again stays on Credits
            // instead of wrapping and activates 12 again. Up skips Locked back to Play (10).
            foreach (ActionMenu action in new[] { ActionMenu.MvtDown, ActionMenu.Activate, ActionMenu.MvtDown, ActionMenu.Activate, ActionMenu.MvtUp, ActionMenu.Activate })
                manager.HandleInput(action);
            Assert.Equal(new[] { 12, 12, 10 }, activated);
        }

        [Fact]
        public void MultipleChoiceValueChangeRaisesChangedValueWithEntryIdAndValueIndex()
        {
            MenuScreen screen = Menu(0);
            List<MenuEntryValue<string>> values = new[] { "1", "2", "3" }.Select((v, i) => new MenuEntryValue<string>(i, v, null)).ToList();
            screen.AddMultipleChoiceEntry("How many opponents ?", 7, values, 0);
            Manager manager = Show(screen);
            List<string> changes = new List<string>();
            screen.ChangedValue += (s, e) => changes.Add(e.value1 + ":" + e.value2);
            // The value starts at index 0. Left at the first value raises nothing, two Rights
            // raise index 1 and then 2, a third Right at the last value raises nothing, and Left
            // returns to 1. Each change reports the entry id 7 and the new index.
            foreach (ActionMenu action in new[] { ActionMenu.MvtLeft, ActionMenu.MvtRight, ActionMenu.MvtRight, ActionMenu.MvtRight, ActionMenu.MvtLeft })
                manager.HandleInput(action);
            Assert.Equal(new[] { "7:1", "7:2", "7:1" }, changes);
        }

        [Fact]
        public void ActivateRaisesActivatedWithTheSelectedIdAndDesactivateRaisesCancelled()
        {
            // Default selection 1 makes Main Menu (21) the entry that Activate picks without any
            // movement.
            MenuScreen screen = Menu(1);
            screen.AddEntry("Resume", 20);
            screen.AddEntry("Main Menu", 21);
            Manager manager = Show(screen);
            List<int> activated = new List<int>();
            int cancelled = 0;
            screen.Activated += (s, e) => activated.Add(e.value);
            screen.Cancelled += (s, e) => cancelled++;
            manager.HandleInput(ActionMenu.Activate);
            Assert.Equal(new[] { 21 }, activated);
            Assert.Equal(0, cancelled);
            // Desactivate raises Cancelled only; the Activated list stays as it was.
            manager.HandleInput(ActionMenu.Desactivate);
            Assert.Equal(new[] { 21 }, activated);
            Assert.Equal(1, cancelled);
        }

        [Fact]
        public void InputSeesAPushOnceAndAHeldButtonReleasedOnce()
        {
            GameDriver.ToMainMenu();
            // Pad Three is used so that presses the game itself reacts to on other pads are not
            // counted.
            Utils.Input input = new Utils.Input { playerIndex = PlayerIndex.Three };
            input.InitializePost();
            GamePad.Press(PlayerIndex.Three, Buttons.A | Buttons.DPadDown);
            int pushed = 0, released = 0, held = 0;
            for (int i = 0; i < 12; i++)
            {
                GameDriver.Tick();
                // Each frame reads the current state, queries it, and only then stores it as the
                // previous state. The push and release checks compare these two states, so this
                // order is needed.
                input.GetCurrentState();
                if (input.ButtonEventTriggered(ActionMenu.MvtDown)) pushed++;
                if (input.ButtonEventTriggered(ActionMenu.Activate)) released++;
                if (input.isPressed(Buttons.A)) held++;
                input.UpdatePreviousStates();
            }
            Assert.True(held > 1);
            // Over 12 frames, A counts as held on more than one frame. The move down is reported
            // once and the Activate bound to A once, as the test name says, on push and on
            // release.
            Assert.Equal(1, pushed);
            Assert.Equal(1, released);
        }

        [Fact]
        public void PlayerPadIsTheOneWhereAIsPressedThenReleased()
        {
            GameDriver.ToMainMenu();
            Utils.Input input = new Utils.Input();
            input.InitializePost();
            GamePad.Press(PlayerIndex.Two, Buttons.A);
            GameDriver.Tick();
            // With false as the second argument, nothing is found, either on the frame of the
            // press or 8 frames later.
            Assert.False(input.CheckPlayerIndexFoundIfCondition(GameDriver.Time, false));
            GameDriver.Tick(8);
            Assert.False(input.CheckPlayerIndexFoundIfCondition(GameDriver.Time, false));
            GamePad.Press(PlayerIndex.Two, Buttons.A);
            GameDriver.Tick();
            // With true, nothing is found on the frame of the press. Eight frames later the pad is
            // found and recorded as pad Two.
            Assert.False(input.CheckPlayerIndexFoundIfCondition(GameDriver.Time, true));
            GameDriver.Tick(8);
            Assert.True(input.CheckPlayerIndexFoundIfCondition(GameDriver.Time, true));
            Assert.True(input.PadIndexFound);
            Assert.Equal(PlayerIndex.Two, input.PlayerIndex);
        }

        [Fact]
        public void CountdownDoesNotCountPausedTimeAndShowsTheRemainingSeconds()
        {
            GameDriver.ToMainMenu();
            DigitTexture countdown = new DigitTexture(Color.Red, 2, 10f);
            // Started at 50 s with 60.99 s to go. Two digits show the whole seconds, "60".
            countdown.InitTimer(At(50), 60.99f);
            Assert.Equal("60", Shown(countdown));
            // Ten seconds later, 60.99 - 10 = 50.99 remain.
            Assert.Equal(50.99, countdown.RemainingSeconds(At(60)), 3);
            countdown.PauseTimer(At(60));
            // The 20 s spent paused, from 60 to 80, are not counted.
            Assert.Equal(50.99, countdown.RemainingSeconds(At(80)), 3);
            countdown.UnpauseTimer(At(80));
            countdown.UpdateTimer(At(85));
            // Five running seconds after unpausing leave 45.99, shown as "45".
            Assert.Equal("45", Shown(countdown));
            // The end moves by the pause: 50 + 60.99 + 20 = 130.99, so 130.9 is before it and 131
            // after.
            Assert.False(countdown.IsTimerFinished(At(130.9)));
            Assert.True(countdown.IsTimerFinished(At(131)));
            countdown.StopTimer();
            Assert.False(countdown.IsTimerStarted);
            // After StopTimer the timer is neither started nor finished, even past its end time.
            Assert.False(countdown.IsTimerFinished(At(131)));
        }

        [Fact]
        public void DigitDisplayShowsTheNumberWithLeadingZeros()
        {
            GameDriver.ToMainMenu();
            DigitTexture display = new DigitTexture(Color.Red, 3, 10f, false);
            // Three digits pad 47 with a leading zero.
            display.Update(47);
            Assert.Equal("047", Shown(display));
        }

        [Fact]
        public void NonLoopingAnimationStopsExactlyAtItsLength()
        {
            CustomAvatarAnimationPlayer player = new CustomAvatarAnimationPlayer("dunkLand1", TimeSpan.FromSeconds(1.5), null);
            AvatarAnimationAnyType anim = new AvatarAnimationAnyType(player);
            // The animation is 1.5 s long and the second argument is false (no looping).
            anim.Update(TimeSpan.FromSeconds(1), false);
            Assert.Equal(TimeSpan.FromSeconds(1), anim.CurrentPosition);
            anim.Update(TimeSpan.FromSeconds(1), false);
            // A second 1 s step would reach 2 s but stops at the 1.5 s length.
            Assert.Equal(anim.Length, anim.CurrentPosition);
            anim.Update(TimeSpan.FromSeconds(1), false);
            // A further step leaves the player it wraps at 1.5 s.
            Assert.Equal(TimeSpan.FromSeconds(1.5), player.CurrentPosition);
        }

        [Fact]
        public void LoopingAnimationWrapsAroundItsLength()
        {
            AvatarAnimationAnyType anim = new AvatarAnimationAnyType(new CustomAvatarAnimationPlayer("run", TimeSpan.FromSeconds(1.5), null));
            anim.Update(TimeSpan.FromSeconds(1), true);
            anim.Update(TimeSpan.FromSeconds(1), true);
            // With looping on, 2 s into a 1.5 s animation wraps to 0.5 s.
            Assert.Equal(TimeSpan.FromSeconds(0.5), anim.CurrentPosition);
        }

        [Fact]
        public void BlendedAnimationAdvancesTheInstanceItPlays()
        {
            AvatarAnimationAnyType first = new AvatarAnimationAnyType(new CustomAvatarAnimationPlayer("run", TimeSpan.FromSeconds(2), null));
            AvatarAnimationAnyType second = new AvatarAnimationAnyType(new CustomAvatarAnimationPlayer("crouch", TimeSpan.FromSeconds(2), null));
            AvatarBlendedAnimation blended = new AvatarBlendedAnimation(250);
            blended.Play(first);
            // Only the animation being played advances: first reaches 0.4 s.
            blended.Update(TimeSpan.FromSeconds(0.4), false);
            Assert.Equal(TimeSpan.FromSeconds(0.4), first.CurrentPosition);
            blended.Play(second);
            blended.Update(TimeSpan.FromSeconds(0.3), false);
            Assert.Equal(TimeSpan.FromSeconds(0.3), second.CurrentPosition);
            // After switching, second advances by 0.3 s while first stays at 0.4 s.
            Assert.Equal(TimeSpan.FromSeconds(0.4), first.CurrentPosition);
        }
    }
}
