// Replacement for the maker's library Maximinus (Utils.Input: the single player's pad, presses and releases, menu actions), written from its callers in src/.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Maximinus
{
    public static partial class Utils
    {
        public class Input
        {
            public enum ActionMenu { NONE, MvtUp, MvtDown, MvtLeft, MvtRight, Activate, Desactivate }

            public enum DPadButton { Up, Down, Left, Right }

            public static readonly ActionMenu[] ActionMenuArray =
            {
                ActionMenu.MvtUp, ActionMenu.MvtDown, ActionMenu.MvtLeft, ActionMenu.MvtRight, ActionMenu.Activate, ActionMenu.Desactivate
            };

            private const float StickThreshold = 0.5f;

            public PlayerIndex playerIndex = PlayerIndex.One;
            public GamePadState padState;
            private GamePadState previousPadState;
            private readonly GamePadState[] searchStates = new GamePadState[4];
            private bool padIndexFound;

            public bool PadIndexFound
            {
                get { return padIndexFound; }
            }

            public PlayerIndex PlayerIndex
            {
                get { return playerIndex; }
            }

            public static GamePadState padGetState(PlayerIndex index)
            {
                return GamePad.GetState(index);
            }

            public void InitializePost()
            {
                padIndexFound = false;
                for (int i = 0; i < 4; ++i)
                {
                    searchStates[i] = padGetState((PlayerIndex)i);
                }
                padState = previousPadState = searchStates[(int)playerIndex];
            }

            public void GetCurrentState()
            {
                padState = padGetState(playerIndex);
            }

            public void UpdatePreviousStates()
            {
                previousPadState = padState;
            }

            public bool CheckPlayerIndexFoundIfCondition(GameTime gameTime, bool condition)
            {
                for (int i = 0; i < 4 && !padIndexFound; ++i)
                {
                    GamePadState current = padGetState((PlayerIndex)i);
                    if (condition && (justReleased(current, searchStates[i], Buttons.A) || justReleased(current, searchStates[i], Buttons.Start)))
                    {
                        playerIndex = (PlayerIndex)i;
                        padState = previousPadState = current;
                        padIndexFound = true;
                    }
                    searchStates[i] = current;
                }
                return padIndexFound;
            }

            public bool ButtonEventTriggered(ActionMenu action)
            {
                switch (action)
                {
                    case ActionMenu.MvtUp:
                        return JustPushed(DPadButton.Up, padState.ThumbSticks.Left.Y > StickThreshold, previousPadState.ThumbSticks.Left.Y > StickThreshold);
                    case ActionMenu.MvtDown:
                        return JustPushed(DPadButton.Down, padState.ThumbSticks.Left.Y < -StickThreshold, previousPadState.ThumbSticks.Left.Y < -StickThreshold);
                    case ActionMenu.MvtLeft:
                        return JustPushed(DPadButton.Left, padState.ThumbSticks.Left.X < -StickThreshold, previousPadState.ThumbSticks.Left.X < -StickThreshold);
                    case ActionMenu.MvtRight:
                        return JustPushed(DPadButton.Right, padState.ThumbSticks.Left.X > StickThreshold, previousPadState.ThumbSticks.Left.X > StickThreshold);
                    case ActionMenu.Activate:
                        return justReleased(Buttons.A);
                    case ActionMenu.Desactivate:
                        return justReleased(Buttons.B);
                    default:
                        return false;
                }
            }

            private bool JustPushed(DPadButton button, bool stick, bool previousStick)
            {
                bool now = isPressed(padState, button) || stick;
                bool before = isPressed(previousPadState, button) || previousStick;
                return now && !before;
            }

            public bool isPressed(DPadButton button)
            {
                return isPressed(padState, button);
            }

            public bool isPressed(Buttons button)
            {
                return isPressed(padState, button);
            }

            public bool isPressed(GamePadState state, DPadButton button)
            {
                switch (button)
                {
                    case DPadButton.Up:
                        return state.IsButtonDown(Buttons.DPadUp);
                    case DPadButton.Down:
                        return state.IsButtonDown(Buttons.DPadDown);
                    case DPadButton.Left:
                        return state.IsButtonDown(Buttons.DPadLeft);
                    default:
                        return state.IsButtonDown(Buttons.DPadRight);
                }
            }

            public bool isPressed(GamePadState state, Buttons button)
            {
                return Enum.IsDefined(button) && state.IsButtonDown(button);
            }

            public bool justReleased(Buttons button)
            {
                return justReleased(padState, previousPadState, button);
            }

            public bool justReleased(GamePadState current, GamePadState previous, Buttons button)
            {
                return isPressed(previous, button) && !isPressed(current, button);
            }
        }
    }
}
