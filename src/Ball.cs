/*
 * A basketball's life cycle: it is placed at a launch spot, carried and animated with the avatar's
 * hand, aimed by moving a target "ghost" point, then launched and simulated frame by frame until
 * it fades out. Reset picks the launch spot and calls HandleInput, which clamps the ghost and asks
 * the nested Traj class for the aim direction and the preview curve. Shoot turns that direction
 * into a velocity through Traj.ComputeLaunchForce and records the launch time. The launch time is
 * what switches Update and Render from hand-following to free flight with gravity, collisions,
 * rebound counting and fading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Maximinus;
using static Basket.AvatarBasket;


namespace Basket
{
	public class Ball
	{
		/// <summary>
		/// Range of launch X positions that Reset draws from at random.
		/// </summary>
		public static readonly Vector2 	Xlim 		= new Vector2(5.0f, 27.0f);
		/// <summary>
		/// Ghost X range used by HandleInput; the upper bound is shared with Xlim.
		/// </summary>
		private static readonly Vector2 	Xlimghost	= new Vector2(1.0f, Xlim.Y);
		/// <summary>
		/// X is the minimum ghost height, also used as the ghost's starting height in Reset; Y is
		/// the maximum ghost height.
		/// </summary>
		public  static readonly Vector2 	Ylimghost 	= new Vector2(6.5f, 17.0f);


		#region Pre-Defined variables
		/// <summary>
		/// Used both for collisions and for rolling rotation (angle = distance / Radius) and
		/// dribble floor contact.
		/// </summary>
		public const  float	Radius 						= 0.469507f;	
		/// <summary>
		/// Velocity lost per 60 Hz frame; Gravity scales it by the real frame time.
		/// </summary>
		private const float	gravity 					= 0.01666f;
		private const int 	randmax 					= 1000;
		private const int 	NbFramesKillAvatar 			= 0;
		private const int 	NbFramesKillEnd 			= 0;
		private const float GhostAlpha 					= 1.0f;
		/// <summary>
		/// Floor bounces at or beyond this count end the ball's life, and the floor sound is played
		/// only below it.
		/// </summary>
		private const int 	ReboundsFloorMax 			= 2;
		private const int  	TrajVertexNum   			= 4;
		
		private const float Ylim = 3.5f;
		
		/// <summary>
		/// Undoes the avatar scale so the ball keeps its own size when placed in the avatar's hand
		/// matrix.
		/// </summary>
		private static readonly Matrix TransformScaleMatrix = Matrix.CreateScale(1 / BasketGame.AvatarScaleForBall);

		#endregion
		
		private bool AnyCollision = false;
		private float spinAngle = 0;
		private Matrix matrixAvatarHand = Matrix.Identity;
		private Maximinus.SplineTextured trajSpline;
		/// <summary>
		/// -1 means "not yet launched"; hasShotOccured derives from it, so any other value, 0
		/// included, counts as launched.
		/// </summary>
		private double TimeOfLaunchSeconds = -1;
		private bool alive = false;
		private bool reboundSoundWhileWalkingIsPlayed = false;
		private bool killBecauseAvatarCollision = false;
		private bool killBecauseEnd = false;
		private float avatarHeight;
		private float alpha;
		private bool hasSucceeded;
		
		public bool Alive{get{return alive;} set{alive=value;}}
		
		private Vector3 pos;
		public  Vector2 Pos2D{get{return new Vector2(pos.X, pos.Y);}}
		private Vector3 ghostPos;
		private Vector3 launchPos;
		public  Vector3 LaunchPosForAvatar;
		
		public  Vector3 rotations;
		private Vector3 previousLaunch;
		private Vector3 previousGhost;
		
		private Vector3 posOffset;
		
		private Drawing3D.ModelAlpha ghostModel;
		
		private Drawing3D.ModelAlphaBones model;
		private Traj traj;
		private Drawing2D draw2D;

		private Vector2	velocity;
		
		public  Vector2 Velo{get{return velocity;}}
		private bool hasShotOccured{get{return TimeOfLaunchSeconds != -1;}}
		public  bool HasShotOccured{get {return hasShotOccured;}}
		public Vector3 LaunchPos { get { return launchPos; } }
		public  Vector3 GhostPos { get { return ghostPos; } }

		private PlayerIndex myIndex;
		
		private Color color;
		public Color 	Color			{ get { return color; }			set { color = value; } }
		
		private int		rebounds;
		public int 		Rebounds		{ get { return rebounds; }}
		
		private int		reboundsFloor;
		public  int 	ReboundsFloor 	{ get { return reboundsFloor; }	}
		/// <summary>
		/// Unit direction from the launch spot to the ghost; undefined if the two coincide.
		/// </summary>
		public Vector3 LaunchVector { get { return Vector3.Normalize(ghostPos - launchPos); } }
		
		Matrix transformsPosition;
		
		#region constructor
		public Ball(PlayerIndex playerIndex, Drawing3D.ModelAlphaBones model, Texture2D rayTex, Drawing2D draw2D)
		{
			this.model = model;
			this.draw2D = draw2D;
			
			ghostModel = new Drawing3D.ModelAlpha(model.model);
			ghostModel.Alpha = GhostAlpha;
			
			traj 		= new Traj(playerIndex);
			trajSpline 	= new SplineTextured(rayTex, draw2D, Vector3.Backward, 20);
		}
		#endregion
		
		/// <summary>
		/// Reuses the same Ball each round: it keeps the last launch and ghost positions, clears
		/// the kill, rebound and fade state, and picks a new launch spot. The trajectory is
		/// computed before launchPos is overwritten, so the distance test compares against the
		/// previous launch X.
		/// </summary>
		public void Reset(PlayerIndex myIndex, bool isPlaying = false, float XValueIfNotRandom = 0)
		{
			this.myIndex 				= myIndex;
			this.previousLaunch 		= this.launchPos;
			this.previousGhost	 		= this.ghostPos;
			
			
			alive 						= true;
			killBecauseAvatarCollision 	= false;
			killBecauseEnd 				= false;
			hasSucceeded 				= false;
			
			TimeOfLaunchSeconds 		= -1;
			rebounds 					= 0;
			reboundsFloor 				= 0;
			alpha 						= 1.0f;
			posOffset					= Vector3.Zero;
			
			if(isPlaying)
			{
				// re-search random pos as long as it's taken or too close to the previous one
				bool mustSearchPosAgain;
				// Retries until the spot is free for this player and at least 3 units from the
				// last launch X; there is no retry limit.
				do
				{
					pos = new Vector3(	MathHelper.Lerp(Xlim.X, 	
														Xlim.Y,
														Utils.RandomRatio),
														Ylim,
														0);
					mustSearchPosAgain = !Player.TestLaunchPosAvailable(pos, myIndex) || Math.Abs(pos.X - launchPos.X) < 3.0f;
				}while(mustSearchPosAgain);
			}
			else
			{	
				pos = new Vector3(XValueIfNotRandom, Ylim, 0);
			}
			
			
			AnyCollision = false;
			velocity = Vector2.Zero;
			// The ghost starts 4 units to the left of the ball at the minimum ghost height, for
			// example ball X 12 gives ghost (8, 6.5).
			ghostPos = new Vector3(pos.X - 4f, Ylimghost.X, pos.Z); 
			
			// A zero stick only clamps the ghost and rebuilds velocity and the preview curve for
			// the new positions.
			HandleInput(Vector2.Zero);
			
			launchPos 		= pos;
			LaunchPosForAvatar = new Vector3(LaunchPos.X + BasketGame.AvatarBall_OffsetX, 0, 0);
			
			rotations 	= Vector3.Zero;
		}

		/// <summary>
		/// Does nothing for a dead ball. Before the shot, the ball is placed through the avatar
		/// hand matrix, scaled by avatar height, and lifted by the dribble or spin offset. After
		/// the shot, it sits at its simulated position.
		/// </summary>
		public void Render(GameTime gameTime, Vector3 lightingDir, bool drawGhost, bool drawTraj)
		{
			if(!alive) return;
			if (!hasShotOccured)
			{
				transformsPosition = TransformScaleMatrix *
									 Matrix.CreateScale(5.5f / avatarHeight) *
									 matrixAvatarHand *
									 Matrix.CreateTranslation(posOffset);
			}
			else
			{
				transformsPosition = Matrix.CreateTranslation(pos);
			}
			
			Matrix RotationMatrix = Matrix.CreateRotationX(rotations.X) *
									Matrix.CreateRotationY(rotations.Y) *
									Matrix.CreateRotationZ(rotations.Z) ;
									
			Matrix ballSpinMatrix = Matrix.Identity;
			if (spinAngle !=0) 
			{
				// Spins around the hand's up axis, expressed in the hand's local space by
				// inverting the hand matrix.
				ballSpinMatrix =    Matrix.CreateFromAxisAngle(Vector3.Normalize(Vector3.Transform(Vector3.Up, Matrix.Invert(matrixAvatarHand))), spinAngle) *   
														      Matrix.CreateRotationY(MathHelper.PiOver2);
			}

									
			Matrix objectMatrix =  model.TransformsZero * 
									RotationMatrix *
									ballSpinMatrix *
									transformsPosition;
			
			draw2D.Device.RenderState.AlphaBlendOperation = BlendFunction.Subtract;
			
			// An identity hand matrix means no hand pose has been received yet, so the ball itself
			// is skipped. The ghost and the curve can still be drawn.
			if (matrixAvatarHand != Matrix.Identity) 
			{
				Drawing3D.DrawModel(model, 
									objectMatrix, 
									true, true, 
									color, 
									BasketGame.cam.ViewMatrix, 
									BasketGame.cam.ProjMatrix, 
									lightingDir);
			}
								
			if(drawGhost)
			{
				objectMatrix = 	model.TransformsZero * 
								RotationMatrix *
								ballSpinMatrix *
								Matrix.CreateTranslation(ghostPos);
				Drawing3D.DrawModel(
						ghostModel, 
						objectMatrix, 
						true, true, 
						color, 
						BasketGame.cam.ViewMatrix, 
						BasketGame.cam.ProjMatrix, 
						lightingDir);				
			}
			
			if(drawTraj)
			{
				trajSpline.Draw(BasketGame.cam.ViewMatrix, BasketGame.cam.ProjMatrix, color);	
			}
			
		}

		/// <summary>
		/// Returns true only when no collision has happened yet and the move from P0X toward the
		/// current position goes in the same X direction as the aim from launch to ghost.
		/// </summary>
		private bool TestDrawTrajMoving(float P0X)
		{
			// if I don't move the ball at all
			if(AnyCollision) return false;
			// I always make it go in the same direction. if not, stop
			else if(Math.Sign(P0X - pos.X) != Math.Sign(ghostPos.X - launchPos.X))return false;
			// otherwise, if the sign are the same between P0X - pos.X and ghostPos.X - launchPos.X, then I draw the traj moving
			else return true;
		}

		/// <summary>
		/// Moves the ghost by the stick at 0.42 units per call, clamps it to the ghost box, and
		/// rebuilds both the unit launch direction and the preview spline from the ball position to
		/// the ghost.
		/// </summary>
		public void HandleInput(Vector2 stick)
		{
			
			float speed = 0.42f;
			ghostPos.X += (stick * speed).X;
			ghostPos.Y += (stick * speed).Y;
			
			ghostPos.X = MathHelper.Clamp(ghostPos.X, 	Xlimghost.X,
														Xlimghost.Y);
			
			ghostPos.Y = MathHelper.Clamp(ghostPos.Y, 	Ylimghost.X,
														Ylimghost.Y);
			// converting 3D to 2D pos
			Vector2	P0 		= new Vector2(pos.X, 			pos.Y); 
			Vector2	P3 		= new Vector2(ghostPos.X, 	ghostPos.Y);
			
			// computing velocity vector from the traj
			traj.ComputeVertex(P0, P3, out velocity); 
			
			
			// New traj
			
			List<Vector3>	trajPoints = traj.Vertex.ToList();
			// Takes the vertex just before the ghost and mirrors its X across the ghost, so the
			// curve continues past the apex. For example, ghost X 10 and vertex X 12 give 8, at
			// the same height.
			Vector3 	V21		= trajPoints[trajPoints.Count - 2];
			V21.X						= V21.X + 2 * (ghostPos.X - V21.X);
			
			trajPoints.Add(V21);
			trajSpline.UpdateBasePoints(trajPoints);
		}

		public Vector3 TransformedPointInHand { get { return Vector3.Transform(Vector3.Zero, matrixAvatarHand); } }

		/// <summary>
		/// Runs once per frame. Before launch, it tracks the hand and plays the spin or dribble
		/// motion. After launch, it moves the ball, checks collisions, and decides when the ball
		/// dies. successThisFrame is true at most once per shot.
		/// </summary>
		public void Update(GameTime gameTime, Matrix matrixAvatarFinger, Matrix matrixAvatarHand, AnimID animId, AnimID previousAnimId, int LoopCount, double animPosSeconds, float avatarHeight, out bool successThisFrame)
		{
			successThisFrame = false;
			this.avatarHeight = avatarHeight;
			
			#region Handle the dying
			if(!alive) return ;
			
			this.matrixAvatarHand = matrixAvatarHand;

			if (hasShotOccured)
			{
				// check if big collision with avatar
				if(alive && gameTime.TotalGameTime.TotalSeconds > TimeOfLaunchSeconds + BasketGame.WaitTimeAfterLaunchForKillBallCollisionAvatar)
				{
					// The loop includes this ball's own player. A ball that drops back near any
					// enabled player's launch X, below 1.1 times the avatar height, is marked for
					// removal.
					foreach(Player player in Player.All)
					{
						if(!killBecauseAvatarCollision && 
						    (!(Managers.dunk.Enabled && Managers.dunk.StopWaiting)) && 
						    player.Enabled && 
						    Math.Abs(pos.X - player.ball.LaunchPos.X) < 1.5f && 
						    pos.Y < (avatarHeight * 1.1f))
						{
							killBecauseAvatarCollision = true;
						}
					}
				}

			    
				// check if beyond X rebounds, or outside the floor
				if((!(Managers.dunk.Enabled && Managers.dunk.StopWaiting)) && 
				                        (reboundsFloor >= ReboundsFloorMax || pos.X < -6 || pos.X > (Xlim.Y + 5)))
				{
					killBecauseEnd = true;
				}
				
				
				// fade out if dying
				if((killBecauseAvatarCollision || killBecauseEnd) && alpha > 0.0f)
				{	
					// The fade runs over several frames. The ball is marked dead only when alpha
					// reaches exactly 0.
					alpha = Utils.decrementRatio(alpha, 0);

				}
				
				// death complete
				if(alpha == 0.0f)alive = false;
			}
			#endregion
			

			if (!hasShotOccured)
			{
				// In dunk mode the dunk manager decides whether to tumble the ball; otherwise only
				// the spin idle animation does.
				if (Managers.dunk.Enabled ? Managers.dunk.RotateBall : animId == AnimID.Idle_Spin)
				{
					rotations.X 		= MathHelper.Lerp(	-MathHelper.Pi,
															MathHelper.Pi,
															MaximinusGame.PulsingRatioSmooth(10.0f));
					rotations.Y 		= MathHelper.Lerp(	-MathHelper.Pi,
															MathHelper.Pi,
															MaximinusGame.PulsingRatioSmooth(15.0f));
					rotations.Z 		= MathHelper.Lerp(	-MathHelper.Pi,
															MathHelper.Pi,
															MaximinusGame.PulsingRatioSmooth(10.0f));
				}
				posOffset.Y = 0;


				bool isSpinning = animId == AnimID.Idle_Spin;

				if (animId == AnimID.Idle_Dribble || animId == AnimID.Walk || animId == AnimID.Run)
				{
					// The floor bounce occupies the window from 1/12 s to 5/12 s of the animation,
					// mapped to ratio 0..1 over 1/3 s. For example, 0.25 s gives ratio 0.5, the
					// floor contact.
					if(animPosSeconds > (1 / 12.0) && animPosSeconds < (5 / 12.0))
					{
						float ballCurrentHeight = Vector2.Transform(Vector2.Zero, this.matrixAvatarHand).Y;
						float ratio = (float)(animPosSeconds - (1 / 12.0)) / (1 / 3f);
						if (ratio < 0.5f)
						{
							reboundSoundWhileWalkingIsPlayed = false;
							// Lowers the ball until its center is one radius above the ground, so
							// it just touches the floor.
							posOffset.Y = MathHelper.Lerp(0,
									-(ballCurrentHeight - Radius),
									ratio * 2);
						}
						else
						{
							posOffset.Y = MathHelper.Lerp(	-(ballCurrentHeight - Radius),
															0,
															(ratio - 0.5f) * 2);
							// The flag makes the sound play once per bounce; it is cleared again
							// during the next downward half.
							if(!reboundSoundWhileWalkingIsPlayed)
							{
								reboundSoundWhileWalkingIsPlayed = true;
								Audio.PlaySFX(myIndex, Audio.PerPlayer.SFXID.ReboundFloor);
							}
						}
					}
				}
				else if (isSpinning)
				{
					// While spinning, the ball follows the finger instead of the hand.
					this.matrixAvatarHand = matrixAvatarFinger;
					// Over the first 1/4 s, the ball rises to sit on the fingertip. Z dips by 0.5
					// at the halfway point and returns to 0.
					float ratio = MathHelper.Clamp((float)animPosSeconds / (1 / 4f), 0, 1);
					posOffset.Y = MathHelper.Lerp(0,
							 					  Radius + 0.045f,
							 					  ratio);

					if (ratio < 0.5f)
						posOffset.Z = MathHelper.Lerp(0, -(1 / 2f), ratio * 2);
					else
						posOffset.Z = MathHelper.Lerp(-(1 / 2f), 0, (ratio - 0.5f) * 2);

					// Turns 1/30 of a full circle per update, so one full turn takes 30 updates.
					spinAngle -= MathHelper.TwoPi / 30f;
				}
				else if (animId == AnimID.Shooting_Jabar)
				{
					posOffset.Y = 0;
				}
				else
				{
					posOffset.Y = 0;
					spinAngle = 0;
				}
			}
			
			// physical simulation with traj for infos
			
			// movement
			if(hasShotOccured)
			{	
				
				// store old coords and update new one
				Vector3 old 	= pos;	
				// Frame-time factor relative to 60 Hz; 1.0 at 16.666 ms. It reads only the
				// milliseconds component of the elapsed time.
				float ElapsedTime = gameTime.ElapsedGameTime.Milliseconds / 16.666f;
				pos.X 		+= velocity.X * ElapsedTime;
				pos.Y 		+= velocity.Y * ElapsedTime;
				
				// draw traj if not finished
				bool shouldGoToGhost = !AnyCollision && !(velocity.Y <= 0);
				
				bool xballRaisingRight = velocity.X > 0 && pos.X >= ghostPos.X;
				bool xballRaisingLeft = velocity.X <= 0 && pos.X <= ghostPos.X;
				
				bool stopBall = xballRaisingRight || xballRaisingLeft;
				
				trajSpline.UpdateBallTrajectory(shouldGoToGhost || stopBall, 
												Pos2D, 
												Radius, 
												Math.Sign(ghostPos.X - launchPos.X));
				
				
				// rotation
				int directionX;
				// Rolling rotation of distance / Radius; its direction flips after the first
				// rebound.
				directionX = rebounds == 0 ? 1 : -1;
				rotations.Z += velocity.X * directionX / Radius * ElapsedTime ;  
				
				
				// collisions with boundaries
				bool reboundWithFloor = false;
				Collision.Result result = Collision.Check(	old, 
															pos, 
															velocity, 
															Radius, 
															out successThisFrame,
															out reboundWithFloor);
				// Only the first scoring contact of a shot is reported and plays the net sound.
				if (hasSucceeded && successThisFrame)
					successThisFrame = false;
				if(!hasSucceeded && successThisFrame)
				{
					hasSucceeded = true;
					Audio.PlaySFX(Audio.SFXIDGlobal.Net);
					Audio.PlaySFX(rebounds == 0 ? Audio.SFXIDGlobal.ReboundBackboardLeft : Audio.SFXIDGlobal.ReboundBackboardRight);
				}
				
				if (result.coll) 
				{					
					// A scoring contact does not count as a rebound; every other collision does,
					// floor or not.
					if(!successThisFrame)rebounds 		+= 1;
					if(reboundWithFloor)
					{
						reboundsFloor 	+= 1;
						if(reboundsFloor < ReboundsFloorMax)
							Audio.PlaySFX(myIndex, Audio.PerPlayer.SFXID.ReboundFloor);
					}
					else
						Audio.PlaySFX(myIndex, Audio.PerPlayer.SFXID.Rebound);
					
					pos 				= result.newPos;
					velocity 			= result.newVelo;
					
					AnyCollision = true;
				}
				
				
				if(result.coll)
				{
					// Each collision keeps 85% of the reflected speed, and gravity is applied
					// after the collision response.
					velocity *= 0.85f;
				}
				velocity.Y -= Gravity(gameTime);
			}
		}
		
		/// <summary>
		/// For example, a 33 ms frame gives about 0.01666 * 1.98, roughly 0.033.
		/// </summary>
		public static float Gravity(GameTime gameTime)
		{
			return gravity * (gameTime.ElapsedGameTime.Milliseconds / 16.666f);
		}
		
		public void InitShoot()
		{
			posOffset = Vector3.Zero;
		}
		
		/// <summary>
		/// At this point velocity is the unit direction from HandleInput, so the result has exactly
		/// the speed ComputeLaunchForce found. Recording the time switches Update and Render into
		/// flight mode.
		/// </summary>
		public void Shoot(GameTime gameTime)
		{
			velocity *= traj.ComputeLaunchForce(velocity, new Vector2(pos.X, 			pos.Y),
												   new Vector2(ghostPos.X, 	ghostPos.Y));
				
			TimeOfLaunchSeconds = gameTime.TotalGameTime.TotalSeconds;
		}

		/// <summary>
		/// Starts flight directly from a given state. A launch time of 0 still counts as launched,
		/// but the avatar collision check then starts measuring from game time 0.
		/// </summary>
		public void ReleaseWithVelocity(Vector3 velo, Vector3 pos)
		{
			Vector2 v2 = new Vector2(velo.X, velo.Y);
			velocity = v2;
			this.pos = pos;
			TimeOfLaunchSeconds = 0;
		}

		// used when I'm CpuTeam
		public void UpdateCpu(Vector3 cpuGhostPos)
		{
			// update ghost position
			ghostPos = cpuGhostPos;
			
			// update traj
			HandleInput(Vector2.Zero);
		}

		#region trajectory
		/// <summary>
		/// Builds the aiming curve and the launch speed from the launch point and the ghost. The
		/// ghost is treated as the apex of the arc.
		/// </summary>
		private class Traj
		{
			public static int				VertexNum	= 4;
			
			private float 					Z;
						
			private Vector3[]				vertex;	
			public 	Vector3[]				Vertex 		{ get { return vertex; } } 
			
			public Traj(PlayerIndex playerIndex)
			{
				// Each player's curve gets a slightly different depth, so overlapping curves do
				// not share the same Z.
				Z  = ((int)playerIndex) * (-0.001f);
				vertex = new Vector3[VertexNum];
				for (int i = 0; i < VertexNum; i++)
					vertex[i] = new Vector3(0, 0, Z);
			}
			
			/// <summary>
			/// Writes four vertices. Vertex 0 extrapolates 10% beyond the start point along X and
			/// sits slightly below it in Y (factor 1 - 1.1^2 = -0.21), so the curve enters from
			/// outside. Vertices 1 to 3 use curr = 1, 0.5, 0 and height factors 0, 0.75, 1: the
			/// start point, a midpoint three quarters up, and the ghost.
			/// </summary>
			public void ComputeVertex(Vector2 firstPos, Vector2 ghostPos, out Vector2 launchVec)
			{
				
				vertex[0].X = firstPos.X;
				vertex[0].Y = firstPos.Y;
				
				// computing pascal coeficient
				Vector2 offset = ghostPos - firstPos;
				float directionX = (firstPos.X - offset.X);
				float directionY = (firstPos.Y - (3 * offset.Y));
				
				// Points from a mirror of the start, pushed back by the offset in X and three
				// times it in Y, toward the ghost. For example, start (10, 3.5) and ghost (6, 6.5)
				// give (14, -5.5), so the direction is (-8, 12) normalized.
				launchVec = Vector2.Normalize(ghostPos - new Vector2(directionX, directionY));
				
				int nbVertex = VertexNum - 1;
				
				// first vertex is before the max to create an out / out in
				float shiftRatio = 1.10f;

				float shiftYRatio = - (float)Math.Pow(shiftRatio, 2) + 1;
				vertex[0].X = MathHelper.Lerp(ghostPos.X, firstPos.X, shiftRatio); 	
				vertex[0].Y = MathHelper.Lerp(firstPos.Y, ghostPos.Y, shiftYRatio);
				
				for (int j = 0; j < nbVertex; j ++)
				{
					// decreasing ratio
					float min 	= 0;
					float curr	= MathHelper.Lerp(1, min, j / (float)(nbVertex - 1));
					
					// a * dir x ^ 2 + b
					float pascalFormat 	= (-1 * (float)Math.Abs(Math.Pow(curr, 2)) + 1); 
					
					vertex[j+1].X = MathHelper.Lerp(ghostPos.X, firstPos.X, 	curr);
					vertex[j+1].Y = MathHelper.Lerp(firstPos.Y, ghostPos.Y, 	pascalFormat);
				}
			}

			/// <summary>
			/// Finds the speed whose ballistic path reaches the ghost height at the ghost X. It
			/// steps the speed down by 10% when too high and up by 10% when too low, until within
			/// 0.05. A vertical aim returns 0.66.
			/// </summary>
			public float ComputeLaunchForce(Vector2 launchVelo, Vector2 firstPos, Vector2 ghostPos)
			{
				if(firstPos.X == ghostPos.X) return 0.66f;
				
				Vector2 testVelo = launchVelo;
				float nbFrames = Math.Abs((ghostPos.X - firstPos.X) / testVelo.X);
	
				float offsetToGhost = ComputeOffsetToGhostPosHeight(nbFrames, testVelo, firstPos, ghostPos);
				while (Math.Abs(offsetToGhost) > 0.05f)
				{
					if (offsetToGhost > 0) testVelo *= 0.9f;
					else testVelo *= 1.1f;
					nbFrames = Math.Abs((ghostPos.X - firstPos.X) / testVelo.X);
					offsetToGhost = ComputeOffsetToGhostPosHeight(nbFrames, testVelo, firstPos, ghostPos);
				}
				return testVelo.Length();
			}

			/// <summary>
			/// Steps the path frame by frame for about nbFrames frames. Subtracting gravity * i
			/// each frame matches velocity losing gravity every frame, as in Update. The result is
			/// positive when the path ends above the ghost.
			/// </summary>
			private float ComputeOffsetToGhostPosHeight(float nbFrames, Vector2 launchVelo, Vector2 firstPos, Vector2 ghostPos)
			{
				Vector2 TestPos = firstPos + launchVelo;
				for (int i = 1; i < nbFrames; i++)
				{
					TestPos.X += launchVelo.X;
					TestPos.Y += launchVelo.Y - gravity * i;
				}
				return TestPos.Y - ghostPos.Y;
			}

		}
		#endregion
	}
}
