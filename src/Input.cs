/*
 * Polls gamepads each frame and turns buttons and sticks into actions sent to Managers.callbacks,
 * the menus or the dunk manager, depending on the game state. The single-player pad comes through
 * the base class, while the nested Multiplayer class keeps current and previous state for each of
 * the four pads. Most buttons act on release, detected by comparing current and previous state, so
 * previous states must be stored at the end of every frame. Nothing is polled until the base class
 * check passes and the splash has finished.
 */
namespace Basket
{
	using System;
	using System.Linq;
	using Microsoft.Xna.Framework;

	using Buttons = Microsoft.Xna.Framework.Input.Buttons;
	
	// Input use in this application is heavily tied to Managers.callbacks and its implementation.
	// There is no event system or anything because we don't want to spend our time
	// on useless bloat over this simple game
	public class Input : Maximinus.Utils.Input
	{
		public const bool DebugScreenshot = false;

		/// <summary>
		/// All bits set; returned by padMapping for actions that have no face button, such as the
		/// steering actions, which are read from the DPad instead.
		/// </summary>
		private const Buttons NoButton = unchecked((Buttons)(-1));
		
		private class Multiplayer
		{
			/// <summary>
			/// PlayerIndex.Four has value 3, so this covers four pads.
			/// </summary>
			private const int MAX = (int)PlayerIndex.Four + 1;

			private class State
			{
				private ActionMenu currentJoystickMenuAction;
				private ActionMenu previousJoystickMenuAction;
				public Microsoft.Xna.Framework.Input.GamePadState currentPad;
				public Microsoft.Xna.Framework.Input.GamePadState previousPad;
				
				private PlayerIndex Index;

				public State(PlayerIndex Index)
				{
					this.Index = Index;
					currentJoystickMenuAction = ActionMenu.NONE;
					previousJoystickMenuAction = ActionMenu.NONE;
				}

				public void GetState()
				{
					currentPad = Maximinus.Utils.Input.padGetState(Index);
				}

				public void UpdatePrevious()
				{
					previousJoystickMenuAction = currentJoystickMenuAction;
					previousPad = currentPad;
				}
			}
			
			/// <summary>
			/// Indexed by PlayerIndex value and empty until Initialize runs, which Update does
			/// before any per-pad lookup.
			/// </summary>
			private static State[] states = new State[MAX];

			public static void Initialize()
			{
				for(int i=0; i<MAX; ++i)
				{
					states[i] = new State((PlayerIndex)i);
				}
			}

			/// <summary>
			/// The old current state moves to previous before polling, so each frame compares
			/// against the frame before.
			/// </summary>
			public static void Update()
			{
				foreach(State s in states)
				{
					s.UpdatePrevious();
					s.GetState();
				}
			}

			public static Microsoft.Xna.Framework.Input.GamePadState CurrentState(PlayerIndex p)
			{
				return states[(int)p].currentPad;
			}

			public static Microsoft.Xna.Framework.Input.GamePadState PreviousState(PlayerIndex p)
			{
				return states[(int)p].previousPad;
			}
		}

		public enum Action
		{
			STEER_DIGITAL_UP,
			STEER_DIGITAL_DOWN,
			STEER_DIGITAL_LEFT,
			STEER_DIGITAL_RIGHT,
			ACTIVATE,
			PAUSE,
			EXIT,
			AVATAR_RANDOM,
			AVATAR_PERSO,
			CANCEL,
			DunkA,
			DunkB,
			DunkX,
			DunkY,
			DebugScreenshot
		}

		/// <summary>
		/// Steering actions are read as held DPad directions instead of through padMapping.
		/// </summary>
		private static Action[] actionsSteerDigital =
		{
			Action.STEER_DIGITAL_DOWN,
			Action.STEER_DIGITAL_LEFT,
			Action.STEER_DIGITAL_RIGHT,
			Action.STEER_DIGITAL_UP
		};

		/// <summary>
		/// Only these actions are polled for players during a match.
		/// </summary>
		private static Action[] actionsWhilePlaying =
		{
			Action.ACTIVATE,
			Action.PAUSE
		};

		private static Action[] actionsAnyTime =
		{
		};

		/// <summary>
		/// Actions passed to the menus while an avatar is being chosen.
		/// </summary>
		private static Action[] actionsWhileChooseAvatar =
		{
			Action.ACTIVATE,
			Action.AVATAR_RANDOM,
			Action.AVATAR_PERSO,
			Action.CANCEL
		};

