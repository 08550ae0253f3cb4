/*
 * Detects and resolves one movement step of a ball against a hoop seen in a 2D cross-section in
 * the XY plane. The obstacles are the floor, the backboard face at x = 0 and its two end points,
 * and the two rim points, and the step is also tested for a downward pass through the hoop
 * opening. Check runs each test separately into its own Result and returns the collision with the
 * shortest travel from previousPos, or an unchanged Result if nothing was hit. The floor is tested
 * first and skips every other test. Point obstacles share CheckCollision_Ball_versus_Point, which
 * marches along the step and reflects the velocity about the contact normal.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Maximinus;

namespace Basket
{
    public class Collision
    {
        #region Dimensions
        #region Plank
        /// <summary>
        /// Fixed scene geometry; every point has z = 0, so all collision work happens in the XY
        /// plane.
        /// </summary>
        public class Dimensions
        {
            public class Plank
            {
                /// <summary>
                /// YMin and YMax bound the height of the backboard face; a ball reaching x = Radius
                /// outside this band misses the face, and the two ends are tested as points
                /// instead.
                /// </summary>
                public const float YMin = 7.821f;
                public const float YMax = 1.2004f * 10;

                public static readonly Vector3 PtMin = new Vector3(0, YMin, 0);
                public static readonly Vector3 PtMax = new Vector3(0, YMax, 0);
            }
            #endregion
            #region Net_Ring
            public class NetRing
            {
                public const float Scale = 1.75f;
                public const float CircleHeight = 0.8826f * 10;
                public const float Diameter = 1.75f;
                public const float Circle_InteriorRadius = 0.0875f;
                public const float CollisionPt1_XoffsetNotScaled = 0.333f;

                /// <summary>
                /// Pt1 and Pt2 are the rim edges in cross-section, both at CircleHeight; Pt2 lies
                /// Diameter further along X, giving x = 0.333 and x = 2.083.
                /// </summary>
                public static readonly Vector3 Pt1 = new Vector3(CollisionPt1_XoffsetNotScaled, CircleHeight, 0);
                public static readonly Vector3 Pt2 = new Vector3(Pt1.X + Diameter + 0, CircleHeight, 0);

                public static readonly Vector2 Pt1_2D = new Vector2(Pt1.X, Pt1.Y);
                public static readonly Vector2 Pt2_2D = new Vector2(Pt2.X, Pt2.Y);

                /// <summary>
                /// Midpoint of the two rim points, here (1.208, 8.826).
                /// </summary>
                public static readonly Vector2 PtCenter_2D = (Pt1_2D + Pt2_2D) / 2;
                public static readonly Vector3 PtCenter_3D = new Vector3(PtCenter_2D.X, PtCenter_2D.Y, 0);
            }

            #endregion
        }
        #endregion

        #region

        /// <summary>
        /// Outcome of one test; it is a reference type, so Check returns the chosen instance
        /// itself.
        /// </summary>
        public class Result
        {
            public Vector3 newPos;
            public Vector2 newVelo;
            public bool coll;
            public Vector3 rejectDirection;
            public float DistanceToImpact;

            /// <summary>
            /// Starts as a no-collision result that keeps the unmodified position and velocity, so
            /// an untouched Result can be returned as-is when nothing was hit.
            /// </summary>
            public Result(Vector3 newPos, Vector2 newVelo)
            {
                this.newPos = newPos;
                this.newVelo = newVelo;
                this.coll = false;
                this.rejectDirection = Vector3.Zero;
                this.DistanceToImpact = 0.0f;

            }
            /// <summary>
            /// Straight-line distance from the step's start to the resolved position; Check uses it
            /// to rank collisions, nearest first.
            /// </summary>
            public void UpdateDistanceToImpact(Vector3 previousPos)
            {
                DistanceToImpact = (previousPos - newPos).Length();
            }
        }
        #endregion

        #region Check
        /// <summary>
        /// velocity is treated as the displacement of one step: the board test divides by it to get
        /// the crossing fraction, and the point test uses its length as the reach. success reports
        /// a hoop crossing even when a nearer collision is the one returned;
        /// hasCollisionFloorOccured is set only on the floor branch.
        /// </summary>
        public static Result Check(
            Vector3 previousPos,
            Vector3 currentPos,
            Vector2 velocity,
            float Radius, out bool success, out bool hasCollisionFloorOccured
            )
        {
            success = false;
            hasCollisionFloorOccured = false;

            Result resT, res_BoardUp, res_BoardDown, res_NetRing_Pt1, res_NetRing_Pt2;
            // Floor: the ball's bottom is below y = 0. The centre is lifted to y = Radius, X is
            // interpolated at the fraction of the vertical move where y equals Radius, and
            // vertical velocity is mirrored. Example: previous y 3, current y -1, Radius 1 gives t
            // = 2/4 = 0.5, so X lands halfway.
            if (currentPos.Y < Radius)
            {
                res_BoardDown = new Result(currentPos, velocity);
                res_BoardDown.coll = true;
                res_BoardDown.newPos.Y = Radius;
                float t = Math.Abs(Radius - previousPos.Y) / (Math.Abs(currentPos.Y - previousPos.Y));
                res_BoardDown.newPos.X = MathHelper.Lerp(previousPos.X, currentPos.X, t);
                res_BoardDown.UpdateDistanceToImpact(previousPos);
                res_BoardDown.newVelo.Y *= -1;
                res_BoardDown.rejectDirection = new Vector3(0, 1, 0);
                hasCollisionFloorOccured = true;
                return res_BoardDown;
            }
            else
            {
                // Rim points are widened by the rim tube radius; the second point is tested only
                // if the first was missed, and both write into res_NetRing_Pt1.
                CheckCollision_Ball_versus_Point(previousPos, currentPos, velocity, Dimensions.NetRing.Pt1, Radius + Collision.Dimensions.NetRing.Circle_InteriorRadius, out res_NetRing_Pt1);
                if (!res_NetRing_Pt1.coll)
                {
                    CheckCollision_Ball_versus_Point(previousPos, currentPos, velocity, Dimensions.NetRing.Pt2, Radius + Collision.Dimensions.NetRing.Circle_InteriorRadius, out res_NetRing_Pt1);
                }

                res_BoardUp = new Result(currentPos, velocity);
                // Backboard face: the centre moves from x above Radius - 0.1 to below Radius, so a
                // start slightly past the contact plane still counts.
                if (previousPos.X > Radius - 0.1f && currentPos.X < Radius)
                {
                    // t is the distance left to the plane over |velocity.X|, the fraction of the
                    // step until contact; e.g. previous x 1.5, Radius 1, velocity.X -2 gives t =
                    // 0.25.
                    float t = (previousPos.X - (Radius)) / Math.Abs(velocity.X);
                    float yPtColl = MathHelper.Lerp(previousPos.Y, currentPos.Y, t);
                    Vector2 resPt = new Vector2((Radius), yPtColl);
                    if (resPt.Y < Dimensions.Plank.YMax && resPt.Y > Dimensions.Plank.YMin)
                    {
                        res_BoardUp.coll = true;
                        res_BoardUp.newPos = new Vector3(resPt.X, resPt.Y, 0);
                        res_BoardUp.UpdateDistanceToImpact(previousPos);

                        res_BoardUp.newVelo.X *= -1;
                        res_BoardUp.rejectDirection = new Vector3(1, 0, 0);
                    }

                }

                // Board top end, then bottom end, with the plain ball radius; the bottom is tested
                // only if the top was missed.
                CheckCollision_Ball_versus_Point(previousPos, currentPos, velocity, Dimensions.Plank.PtMax, Radius, out res_BoardDown);
                if (!res_BoardDown.coll)
                {
                    CheckCollision_Ball_versus_Point(previousPos, currentPos, velocity, Dimensions.Plank.PtMin, Radius, out res_BoardDown);
                }

                res_NetRing_Pt2 = new Result(currentPos, velocity);
                // The scoring test uses this local height rather than
                // Dimensions.NetRing.CircleHeight.
                float circleHeight = 8.493f;

                // Scoring: the centre passes downward through that height strictly between the two
                // rim points; the ball goes on with 30% of its velocity and success is set.
                if (previousPos.Y > circleHeight && currentPos.Y < circleHeight)
                {
                    float t = Math.Abs(circleHeight - previousPos.Y) / (Math.Abs(currentPos.Y - previousPos.Y));
                    float xPtColl = MathHelper.Lerp(previousPos.X, currentPos.X, t);
                    if (xPtColl > Dimensions.NetRing.Pt1.X && xPtColl < Dimensions.NetRing.Pt2.X)
                    {
                        res_NetRing_Pt2.coll = true;
                        res_NetRing_Pt2.newPos = new Vector3(xPtColl, circleHeight, 0);
                        res_NetRing_Pt2.UpdateDistanceToImpact(previousPos);
                        res_NetRing_Pt2.newVelo = velocity * 0.3f;
                        success = true;
                    }

                }



                // Keep the nearest collision; a candidate replaces resT only when its distance is
                // strictly shorter, so on ties the earlier one wins, in the order rim, board face,
                // board ends, hoop.
                resT = new Result(currentPos, velocity);

                if (res_NetRing_Pt1.coll)
                {
                    if (!resT.coll || res_NetRing_Pt1.DistanceToImpact < resT.DistanceToImpact)
                        resT = res_NetRing_Pt1;
                }

                if (res_BoardUp.coll)
                {
                    if (!resT.coll || res_BoardUp.DistanceToImpact < resT.DistanceToImpact)
                        resT = res_BoardUp;
                }

                if (res_BoardDown.coll)
                {
                    if (!resT.coll || res_BoardDown.DistanceToImpact < resT.DistanceToImpact)
                        resT = res_BoardDown;
                }

                if (res_NetRing_Pt2.coll)
                {
                    if (!resT.coll || res_NetRing_Pt2.DistanceToImpact < resT.DistanceToImpact)
                        resT = res_NetRing_Pt2;
                }

                return resT;
            }
        }

        /// <summary>
        /// Fills res with the contact against a fixed point, using ballRadius as the collision
        /// distance, or leaves it as a no-collision Result.
        /// </summary>
        private static void CheckCollision_Ball_versus_Point(
            Vector3 previousPos,
            Vector3 currentPos,
            Vector2 velocity,
            Vector3 PointChecked_3,
            float ballRadius,
            out Result res)
        {

            res = new Result(currentPos, velocity);
            // Early out: if the point is farther away than one step plus the radius, the ball
            // cannot come within ballRadius of it during this step.
            if ((previousPos - PointChecked_3).Length() > velocity.Length() + ballRadius)
            {
                return;
            }

            // March along the velocity direction in steps of 0.01 until within ballRadius of the
            // point, or until the march passes currentPos, which the dot product detects when it
            // turns non-positive.
            Vector3 step = Vector3.Normalize(new Vector3(velocity.X, velocity.Y, 0)) * 0.01f;
            Vector3 calc = previousPos + step * 1;

            bool foundCollision = false;

            while (!foundCollision && Vector3.Dot(currentPos - calc, step) > 0)
            {
                foundCollision = (calc - PointChecked_3).Length() < ballRadius;
                if (!foundCollision)
                {
                    calc += step;
                }
            }

            // The contact position is placed on the circle around the point along the normal, 0.1%
            // beyond ballRadius, so the next step does not start already inside it.
            Vector3 normal = Vector3.Normalize(calc - PointChecked_3);
            calc = PointChecked_3 + Vector3.Normalize(normal) * ballRadius * 1.001f;
            if (foundCollision)
            {
                res.coll = true;
                res.newPos = calc;
                res.UpdateDistanceToImpact(previousPos);

                // asin alone only gives angles in [-π/2, π/2]; replacing the angle with -π - angle
                // when X is negative recovers the left half-plane, matching atan2 up to a 2π
                // shift.
                double velAngleCenter = Math.Asin((Vector2.Normalize(velocity).Y));
                if (velocity.X < 0)
                    velAngleCenter = -Math.PI - velAngleCenter;

                double normalAngleCenter = Math.Asin((Vector3.Normalize(normal).Y));

                if (normal.X < 0)
                    normalAngleCenter = -Math.PI - normalAngleCenter;


                velAngleCenter = Maximinus.Utils.AngleRadInPiRange(velAngleCenter);
                normalAngleCenter = Maximinus.Utils.AngleRadInPiRange(normalAngleCenter);
                //On retourne velAngleCenter;

                velAngleCenter += Math.PI;
                // With the π added above, the velocity angle now points back against the motion,
                // and it is rewrapped to stay at or below π.
                if (velAngleCenter > Math.PI)
                    velAngleCenter -= 2 * Math.PI;

                // cos is even and 2π-periodic, so the raw absolute difference needs no further
                // wrapping.
                double deltaAngle = Math.Abs(velAngleCenter - normalAngleCenter);

                // The normal is scaled to twice the speed times the cosine between the reversed
                // velocity and the normal, which is -2(v·n)n; adding it reflects v off the
                // contact. Example: v (0,-1) and normal (0,1) give both angles π/2 and cos 0 = 1,
                // so the normal becomes (0,2) and the new velocity (0,1).
                normal *= velocity.Length() * (float)Math.Cos(deltaAngle) * 2;

                res.newVelo += new Vector2(normal.X, normal.Y);
                res.rejectDirection = Vector3.Normalize(normal);


            }

        }
        #endregion

    }

}
