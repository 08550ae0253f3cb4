/*
 * Drives a bot's timing and aim. A small state machine runs a random wait and then a one-second
 * eased move between two stored points, and GhostPos gives the current point of that move.
 * ComputeGhostPosFor separately picks a randomised point between a launch position and the net
 * ring.
 */
using static Basket.Collision.Dimensions;
using Maximinus;
using Microsoft.Xna.Framework;
using System;

namespace Basket
{
    public class Bot
    {
        public class State
        {
            const float MaxWaitSeconds = 2;
            const float MoveTimeSeconds = 1;

            public enum Type { INIT, WAITING, MOVING, WATCHING_SHOT }
            private Type current;
            public Type Current { get { return current; } }

            public Vector3 startPos, endPos;
            double stateStartTimeSeconds, stateEndTimeSeconds;
            GameTime gameTime;
            float movingRatio;

            /// <summary>
            /// Must run each frame before WaitingFinished is read, because that property uses the
            /// GameTime stored here; in MOVING it also turns elapsed time into a 0 to 1 ratio.
            /// </summary>
            public void Update(GameTime gameTime)
            {
                this.gameTime = gameTime;

                if (current == Type.MOVING)
                {
                    movingRatio = (float)(gameTime.TotalGameTime.TotalSeconds - stateStartTimeSeconds) / MoveTimeSeconds;
                    movingRatio = MathHelper.Clamp(movingRatio, 0, 1);
                }
            }

            public void Init()
            {
                current = Type.INIT;
            }

            public void Waiting(Vector3 startPos, Vector3 endPos, GameTime gameTime)
            {
                current = Type.WAITING;
                this.startPos = startPos;
                this.endPos = endPos;
                stateStartTimeSeconds = gameTime.TotalGameTime.TotalSeconds;
                // The wait lasts MaxWaitSeconds times a random factor between 0 and 1; a factor of
                // 0.25, for example, ends the wait 0.5 s after it started.
                stateEndTimeSeconds = stateStartTimeSeconds + MaxWaitSeconds * Utils.RandomBetween(0, 1);
            }

            public void Moving(GameTime gameTime)
            {
                current = Type.MOVING;
                movingRatio = 0;
                stateStartTimeSeconds = gameTime.TotalGameTime.TotalSeconds;
            }

            public bool WaitingFinished { get { return gameTime.TotalGameTime.TotalSeconds > stateEndTimeSeconds; } }
            /// <summary>
            /// An exact comparison works here because the clamp in Update sets the ratio to exactly
            /// 1 once a full MoveTimeSeconds has passed.
            /// </summary>
            public bool MovingFinished { get { return movingRatio == 1; } }

            public Vector3 GhostPos { get { return Utils.SmoothStepVector3(startPos, endPos, movingRatio); } }
        }

        static Vector2 target = NetRing.PtCenter_2D;
        public static Vector3 ComputeGhostPosFor(Vector3 launchPos3D)
        {
            var launchPos = new Vector2(launchPos3D.X, launchPos3D.Y);
            // The ghost X lies 57.5% to 65% of the way from the launch X to the ring centre X;
            // launch X 0 and target X 10, for example, give 5.75 to 6.5 before the ±1 jitter
            // below.
            var minPt = new Vector2(MathHelper.Lerp(launchPos.X, target.X, 0.575f), Ball.Ylimghost.Y);
            var maxPt = new Vector2(MathHelper.Lerp(launchPos.X, target.X, 0.65f), NetRing.Pt1.Y+2.5f);
            var result1 = Utils.LerpVector2(minPt, maxPt, Utils.RandomRatio);

            var maxDist = 1f;
            result1.X += MathHelper.Lerp(-maxDist, maxDist, Utils.RandomRatio);
            return new Vector3(result1.X, result1.Y, 0);
        }
    }
}
