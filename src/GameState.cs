/*
 * Holds global game flags as static fields shared across the program: loading and splash progress,
 * the current screen state, pause, exit and a timed success highlight color.
 */
namespace Basket
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;

	public class GameState
	{
		public static bool LoadingFinished = false;

		/// <summary>
		/// SplashOffsetMax starts at -1, so any offset of zero or more passes until the maximum is
		/// raised.
		/// </summary>
		public static bool SplashFinished { get { return LoadingFirstPartFinished && SplashOffset > SplashOffsetMax; } }
		public static bool Exit = false;

		public static bool LoadingFirstPartFinished = false;
		
		public static int SplashOffset = 0;
		public static int SplashOffsetMax = -1;

		public enum ID
		{
			WAITING_FOR_PAD_INDEX,
			IN_MENU,
			PLAYING_SOLO,
			PLAYING_VERSUS,
			END_GAME
		}

		public class SuccessNeon
		{
			private const float durationSeconds = 1.5f;
			
			public static Color Color { get { return color; } }
			private static Color color;
			private static double timerStartSeconds = -1.0;

			/// <summary>
			/// Returns false until Enable is first called; enabled at 10.0 s of game time, it stays
			/// active until 11.5 s.
			/// </summary>
			public static bool IsActive(GameTime gameTime)
			{
				if(timerStartSeconds == -1.0) return false;
				return (timerStartSeconds + durationSeconds > gameTime.TotalGameTime.TotalSeconds);
			}

			// start
			public static void Enable(GameTime gameTime, Color colorValue)
			{
				color = colorValue;
				timerStartSeconds = gameTime.TotalGameTime.TotalSeconds;
			}
		}
		
		public static ID Current = ID.WAITING_FOR_PAD_INDEX;

		public static bool OrganEndPlayed = false;

		public static bool DebugFreeze = false;
		
		/// <summary>
		/// Only a change from unpaused to paused notifies the callbacks; UnsetPause clears the flag
		/// without any callback.
		/// </summary>
		public static void SetPause(GameTime gameTime)
		{
			if(!paused)
			{
				paused = true;
				Managers.callbacks.SetPause(gameTime);
			}
		}

		public static bool DrawCountDown
		{
			get
			{
				// True while playing or ending, and in the menu only when GameMenus.AlmostPlaying
				// is set; never while waiting for a pad.
				return (Current != ID.IN_MENU || GameMenus.AlmostPlaying) && Current != ID.WAITING_FOR_PAD_INDEX;
			}
		}

		public static void UnsetPause()
		{
			paused = false;
		}

		public static void Initialize()
		{
			Current = ID.WAITING_FOR_PAD_INDEX;
		}

		public static bool IsPlaying
		{
			get
			{
				return Current == ID.PLAYING_SOLO || Current == ID.PLAYING_VERSUS;
			}
		}

		public static bool InvertNet
		{
			get
			{
				return ChooseAvatar.InvertNet || Managers.dunk.InvertNet;
			}
		}

		public static bool Paused { get { return paused;} }
		
		private static bool paused = false;
	}
}