		/// <summary>
		/// Polled only for the winner once the dunk manager stops waiting.
		/// </summary>
		private static Action[] actionsWhileDunk =
		{
			Action.DunkA,
			Action.DunkB,
			Action.DunkX,
			Action.DunkY
		};

		private Callbacks callbacks { get { return Managers.callbacks; } }

		private bool FirstFramePadIndexFound = true;
		
		public Input()
		{
			InitializePost();
			ButtonEventTriggered(Action.ACTIVATE);
		}
		
		/// <summary>
		/// Dunk actions reuse the menu buttons; which list Update polls decides what a press means.
		/// </summary>
		private static Buttons padMapping(Action action)
		{
			switch(action)
			{
			case Action.STEER_DIGITAL_UP:
			case Action.STEER_DIGITAL_DOWN:
			case Action.STEER_DIGITAL_LEFT:
			case Action.STEER_DIGITAL_RIGHT:
				return NoButton;
			case Action.ACTIVATE:
				return Buttons.A;
			case Action.PAUSE:
				return Buttons.Start;
			case Action.EXIT:
				return Buttons.Back;
			case Action.CANCEL:
				return Buttons.B;
			case Action.AVATAR_PERSO:
				return Buttons.Y;
			case Action.AVATAR_RANDOM:
				return Buttons.X;
			case Action.DunkA:
				return Buttons.A;
			case Action.DunkB:
				return Buttons.B;
			case Action.DunkX:
				return Buttons.X;
			case Action.DunkY:
				return Buttons.Y;
			case Action.DebugScreenshot:
				return Buttons.RightShoulder;
			default:
				return NoButton;
			}
		}

