/*
 * Holds a fixed pool of four players, each pairing an avatar, a ball, a score display and a state
 * machine, and offers static queries across the pool. Initialize must run first: it stores shared
 * drawing resources in statics that the constructor reads, then builds every slot, and
 * InitializePost later finishes avatar loading. Each frame, Update advances the state and moves
 * the avatar. It then gives the avatar's hand and finger matrices to the ball, and on a clean goal
 * it adds points and rebuilds the rankings. The static Ranks list, sorted by total points, feeds
 * GetRank and WinnerIndex, so UpdateRanks must run after scores change.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Maximinus;
using static Basket.Collision.Dimensions;

namespace Basket
{
	public class Player
	{
		public class PlayerIdAndRank
		{
			public int index = 0;
			public int points = 0;
			/// <summary>
			/// Compares o2 to o1 so higher totals sort first; List.Sort is not stable, so tied
			/// players may swap order.
			/// </summary>
			public static int CompareMethod(PlayerIdAndRank o1, PlayerIdAndRank o2)
			{
				return o2.points.CompareTo(o1.points); // sort descending
			}
			public PlayerIdAndRank(int index, int points)
			{
				this.index = index;
				this.points = points;
			}
		}

		public const int MaxPlayers = 4;
		/// <summary>
		/// Slot i holds the player built with PlayerIndex i, which ByIndex relies on; the slots
		/// stay null until Initialize, so the static loops below would throw before that.
		/// </summary>
		public static Player[] All = new Player[MaxPlayers];
		static Vector3[] AvatarLaunchPositions = new Vector3[MaxPlayers];
		public static readonly Color ColorOrangeDefault = new Color(255, 106, 0);
		public static readonly Color ColorBot = new Color(140, 140, 140);

		public AvatarBasket avatar;
		public Ball ball;
		public Score score; // use it to set our avatar choice
		public PlayerState state;

		private bool enabled = false;
		public bool Enabled
		{
			get { return enabled; }
		}

		public enum ControlType { Human, Cpu };
		ControlType control;
		public ControlType Control
		{
			get { return control; }
		}

		private PlayerIndex index;
		public PlayerIndex Index
		{
			get { return index; }
		}

		public static Player ByIndex(PlayerIndex index)
		{
			return All[(int)index];
		}

		public static Player GetSinglePlayer
		{
			get { return ByIndex(Managers.input.PlayerIndexSingle); }
		}

		public static bool AllJoinMultiFalse
		{
			get
			{
				// Checks every slot, enabled or not.
				foreach (Player p in All)
					if (p.state.JoinMulti)
						return false;
				return true;
			}
		}

		public static int WinnerIndex // player with best score (for multiplayers)
		{
			// Throws if Ranks is empty, so UpdateRanks must have run with at least one enabled
			// player.
			get { return Ranks[0].index; }
		}

		public static int IndexFirstJoiningMulti
		{
			get
			{
				// Returns the lowest-indexed ready player, because the slots are in index order.
				foreach (Player p in All)
					if (p.state.JoinMultiReady)
						return (int)p.Index;
				throw new Exception("no player enabled");
			}
		}

		/// <summary>
		/// Guard for IndexNextJoiningMulti, which throws when this returns false.
		/// </summary>
		public static bool AnyoneJoiningMultiMoreThan(int currentIndex)
		{
			foreach (Player p in All)
				if (p.state.JoinMultiReady && (int)p.Index > currentIndex)
					return true;
			return false;
		}

		public static int IndexNextJoiningMulti(int currentIndex)
		{
			// Example: with current index 1 and players 0 and 3 ready, this returns 3.
			foreach (Player p in All)
				if (p.state.JoinMultiReady && (int)p.Index > currentIndex)
					return (int)p.Index;
			throw new Exception("no next player enabled(" + currentIndex + ")");
		}

		//COLORS

		public static Color ColorIndex(PlayerIndex pIndex)
		{
			Color c = Color.White;
			switch (pIndex)
			{
				case PlayerIndex.One : return ColorOrangeDefault; // original orange
				// The alpha is set after the packed value, so the colour is opaque whatever that
				// value held.
				case PlayerIndex.Two : c.PackedValue = 359839; c.A = 255; return c; // smurf blue
				case PlayerIndex.Three : return new Color(225, 50, 50);	// red
				case PlayerIndex.Four :	return Color.Green;
				default : throw new Exception("should not be here");
			}
		}

		// CAMERAS

		public static Vector3 FarthestPosition
		{
			get
			{
				// The largest X wins. The result stays zero when no enabled player has a positive
				// X.
				Vector3 farthest = Vector3.Zero;
				foreach (Player p in All)
					if (p.enabled && p.state.AvatarPos.X > farthest.X) // player closest to the middle is the farthest
						farthest = p.state.AvatarPos;
				return farthest;
			}
		}
		public static Vector3 ClosestPosition
		{
			get
			{
				// Starts at the ball's X limit, which is returned when no enabled player lies
				// below it.
				Vector3 closest = Vector3.UnitX * Ball.Xlim.Y;
				foreach (Player p in All)
					if (p.enabled && p.state.AvatarPos.X < closest.X) // player closest to the border is the closest
						closest = p.state.AvatarPos;
				return closest;
			}
		}
		public static Vector3 PositionForFinalCamera
		{
			get
			{
				return (ClosestPosition + FarthestPosition) * 0.5f;
			}
		}

		private Matrix matrixAvatarHand = Matrix.Identity;
		private Matrix matrixAvatarFinger = Matrix.Identity;

		private Bot.State cpuState = new Bot.State();

		private static float graphicsAspectRatio;
		private static float avatarScale;
		private static Drawing2D draw2D;
		private static BasketGame.Obj objBall;
		private static Texture2D rayTex;

		public static void Initialize(Microsoft.Xna.Framework.Content.ContentManager Content, float GraphicsAspectRatio, float AvatarScale, Drawing2D Draw2D, Texture2D RayTex, ref BasketGame.Obj ObjBall)
		{
			// These statics must be set before the loop, because the Player constructor reads
			// them.
			graphicsAspectRatio = GraphicsAspectRatio;
			avatarScale = AvatarScale;
			draw2D = Draw2D;
			rayTex = RayTex;
			objBall = ObjBall;
			for (int i = 0; i < MaxPlayers; i++)
				All[i] = new Player(Content, i);
			// Converts viewport fractions to pixels, so calling this twice would scale again. For
			// example, (0.5, 0.1) on a 1280x720 viewport becomes (640, 72).
			Score.basketPos = new Vector2(draw2D.Device.Viewport.Width * Score.basketPos.X, draw2D.Device.Viewport.Height * Score.basketPos.Y);
		}

		// needs to be called on game pre draw and not on init, else color(r 80/80/80) textures bug
		public static void InitializePost()
		{
			for (int i = 0; i < MaxPlayers; i++)
				All[i].avatar.LoadPost();
		}

		public Player(Microsoft.Xna.Framework.Content.ContentManager Content, int index)
		{
			// Rotates the avatar a quarter turn about Y, then scales it.
			avatar = new AvatarBasket(graphicsAspectRatio, Matrix.CreateRotationY((float)Math.PI / 2) * Matrix.CreateScale(avatarScale));
			ball = new Ball((PlayerIndex)index, objBall, rayTex, draw2D);
			this.index = (PlayerIndex)index;
			score = new Score(draw2D, avatar.Description, this.index);
			state = new PlayerState(Index);
			enabled = false; // not used during initialization on purpose, changes shader so shadows bug
		}

		/// <summary>
		/// Enables the player after game player selection
		/// </summary>
		public void Enable(ControlType control, Color color)
		{
			// Gives the ball and the score display the same colour.
			enabled = true;
			this.control = control;
			ball.Color = color;
			score.Color = color;
		}

		public void ChangeAvatarRandom()
		{
			avatar.Reset();
			score.ChangeAvatar(avatar.Description);
		}

		public void SetPlayerAvatar()
		{
			try // can fail if too many gamers, or if not properly logged
			{
				bool foundPlayer = false;
				// Keeps looping after a match, so the last matching gamer decides; any thrown
				// exception falls back to a random avatar.
				foreach (SignedInGamer gamer in Gamer.SignedInGamers)
				{
					if (gamer.PlayerIndex == index)
					{
						AvatarDescription avatarDescription = gamer.Avatar;
						if (avatarDescription.IsValid) // can be invalid
						{
							avatar.Reset(avatarDescription);
							score.ChangeAvatar(avatar.Description);
							foundPlayer = true;
						}
						else
						{
							ChangeAvatarRandom();
							foundPlayer = true;
						}
					}
				}
				if (!foundPlayer)
				{
					ChangeAvatarRandom();
				}
			}
			catch (Exception)
			{
				ChangeAvatarRandom();
			}
		}

		public void Disable()
		{
			enabled = false;
		}

		// checks if all are loaded, else next score can glitch...
		public static bool AllAvatarLoaded
		{
			get
			{
				// Only enabled players count, so this is true when none are enabled.
				bool loaded = true;
				foreach (Player p in All)
					if (p.Enabled && !p.avatar.IsLoaded)
						loaded = false;
				return loaded;
			}
		}

		public static bool AllTransitionFinished
		{
			get
			{
				bool finished = true;
				foreach (Player p in All)
					if (p.Enabled && p.state.Current == PlayerState.ID.TRANSITION)
						finished = false;
				return finished;
			}
		}

		public static void ResetGame()
		{
			// get closest avatar for both with debut of transitions
			Vector3 closestTransition = new Vector3(Ball.Xlim.Y + 100, 0, 0);
			foreach (Player p in All)
				if (p.Enabled && p.state.AvatarTransitionEndPos.X < closestTransition.X)
					closestTransition = p.state.AvatarTransitionEndPos;
			// Shifts every enabled player's transition start so the closest one begins 7 units
			// beyond the limit. Example: a limit of 30 and a closest end X of 10 give an offset of
			// 27.
			float deltaX = Ball.Xlim.Y - closestTransition.X + 7;
			foreach (Player p in All)
				if (p.Enabled)
					p.state.AvatarTransitionStartPosOffsetX(deltaX);
			UpdateRanks(); // reset good rankings after we have no game point
		}

		public bool Update(GameTime gameTime, Matrix camViewMat, Matrix camProjMat)
		{
			if (!enabled)
				return false;

			// Input is allowed only outside a transition, with no dunk running and the avatar
			// choice screen off.
			state.Update(gameTime, avatar.IsLoaded, state.Current != PlayerState.ID.TRANSITION &&
				!Managers.dunk.Enabled && !ChooseAvatar.Enabled, ball.LaunchPosForAvatar);
			if (state.Current == PlayerState.ID.SHOOTING && avatar.ShootAnimAlmostFinished)
			{
				// Switching state before shooting makes this branch run once per shot.
				state.ChangeTo(PlayerState.ID.WATCHING_SHOT);
				ball.Shoot(gameTime);
			}


			bool goal = false;
			// Writes the finger and hand matrices that ball.Update reads in the same frame; goal
			// stays false while the avatar is not loaded.
			avatar.Update(gameTime, state.AvatarPos, state.Rotations, camViewMat, camProjMat,
				state.Current == PlayerState.ID.TRANSITION,
				out matrixAvatarFinger, out matrixAvatarHand);

			if (avatar.IsLoaded)
				ball.Update(gameTime, matrixAvatarFinger, matrixAvatarHand,
					avatar.CurrentType, avatar.PreviousType, avatar.LoopCount,
					avatar.CurrentAnimHandPositionSeconds,
					avatar.Height * avatarScale,
					out goal);

			if (GameState.IsPlaying || GameState.Current == GameState.ID.END_GAME)
			{
				// Only clean goals score: no floor bounce and no dunk mode.
				if (goal && ball.ReboundsFloor == 0 && !Managers.dunk.Enabled)
				{
					// The score is computed from the launch X and the number of rebounds.
					score.Add(ball.LaunchPos.X, ball.Rebounds, gameTime); //rebounds(min 2) * launchPosX(5 - 31 --> final ponderation: 10x - 2x
					UpdateRanks(); // needs to be done at game time or else scores are not updated each time
				}
				if (GameState.Current != GameState.ID.END_GAME || (Managers.dunk.Enabled && !Managers.dunk.StopWaiting)) // below updates complete/hide scores
					score.Update(gameTime, GetRank(Index));
			}
			return goal;
		}

		public static bool TestLaunchPosAvailable(Vector3 testPos, PlayerIndex testIndex)
		{
			// A launch X within 2.5 of another enabled player's launch X is rejected. A zero
			// launch position counts as unset. Example: 10 against 12 differs by 2, so it is
			// unavailable.
			bool launchPosAvailable = true;
			foreach (Player p in All)
				if (launchPosAvailable && 
					p.Enabled && 
					p.Index != testIndex && 
					p.ball.LaunchPos != Vector3.Zero && 
					Math.Abs(testPos.X - p.ball.LaunchPos.X) < 2.5f)
						launchPosAvailable = false;
			return launchPosAvailable;
		}

		public static Vector2 PosBallClosestToNet
		{
			get
			{
				// -1 marks "no ball yet"; Vector2.Zero is returned when no enabled ball is alive.
				float bestDist = -1f;
				Vector2 bestBallPos = Vector2.Zero;
				foreach (Player p in All)
					if (p.Enabled && p.ball.Alive)
					{
						float dist = Vector2.Distance(p.ball.Pos2D, NetRing.PtCenter_2D);
						if (bestDist == -1f || dist < bestDist)
						{
							bestBallPos = p.ball.Pos2D;
							bestDist = dist;
						}
					}
				return bestBallPos;
			}
		}

		// shooting state is not reset on init using statics...because it is updated after drawing static, or glitch
		public void CpuStateInit()
		{
			cpuState.Init();
		}

		public void UpdateCpu(GameTime gameTime)
		{
			// The bot acts only while choosing. INIT starts waiting with the current ghost and
			// target ghost positions. WAITING switches to moving once the wait ends. MOVING steers
			// the ghost, then fires the shot through the callbacks.
			if (state.Current == PlayerState.ID.CHOOSING)
			{
				cpuState.Update(gameTime);
				switch (cpuState.Current)
				{
					case Bot.State.Type.INIT:
						cpuState.Waiting(ball.GhostPos, Bot.ComputeGhostPosFor(ball.LaunchPos), gameTime);
						break;
					case Bot.State.Type.WAITING:
						if (cpuState.WaitingFinished)
						{
							cpuState.Moving(gameTime);
						}
						break;
					case Bot.State.Type.MOVING:
						if (!cpuState.MovingFinished)
						{
							ball.UpdateCpu(cpuState.GhostPos);
						}
						else // automatically do a shot
						{
							Managers.callbacks.InitShoot(Index);
						}
						break;
				}
			}
		}

		static List<PlayerIdAndRank> Ranks = new List<PlayerIdAndRank>();
		public static int GetRank(PlayerIndex p)
		{
			// Position 0 is the best score; this throws for a disabled player or one added after
			// the last UpdateRanks.
			for (int i = 0; i < Ranks.Count; i++)
				if (Ranks[i].index == (int)p)
					return i;
			throw new Exception("player index " + p + " not found");
		}

		public static void UpdateRanks()
		{
			// Rebuilt from scratch from the enabled players only.
			Ranks.Clear();
			foreach (Player p in All)
				if (p.Enabled)
				{
					Ranks.Add(new PlayerIdAndRank((int)p.Index, p.score.Total));
				}
			Ranks.Sort(PlayerIdAndRank.CompareMethod);
		}
	}
}
