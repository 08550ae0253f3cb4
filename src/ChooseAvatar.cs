/*
 * Moves the camera on a timed path toward a fixed position and look-at target while the avatar
 * choice screen is shown. Start saves the start time and resets the flags. Each Update turns the
 * elapsed game time into a ratio from 0 to 1 over two seconds. CameraPos and CameraLookAt
 * smooth-step from the caller's start vectors to the targets by that ratio. Stop reverses the
 * motion from the current ratio, and when the ratio reaches zero Update disables the screen and
 * raises a one-shot JustStopped flag.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Maximinus;

namespace Basket
{
	public class ChooseAvatar
	{
		public enum TypeValue { Solo = 0, Multiplayer, EndDunkContest };

		static TypeValue type; public static TypeValue Type { get { return type; } }
		static bool enabled = false; public static bool Enabled { get { return enabled; } }
		static bool stopping = false;
		static bool justStopped = false;
		public static bool Cancelled = false;
		static bool chooseOpponnents = false;
		public static bool ChooseOpponnents { get { return chooseOpponnents; } set { chooseOpponnents = value; } }
		/// <summary>
		/// Reading this clears the flag, so only the first read after the screen closes returns
		/// true.
		/// </summary>
		public static bool JustStopped
		{
			get
			{
				if (justStopped)
				{
					justStopped = false;
					return true;
				}
				return false;
			}
		}

		const float transitionSeconds = 2f;
		static double startTimeSeconds;
		static float ratio;

		static readonly Vector3 cameraFinalPos = new Vector3(5, 5, 0);
		/// <summary>
		/// Traced: (5,5,0) + (10,0,0) + (0,-1,0) gives (15,4,0) for solo, then (15,4.5,0) for
		/// multiplayer and (13,5,0) for the end dunk contest.
		/// </summary>
		static readonly Vector3 cameraLookAtSolo = cameraFinalPos + Vector3.UnitX * 10 + Vector3.UnitY * -1;
		static readonly Vector3 cameraLookAtMulti = cameraLookAtSolo + Vector3.UnitY * 0.5f;
		static readonly Vector3 cameraLookAtEndDunk = cameraLookAtMulti + Vector3.UnitX * -2 + Vector3.UnitY * 0.5f; // zoom out a bit to see more people
		public static Vector3 AvatarPosSolo = new Vector3(cameraFinalPos.X + 12.5f, 0, cameraFinalPos.Z);
		static Vector3 cameraLookAt
		{
			get
			{
				switch (type)
				{
					case TypeValue.Solo: return cameraLookAtSolo;
					case TypeValue.Multiplayer: return cameraLookAtMulti;
					case TypeValue.EndDunkContest: return cameraLookAtEndDunk; // different from solo as we see many more ppl on court (around avatar center to be zoomed out i think)
					// Only reached for a value outside the three enum members.
					default: throw new Exception("unknown type " + type);
				}
			}
		}
		/// <summary>
		/// Stays true while stopping, since the ratio falls below 1 again; the exact comparison
		/// works because Clamp returns exactly 1 at the end.
		/// </summary>
		public static bool Transitionning { get { return Enabled && !(ratio == 1); } }
		public static bool Stopping { get { return stopping; } }

		public static bool InvertNet { get { return enabled && ratio > 0.5f; } }

		public static void Start(GameTime gameTime, TypeValue typeValue)
		{
			chooseOpponnents = false;
			Cancelled = false;
			type = typeValue;
			enabled = true;
			ratio = 0;
			startTimeSeconds = gameTime.TotalGameTime.TotalSeconds;
		}

		public static void Stop(GameTime gameTime)
		{
			stopping = true;
			// Moves the start time back so Ratio, which now returns 1 minus the normal ratio,
			// continues from the current value. Example: stopping at ratio 0.5 sets the start one
			// second earlier, so Ratio returns 0.5 and reaches 0 one second later.
			startTimeSeconds = gameTime.TotalGameTime.TotalSeconds - (1 - ratio) * transitionSeconds;
		}
		public static Vector3 CameraPos(Vector3 startPos) // does not take into account camera interior vertigo/delicate positions
		{
			return Utils.SmoothStepVector3(startPos, cameraFinalPos, ratio);
		}
		public static Vector3 CameraLookAt(Vector3 startPos) // same as CameraPos
		{
			return Utils.SmoothStepVector3(startPos, cameraLookAt, ratio);
		}

		public static void Update(GameTime gameTime)
		{
			ratio = Ratio(gameTime);
			// Exact zero is reached because the clamped ratio becomes exactly 1, and 1f - 1f is 0.
			if (stopping && ratio == 0f)
			{
				stopping = false;
				enabled = false;
				justStopped = true;
			}
		}
		private static float Ratio(GameTime gameTime)
		{
			// Elapsed seconds over the two-second transition, clamped; 0.5 s gives 0.25.
			float ratioNormal = MathHelper.Clamp((float)(gameTime.TotalGameTime.TotalSeconds - startTimeSeconds) / transitionSeconds, 0f, 1f);
			if (stopping) return 1f - ratioNormal;
			else return ratioNormal;
		}
	}
}