		/// <summary>
		/// These actions count on every frame the button is held; all other mapped actions count
		/// once, on the frame the button is released.
		/// </summary>
		public static bool actionsEventForButtonPress(Action action)
		{
			switch(action)
			{
			case Action.DunkA:
			case Action.DunkB:
			case Action.DunkX:
			case Action.DunkY:
			case Action.DebugScreenshot:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// Same rules as ButtonEventTriggered, but reads the given pad's state from Multiplayer.
		/// </summary>
		private bool ButtonEventTriggeredMultiplayer(PlayerIndex p, Action a)
		{
			if(actionsSteerDigital.Contains(a)) // don't consider releasing in this one case
			{
				switch(a)
				{
				case Action.STEER_DIGITAL_DOWN:
					return isPressed(Multiplayer.CurrentState(p), DPadButton.Down);
				case Action.STEER_DIGITAL_LEFT:
					return isPressed(Multiplayer.CurrentState(p), DPadButton.Left);
				case Action.STEER_DIGITAL_RIGHT:
					return isPressed(Multiplayer.CurrentState(p), DPadButton.Right);
				case Action.STEER_DIGITAL_UP:
					return isPressed(Multiplayer.CurrentState(p), DPadButton.Up);
				default:
					return false;
				}
			}
			else
			{
				if(actionsEventForButtonPress(a))
					return isPressed(Multiplayer.CurrentState(p), padMapping(a));
				else
					return justReleased(Multiplayer.CurrentState(p), Multiplayer.PreviousState(p), padMapping(a));
			}
		}
		
		/// <summary>
		/// Reads the single-player pad held by the base class.
		/// </summary>
		private bool ButtonEventTriggered(Action action)
		{
			if(actionsSteerDigital.Contains(action)) // don't consider releasing in this one case
			{
				switch(action)
				{
				case Action.STEER_DIGITAL_DOWN:
					return isPressed(DPadButton.Down);
				case Action.STEER_DIGITAL_LEFT:
					return isPressed(DPadButton.Left);
				case Action.STEER_DIGITAL_RIGHT:
					return isPressed(DPadButton.Right);
				case Action.STEER_DIGITAL_UP:
					return isPressed(DPadButton.Up);
				default:
					return false;
				}
			}
			else
			{
				if(actionsEventForButtonPress(action))
					return isPressed(padMapping(action));
				else
					return justReleased(padMapping(action));
			}
		}

		private Microsoft.Xna.Framework.Input.GamePadState padGetState(PlayerIndex playerIndex, bool checkForDisco = false)
		{
			return Maximinus.Utils.Input.padGetState(playerIndex);
		}

		/// <summary>
		/// Both thumbsticks go to the analog handler; the DPad directions are summed, so opposite
		/// directions cancel.
		/// </summary>
		private void Handle_Steering_Multiplayer(PlayerIndex pIndex)
		{
			// analog stick / triggers and bumpers
			callbacks.HandleInput_Steering_Analog(pIndex, Multiplayer.CurrentState(pIndex).ThumbSticks.Left);
			callbacks.HandleInput_Steering_Analog(pIndex, Multiplayer.CurrentState(pIndex).ThumbSticks.Right);
			
			// d pad
			Vector2 dPadInput = Vector2.Zero;
			if(ButtonEventTriggeredMultiplayer(pIndex, Action.STEER_DIGITAL_DOWN))
				dPadInput += new Vector2(0, -1);
			if(ButtonEventTriggeredMultiplayer(pIndex, Action.STEER_DIGITAL_UP))
				dPadInput += new Vector2(0, +1);
			if(ButtonEventTriggeredMultiplayer(pIndex, Action.STEER_DIGITAL_LEFT))
				dPadInput += new Vector2(-1, 0);
			if(ButtonEventTriggeredMultiplayer(pIndex, Action.STEER_DIGITAL_RIGHT))
				dPadInput += new Vector2(+1, 0);
			
			// A zero vector is skipped before Normalize; holding up and right gives (1,1), sent as
			// about (0.707, 0.707).
			if(dPadInput != Vector2.Zero)
				callbacks.HandleInput_Steering_Digital(pIndex, Vector2.Normalize(dPadInput));
		}

		/// <summary>
		/// Single-player version of the method above, using the base class pad and player index.
		/// </summary>
		private void Handle_Steering()
		{
			// analog stick / triggers and bumpers
			callbacks.HandleInput_Steering_Analog(playerIndex, padState.ThumbSticks.Left);
			callbacks.HandleInput_Steering_Analog(playerIndex, padState.ThumbSticks.Right);
			
			// d pad
			Vector2 dPadInput = Vector2.Zero;
			if(ButtonEventTriggered(Action.STEER_DIGITAL_DOWN))
				dPadInput += new Vector2(0, -1);
			if(ButtonEventTriggered(Action.STEER_DIGITAL_UP))
				dPadInput += new Vector2(0, +1);
			if(ButtonEventTriggered(Action.STEER_DIGITAL_LEFT))
				dPadInput += new Vector2(-1, 0);
			if(ButtonEventTriggered(Action.STEER_DIGITAL_RIGHT))
				dPadInput += new Vector2(+1, 0);

			if(dPadInput != Vector2.Zero)
				callbacks.HandleInput_Steering_Digital(playerIndex, Vector2.Normalize(dPadInput));
		}

		public void Update(Microsoft.Xna.Framework.GameTime gameTime)
		{
			// this was made to guard lot of inits avoiding crashes ...
			if(!CheckPlayerIndexFoundIfCondition(gameTime, GameState.SplashFinished && !Maximinus.Utils.IsXboxGuideActive))
				return;
			
			// On the first frame after a pad is found, per-pad states are created, the pad is
			// registered and previous states are stored, so the next frame has something to
			// compare against and no stale press reads as a release.
			if(FirstFramePadIndexFound)
			{
				Multiplayer.Initialize();
				callbacks.NewPadRegistered(playerIndex);
				FirstFramePadIndexFound = false;
				UpdatePreviousStates();
				return;
			}
			else
				Multiplayer.Update();
			
			// The per-pad states are refreshed above before the guide check, so they stay current
			// even on frames that are ignored.
			GetCurrentState();

			if(Maximinus.Utils.IsXboxGuideActive)
			{
				// Previous states are stored even here, so a button held across the guide does not
				// read as released afterwards.
				UpdatePreviousStates();
				return; // busy with xbox guide, ignore anything that happens
			}

			foreach(var action in actionsAnyTime)
			{
				if(ButtonEventTriggered(action))
					callbacks.HandleAction(action, playerIndex, gameTime);
			}
			
			if(GameState.IsPlaying)
			{
				// when Pause display is visible, still allow the other player to win
				if(GameState.Current == GameState.ID.PLAYING_SOLO)
				{
					foreach(var action in actionsWhilePlaying)
					{
						if (ButtonEventTriggered(action))
							callbacks.HandleAction(action, playerIndex, gameTime);
					}

					Handle_Steering();
				}
				else if(GameState.Current == GameState.ID.PLAYING_VERSUS)
				{
					// In versus mode each enabled human player is polled on their own pad.
					for (int pIndex = 0; pIndex < Player.MaxPlayers; ++pIndex)
					{
						var player = Player.ByIndex((PlayerIndex)pIndex);
						if(player.Enabled && player.Control == Player.ControlType.Human)
						{
							foreach(var action in actionsWhilePlaying)
							{
								if (ButtonEventTriggeredMultiplayer(player.Index, action))
									callbacks.HandleAction(action, player.Index, gameTime);
							}

							Handle_Steering_Multiplayer(player.Index);
						}
					}
				}
			}
			else if(Managers.dunk.Enabled)
			{
				for (int pIndex = 0; pIndex < Player.MaxPlayers; pIndex++)
				{
					var pIndexX = (PlayerIndex)pIndex;

					// Before the dunk manager stops waiting, ACTIVATE from any pad goes to the
					// callbacks; afterwards only the winner's pad drives the dunk.
					if(!Managers.dunk.StopWaiting)
					{
						if(ButtonEventTriggeredMultiplayer(pIndexX, Action.ACTIVATE))
						{
							callbacks.HandleAction(Action.ACTIVATE, pIndexX, gameTime);
						}
					}
					else
					{
						if(pIndex == Player.WinnerIndex)
						{
							foreach(var action in actionsWhileDunk)
							{
								if(ButtonEventTriggeredMultiplayer(pIndexX, action))
								{
									Managers.dunk.HandleAction(action, pIndexX, gameTime);
								}
							}
						}
					}
				}
			}
			else if(GameState.Current == GameState.ID.IN_MENU && Managers.menus.AnyActivatedScreen)
			{
				// A solo avatar choice reads the single-player pad, while other avatar choices
				// poll every pad.
				if(ChooseAvatar.Enabled && !ChooseAvatar.ChooseOpponnents)
				{
					if(ChooseAvatar.Type == ChooseAvatar.TypeValue.Solo)
					{
						foreach(var action in actionsWhileChooseAvatar)
						{
							if(ButtonEventTriggered(action))
								Managers.menus.HandleInputChooseAvatar(PlayerIndexSingle, action);
						}
					}
					else // multiplayer
					{
						for (int pIndex = 0; pIndex < Player.MaxPlayers; pIndex++)
						{
							var pIndexX = (PlayerIndex)pIndex;

							foreach(var action in actionsWhileChooseAvatar)
							{
								if(ButtonEventTriggeredMultiplayer(pIndexX, action))
									Managers.menus.HandleInputChooseAvatar(pIndexX, action);
							}
						}
					}
				}
				else
				{
					foreach(var action in ActionMenuArray)
					{
						if(ButtonEventTriggered(action))
							Managers.menus.HandleInput(action);
					}

					if(Managers.menus.AllowExitButton && ButtonEventTriggered(Action.EXIT))
					{
						Managers.menus.GotoExit();
					}

					// Screen id 13 is marked Main by the existing comment; there EXIT also sets
					// the global exit flag.
					if(Managers.menus.AnyActivatedScreen && Managers.menus.ActiveScreenId == 13/*Main*/)
					{
						if(ButtonEventTriggered(Action.EXIT))
							GameState.Exit = true;
					}

					if(Managers.menus.DisplayPurchase && Maximinus.Trial.UserCanPurchase(PlayerIndex))
					{
						// DunkY maps to Y and counts on every frame it is held.
						if(ButtonEventTriggered(Action.DunkY))
							Managers.callbacks.Purchase();
					}
				}
			}

			// Must run last so the next frame's release checks compare against this frame.
			UpdatePreviousStates();
		}
		
		public PlayerIndex PlayerIndexSingle { get { return PlayerIndex; } }

		/// <summary>
		/// Triggers move the camera along its view direction by 0.1. The left stick turns the view
		/// sideways and tilts it, and the right stick pans both position and look-at by 0.1 per
		/// stick unit.
		/// </summary>
		private void DebugMoveCamera(Vector2 stickL, Vector2 stickR, float lt, float rt)
		{
			if(stickL == Vector2.Zero && stickR == Vector2.Zero && rt == 0.0f && lt == 0.0f)
				return;

			Vector3 v = new Vector3(stickL.X, stickL.Y, 0);

			Vector3 temp = Vector3.Normalize(BasketGame.cam.LookAt-BasketGame.cam.Pos);

			if (rt > 0.0f)
			{
				BasketGame.cam.Pos += temp * 0.1f;
			}
			if (lt > 0.0f)
			{
				BasketGame.cam.Pos -= temp*0.1f;
			}

			temp += Maximinus.MyMath.Vector3OrthY(temp) * v.X * 0.1f * -1.0f;

			temp.Y += v.Y * 0.1f;

			BasketGame.cam.LookAt = BasketGame.cam.Pos+Vector3.Normalize(temp);

			if(stickR != Vector2.Zero)
			{
				Vector3 vR = new Vector3(stickR.X, stickR.Y, 0) * 0.1f;
				BasketGame.cam.LookAt += vR;
				BasketGame.cam.Pos += vR;
			}
		}
	}
}
