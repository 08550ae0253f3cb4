/*
 * Checks the game's rules one at a time, from single collision steps to scoring, ranking and dunk
 * prompts. Collision cases call Collision.Check with a 2D start point and one frame of velocity,
 * placed on the z = 0 plane, and compare the returned position, velocity and hit flags. Ball,
 * score and ranking cases first bring the game to its main menu through GameDriver, then move a
 * ball frame by frame with Step at 60 frames per second. Players, scores and contest results are
 * shared static state, so tests that change them undo those changes in finally blocks.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Maximinus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using AnimID = Basket.AvatarBasket.AnimID;
using NetRing = Basket.Collision.Dimensions.NetRing;
using Plank = Basket.Collision.Dimensions.Plank;

namespace Basket.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// Ball radius, passed to Collision.Check as the collision radius and expected as the
        /// resting offset after floor and board hits.
        /// </summary>
        const float R = Ball.Radius;

        /// <summary>
        /// Builds a frame whose total game time is the given number of seconds and whose elapsed
        /// time is one sixtieth of a second; both real-time spans are zero.
        /// </summary>
        static GameTime At(double seconds)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.Zero, TimeSpan.FromSeconds(seconds), TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60));
        }

        /// <summary>
        /// Runs one collision step whose end point is the start plus one velocity, so from (10, 1)
        /// with velocity (0.2, -0.8) the ball is checked moving to (10.2, 0.2).
        /// </summary>
        static Collision.Result Check(Vector2 from, Vector2 velocity, out bool success, out bool floor)
        {
            return Collision.Check(new Vector3(from.X, from.Y, 0), new Vector3(from.X + velocity.X, from.Y + velocity.Y, 0), velocity, R, out success, out floor);
        }

        /// <summary>
        /// The shared clock moves forward one 60 Hz frame before each update, so successive calls
        /// hand Ball.Update strictly increasing times; the goal flag it reports is ignored.
        /// </summary>
        static void Step(Ball ball, ref double time)
        {
            bool goal;
            time += 1 / 60.0;
            ball.Update(At(time), Matrix.Identity, Matrix.Identity, AnimID.Idle_Dribble, AnimID.Idle_Dribble, 0, 0, 2f, out goal);
        }

        /// <summary>
        /// Reads a non-public instance field by reflection; when enumValue is given, the field is
        /// first set to the enum member parsed from that name, so the call writes the value and
        /// then reads it back.
        /// </summary>
        static object Field(object o, string name, string enumValue = null)
        {
            FieldInfo f = o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            if (enumValue != null) f.SetValue(o, Enum.Parse(f.FieldType, enumValue));
            return f.GetValue(o);
        }

        [Fact]
        public void FloorReboundPutsTheBallBackAtItsRadiusAndInvertsVerticalSpeed()
        {
            bool success, floor;
            // The step ends at y = 0.2, below the radius, so the floor branch must put y back at R
            // and flip the vertical speed while keeping the horizontal one.
            Collision.Result r = Check(new Vector2(10f, 1f), new Vector2(0.2f, -0.8f), out success, out floor);
            Assert.True(r.coll && floor);
            Assert.False(success);
            Assert.Equal(R, r.newPos.Y);
            Assert.InRange(r.newPos.X, 10f, 10.2f);
            Assert.Equal(new Vector2(0.2f, 0.8f), r.newVelo);
        }

        [Fact]
        public void BackboardBetweenItsHeightsInvertsHorizontalSpeed()
        {
            bool success, floor;
            // Moving from x = 0.8 to 0.3 at height 10 crosses the board; x is reset to R and only
            // the horizontal speed changes sign.
            Collision.Result r = Check(new Vector2(0.8f, 10f), new Vector2(-0.5f, 0.1f), out success, out floor);
            Assert.True(r.coll);
            Assert.False(success || floor);
            Assert.Equal(R, r.newPos.X);
            Assert.InRange(r.newPos.Y, Plank.YMin, Plank.YMax);
            Assert.Equal(new Vector2(0.5f, 0.1f), r.newVelo);
        }

        [Fact]
        public void BallPassingBesideTheBoardAboveItsTopIsNotHit()
        {
            bool success, floor;
            Vector2 velocity = new Vector2(-0.5f, 0.1f);
            // The same horizontal move as the board case, but one unit above Plank.YMax, so the
            // full step from (0.8, YMax + 1) to (0.3, YMax + 1.1) is applied untouched.
            Collision.Result r = Check(new Vector2(0.8f, Plank.YMax + 1f), velocity, out success, out floor);
            Assert.False(r.coll || success || floor);
            Assert.Equal(velocity, r.newVelo);
            Assert.Equal(new Vector3(0.3f, Plank.YMax + 1.1f, 0), r.newPos);
        }

        [Fact]
        public void RingPointRejectsTheBallAwayFromIt()
        {
            bool success, floor;
            Vector2 velocity = new Vector2(-0.4f, -0.1f);
            // Starts up and to the right of the ring's second point and moves toward it.
            Collision.Result r = Check(NetRing.Pt2_2D + new Vector2(0.8f, 0.3f), velocity, out success, out floor);
            Assert.True(r.coll);
            Assert.False(success || floor);
            Vector2 away = new Vector2(r.newPos.X, r.newPos.Y) - NetRing.Pt2_2D;
            // The ball must be pushed out to its radius plus the ring's interior radius, scaled by
            // 1.001, and its new velocity must point outward, giving a positive dot product with
            // the outward direction.
            Assert.Equal((R + NetRing.Circle_InteriorRadius) * 1.001f, away.Length(), 3);
            Assert.True(r.newVelo.X * away.X + r.newVelo.Y * away.Y > 0, "velocity after the ring hit: " + r.newVelo);
        }

        [Fact]
        public void BallFallingThroughTheRingIsASuccess()
        {
            bool success, floor;
            Vector2 velocity = new Vector2(-0.05f, -0.4f);
            // A mostly vertical drop from (1.25, 8.7) is expected to land between the ring's two
            // end points, counted as a success rather than a floor hit, with its velocity cut to
            // 30 percent.
            Collision.Result r = Check(new Vector2(1.25f, 8.7f), velocity, out success, out floor);
            Assert.True(success && r.coll);
            Assert.False(floor);
            Assert.Equal(8.493f, r.newPos.Y);
            Assert.InRange(r.newPos.X, NetRing.Pt1.X, NetRing.Pt2.X);
            Assert.Equal(velocity * 0.3f, r.newVelo);
        }

        [Fact]
        public void BallFallingStraightDownBesideTheRingKeepsItsCourse()
        {
            bool success = false, floor = false;
            Vector2 velocity = new Vector2(0f, -0.2f);
            // Starts 0.05 beyond the combined radii, to the right of the ring's second point, and
            // falls straight down.
            Vector2 from = NetRing.Pt2_2D + new Vector2(R + NetRing.Circle_InteriorRadius + 0.05f, 0.1f);
            Collision.Result r = null;
            // The check runs on a worker task with a ten second limit, so a check that does not
            // return fails this test instead of hanging the run.
            Assert.True(Task.Run(() => r = Check(from, velocity, out success, out floor)).Wait(TimeSpan.FromSeconds(10)), "the collision check never returned");
            Assert.False(r.coll || success || floor);
            Assert.Equal(new Vector3(from.X, from.Y - 0.2f, 0), r.newPos);
        }

        [Fact]
        public void BallInTheAirTouchingNothingKeepsItsCourse()
        {
            bool success, floor;
            Vector2 velocity = new Vector2(-0.2f, 0.1f);
            // Nothing is near (15, 10), so the position advances by exactly one velocity step and
            // the velocity comes back unchanged.
            Collision.Result r = Check(new Vector2(15f, 10f), velocity, out success, out floor);
            Assert.False(r.coll || success || floor);
            Assert.Equal(new Vector3(14.8f, 10.1f, 0), r.newPos);
            Assert.Equal(velocity, r.newVelo);
        }

        [Fact]
        public void ShootForceBringsTheBallToTheGhostHeightAtTheGhostX()
        {
            GameDriver.ToMainMenu();
            Ball ball = Player.All[3].ball;
            ball.Reset(PlayerIndex.Four, false, 20f);
            ball.UpdateCpu(new Vector3(12f, 12f, 0));
            double time = 100;
            ball.Shoot(At(time));
            // The ghost and the starting position are read right after the shot; before keeps the
            // last position that was still to the right of the ghost.
            Vector2 ghost = new Vector2(ball.GhostPos.X, ball.GhostPos.Y), before = ball.Pos2D;
            // Steps up to 600 frames, ten seconds at 60 Hz, and stops on the first frame where the
            // ball is at or left of the ghost's x.
            for (int i = 0; i < 600 && ball.Pos2D.X > ghost.X; i++)
            {
                before = ball.Pos2D;
                Step(ball, ref time);
            }
            Vector2 after = ball.Pos2D;
            Assert.True(after.X <= ghost.X, "the ball never reached the ghost's x");
            // Interpolates y linearly at the ghost's x between the last two frames; with before.X
            // = 5.2, after.X = 4.8 and ghost.X = 5.0 the weight is 0.2 / 0.4 = 0.5, the midpoint
            // of the two heights.
            float y = MathHelper.Lerp(before.Y, after.Y, (before.X - ghost.X) / (before.X - after.X));
            Assert.InRange(y, ghost.Y - 0.15f, ghost.Y + 0.15f);
        }

        [Fact]
        public void RandomLaunchSpotStaysOnCourtAwayFromOtherPlayersAndTheLastSpot()
        {
            GameDriver.ToMainMenu();
            Player other = Player.All[2], me = Player.All[3];
            // A second CPU player is placed at x = 16, which the random launch spot must keep
            // clear of.
            other.Enable(Player.ControlType.Cpu, Player.ColorBot);
            try
            {
                other.ball.Reset(other.Index, false, 16f);
                float last = me.ball.LaunchPos.X;
                // Each of 300 random resets must land inside Ball.Xlim, at least 2.5 from the
                // other player's 16 and at least 3 from the spot before it.
                for (int i = 0; i < 300; i++)
                {
                    me.ball.Reset(me.Index, true, 0);
                    float x = me.ball.LaunchPos.X;
                    Assert.InRange(x, Ball.Xlim.X, Ball.Xlim.Y);
                    Assert.True(Math.Abs(x - 16f) >= 2.5f, "spot " + x + " next to the other player's spot");
                    Assert.True(Math.Abs(x - last) >= 3f, "spot " + x + " next to the last spot " + last);
                    last = x;
                }
            }
            finally
            {
                // Disabling here keeps the added CPU player out of later tests that read
                // Player.All.
                other.Disable();
            }
        }

        [Fact]
        public void BallLeavingTheCourtDies()
        {
            GameDriver.ToMainMenu();
            Ball right = Player.All[2].ball, left = Player.All[3].ball;
            right.Reset(PlayerIndex.Three, false, 20f);
            left.Reset(PlayerIndex.Four, false, 20f);
            // Each ball starts moving outward at 0.5 per frame; after one step both must still be
            // alive, and after the second both must have died.
            right.ReleaseWithVelocity(new Vector3(0.5f, 0, 0), new Vector3(Ball.Xlim.Y + 4.8f, 10f, 0));
            left.ReleaseWithVelocity(new Vector3(-0.5f, 0, 0), new Vector3(-5.8f, 10f, 0));
            double time = 100;
            Step(right, ref time);
            Step(left, ref time);
            Assert.True(right.Alive && left.Alive);
            Step(right, ref time);
            Step(left, ref time);
            Assert.False(right.Alive || left.Alive);
        }

        [Fact]
        public void BallDiesAfterTwoFloorRebounds()
        {
            GameDriver.ToMainMenu();
            Ball ball = Player.All[3].ball;
            ball.Reset(PlayerIndex.Four, false, 20f);
            ball.ReleaseWithVelocity(new Vector3(-0.01f, -0.4f, 0), new Vector3(15f, 1f, 0));
            double time = 100;
            // Released at height 1 and heading down, the ball is stepped until its second floor
            // rebound, capped at 3000 frames, and must stay alive throughout; the frame after that
            // must kill it.
            for (int i = 0; i < 3000 && ball.ReboundsFloor < 2; i++)
            {
                Step(ball, ref time);
                Assert.True(ball.Alive, "dead after " + ball.ReboundsFloor + " floor rebound(s)");
            }
            Assert.Equal(2, ball.ReboundsFloor);
            Step(ball, ref time);
            Assert.False(ball.Alive);
        }

        [Fact]
        public void BasketPointsGrowWithDistanceAndBonusOnlyWithoutRebound()
        {
            GameDriver.ToMainMenu();
            Score score = Player.All[3].score;
            GameTime time = GameDriver.Time;
            // Returns the points one Add call contributes by comparing Total before and after it.
            Func<float, int, int> add = (distance, rebounds) =>
            {
                int before = score.Total;
                score.Add(distance, rebounds, time);
                return score.Total - before;
            };
            try
            {
                score.ResetTotal();
                // Points run linearly from 5 at Ball.Xlim.X to 50 at Ball.Xlim.Y whatever the
                // rebound count; the midpoint gives 27.5, truncated to 27, and no rebound adds 25,
                // giving 30 and 75.
                Assert.Equal(5, add(Ball.Xlim.X, 1));
                Assert.Equal(50, add(Ball.Xlim.Y, 2));
                Assert.Equal(27, add((Ball.Xlim.X + Ball.Xlim.Y) / 2, 1));
                Assert.Equal(30, add(Ball.Xlim.X, 0));
                Assert.Equal(75, add(Ball.Xlim.Y, 0));
            }
            finally
            {
                // DiscardCurrent and ResetTotal together undo the added points on this shared
                // score.
                score.DiscardCurrent();
                score.ResetTotal();
            }
        }

        [Fact]
        public void RanksOrderEnabledPlayersByTotal()
        {
            GameDriver.ToMainMenu();
            Player[] players = { Player.All[1], Player.All[2], Player.All[3] };
            GameTime time = GameDriver.Time;
            try
            {
                foreach (Player p in players)
                {
                    p.Enable(Player.ControlType.Cpu, Player.ColorBot);
                    p.score.ResetTotal();
                }
                // Player Two gets 5, Player Three 50 + 25 = 75 and Player Four 50, so the ranks
                // come out Three, Four, Two.
                players[0].score.Add(Ball.Xlim.X, 1, time);
                players[1].score.Add(Ball.Xlim.Y, 0, time);
                players[2].score.Add(Ball.Xlim.Y, 1, time);
                Player.UpdateRanks();
                // WinnerIndex holds the PlayerIndex as an integer, so Three is 2; Player One is
                // not enabled and has no rank, which GetRank reports by throwing.
                Assert.Equal(2, Player.WinnerIndex);
                Assert.Equal(0, Player.GetRank(PlayerIndex.Three));
                Assert.Equal(1, Player.GetRank(PlayerIndex.Four));
                Assert.Equal(2, Player.GetRank(PlayerIndex.Two));
                Assert.Throws<Exception>(() => Player.GetRank(PlayerIndex.One));
            }
            finally
            {
                foreach (Player p in players)
                {
                    p.score.DiscardCurrent();
                    p.score.ResetTotal();
                    p.Disable();
                }
                // Ranks are recomputed after disabling, so the shared ranking no longer holds
                // these players.
                Player.UpdateRanks();
            }
        }

        [Fact]
        public void ContestResultsRankMoreSuccessesFirstThenShorterBestTime()
        {
            Dunk.ContestResults.Reset();
            try
            {
                // Player 1 makes three dunks, players 2 and 0 two each and player 3 none; in the
                // tie, player 2's best successful time of 0.3 beats player 0's 0.45, and the times
                // of failed attempts, such as 0.7 and -1, do not count.
                bool[][] dunks = { new[] { true, true, false }, new[] { true, true, true }, new[] { false, true, true }, new[] { false, false, false } };
                float[][] times = { new[] { 0.6f, 0.45f, 0.7f }, new[] { 0.9f, 0.95f, 0.92f }, new[] { -1f, 0.3f, 0.5f }, new[] { 99f, -1f, 99f } };
                for (int p = 0; p < 4; p++)
                    for (int d = 0; d < Dunk.MaxShots; d++)
                        Dunk.ContestResults.AddResult(p, d, dunks[p][d], times[p][d]);
                var sorted = Dunk.ContestResults.SortedResults;
                Assert.Equal(new[] { 1, 2, 0, 3 }, sorted.Select(r => r.index));
                Assert.Equal(new[] { 3, 2, 2, 0 }, sorted.Select(r => r.DunkSucceded));
                // The best time is the shortest successful one, for example 0.9 out of 0.9, 0.95
                // and 0.92; player 3, with no success, is expected to show 99.
                Assert.Equal(new[] { 0.9f, 0.3f, 0.45f, 99f }, sorted.Select(r => r.besttime));

                Dunk.ContestResults.Reset();
                // After a reset, a single failed result for player 2 must still put that player
                // first.
                Dunk.ContestResults.AddResult(2, 0, false, 0.5f);
                Assert.Equal(2, Dunk.ContestResults.SortedResults[0].index);
            }
            finally
            {
                Dunk.ContestResults.Reset();
            }
        }

        /// <summary>
        /// Drives one dunk prompt for player Four twice, once with the wanted button and once with
        /// a wrong one; the private state is forced and the private results are read by reflection.
        /// </summary>
        static void CheckPrompt(string state, float avatarX, string result, string other)
        {
            GameDriver.ToMainMenu();
            Player dunker = Player.All[3];
            Vector3 saved = dunker.state.AvatarPos;
            // Enabling as human and then disabling again leaves player Four with human control
            // while still disabled.
            if (dunker.Control != Player.ControlType.Human)
            {
                dunker.Enable(Player.ControlType.Human, Player.ColorIndex(dunker.Index));
                dunker.Disable();
            }
            GraphicsDevice device = GameDriver.Game.GraphicsDevice;
            Func<Texture2D> tex = () => new Texture2D(device, 64, 64, 1, TextureUsage.None, SurfaceFormat.Color);
            Dunk dunk = new Dunk(tex(), tex(), tex(), tex(), tex(), tex(), tex(), new Drawing2D(device, GameDriver.Game.Content, null, null, null, Matrix.Identity));
            try
            {
                foreach (bool right in new[] { true, false })
                {
                    dunk.Start(GameDriver.Time, 3, false, Dunk.Mode.ContestSingle);
                    Field(dunk, "state", state);
                    // The wanted action for the prompt under test is read from action1 or action2,
                    // whichever matches the result field.
                    int wanted = (int)Field(dunk, result == "actionResult1" ? "action1" : "action2");
                    // A wrong press uses the next of the four dunk actions, wrapping with modulo
                    // 4, so it always differs from the wanted one.
                    Input.Action button = Input.Action.DunkA + (right ? wanted : (wanted + 1) % 4);
                    // With the avatar five units beyond avatarX the press must leave the result
                    // Unfinished; five units before it, a press from player One is also ignored,
                    // and only the dunker's own press decides.
                    dunker.state.AvatarPos = new Vector3(avatarX + 5f, 0, 0);
                    dunk.HandleAction(button, dunker.Index, GameDriver.Time);
                    Assert.Equal("Unfinished", Field(dunk, result).ToString());
                    dunker.state.AvatarPos = new Vector3(avatarX - 5f, 0, 0);
                    dunk.HandleAction(button, PlayerIndex.One, GameDriver.Time);
                    Assert.Equal("Unfinished", Field(dunk, result).ToString());
                    dunk.HandleAction(button, dunker.Index, GameDriver.Time);
                    Assert.Equal(right ? "Success" : "Failure", Field(dunk, result).ToString());
                    // The other prompt's result must stay untouched.
                    Assert.Equal("Unfinished", Field(dunk, other).ToString());
                }
            }
            finally
            {
                // The avatar position is shared player state and is restored whatever the outcome.
                dunker.state.AvatarPos = saved;
            }
        }

        [Fact]
        public void FirstDunkPromptJudgesTheButtonWhileRunningNearTheBasket()
        {
            CheckPrompt("Running", 35f, "actionResult1", "actionResult2");
        }

        [Fact]
        public void SecondDunkPromptJudgesTheButtonWhileJumpingNearTheBasket()
        {
            CheckPrompt("Jumping", 15f, "actionResult2", "actionResult1");
        }

        [Fact]
        public void BotGhostStaysWithinTheGhostLimitsBetweenLaunchAndRing()
        {
            // For the nearest, middle and farthest launch x, 200 random ghosts each must sit
            // inside Ball.Ylimghost vertically and between the ring center and the launch point
            // horizontally.
            foreach (float x in new[] { Ball.Xlim.X, (Ball.Xlim.X + Ball.Xlim.Y) / 2, Ball.Xlim.Y })
            {
                for (int i = 0; i < 200; i++)
                {
                    Vector3 ghost = Bot.ComputeGhostPosFor(new Vector3(x, 3.5f, 0));
                    Assert.InRange(ghost.Y, Ball.Ylimghost.X, Ball.Ylimghost.Y);
                    Assert.InRange(ghost.X, NetRing.PtCenter_2D.X, x);
                }
            }
        }
    }
}
