/*
 * Runs the end-of-game dunk sequence and the dunk contests as a state machine that Update advances
 * frame by frame. The dunker's avatar moves from a waiting camera shot through a splash screen, a
 * run-up, a curved jump and a landing on a copy of its position, which is written back at the end
 * of each Update. HandleAction grades two button prompts, one during the run and one during the
 * jump, and Draw shows the pulsing prompt meshes, the check icons and the splash. CameraPos,
 * CameraLookAt and LightOffset let the renderer follow the travel-camera timers. Start must run
 * before Update or Draw do anything. EndDunk records each shot in the static ContestResults table
 * and then restarts Start or leaves through ReallyEndDunk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Maximinus;
using Microsoft.Xna.Framework.GamerServices;
namespace Basket
{
    public class Dunk
    {
        #region Contest management

        /// <summary>
        /// Static scoreboard holding one Result per player. Reset must run before AddResult or
        /// SortedResults, because the array starts out holding nulls.
        /// </summary>
        public class ContestResults
        {
            /// <summary>
            /// One player's outcomes for a contest; index keeps the player slot so it survives
            /// sorting.
            /// </summary>
            public class Result
            {
                /// <summary>
                /// One flag per shot. EndDunk stores true only when both prompts of that shot
                /// succeeded.
                /// </summary>
                public bool[] dunks ;
                /// <summary>
                /// -1 means no time stored yet; otherwise it is the lowest response time recorded.
                /// </summary>
                public float besttime;
                public int index;

                public Result(int index)
                {
                    // The index is kept so that a sorted list can still be mapped back to its
                    // player.
                    this.index = index;
                    dunks = new bool[MaxShots];
                    for (int i = 0; i < MaxShots; i++) dunks[i] = false;
                    // The -1 sentinel is tested by AddResult and CompareMethod.
                    besttime = -1f;
                }

                /// <summary>
                /// Counts the true flags, e.g. {true, false, true} gives 2; this is the primary
                /// ranking key.
                /// </summary>
                public int DunkSucceded
                {
                    get
                    {
                        int count = 0 ;
                        foreach (bool b in dunks)
                            if (b) count++;
                        return count;
                    }
                }
            }

            /// <summary>
            /// Sized and indexed by player index, one slot per possible player.
            /// </summary>
            static Result[] results = new Result[Player.MaxPlayers];

            /// <summary>
            /// Replaces every slot with a fresh Result, wiping all shots and times of the previous
            /// contest.
            /// </summary>
            public static void Reset()
            {
                for (int i = 0; i < Player.MaxPlayers; i++)
                    results[i] = new Result(i) ;
            }

            /// <summary>
            /// Pre : 0 <= p < Player.count && 0 <= n < 3 
            /// </summary>
            public static void AddResult(int playerIndex, int dunkIndex, bool result, float time)
            {
                // dunkIndex is zero-based; EndDunk passes currentShot - 1, so shot 1 lands in slot
                // 0.
                results[playerIndex].dunks[dunkIndex] = result;
                // A time replaces the best only if it is not the -1 sentinel and either no best
                // exists yet or it is lower. With a best of 1.2, a time of 0.9 is stored and 1.5
                // is ignored. A shot with no correct press arrives as ResponseTimeNone (99), which
                // can still become the best when nothing lower exists.
                if (time != -1f &&
                      (results[playerIndex].besttime == -1f || time < results[playerIndex].besttime))
                {
                    results[playerIndex].besttime = time;
                }
            }

            public static List<Result> SortedResults
            {
                get
                {
                    // Sorting a copied list leaves the static array in player order.
                    List<Result> result = results.ToList();
                    result.Sort(CompareMethod);
                    return result;
                }
            }

            /// <summary>
            /// Ranks more successful dunks first. On a tie, the lower best time ranks first. When
            /// either time is the -1 sentinel, the comparison is reversed, so a missing time ranks
            /// after any real one: r1 = -1 and r2 = 2 gives 2.CompareTo(-1) = 1, which places r1
            /// after r2.
            /// </summary>
            private static int CompareMethod(Result r1, Result r2)
            {
                // The arguments are swapped, so the order is descending: r1 with 2 dunks and r2
                // with 3 gives 1, which places r1 after r2.
                int i = r2.DunkSucceded.CompareTo(r1.DunkSucceded);
                if (i != 0) return i;
                if (r1.besttime == -1f || r2.besttime == -1f) return r2.besttime.CompareTo(r1.besttime);
                return r1.besttime.CompareTo(r2.besttime);
            }
        } // ContestResults

        #endregion

        /// <summary>
        /// EndGame plays a single dunk and returns to the main menu, while the contest modes loop
        /// through MaxShots shots.
        /// </summary>
        public enum Mode { EndGame, ContestSingle, ContestMulti }
        public Mode CurrentMode
        {
            get { return mode;  }
        }
        /// <summary>
        /// Starts as a value outside the enum, so IsContest is false until Start assigns a real
        /// mode.
        /// </summary>
        Mode mode = (Dunk.Mode)(-1) ;
        public int contestNumber = 0 ;
        /// <summary>
        /// Sets both the number of shots per contest and the length of Result.dunks.
        /// </summary>
        public const int MaxShots = 3;
        const int buttonSize = 85;
        /// <summary>
        /// Seconds taken by the travel camera to run along travelCam_Traj once running begins.
        /// </summary>
        const double travelCam_Duration = 5.5;
        /// <summary>
        /// True while UpdateNetRotation holds a non-zero tilt, i.e. during the landing swing of the
        /// net.
        /// </summary>
        public bool NetRotationEnabled
        {
            get { return (netRotation != 0f) ; }
        }
        /// <summary>
        /// Offset from the camera position that gives the first and last control points of the
        /// travel spline.
        /// </summary>
        readonly Vector3 travelCam_Pull1 = new Vector3(-2f, 0f, 0f);
        readonly Vector3 travelCam_Pull2 = new Vector3(-2f, 0f, 0f);
        /// <summary>
        /// Offset from the avatar to its left hand at the end of the chosen dunk animation. It is
        /// subtracted from the ring centre so that the hand ends on the ring.
        /// </summary>
        Vector3 translationAvatarToBallEndAnim = Vector3.Zero;

        /// <summary>
        /// Look-at target blended in during Waiting and Splashscreen; Start sets it 3.5 units above
        /// the final-camera position.
        /// </summary>
        Vector3 WaitCamLookAt = Vector3.Zero;
        /// <summary>
        /// UpdateNetRotation does not rewrite this matrix when the angle returns to zero, so it can
        /// keep the last tilt computed.
        /// </summary>
        public Matrix NetRotationMat
        {
            get { return netRotationMat;  }
        }
        /// <summary>
        /// Normal flow is Waiting, Splashscreen, Running, Jumping, Landing, Finished. Running goes
        /// to Fail1 and then Finished when the first prompt is not met. A skipped start enters
        /// Running directly.
        /// </summary>
        enum State
        {
            Waiting,
            Splashscreen,
            Running,
            Jumping,
            Landing,
            Finished,
            Fail1,
        }
        /// <summary>
        /// Seconds for ratioSplash to go from 0 to 1.
        /// </summary>
        const float durationSplash = 3f ;
        /// <summary>
        /// X thresholds for the prompts: the first opens below 35 while Running, the second below
        /// 15 while Jumping. Crossing either one also stamps queryStartTime.
        /// </summary>
        const float StartDistanceQueryPeriod1 = 35f;
        const float StartDistanceQueryPeriod2 = 15f;
        enum ActionResult { Unfinished, Success, Failure }
        /// <summary>
        /// Start sets this for contests, so a shot without any correct press reports 99.
        /// </summary>
        public const float ResponseTimeNone = 99f ;
        public bool Enabled
        {
            get { return enabled; }
        }

        /// <summary>
        /// Maps a prompt index 0 to 3 to its input action. action1 and action2 come from
        /// Random.Next(4), and texButtons uses the same A, B, X, Y order.
        /// </summary>
        static Input.Action ActionByIndex(int index)
        {
            switch (index)
            {
                case 0 : return Input.Action.DunkA ;
                case 1 : return Input.Action.DunkB ;
                case 2 : return Input.Action.DunkX ;
                case 3 : return Input.Action.DunkY ;
                default : throw new Exception("bug") ;
            }
        }

        /// <summary>
        /// One-based shot number of the contest; StartContest sets it to 1 and EndDunk advances it.
        /// </summary>
        int currentShot = 0 ;
        /// <summary>
        /// Seconds between a prompt opening and the correct press; HandleAction keeps the faster of
        /// the two prompts.
        /// </summary>
        float responseTime = 0f ;
        /// <summary>
        /// Game time at which the current prompt's X threshold was crossed.
        /// </summary>
        float queryStartTime = 0f ;
        Texture2D texStart, texCheckYes, texCheckNo; 
        Vector2 texStartOrigin ;
        /// <summary>
        /// Shrinks the button mesh, flips it half a turn around X and places it 3 units back and 5
        /// up from ButtonMeshPos.
        /// </summary>
        static readonly Matrix buttonTrans = Matrix.CreateScale(0.02f)* Matrix.CreateRotationX(MathHelper.Pi) * Matrix.CreateTranslation(Vector3.UnitX * -3f + Vector3.UnitY * 5) ;
        Drawing2D draw2D;
        /// <summary>
        /// Filled in A, B, X, Y order so that the index matches ActionByIndex.
        /// </summary>
        List<Texture2D> texButtons = new List<Texture2D>();
        /// <summary>
        /// startTime drives ratioTravel1. startTimeAfterWait marks the end of Waiting and drives
        /// the splash, and finishStartTime marks entry into Finished.
        /// </summary>
        double startTime, startTimeAfterWait, finishStartTime;
        /// <summary>
        /// -1 while waiting, so Draw skips the splash; 1 when the splash is skipped.
        /// </summary>
        float ratioSplash;
        /// <summary>
        /// Index into Player.All of the player performing the dunk.
        /// </summary>
        int dunkerIndex;
        /// <summary>
        /// stopWaiting is set from outside through StopWaiting, and Update leaves Waiting on the
        /// next frame.
        /// </summary>
        bool enabled, stopWaiting;
        Matrix netRotationMat = Matrix.Identity;

        #region meshes
        /// <summary>
        /// Two meshes for the two prompts; both are built with texButtonA and retextured in each
        /// Start.
        /// </summary>
        TexturedMesh buttonMesh1;
        TexturedMesh buttonMesh2;
        /// <summary>
        /// When true, Start goes straight to Running and Update stops advancing ratioTravel1.
        /// </summary>
        bool skipWaitAndSplash;
        /// <summary>
        /// Pivot of the net tilt: X = -20 at ring height. The two translations move the pivot to
        /// the origin and back around the rotation.
        /// </summary>
        static readonly Vector3 NetRotationPoint = new Vector3(-20f, Collision.Dimensions.NetRing.CircleHeight, 0f);
        static readonly Matrix NetRotationTrans1 = Matrix.CreateTranslation(NetRotationPoint * -1f);
        static readonly Matrix NetRotationTrans2 = Matrix.CreateTranslation(NetRotationPoint);
        /// <summary>
        /// Peak tilt of -10 degrees, reached halfway through the swing.
        /// </summary>
        static readonly float NetRotationMaxAngle = MathHelper.ToRadians(-10f);
        /// <summary>
        /// Length of the net swing in seconds. DropRingTime also uses it as the time the avatar
        /// hangs on the ring.
        /// </summary>
        static readonly double NetRotationDurationSecs = 0.66;
        /// <summary>
        /// Set when the jump ends; both the net swing and the landing spin are timed from it.
        /// </summary>
        double NetRotationStartTime = 0d;
        float netRotation = 0f;
        #endregion

        #region cameras
        /// <summary>
        /// travelCamTimer moves the camera along the spline. CameraLookAt creates travelCamTimer2
        /// for a 2-second look-at return once the first timer passes 90%.
        /// </summary>
        Timer travelCamTimer, travelCamTimer2;
        /// <summary>
        /// Look-at captured when travelCamTimer2 starts, used as the start of that return blend.
        /// </summary>
        Vector3 travelCam_StartPoint2;
        SplineTraj travelCam_Traj;
        #endregion
        #region state
        State state;
        /// <summary>
        /// Button indices 0 to 3; Start keeps the two different.
        /// </summary>
        int action1, action2;
        ActionResult actionResult1, actionResult2;
        /// <summary>
        /// Display scales of the check icons, animated between 0 and 1 by Update.
        /// </summary>
        float actionResultScale1, actionResultScale2;
        /// <summary>
        /// Becomes true after a delay in Finished; it shrinks the second check icon and is exposed
        /// through IsFinished.
        /// </summary>
        bool isFinished;
        /// <summary>
        /// Blend from the default camera (0) toward the waiting camera (1).
        /// </summary>
        float ratioTravel1 = 0f;
        #endregion
        #region avatar animation
        AvatarBasket.AnimID chosenDunkAnim;
        /// <summary>
        /// Curve control points. jumpPullPoint1 is the take-off position and jumpPullPoint2 the
        /// target. jumpStart and jumpEnd sit 30 to 70 units below and shape the ends of the curve.
        /// </summary>
        Vector3 jumpStart, jumpPullPoint1, jumpPullPoint2, jumpEnd;
        /// <summary>
        /// Animation time in seconds up to which the avatar stays attached to the ring.
        /// </summary>
        float landingDropRingTime;
        Vector3 landingStartPos;
        /// <summary>
        /// Per-frame velocity during the landing. Gravity is subtracted from Y each Update.
        /// </summary>
        Vector3 avatarVelo;
        #endregion

        #region cam position

        static readonly Vector3 WaitCamPos = new Vector3(2f, 8f, 17.5f);

        #endregion

        /// <summary>
        /// Both meshes get the game camera once here, and Draw refreshes it each frame.
        /// </summary>
        public Dunk(Texture2D texStart,
            Texture2D texButtonA, Texture2D texButtonB, Texture2D texButtonX, Texture2D texButtonY,
            Texture2D texCheckYes, Texture2D texCheckNo, Drawing2D draw2D)
        {
            this.draw2D = draw2D;
            this.texStart = texStart;
            texButtons.Add(texButtonA);
            texButtons.Add(texButtonB);
            texButtons.Add(texButtonX);
            texButtons.Add(texButtonY);
            buttonMesh1 = new TexturedMesh(draw2D, ref texButtonA);
            buttonMesh1.SetCamera(BasketGame.cam.ViewMatrix, BasketGame.cam.ProjMatrix);
            buttonMesh2 = new TexturedMesh(draw2D, ref texButtonA);
            buttonMesh2.SetCamera(BasketGame.cam.ViewMatrix, BasketGame.cam.ProjMatrix);
            this.texCheckYes = texCheckYes;
            this.texCheckNo = texCheckNo;
            // The centre of the texture is used so the splash rotates around its middle; integer
            // division drops half a pixel on odd sizes.
            texStartOrigin = new Vector2(texStart.Width / 2, texStart.Height / 2);
            // -1 until Waiting ends and Update stamps the real time.
            startTimeAfterWait = -1;
            enabled = false;
            netRotation = 0f;
        }

        /// <summary>
        /// Only resets the shot counter and counts contests; Start must still be called to play the
        /// shot.
        /// </summary>
        public void StartContest()
        {
            currentShot = 1;
            contestNumber++;
        }

        bool IsContest
        {
            get { return mode == Mode.ContestSingle || mode == Mode.ContestMulti; }
        }
        /// <summary>
        /// Resets every per-shot field. With skipWaitAndSplash it places the avatar and starts the
        /// travel camera right away; otherwise it waits in State.Waiting.
        /// </summary>
        public void Start(GameTime gameTime, int dunkerIndex, bool skipWaitAndSplash, Mode mode)
        {
			this.mode = mode ;
            this.skipWaitAndSplash = skipWaitAndSplash;
            this.dunkerIndex = dunkerIndex;

            // Only contests reset the response time; EndGame never records it.
            if (IsContest)
            {
                responseTime = ResponseTimeNone;
            }
            // Two random buttons; on a clash the second moves to the next index modulo 4, so 3 and
            // 3 become 3 and 0.
            action1 = Utils.Random.Next(4);
            action2 = Utils.Random.Next(4);
            if (action2 == action1)
            {
                action2 = (action2 + 1) % 4;
            }
            actionResult1 = ActionResult.Unfinished;
            actionResult2 = ActionResult.Unfinished;
            actionResultScale1 = 0;
            actionResultScale2 = 0;
            Texture2D tex = texButtons[action1];
            buttonMesh1.UpdateTexture(ref tex);
            tex = texButtons[action2];
            buttonMesh2.UpdateTexture(ref tex);

            // Update measures ratioTravel1 from this moment.
            startTime = gameTime.TotalGameTime.TotalSeconds;
            enabled = true;
			
            if (!skipWaitAndSplash)
            {
                // ratioSplash = -1 keeps Draw from showing the splash until Update reaches
                // Splashscreen.
                stopWaiting = false;
                ratioSplash = -1;
                state = State.Waiting;
            }
            else
            {
                stopWaiting = true;
                ratioSplash = 1;
                // SetPositions enables the dunker, disables every other player and returns the
                // run-up start X.
                dunker.state.AvatarPos = SetPositions(gameTime);
                dunker.Update(gameTime, BasketGame.cam.ViewMatrix, BasketGame.cam.ProjMatrix);
                state = State.Running;
                Player.UpdateRanks();
                // Passes currentShot here, while the splash path in Update passes -1.
                Managers.menus.GetReady(Player.WinnerIndex, currentShot);
                Audio.PlaySFX(Audio.SFXIDGlobal.Organ1);
                travelCamTimer = new Timer(gameTime, (float)travelCam_Duration);
            }

            // Cleared so that CameraLookAt creates a fresh return timer for this run.
            travelCamTimer2 = null;
            // Spline path: just off the camera, the camera, a point 55 beyond the court limit at
            // height 0.4 * 15 = 6 and depth 0.2 * 15 = 3, a point 37.5 back and 9 nearer, then the
            // camera and the start point again, so the trip ends where it began.
            List<Vector3> lptscamTravel = new List<Vector3>();
            lptscamTravel.Add(BasketGame.cam.Pos + travelCam_Pull1);
            lptscamTravel.Add(BasketGame.cam.Pos);
            lptscamTravel.Add(Vector3.UnitX * (Ball.Xlim.Y + 55) + (Vector3.UnitY * 0.4f + Vector3.UnitZ * 0.2f) * StartDistanceQueryPeriod2);
            lptscamTravel.Add(lptscamTravel[lptscamTravel.Count - 1] + Vector3.UnitX * -37.5f + Vector3.UnitZ * -9f);
            lptscamTravel.Add(lptscamTravel[1]);
            lptscamTravel.Add(lptscamTravel[0]);
            travelCam_Traj = new SplineTraj(lptscamTravel);

            avatarVelo = Vector3.Zero;
            isFinished = false;
            WaitCamLookAt = Player.PositionForFinalCamera + Vector3.UnitY * 3.5f;
            ratioTravel1 = 0f ;
            netRotation = 0f;
        }

        /// Arrête le contest courant (il doit être achevé au préalable),
        /// démarre un nouveau contest ou regoto End screen si pas de nouveau contest
        public void EndDunk(GameTime gameTime)
        {
            // Stops the dunk held by Managers before deciding what comes next.
            Managers.dunk.Stop();
            if (mode == Mode.EndGame)
            {
                ReallyEndDunk();
                return;
            }
            // Mise à jour des scores (Contest)
            ContestResults.AddResult(dunkerIndex, currentShot - 1,
                actionResult1 == ActionResult.Success && actionResult2 == ActionResult.Success,
                responseTime);

            // In multi mode every joined player takes the same shot before it advances. With
            // players 0 and 2 joined, 0 ends, 2 starts the same shot, and when 2 ends currentShot
            // grows and the first joined player starts again.
            if (mode == Mode.ContestMulti && Player.AnyoneJoiningMultiMoreThan(dunkerIndex))
            {
                Start(gameTime, Player.IndexNextJoiningMulti(dunkerIndex), true, Mode.ContestMulti);
                return;
            }
            currentShot++;
            // After shot 3, currentShot becomes 4, which exceeds MaxShots and ends the contest.
            if (currentShot <= MaxShots)
            {
                int index = (mode == Mode.ContestSingle ? dunkerIndex : Player.IndexFirstJoiningMulti);
                Start(gameTime, index, true, mode);
            }
            else
            {
                ReallyEndDunk();
            }

        }

        /// <summary>
        /// Disables every player, then returns to the main menu for EndGame or opens the
        /// end-of-dunk screen for contests.
        /// </summary>
        void ReallyEndDunk()
        {
            foreach (Player p in Player.All) p.Disable();
            if (mode == Mode.EndGame)
            {
                Managers.callbacks.GotoMainMenu();
            }
            else
            {
                Managers.menus.GotoEndDunk();
            }
        }

        /// <summary>
        /// In single mode only the controlling pad's player counts; in multi mode any player
        /// flagged JoinMultiReady counts.
        /// </summary>
        public bool IsDunkerInContest(int pIndex)
        {
            if (mode == Mode.ContestSingle) return (pIndex == (int)Managers.input.PlayerIndex);
            else return Player.ByIndex((PlayerIndex)pIndex).state.JoinMultiReady;
        }

        /// <summary>
        /// With the travel timer dropped, the camera methods fall back to their default or
        /// waiting-camera branch.
        /// </summary>
        public void Stop()
        {
            enabled = false;
            travelCamTimer = null;
        }

        /// <summary>
        /// Prompts are 3D meshes placed near the avatar, while check icons are 2D sprites at fixed
        /// screen fractions, scaled by actionResultScale.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            if (!Enabled) return;
            if (GameState.DebugFreeze) return;

            if (ActionQueryPeriod1 && actionResult1 == ActionResult.Unfinished)
            {
                // Pulses the prompt between 60% and 100% of its size.
                float scale = MathHelper.Lerp(0.6f, 1f, MaximinusGame.PulsingRatioSmooth(0.12f));
                Matrix m = Matrix.CreateScale(scale) * buttonTrans * Matrix.CreateTranslation(ButtonMeshPos);
                buttonMesh1.SetCamera(BasketGame.cam.ViewMatrix, BasketGame.cam.ProjMatrix);
                buttonMesh1.render(m, Color.White, CullMode.None);
            }
            // The first check sits at 75% across and 45% down the screen; a scale of 0 hides it
            // until Update grows it.
            if (actionResult1 != ActionResult.Unfinished)
            {
                Vector2 checkOrigin = new Vector2(50, 50);
                if (actionResult1 == ActionResult.Success)
                    draw2D.SpriteBatch.Draw(texCheckYes, new Vector2(draw2D.ScreenSize.X * 0.75f, draw2D.ScreenSize.Y * 0.45f),
                        null, Color.White, 0, checkOrigin, actionResultScale1, SpriteEffects.None, 0);
                else if (actionResult1 == ActionResult.Failure)
                    draw2D.SpriteBatch.Draw(texCheckNo, new Vector2(draw2D.ScreenSize.X * 0.75f, draw2D.ScreenSize.Y * 0.45f),
                        null, Color.White, 0, checkOrigin, actionResultScale1, SpriteEffects.None, 0);
            }
            if (ActionQueryPeriod2 && actionResult2 == ActionResult.Unfinished)
            {
                float scale = MathHelper.Lerp(0.6f, 1f, MaximinusGame.PulsingRatioSmooth(0.12f));
                Matrix m = Matrix.CreateScale(scale) * buttonTrans * Matrix.CreateTranslation(ButtonMeshPos);
                buttonMesh2.SetCamera(BasketGame.cam.ViewMatrix, BasketGame.cam.ProjMatrix);
                buttonMesh2.render(m, Color.White, CullMode.None);
            }
            // The second check sits at 17% across and 25% down.
            if (actionResult2 != ActionResult.Unfinished)
            {
                Vector2 checkOrigin = new Vector2(50, 50);
                if (actionResult2 == ActionResult.Success)
                    draw2D.SpriteBatch.Draw(texCheckYes, new Vector2(draw2D.ScreenSize.X * 0.17f, draw2D.ScreenSize.Y * 0.25f),
                        null, Color.White, 0, checkOrigin, actionResultScale2, SpriteEffects.None, 0);
                else if (actionResult2 == ActionResult.Failure)
                    draw2D.SpriteBatch.Draw(texCheckNo, new Vector2(draw2D.ScreenSize.X * 0.17f, draw2D.ScreenSize.Y * 0.25f),
                        null, Color.White, 0, checkOrigin, actionResultScale2, SpriteEffects.None, 0);
            }

            if (state == State.Splashscreen)
            {
                if (ratioSplash >= 0)
                {
                    Rectangle r = Rectangle.Empty;
                    // Width eases from a quarter of the screen to the full width, and height
                    // follows the texture's aspect ratio.
                    r.Width = (int)MathHelper.SmoothStep(draw2D.ScreenSize.X * 0.25f, draw2D.ScreenSize.X * 1f, ratioSplash);
                    r.Height = r.Width * texStart.Height / texStart.Width;
                    // X and Y are the screen centre; with texStartOrigin as origin, the texture is
                    // centred there.
                    r.X = (int)(draw2D.ScreenSize.X / 2);
                    r.Y = (int)(draw2D.ScreenSize.Y / 2);
                    // The ratio passed in equals ratioSplash + 0.5, clamped. At ratioSplash 0 the
                    // angle is already halfway (3 pi), and from 0.5 on it stays at three full
                    // turns, so the spin stops halfway through the splash.
                    float angle = MathHelper.SmoothStep(0, MathHelper.TwoPi * 3, Maximinus.Utils.clampRatio(ratioSplash * 2 / 2 + 0.5f));
                    draw2D.SpriteBatch.Draw(texStart, r, null, Color.White, angle, texStartOrigin, SpriteEffects.None, 0f);

                }
            }

        }

        /// <summary>
        /// Animates the check icons and the camera ratio, then advances the state on the local copy
        /// pos, which is written back to the avatar at the end.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (!Enabled) return;
            if (GameState.DebugFreeze) return;

            if (actionResult1 != ActionResult.Unfinished)
            {
                // The first check grows while the avatar is beyond X 15 (or -10 after a failed
                // run-up) and shrinks once it passes that point.
                if (dunker.state.AvatarPos.X > (state == State.Fail1 ? -10 : 15))
                {
                    actionResultScale1 = Utils.incrementRatio(actionResultScale1, 10);
                }
                else
                {
                    actionResultScale1 = Utils.decrementRatio(actionResultScale1, 10);
                }
            }
            if (actionResult2 != ActionResult.Unfinished)
            {
                if (!isFinished)
                {
                    // The second check grows until isFinished, then shrinks away.
                    actionResultScale2 = Utils.incrementRatio(actionResultScale2, 10);
                }
                else
                {
                    actionResultScale2 = Utils.decrementRatio(actionResultScale2, 10);
                }
            }
            if (!skipWaitAndSplash)
            {
                // Reaches 1 one second after Start; a skipped start leaves it at the value Start
                // set.
                ratioTravel1 = Utils.clampRatio((float)(gameTime.TotalGameTime.TotalSeconds - startTime) / 1f);
            }

            Vector3 pos = dunker.state.AvatarPos;

            switch (state)
            {
                case State.Waiting:
                    // Asks for the press-A screen once the waiting camera has arrived.
                    if (!Managers.menus.ScreenPressA.HasToBeDrawn && ratioTravel1 == 1)
                    {
                        Managers.menus.GotoPressA(true);
                    }
                    if (stopWaiting)
                    {
                        // Leaving Waiting hides the prompt, disables every other enabled player
                        // and parks the avatar 1000 units below so the splash plays alone.
                        Managers.menus.ScreenPressA.Disable();
                        state = State.Splashscreen;
                        startTimeAfterWait = gameTime.TotalGameTime.TotalSeconds;
                        foreach (Player p in Player.All)
                            if (p.Enabled && p.Index != DunkerIndex) p.Disable();
                        pos = Vector3.UnitY * -1000;
                        Audio.PlaySFX(Audio.SFXIDGlobal.Organ1);
                    }
                    break;

                case State.Splashscreen:
                    // ratioSplash rises over 3 seconds while ratioTravel1 falls back to 0 within
                    // the first second, returning the camera to its default.
                    ratioSplash = (float)(gameTime.TotalGameTime.TotalSeconds - startTimeAfterWait) / durationSplash;
                    ratioTravel1 = 1f - Utils.clampRatio((float)(gameTime.TotalGameTime.TotalSeconds - startTimeAfterWait));
                    if (ratioSplash >= 1f)
                    {
                        // End of the splash mirrors the skip path in Start: dunk mode, start
                        // position and travel camera.
                        state = State.Running;
                        dunker.score.EnableDunkMode(Player.WinnerIndex + 1);
                        pos = SetPositions(gameTime);
                        Managers.menus.GetReady(Player.WinnerIndex, -1);
                        travelCamTimer = new Timer(gameTime, (float)travelCam_Duration);
                    }
                    break;

                case State.Running:
                    // a player in dunk mode is considered as punching, so he can perform any dunk
                    // also similar to what is done in main menu :
                    if (!dunker.score.DunkMode)
                    {
                        dunker.score.EnableDunkMode(Player.WinnerIndex + 1);
                    }
                    // Captured before this frame's move so that crossing X 35 stamps
                    // queryStartTime exactly once.
                    bool lastQueryPeriod = pos.X <= StartDistanceQueryPeriod1;

                    // Runs at 10 units per second (about 0.167 per frame at 60 fps) and stops once
                    // the crouch has played for 0.25 s.
                    if (!(dunker.avatar.CurrentType == AvatarBasket.AnimID.Crouch && dunker.avatar.CurrentAnimPositionSeconds >= 0.25))
                    {
                        pos.X -= (float)gameTime.ElapsedGameTime.TotalSeconds * 10f;
                    }

                    if (!lastQueryPeriod && pos.X <= StartDistanceQueryPeriod1) queryStartTime = (float)gameTime.TotalGameTime.TotalSeconds;

                    if (pos.X <= 60)
                    {
                        Managers.menus.GetReadyFinished();
                    }

                    // The crouch starts at X 24 or less, once the current animation has played
                    // past 0.133 s.
                    if (pos.X <= 24 && dunker.avatar.CurrentAnimPositionSeconds > 0.133f && dunker.avatar.CurrentType != AvatarBasket.AnimID.Crouch)
                    {
                        dunker.avatar.GotoAnimState(AvatarBasket.AnimID.Crouch);
                    }
                    else if (dunker.avatar.CurrentType == AvatarBasket.AnimID.Crouch && dunker.avatar.CurrentAnimPositionSeconds >= 0.25)
                    {
                        // A CPU dunker always jumps; a human jumps only after succeeding at the
                        // first prompt. An unanswered prompt therefore ends as a failure too.
                        if (dunker.Control == Player.ControlType.Cpu || actionResult1 == ActionResult.Success)
                        {
                            chosenDunkAnim = ChooseDunkID;
                            dunker.avatar.GotoAnimState(chosenDunkAnim);
                            translationAvatarToBallEndAnim = dunker.avatar.TranslationEndAnim(chosenDunkAnim, AvatarBasket.LeftHandBone);
                            // The jump runs from the current spot to the ring centre minus the
                            // hand offset, so the left hand ends on the ring.
                            jumpStart = pos - Vector3.UnitY * 50;
                            jumpPullPoint1 = pos;
                            jumpPullPoint2 = (Collision.Dimensions.NetRing.PtCenter_3D - translationAvatarToBallEndAnim);
                            jumpEnd = jumpPullPoint2 - Vector3.UnitY * 70;

                            state = State.Jumping;
                        }
                        else
                        {
                            dunker.avatar.GotoAnimState(AvatarBasket.AnimID.DunkFail1);
                            jumpStart = pos - Vector3.UnitY * 30;
                            jumpPullPoint1 = pos;
                            // The failed jump aims at X 8 instead of the ring.
                            jumpPullPoint2 = Vector3.UnitX * 8;
                            jumpEnd = jumpPullPoint2 - Vector3.UnitY * 70;

                            state = State.Fail1;
                            actionResult1 = ActionResult.Failure;
                            Managers.crowd.Laugh() ;
                        }
                    }
                    break;

                case State.Fail1:
                    {
                        bool process = false;
                        Vector3 oldpos = Vector3.Zero;
                        // Once the animation has passed 0.5 s and the ball has not been shot, the
                        // ball is released along this frame's movement at speed 0.30.
                        if (AnimPos > 0.5f && !dunker.ball.HasShotOccured)
                        {
                            process = true;
                            oldpos = pos;
                        }
                        // The flight uses the first third of the animation; ratio * 3 clamps to 1
                        // from there on.
                        float ratioFly = Utils.clampRatio(dunker.avatar.CurrentAnimRatio * 3);
                        pos = Utils.CatmullRom3D(jumpStart, jumpPullPoint1, jumpPullPoint2, jumpEnd, Utils.SmoothStepInverse_Lessened(ratioFly));
                        if (process)
                        {
                            dunker.ball.ReleaseWithVelocity(Vector3.Normalize(pos - oldpos) * 0.30f, dunker.ball.TransformedPointInHand);
                        }
                        if (ratioFly >= 1)
                        {
                            // tm maps the remaining two thirds of the animation to 0..1. Halving
                            // it and adding 0.5 keeps the easing-out half of SmoothStep: at tm 0
                            // the result is 0 (X stays 8), and at tm 1 it is 1 (X reaches 0).
                            float tm = (dunker.avatar.CurrentAnimRatio - (1.0f/3.0f)) * 3f / 2f;
                            float ratioGoPullPoint = ((MathHelper.SmoothStep(0, 1, tm / 2 + 0.5f) - 0.5f) * 2);
                            pos.X = MathHelper.Lerp(jumpPullPoint2.X, 0, ratioGoPullPoint);
                        }
                        if (dunker.avatar.CurrentAnimRatio >= 1f)
                        {
                            state = State.Finished;
                            finishStartTime = gameTime.TotalGameTime.TotalSeconds;
                        }
                    }
                    break;

                case State.Jumping:
                    // Position is driven by the animation ratio; oldPos serves to detect crossing
                    // X 15 and to give the release direction.
                    float ratioJump = dunker.avatar.CurrentAnimRatio;
                    Vector3 oldPos = pos;
                    float op = MathHelper.SmoothStep(0, 1, ratioJump);
                    pos = Utils.CatmullRom3D(jumpStart, jumpPullPoint1, jumpPullPoint2, jumpEnd, Utils.SmoothStepInverse_Lessened(ratioJump));
                    if (oldPos.X > StartDistanceQueryPeriod2 && pos.X <= StartDistanceQueryPeriod2) queryStartTime = (float)gameTime.TotalGameTime.TotalSeconds;
                    if (chosenDunkAnim == AvatarBasket.AnimID.Dunk2)
                    {
                        // Spins per dunk: Dunk2 makes one turn around Y, and Dunk6 and Dunk8 make
                        // four.
                        dunker.state.RotationY = MathHelper.SmoothStep(0, -MathHelper.TwoPi, op);
                    }
                    if (chosenDunkAnim == AvatarBasket.AnimID.Dunk3 || chosenDunkAnim == AvatarBasket.AnimID.Dunk10)
                    {
                        // Dunk3 and Dunk10 roll one turn around Z, and Dunk10 also turns once
                        // around Y.
                        dunker.state.RotationZ = MathHelper.SmoothStep(0, MathHelper.TwoPi, Utils.SmoothStep_Lessened(ratioJump, 0.25f));
                        if (chosenDunkAnim == AvatarBasket.AnimID.Dunk10)
                        {
                            dunker.state.RotationY = MathHelper.SmoothStep(0, -MathHelper.TwoPi, Utils.SmoothStep_Lessened(ratioJump, 0.5f));
                        }
                    }
                    if (chosenDunkAnim == AvatarBasket.AnimID.Dunk4Bis || chosenDunkAnim == AvatarBasket.AnimID.Dunk9)
                    {
                        dunker.state.RotationZ = MathHelper.Lerp(0, -MathHelper.TwoPi, Utils.SmoothStepInverse_Lessened(ratioJump * 0.5f) * 2f);
                        if (chosenDunkAnim == AvatarBasket.AnimID.Dunk9)
                        {
                            dunker.state.RotationY = MathHelper.SmoothStep(0, -MathHelper.TwoPi, Utils.SmoothStep_Lessened(ratioJump, 0.5f));
                        }
                    }
                    if (chosenDunkAnim == AvatarBasket.AnimID.Dunk6)
                    {
                        dunker.state.RotationY = MathHelper.SmoothStep(0, MathHelper.TwoPi * 4, ratioJump);
                    }
                    if (chosenDunkAnim == AvatarBasket.AnimID.Dunk7)
                    {
                        // Dunk7 sways up to a tenth of a turn, peaking at mid-jump and returning
                        // to 0 at the end.
                        dunker.state.RotationY = MathHelper.Lerp(0, MathHelper.TwoPi / 10, (float)Math.Sin(ratioJump * Math.PI));
                    }
                    if (chosenDunkAnim == AvatarBasket.AnimID.Dunk8)
                    {
                        dunker.state.RotationY = MathHelper.SmoothStep(0, MathHelper.TwoPi * 4, Utils.SmoothStep_Lessened(ratioJump, 0.5f));
                    }
                    if (ratioJump >= 1)
                    {
                        // A human who never answered the second prompt fails it. A CPU never gets
                        // a prompt, so its result stays Unfinished and counts as a dunk.
                        if (dunker.Control == Player.ControlType.Human && actionResult2 == ActionResult.Unfinished)
                        {
                            actionResult2 = ActionResult.Failure; 
                        }
                        if (actionResult2 != ActionResult.Failure)
                        {
                            Audio.PlaySFX(Audio.SFXIDGlobal.Dunk);
                        }
                        else
                        {
                            Managers.crowd.Laugh();
                        }
                        state = State.Landing;
                        // The ball leaves along the last frame's direction at speed 2. On failure,
                        // Y is flipped and damped: (0, -2, 0) becomes (0, 1.78, 0), then (0,
                        // 0.623, 0).
                        Vector3 releaseVelo = Vector3.Normalize(pos - oldPos) * 2f;
                        if (actionResult2 == ActionResult.Failure)
                        {
                            releaseVelo.Y *= -0.89f;
                            releaseVelo *= 0.35f;
                        }
                        dunker.ball.ReleaseWithVelocity(releaseVelo, Collision.Dimensions.NetRing.PtCenter_3D);
                        AvatarBasket.AnimID idLand = ChooseDunkLandID;
                        dunker.avatar.GotoAnimState(idLand, LandAnimBlendTime);
                        landingDropRingTime = DropRingTime(idLand);
                        landingStartPos = pos;
                        NetRotationStartTime = gameTime.TotalGameTime.TotalSeconds;
                        // On success the avatar gets a small up-and-back push; on failure it gets
                        // a slow drift down and back.
                        avatarVelo = actionResult2 != ActionResult.Failure ? (Vector3.Normalize(new Vector3(0.25f, 1, 0)) * 0.45f) : (Vector3.Normalize(new Vector3(-1, -1, 0)) * 0.05f);
                    }
                    break;

                case State.Landing:
                    UpdateNetRotation(gameTime);
                    // The avatar hangs on the ring while DunkLand1 is within landingDropRingTime
                    // (0.66 s); after a failure it hangs only for the first 40%, about 0.26 s.
                    if (dunker.avatar.CurrentType == AvatarBasket.AnimID.DunkLand1
                        && AnimPos <= landingDropRingTime
                        && (AnimPos <= landingDropRingTime * 0.4f || actionResult2 != ActionResult.Failure))
                    {
                        Vector3 lndIndex = dunker.avatar.TranslationCurrentAnim((AvatarBone)65);
                        // The blend toward the ring exit completes after NbFramesSmoothTrans
                        // frames: 5 / 60, about 0.083 s.
                        float landingPositionRatio = Utils.clampRatio(AnimPos / FramesToSeconds(NbFramesSmoothTrans));
                        // The exit point follows the tilted net, so the avatar swings with it.
                        Vector3 sortieRing = Vector3.Transform(Collision.Dimensions.NetRing.Pt2, netRotationMat);
                        pos = Utils.LerpVector3(pos, sortieRing - lndIndex, landingPositionRatio);
                    }
                    else
                    {
                        // After the hang the avatar falls under gravity, applied once per frame.
                        avatarVelo.Y -= Ball.Gravity(gameTime);
                        pos += avatarVelo;
                        if (actionResult2 != ActionResult.Failure)
                        {
                            // On success it makes one full Z turn during the second after the net
                            // swing ends, and touching the ground switches to Win and Finished.
                            double ratio = Utils.clampRatio((gameTime.TotalGameTime.TotalSeconds - NetRotationStartTime - NetRotationDurationSecs) / 1);
                            dunker.state.RotationZ = MathHelper.Lerp(0, MathHelper.TwoPi, (float)ratio);
                            if (pos.Y <= 0f)
                            {
                                pos.Y = 0;
                                avatarVelo = Vector3.Zero;
                                dunker.avatar.GotoAnimState(AvatarBasket.AnimID.Win);
                                state = State.Finished;
                                finishStartTime = gameTime.TotalGameTime.TotalSeconds;
                            }
                        }
                        else
                        {
                            if (dunker.avatar.CurrentType != AvatarBasket.AnimID.DunkLand2)
                            {
                                dunker.avatar.GotoAnimState(AvatarBasket.AnimID.DunkLand2, AvatarBasket.BlendTimeMillisec);
                            }
                            if (pos.Y <= 0f)
                            {
                                pos.Y = 0;
                                // A failed landing bounces: Y reverses and the whole velocity
                                // keeps 72.5% at each ground hit until DunkLand2 finishes.
                                avatarVelo.Y *= -1;
                                avatarVelo *= 0.725f;
                            }
                            if (dunker.avatar.CurrentType == AvatarBasket.AnimID.DunkLand2
                                    && dunker.avatar.CurentAnimFinished)
                            {
                                state = State.Finished;
                                finishStartTime = gameTime.TotalGameTime.TotalSeconds;
                            }
                        }
                    }
                    break;

                case State.Finished:
                    // isFinished is delayed by 2 s after a failed run-up, 1 s after a failed
                    // second prompt and 3 s otherwise.
                    isFinished = (gameTime.TotalGameTime.TotalSeconds > finishStartTime + 
                        (actionResult1 == ActionResult.Failure ? 2d : actionResult2 == ActionResult.Failure ? 1d : 3d)
                        );
                    break;
            }
            dunker.state.AvatarPos = pos;
        }

        /// <summary>
        /// v runs from 0 to 1 over 0.66 s and sin(v pi) rises to 1 and back. At 0.165 s, v = 0.25
        /// and u is about 0.707, giving about -7.07 degrees. The matrix rotates around the pivot by
        /// moving it to the origin, rotating and moving it back.
        /// </summary>
        void UpdateNetRotation(GameTime gameTime)
        {
            double v = Utils.clampRatio((gameTime.TotalGameTime.TotalSeconds - NetRotationStartTime) / NetRotationDurationSecs);
            double u = Math.Sin(v * Math.PI);
            if (u != 0)
            {
                netRotation = MathHelper.Lerp(0f, NetRotationMaxAngle, (float)u);
                netRotationMat = NetRotationTrans1 * Matrix.CreateRotationZ(netRotation) * NetRotationTrans2;
            }
            else
            {
                netRotation = 0f;
            }
        }

        /// <summary>
        /// Only the dunker's presses count, and each prompt accepts one answer: a wrong button
        /// fails it at once. A correct first answer sets responseTime, and the second keeps the
        /// smaller of the two times, e.g. 0.4 then 0.3 gives 0.3.
        /// </summary>
        public void HandleAction(Input.Action a, PlayerIndex p, GameTime gameTime)
        {
            if (p == dunker.Index)
            {
                if (ActionQueryPeriod1 && actionResult1 == ActionResult.Unfinished)
                {
                    if (a == ActionByIndex(action1))
                    {
                        actionResult1 = ActionResult.Success;
                        responseTime = (float)gameTime.TotalGameTime.TotalSeconds - queryStartTime;
                    }
                    else
                    {
                        actionResult1 = ActionResult.Failure;
                    }
                }
                else if (ActionQueryPeriod2 && actionResult2 == ActionResult.Unfinished)
                {
                    if (a == ActionByIndex(action2))
                    {
                        actionResult2 = ActionResult.Success;
                        responseTime = Math.Min(responseTime, (float)gameTime.TotalGameTime.TotalSeconds - queryStartTime);
                    }
                    else
                    {
                        actionResult2 = ActionResult.Failure;
                    }
                }
            }
        }

        /// <returns>the player's position for dunk mode (traditional dunk and puzzle)</returns>
        Vector3 SetPositions(GameTime gameTime)
        {
            Vector3 pos = Vector3.Zero;
            foreach (Player p in Player.All)
            {
                if (p.Index == DunkerIndex)
                {
                    if (!p.Enabled)
                    {
                        p.Enable(Player.ControlType.Human,
                            mode == Mode.ContestMulti ? Player.ColorIndex(p.Index) : Player.ColorOrangeDefault);
                    }

                    p.state.ChangeTo(PlayerState.ID.END_GAME);
                    p.state.ResetRotations();
                    p.avatar.ResetForDunk();

                    pos = Vector3.UnitX * (Ball.Xlim.Y + 70f);
                    p.ball.Reset(p.Index, false, 0);
                }
                else
                {
                    // clears the scores for the player and bulb on his forehead :
                    p.Disable();
                }
            }

            return pos;
        }

        /// <summary>
        /// While the travel timer runs, the spline is sampled with an eased ratio; otherwise the
        /// default position is used, blended toward WaitCamPos only in Waiting and Splashscreen.
        /// </summary>
        public Vector3 CameraPos(Vector3 defaultPos, Vector3 avatarPos, GameTime gameTime)
        {
            if (travelCamTimer != null && travelCamTimer.Started)
            {
                return travelCam_Traj.GetByRatio(Utils.SmoothStepInverse((float)travelCamTimer.ElapsedRatio(gameTime)));
            }
            else
            {
                if (!IsCameraChanged) return defaultPos;
                else return Utils.SmoothStepVector3(defaultPos, WaitCamPos, ratioTravel1);
            }
        }

        public Vector3 CameraLookAt(Vector3 defaultLookAt, Vector3 avatarPos, GameTime gameTime)
        {
            if (travelCamTimer != null && travelCamTimer.Started)
            {
                // For the first 55% of the trip the look-at eases toward a point 5 above and 2
                // behind the avatar, and it holds that point until 90%.
                Vector3 traj2 = avatarPos + Vector3.UnitY * 5 + Vector3.UnitX * -2;
                double ratio = travelCamTimer.ElapsedRatio(gameTime);
                if (ratio < 0.55) return Utils.SmoothStep(defaultLookAt, traj2, (float)(ratio / 0.55));
                else
                {
                    if (ratio < 0.9)
                    {
                        return traj2;
                    }
                    else
                    {
                        // Past 90%, a 2-second timer starts once and blends from the look-at at
                        // that moment back to the default.
                        if (travelCamTimer2 == null)
                        {
                            travelCam_StartPoint2 = BasketGame.cam.LookAt;
                            travelCamTimer2 = new Timer(gameTime, 2);
                        }
                        return Utils.LerpVector3(travelCam_StartPoint2, defaultLookAt, (float)travelCamTimer2.ElapsedRatio(gameTime));
                    }
                }
            }
            else
            {
                if (!IsCameraChanged) return defaultLookAt;
                else return Utils.SmoothStepVector3(defaultLookAt, WaitCamLookAt, ratioTravel1);
            }
        }

        bool IsCameraChanged
        {
            get { return (state == State.Waiting || state == State.Splashscreen); }
        }

        public PlayerIndex DunkerIndex
        {
            get
            {
                return dunker.Index;
            }
        }
        /// <summary>
        /// The avatar, ball, score and state of the dunk all come from Player.All at dunkerIndex.
        /// </summary>
        Player dunker
        {
            get { return Player.All[dunkerIndex]; }
        }

        public bool DrawAvatar
        {
            // The avatar and score are hidden during the splash, while the avatar is parked far
            // below.
            get { return Enabled && state != State.Splashscreen ; }
        }

        public bool DrawScore
        {
            get { return Enabled && state != State.Splashscreen; }
        }
        public bool RotateBall
        {
            get { return Enabled && state == State.Running;  }
        }
        public bool Finished
        {
            get { return state == State.Finished; }
        }

        public bool SplashFinished
        {
            get { return (state != State.Waiting && state != State.Splashscreen); }
        }

        float AnimPos
        {
            get
            {
                return (float)dunker.avatar.CurrentAnimPositionSeconds;
            }
        }

        /// <summary>
        /// Waiting can end only once the camera has fully reached the waiting shot and no stop is
        /// already pending.
        /// </summary>
        public bool CanStopWaiting
        {
            get
            {
                return (Enabled && state == State.Waiting && ratioTravel1 == 1f && !stopWaiting);
            }
        }

        AvatarBasket.AnimID ChooseDunkID
        {
            get
            {
                // Picks one of the 11 dunk animations, each with equal chance.
                int rand = Utils.Random.Next(11)   ;

                switch (rand)
                {
                    case 0 : return AvatarBasket.AnimID.Dunk1;
                    case 1 : return AvatarBasket.AnimID.Dunk2; 
                    case 2: return AvatarBasket.AnimID.Dunk3;
                    case 3 : return AvatarBasket.AnimID.Dunk4Bis;
                    case 4 : return AvatarBasket.AnimID.Dunk5;
                    case 5 : return AvatarBasket.AnimID.Dunk6;
                    case 6: return AvatarBasket.AnimID.Dunk7;
                    case 7 : return AvatarBasket.AnimID.Dunk8;
                    case 8 : return AvatarBasket.AnimID.Dunk9;
                    case 9 : return AvatarBasket.AnimID.Dunk10 ;
                    case 10 : return AvatarBasket.AnimID.Dunk11;
                    default : throw new Exception("bug") ;
                }
            }
        }

        /// <summary>
        /// Returns DunkLand1, the one id DropRingTime accepts.
        /// </summary>
        AvatarBasket.AnimID ChooseDunkLandID
        {
            get
            {
                return AvatarBasket.AnimID.DunkLand1;
            }
        }

        /// <summary>
        /// Both cases give 5 frames; FramesToSeconds converts them for the hang blend.
        /// </summary>
        int NbFramesSmoothTrans
        {
            get
            {
                switch (chosenDunkAnim)
                {
                    case AvatarBasket.AnimID.Dunk4Bis: { return 5; }
                    default: { return 5; }
                }
            }
        }
        /// <summary>
        /// Blend length passed to GotoAnimState when landing starts: 50 for Dunk4Bis, 37 otherwise.
        /// </summary>
        int LandAnimBlendTime
        {
            get
            {
                switch (chosenDunkAnim)
                {
                    case AvatarBasket.AnimID.Dunk4Bis: { return 50; }
                    default: { return 37; }
                }
            }
        }

        /// <summary>
        /// DunkLand1 hangs on the ring for the net swing duration; any other id throws.
        /// </summary>
        static float DropRingTime(AvatarBasket.AnimID id)
        {
            switch (id)
            {
                case AvatarBasket.AnimID.DunkLand1: return (float)NetRotationDurationSecs;
                default: throw new Exception("unknown id " + id);
            }
        }

        /// <summary>
        /// The first prompt is open for a human dunker while Running past X 35, until the crouch
        /// ends the run.
        /// </summary>
        bool ActionQueryPeriod1
        {
            get { 
                return dunker.Control == Player.ControlType.Human
                && state == State.Running && dunker.state.AvatarPos.X < StartDistanceQueryPeriod1; 
            }
        }
        bool ActionQueryPeriod2
        {
            get
            {
                return dunker.Control == Player.ControlType.Human && state == State.Jumping && dunker.state.AvatarPos.X < StartDistanceQueryPeriod2; 
            }
        }

        /// <summary>
        /// During the travel camera, the X offset eases from 0 to the avatar's X - 10 over the
        /// first 20% of the smoothed time, then tracks max(0, X - 10); avatar X 40 gives 30.
        /// </summary>
        public Vector4 LightOffset(GameTime gameTime)
        {
            Vector4 o = Vector4.Zero;

            if (enabled && travelCamTimer != null)
            {
                float smoothTime = Utils.SmoothStep((float)travelCamTimer.ElapsedRatio(gameTime));
                float offsetX = dunker.state.AvatarPos.X - 10;
                if (smoothTime < 0.2f)
                {
                    o.X = MathHelper.Lerp(0, offsetX, smoothTime * 5);
                }
                else
                {
                    o.X = Math.Max(0, offsetX);
                }
            }


            return o;
        }

        /// <summary>
        /// Assumes 60 frames per second, so 5 frames give about 0.083 s.
        /// </summary>
        static float FramesToSeconds(int frames)
        {
            return frames / 60f;
        }

        public bool IsFinished 
        {
            get { return isFinished; }
        }

        public bool StopWaiting
        {
            get { return stopWaiting ; }
            set 
            {
                stopWaiting = value;
            }
        }

        /// <summary>
        /// The prompt follows the avatar but never sits beyond X 31; an avatar at X 34 puts it at
        /// (31, 0, 0).
        /// </summary>
        Vector3 ButtonMeshPos
        {
            get
            {
                Vector3 maxButtonPosition = Vector3.UnitX * 31;
                if (maxButtonPosition.X < dunker.state.AvatarPos.X) return maxButtonPosition;
                else return dunker.state.AvatarPos;
            }
        }

        /// <summary>
        /// True while enabled in Waiting, Splashscreen and Running.
        /// </summary>
        public bool InvertNet
        {
            get
            {
                return enabled && (state == State.Running || state == State.Waiting || state == State.Splashscreen);
            }
        }
    }
}
