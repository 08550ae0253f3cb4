/*
 * Runs a basketball game built on the MaximinusGame base: it sets up the window, loads models and
 * textures, steps the game each frame and draws the court, net, balls, avatars and 2D overlays.
 * Loading is split in two. LoadContent builds the camera and the 2D drawer, then hands
 * LoadContentPre to a high-priority ManagedThread. That method loads the scene objects and queues
 * LoadContent_Post on a second thread, and GameState flags record how far loading has got. Update
 * and Draw do almost nothing until GameState.LoadingFirstPartFinished is set, apart from the
 * splash overlay, which Draw always handles. State is shared through static classes (GameState,
 * Player, Managers, ChooseAvatar, Audio) and through the static objects list, whose order is the
 * 3D draw order.
 */
namespace Basket
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using Microsoft.Xna.Framework;
   using Microsoft.Xna.Framework.Audio;
   using Microsoft.Xna.Framework.Content;
   using Microsoft.Xna.Framework.GamerServices;
   using Microsoft.Xna.Framework.Graphics;
   using Microsoft.Xna.Framework.Input;
   using Maximinus;
   using Maximinus.Threading;
   using static Collision.Dimensions;

   public class BasketGame : MaximinusGame
   {
      /// <summary>
      /// A Model wrapper with alpha and bones, tagged with an IDenum value that Draw switches on to
      /// choose lighting, colour and transforms for each scene object.
      /// </summary>
      public class Obj : Maximinus.Drawing3D.ModelAlphaBones
      {
         private IDenum id;
         public IDenum ID { get { return id; } }

         public Obj(IDenum id, Model model)
            : base(model)
         {
            this.id = id;
         }

         /// <summary>
         /// One value for each kind of scene object; AttachedToNet groups the net parts so they can
         /// be rotated and mirrored together.
         /// </summary>
         public enum IDenum
         {
            NetPillar, NetPlank, NetRing, NetRingFixation, NetRingFixationBar, NetPlankProtection, Filet, Ball, Ray, Traj
            , ScoreBoard, ScoreBoardPlank
            , NeonSuccess
            , Court, CourtCicle
            , Bench
         };
      }

      public static string GameName = "Basket";
      public const string ContentDirModels = "Models/";
      public const string ContentDirEffects = "Effects/";
      
      public const float AvatarBall_OffsetX = 1.33f;
      public const float AvatarScaleNormal = 3.5f;
      public const float AvatarScale = AvatarScaleNormal;
      public const float AvatarScaleForBall = AvatarScaleNormal;

      public const double WaitTimeAfterLaunchForKillBallCollisionAvatar = 0.33;

      /// <summary>
      /// Shared camera, created in LoadContent; LoadContentPre reads its projection when building
      /// the floor, and Update moves it during the avatar-choice screen and the dunk contest.
      /// </summary>
      public static Camera cam;

      private GraphicsDeviceManager graphics;
      private SpriteBatch spriteBatch;

      /// <summary>
      /// Scene objects in the order LoadContentPre adds them; Draw walks this list in that order
      /// every frame.
      /// </summary>
      public static List<Obj> objects = new List<Obj>();

      private Filet filet;

      private Floor floor;

      /// <summary>
      /// Shortcut to the countdown held by Managers, which Update starts, advances and checks for
      /// the end of a game.
      /// </summary>
      private Countdown countdown { get { return Managers.countdown; } }

      private Maximinus.Drawing2D draw2D;

      private const float NetPlankAlpha = 0.66f;

      /// <summary>
      /// Base camera pose set in LoadContent; the avatar-choice and dunk camera helpers receive
      /// these as their starting point.
      /// </summary>
      private Vector3 CameraPos;
      private Vector3 CameraLookAt;

       /// <summary>
       /// World offset added to the scoreboard and scoreboard plank transforms when the countdown
       /// is drawn.
       /// </summary>
       public static readonly Vector3 CountDownPos = new Vector3(13.5f, 17.5f, -11f);

      public const int TimerDuration = 60;

      /// <summary>
      /// threadLoadPre runs LoadContentPre and threadLoadPost runs LoadContent_Post; Update kills
      /// threadLoadPost on exit.
      /// </summary>
      private ManagedThread threadLoadPost, threadLoadPre;

      /// <summary>
      /// Draw settings for one object, reused through the single drawParams instance: Draw calls
      /// Reset before each object and then changes only what that object needs.
      /// </summary>
      public class DrawParams
      {
         public bool skipStandardDraw;
         public Vector3 lightingDir;
         public bool hasLighting;
         public bool isCustomColor;
         public Color customColor;
         public bool hasCustomAmbientColor;
         public Color customAmbientColor;
         public Matrix transforms;

         /// <summary>
         /// Restores the defaults (light pointing straight down, lighting on, no custom colours,
         /// standard draw enabled) and starts from the object's base transform, so no setting
         /// carries over from the previous object in the loop.
         /// </summary>
         public void Reset(Matrix transformsZero)
         {
            skipStandardDraw = false;
            lightingDir = Vector3.Up * -1f;
            hasLighting = true;
            isCustomColor = false;
            customColor = Color.White;
            hasCustomAmbientColor = false;
            customAmbientColor = Color.White;
            transforms = transformsZero;
         }

         /// <summary>
         /// The LightDir vectors are fixed light directions for specific objects; some are
         /// normalized and some are passed at their raw length.
         /// </summary>
         public static readonly Vector3 LightDirNetPlank = new Vector3(-5f, -1f, 0f);
         public static readonly Vector3 LightDirNetPillar = Vector3.Normalize(new Vector3(-2f, -3f, -2f));
         public static readonly Vector3 LightDirFilet = new Vector3(-1f, 0f, -1f);
         public static readonly Vector3 LightDirScoreBoard = Vector3.Normalize(new Vector3(-0f, -0.33f, -1f));
         public static readonly Vector3 LightDirNeonSucces = Vector3.Normalize(new Vector3(-1f, 0f, -0.5f));
         public static readonly Vector3 LightDirBallChooseAvatar = new Vector3(1f, -1f, 0f);
         public static readonly Vector3 LightDirBall = Vector3.Normalize(new Vector3(0f, -1f, -1.5f));
         /// <summary>
         /// Half-intensity white, giving the gray tint used for the scoreboard body.
         /// </summary>
         public static readonly Color ColorScoreBoard = new Color(Color.White.ToVector3() * 0.5f);
      }

      private DrawParams drawParams = new DrawParams();

      /// <summary>
      /// The GamerServicesComponent added here is ticked by base.Update and base.Draw like any
      /// other component.
      /// </summary>
      public BasketGame()
         : base(Maximinus.MaximinusGame.ID.Basket) // GamerServices is not necessairy but avoid crash on 'app online' loading screen
      {
         Components.Add(new GamerServicesComponent(this));

         // Fixed time step, so Update is called at a steady rate and the per-frame splash growth
         // and countdown checks run at that pace.
         this.IsFixedTimeStep = true;

         graphics = new GraphicsDeviceManager(this);

         int width = 1280;
         // 1280 × 9 / 16 gives 720, a 16:9 back buffer; the branch below sets the same 1280×720
         // pair when the display is under 720 pixels high.
         int height = (int)(width * 9f / 16f);
         if (GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height < 720)
         {
            width = 1280;
            height = 720;
         }
         Maximinus.Utils.AspectRatio.InitializeDevice(graphics, width, height, GameName, 16f / 9f);
         // Hooked before the device is created so that the multisampling settings below apply to
         // it.
         graphics.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(graphics_PreparingDeviceSettings);

         Content.RootDirectory = "Content";
      }

      void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
      {
         PresentationParameters pp = e.GraphicsDeviceInformation.PresentationParameters;
         // Requests 4× multisampling at quality level 0.
         pp.MultiSampleQuality = 0;
         pp.MultiSampleType = MultiSampleType.FourSamples;
      }

      public static Texture2D splash;

      protected override void Initialize()
      {
         // Loaded before base.Initialize, which calls LoadContent, because Draw paints this splash
         // even before any other content has loaded.
         splash = Content.Load<Texture2D>("Models/maximinus");

         base.Initialize();
      }

      protected override void LoadContent()
      {
         CameraPos = new Vector3(13.5f, 12.5f, 25f);
         // Looks straight down the −Z axis from the same X, aimed 4 units lower at Z = 0: from
         // (13.5, 12.5, 25) toward (13.5, 8.5, 0), a slight downward tilt.
         CameraLookAt = new Vector3(CameraPos.X, CameraPos.Y - 4f, 0);

         cam = new Camera(CameraPos, CameraLookAt, 45f, graphics.GraphicsDevice.Viewport.AspectRatio);

         spriteBatch = new SpriteBatch(base.GraphicsDevice);

         SpriteFont f1 = Content.Load<SpriteFont>("fonts/font1");
         SpriteFont f2 = Content.Load<SpriteFont>("fonts/font2");

         draw2D = new Maximinus.Drawing2D(graphics.GraphicsDevice, Content, spriteBatch,
            f1, f2, cam.ViewMatrix * cam.ProjMatrix);

         // Splash slide limit is the screen width in pixels; Update also compares SplashOffset
         // with the screen width before reopening the Press A screen.
         GameState.SplashOffsetMax = (int)draw2D.ScreenSize.X;

         threadLoadPre = new ManagedThread(System.Threading.ThreadPriority.Highest);
         // The rest of the loading is moved off the game thread; Update and Draw wait on
         // GameState.LoadingFirstPartFinished, which this task sets at its end.
         threadLoadPre.AddTask(new ThreadTask(LoadContentPre));
      }

      /// <summary>
      /// Loads every scene object and shared texture, builds the net mesh, floor and players, then
      /// starts the second loading stage. It needs cam and draw2D from LoadContent, and objBall
      /// must be assigned before Player.Initialize receives it.
      /// </summary>
      private void LoadContentPre()
      {
         Managers.InitializeCrowd();

         Obj objPillar = new Obj(Obj.IDenum.NetPillar, Content.Load<Model>(ContentDirModels + "net-pillar"));
         Obj objPlank = new Obj(Obj.IDenum.NetPlank, Content.Load<Model>(ContentDirModels + "net-plank"));
         Obj objPlankProtection = new Obj(Obj.IDenum.NetPlankProtection, Content.Load<Model>(ContentDirModels + "net-plank-protection"));
         Obj objRing = new Obj(Obj.IDenum.NetRing, Content.Load<Model>(ContentDirModels + "net-ring"));
         objBall = new Obj(Obj.IDenum.Ball, Content.Load<Model>(ContentDirModels + "ball"));
         Obj objRingFixation = new Obj(Obj.IDenum.NetRingFixation, Content.Load<Model>(ContentDirModels + "net-ring-fixation"));
         Obj objRingFixationBar = new Obj(Obj.IDenum.NetRingFixationBar, Content.Load<Model>(ContentDirModels + "net-ring-fixation-bars"));
         Obj objFilet = new Obj(Obj.IDenum.Filet, Content.Load<Model>(ContentDirModels + "filet"));
         Obj objScoreboard = new Obj(Obj.IDenum.ScoreBoard, Content.Load<Model>(ContentDirModels + "scoreboard"));
         Obj objScoreboardPlank = new Obj(Obj.IDenum.ScoreBoardPlank, Content.Load<Model>(ContentDirModels + "scoreboard-plank"));
         Obj objNeon = new Obj(Obj.IDenum.NeonSuccess, Content.Load<Model>(ContentDirModels + "neon-success"));
         Obj objCourt = new Obj(Obj.IDenum.Court, Content.Load<Model>(ContentDirModels + "court"));
         Obj objCourtCircle = new Obj(Obj.IDenum.CourtCicle, Content.Load<Model>(ContentDirModels + "courtCircle"));
         Obj objBench = new Obj(Obj.IDenum.Bench, Content.Load<Model>(ContentDirModels + "bench"));

         // The backboard plank is drawn partly transparent at alpha 0.66.
         objPlank.Alpha = NetPlankAlpha;

         // Scale first, then translate: XNA multiplies row vectors left to right, so the ring is
         // scaled about its own origin and then placed at NetRing.Pt1.
         objRing.CustomTransform = Matrix.CreateScale(NetRing.Scale) * Matrix.CreateTranslation(NetRing.Pt1);
         objRingFixation.CustomTransform = Matrix.CreateTranslation(NetRing.Pt1);
         // The fixation bars are scaled in X and Z only, so they match the ring's width while
         // keeping their height.
         objRingFixationBar.CustomTransform = Matrix.CreateScale(NetRing.Scale, 1f, NetRing.Scale) * Matrix.CreateTranslation(NetRing.Pt1);
         objFilet.CustomTransform = Matrix.CreateScale(NetRing.Scale) * Matrix.CreateTranslation(NetRing.Pt1);

         // Add order fixes the draw order in Draw, so objects drawn with transparency, such as the
         // plank, are layered by their place here.
         objects.Add(objPillar);
         objects.Add(objPlank);
         objects.Add(objPlankProtection);
         objects.Add(objRing);
         objects.Add(objBall);
         objects.Add(objRingFixation);
         objects.Add(objRingFixationBar);
         objects.Add(objFilet);
         objects.Add(objScoreboard);
         objects.Add(objScoreboardPlank);
         objects.Add(objNeon);
         objects.Add(objCourt);
         objects.Add(objCourtCircle);
         objects.Add(objBench);

         Texture2D[] digits = new Texture2D[10];
         // Loads digit textures digit0 to digit9 in order, so digits[i] holds the texture for
         // digit i.
         for (int i = 0; i < 10; i++)
         {
            digits[i] = Content.Load<Texture2D>(ContentDirModels + "digits/digit" + i);
         }

         Maximinus.DigitTexture.Initialize(digits, Content.Load<Texture2D>(ContentDirModels + "digits/digitDot"),
            Content.Load<Texture2D>(ContentDirModels + "digits/digitPlus"));
         Maximinus.RoundedRectangle.Initialize(Content.Load<Texture2D>(ContentDirModels + "boxLines"));
         GameMenus.Initialize(
            Content.Load<Texture2D>(ContentDirModels + "ChooseAvatarSolo"),
            Content.Load<Texture2D>(ContentDirModels + "ChooseAvatarMulti"),
            Content.Load<Texture2D>(ContentDirModels + "PressAToJoin"),
            Content.Load<Texture2D>(ContentDirModels + "Ready"),
            Content.Load<Texture2D>(ContentDirModels + "PressA"),
            Content.Load<Texture2D>(ContentDirModels + "Exit"),
            Content.Load<Texture2D>(ContentDirModels + "asd"),
            Content.Load<Texture2D>(ContentDirModels + "exitButton"),
            Content.Load<Texture2D>(ContentDirModels + "purchaseButton")
         );

         Managers.Initialize(draw2D, Content);

         Score.LoadContent(Content);

         // The net mesh is built from the filet model and updated once at rest; Update later bends
         // it toward the closest ball.
         filet = new Filet(draw2D.Device, objFilet);
         filet.Update();

         // Takes the camera projection, so cam has to exist before this task runs.
         floor = new Floor(draw2D.Device, this.Content, cam.ProjMatrix);

         AvatarBasket.LoadContentPre(Content);

         Player.Initialize(Content, graphics.GraphicsDevice.Viewport.AspectRatio, AvatarScale, draw2D, Content.Load<Texture2D>(ContentDirModels + "rayTex"), ref objBall);

         // Cleared before the second loader is queued; LoadContent_Post sets it back to true when
         // audio, the avatar post-load and player post-initialisation are done.
         GameState.LoadingFinished = false;

         threadLoadPost = new ManagedThread(5, System.Threading.ThreadPriority.Normal);
         threadLoadPost.AddTask(new ThreadTask(LoadContent_Post));


         // From here on Update and Draw run their full logic, even though LoadContent_Post may
         // still be loading.
         GameState.LoadingFirstPartFinished = true;

         // The loader calls Kill on its own ManagedThread once its single task is done.
         if (threadLoadPre != null)
         {
            threadLoadPre.Kill();
         }
      }

      /// <summary>
      /// Second loading stage: audio and the remaining avatar and player data load while the game
      /// already runs. LoadingFinished is set before the thread kills itself.
      /// </summary>
      private void LoadContent_Post()
      {
         Audio.LoadContent(Content);
         AvatarBasket.LoadContentPost(Content);
         Player.InitializePost();

         GameState.LoadingFinished = true;
         threadLoadPost.KillImmediately();
      }

      /// <summary>
      /// Scene object for the ball, held in a field so that it can be passed by ref to
      /// Player.Initialize.
      /// </summary>
      Obj objBall;

      /// <summary>
      /// Advances one frame in a fixed order: the pad-index screen, timer start, subsystem updates,
      /// per-player shots, end-of-time sounds, the end-game check, ball resets, the avatar-choice
      /// and dunk cameras, and finally exit. The players, countdown and GameState changes made here
      /// are what Draw reads afterwards.
      /// </summary>
      protected override void Update(GameTime gameTime)
      {
         if (!GameState.LoadingFirstPartFinished) return;

         // Until a pad index is found, the Press A screen is reopened once it has ended and the
         // splash has slid past the right edge; once found, the single player's avatar is set and
         // the main menu opens.
         if (GameState.Current == GameState.ID.WAITING_FOR_PAD_INDEX)
         {
            if (!Managers.input.PadIndexFound)
            {
               if (Managers.menus.ScreenPressA.state == Maximinus.Menus.Screen.State.Ended && GameState.SplashOffset > draw2D.ScreenSize.X)
               {
                  Managers.menus.GotoPressA();
               }
            }
            else
            {
               Audio.PlaySFX(Audio.SFXIDGlobal.MenuOn);
               Player.GetSinglePlayer.SetPlayerAvatar();
               Managers.callbacks.GotoMainMenu();
            }
         }

         // Starts the game timer only once every avatar is loaded and all transitions are done.
         // Clearing playBuzzer here lets the end buzzer sound again in the new game.
         if (GameState.IsPlaying && !countdown.IsTimerStarted)
         {
            if (Player.AllAvatarLoaded && Player.AllTransitionFinished)
            {
               countdown.InitTimer(gameTime);
               playBuzzer = false;
            }
         }

         Audio.Update(gameTime);
         Managers.input.Update(gameTime);
         Managers.menus.Update(gameTime);

         Managers.crowd.Update(gameTime);

         floor.UpdateLight(gameTime);

         countdown.UpdateTimer(gameTime);

         // Player, dunk and net simulation runs only while playing, on the avatar-choice screen or
         // during the dunk.
         if (GameState.IsPlaying || ChooseAvatar.Enabled || Managers.dunk.Enabled)
         {
            Managers.dunk.Update(gameTime);

            bool playerCollidedNetWithValidShoot = false;
            Color finishedShootColor = Color.White;

            foreach (var player in Player.All)
            {
               // Disabled player slots are skipped here and in every later player loop.
               if (!player.Enabled) continue;



               if (player.Control == Player.ControlType.Cpu) player.UpdateCpu(gameTime);

               // A true result counts as a valid shot only if the ball has not bounced on the
               // floor. The neon takes that ball's colour, and the bot colour is swapped for a
               // dark gray (66, 66, 66).
               if (player.Update(gameTime, cam.ViewMatrix, cam.ProjMatrix))
               {
                  if (player.ball.ReboundsFloor == 0)
                  {
                     playerCollidedNetWithValidShoot = true;
                     finishedShootColor = player.ball.Color;
                     if (finishedShootColor == Player.ColorBot) finishedShootColor = new Color(66, 66, 66);


                     // During the dunk the avatar keeps its dunk animation instead of switching to
                     // the win pose.
                     if (!Managers.dunk.Enabled)
                     {
                        player.avatar.GotoAnimState(AvatarBasket.AnimID.Win);
                     }
                  }
               }
            }

            // The neon and crowd cheer fire once per frame no matter how many players scored; the
            // colour is that of the last scoring player in Player.All order.
            if (playerCollidedNetWithValidShoot)
            {
               GameState.SuccessNeon.Enable(gameTime, finishedShootColor);

               Managers.crowd.Cheers();
            }

            // Bends the net mesh toward the ball that is closest to the net.
            filet.Update(Player.PosBallClosestToNet);
         }

         // OrganEndPlayed makes the organ cue play only once, the first frame the running timer
         // drops below 16 seconds.
         if (!GameState.OrganEndPlayed)
         {
            if (GameState.IsPlaying)
            {
               if (countdown.IsTimerStarted && countdown.RemainingSeconds(gameTime) < 16)
               {
                  GameState.OrganEndPlayed = true;
                  Audio.PlaySFX(Audio.SFXIDGlobal.Organ2);
               }
            }
         }

         if (countdown.IsTimerStarted)
         {
            if (countdown.IsTimerFinished)
            {
               // playBuzzer limits the buzzer to one play after the timer ends; starting the timer
               // clears it.
               if (!playBuzzer)
               {
                  playBuzzer = true;
                  Audio.PlaySFX(Audio.SFXIDGlobal.Buzz);
               }
            }
         }



         if (GameState.SplashFinished)
         {
            bool endGame = true;
            foreach (var player in Player.All)
            {
               if (!player.Enabled) continue;
               // Moves a player to END_GAME once time is up, unless they are shooting or still
               // watching a ball that is in play. Because && binds tighter than ||, a watched ball
               // ends the turn when it is falling below 4 ball radii under the ring height, or
               // when it is no longer alive. A player this branch catches never clears endGame;
               // any other player still in a playing state keeps the game going.
               if (player.state.Current != PlayerState.ID.END_GAME && countdown.IsTimerStarted && countdown.IsTimerFinished
                  && player.state.Current != PlayerState.ID.SHOOTING &&
                  (player.state.Current != PlayerState.ID.WATCHING_SHOT ||
                  (player.ball.Velo.Y < 0 && player.ball.Pos2D.Y < NetRing.CircleHeight - 4 * Ball.Radius || !player.ball.Alive)))
                     player.state.ChangeTo(PlayerState.ID.END_GAME);

               else if (GameState.IsPlaying && player.Enabled && player.state.IsPlaying) endGame = false;
            }

            // The game ends only when no enabled player kept endGame false. The winner plays Win
            // and every other player plays the loss animation picked by LoseAnim. Balls that were
            // never shot are marked dead.
            if (endGame && GameState.IsPlaying)
            {
               Managers.callbacks.EndGame(gameTime, Player.WinnerIndex);

               foreach (var player in Player.All)
               {
                  if (!player.Enabled) continue;
                  player.avatar.GotoAnimState(
                     (int)player.Index == Player.WinnerIndex ?
                     AvatarBasket.AnimID.Win :
                     LoseAnim(player.Index));

                  if (!player.ball.HasShotOccured) player.ball.Alive = false;
               }
            }
         }

         foreach (var player in Player.All)
         {
            if (!player.Enabled) continue;

            // While the timer is not finished, a dead ball ends that player's turn and the shot
            // resets at the avatar's current position.
            if (!countdown.IsTimerFinished && !player.ball.Alive)
            {
               player.state.ChangeTo(PlayerState.ID.END_TURN);
               Managers.callbacks.ResetShoot(player.Index, player.state.AvatarPos, true);
            }
         }

         if (ChooseAvatar.Enabled)
         {
            ChooseAvatar.Update(gameTime);

            // Audio.loaded is set once the avatar-choice transition has finished.
            if (!Audio.loaded && !ChooseAvatar.Transitionning) Audio.loaded = true;

            cam.Pos = ChooseAvatar.CameraPos(CameraPos);
            cam.LookAt = ChooseAvatar.CameraLookAt(CameraLookAt);

            // Player slots are only enabled or disabled after the avatar-choice transition ends.
            if (!ChooseAvatar.Transitionning)
            {
               switch (ChooseAvatar.Type)
               {
                  case ChooseAvatar.TypeValue.EndDunkContest:
                     for (var i = 0; i < Player.MaxPlayers; i++)
                     {
                        Player player = Player.All[i];
                        if (!player.Enabled && Managers.dunk.IsDunkerInContest(i))
                        {
                           player.Enable(Player.ControlType.Human, Player.ColorIndex(player.Index));
                           // Contest players stand at the solo spot moved 1.5 along X. In a
                           // multi-player contest they are also spread along Z by −6 + 4·i, so
                           // slot 0 is at −6 and slot 3 at +6; in ContestSingle there is no Z
                           // offset.
                           player.state.AvatarPos = ChooseAvatar.AvatarPosSolo + (Managers.dunk.CurrentMode == Dunk.Mode.ContestSingle ? Vector3.Zero : Vector3.UnitZ * -6f + Vector3.UnitZ * 4f * i) + Vector3.UnitX * 1.5f;
                           player.avatar.ResetForChooseScreen();
                           player.ball.Reset(player.Index);
                        }
                     }
                     break;

                  case ChooseAvatar.TypeValue.Solo:
                     var playerSingle = Player.GetSinglePlayer;
                     if (!playerSingle.Enabled)
                     {
                        playerSingle.Enable(Player.ControlType.Human, Player.ColorOrangeDefault);
                        playerSingle.state.AvatarPos = ChooseAvatar.AvatarPosSolo;
                        playerSingle.state.ChangeTo(PlayerState.ID.CHOOSING);
                        playerSingle.avatar.ResetForChooseScreen();
                        playerSingle.ball.Reset(playerSingle.Index);
                     }
                     break;

                  case ChooseAvatar.TypeValue.Multiplayer:
                     {
                        for (var i = 0; i < Player.MaxPlayers; i++)
                        {
                           Player player = Player.All[i];
                           // Slots are enabled when they have joined and disabled when they have
                           // left. A newly enabled slot loads its avatar only if it has none
                           // loaded yet.
                           if (!player.Enabled && player.state.JoinMulti)
                           {
                              player.Enable(Player.ControlType.Human, Player.ColorIndex(player.Index));
                              if (player.avatar == null || !player.avatar.IsLoaded)
                              {
                                 player.SetPlayerAvatar();
                              }
                              // Z offset is −6 + 4·index: −6, −2, 2, 6 for players One to Four.
                              // Players One and Three also move 1.5 along X, which staggers the
                              // line.
                              player.state.AvatarPos = ChooseAvatar.AvatarPosSolo + Vector3.UnitZ * -6f + Vector3.UnitZ * 4f * (int)player.Index +
                                 (player.Index == PlayerIndex.Three || player.Index == PlayerIndex.One ? new Vector3(1.5f, 0, 0) : Vector3.Zero);
                              player.avatar.ResetForChooseScreen();
                              player.ball.Reset(player.Index);
                           }
                           else if (player.Enabled && !player.state.JoinMulti)
                           {
                              player.Disable();
                           }
                        }
                     }
                     break;
               }
            }
         }

         if (Managers.dunk.Enabled)
         {
            // During the dunk the camera follows the current dunker's avatar position.
            cam.Pos = Managers.dunk.CameraPos(CameraPos, Player.ByIndex(Managers.dunk.DunkerIndex).state.AvatarPos, gameTime);
            cam.LookAt = Managers.dunk.CameraLookAt(CameraLookAt, Player.ByIndex(Managers.dunk.DunkerIndex).state.AvatarPos, gameTime);

            if (Managers.dunk.IsFinished)
            {
               Managers.dunk.EndDunk(gameTime);
            }
         }

         if (GameState.Exit)
         {
            // Any exception from killing the second loader is ignored so that Exit is still
            // reached.
            if (threadLoadPost != null) try
               {
                  threadLoadPost.KillImmediately();
               }
               catch (Exception)
               {
               }
            this.Exit();
         }

         base.Update(gameTime);
      }

      /// <summary>
      /// Picks the loss animation for a losing player so that losers in neighbouring slots get
      /// different poses. For example, if WinnerIndex is 0, Two plays Lose, Three plays LoseAlt1
      /// and Four plays LoseAlt2. An index outside One to Four throws.
      /// </summary>
      private static AvatarBasket.AnimID LoseAnim(PlayerIndex pIndex)
      {
         switch (pIndex)
         {
            case PlayerIndex.One: return AvatarBasket.AnimID.Lose;
            case PlayerIndex.Two: return Player.WinnerIndex == 0 ? AvatarBasket.AnimID.Lose : AvatarBasket.AnimID.LoseAlt1;
            case PlayerIndex.Three: return Player.WinnerIndex == 3 ? AvatarBasket.AnimID.LoseAlt2 : AvatarBasket.AnimID.LoseAlt1;
            case PlayerIndex.Four: return AvatarBasket.AnimID.LoseAlt2;
         }
         throw new Exception("impossible");
      }

      /// <summary>
      /// True for the net parts (pillar, plank, ring, fixations, protection, net mesh and neon).
      /// Draw applies the dunk net rotation to these and mirrors them when GameState.InvertNet is
      /// set.
      /// </summary>
      private bool AttachedToNet(Obj.IDenum objId)
      {
         switch (objId)
         {
            case Obj.IDenum.NetPillar:
            case Obj.IDenum.NetPlank:
            case Obj.IDenum.NetRing:
            case Obj.IDenum.NetRingFixation:
            case Obj.IDenum.NetRingFixationBar:
            case Obj.IDenum.NetPlankProtection:
            case Obj.IDenum.Filet:
            case Obj.IDenum.NeonSuccess:
               return true;
            default: return false;
         }
      }

      private bool playBuzzer = false;

      /// <summary>
      /// Draws the 3D scene (objects, crowd, floor, avatars, countdown) once the first loading
      /// stage is done, then the 2D overlays in one sprite batch. The sliding splash is drawn even
      /// before loading is done.
      /// </summary>
      protected override void Draw(GameTime gameTime)
      {   
      
         if (GameState.LoadingFirstPartFinished)
         {
            // Score textures are computed before Clear and before any of the frame's drawing
            // starts.
            if (GameState.IsPlaying || Managers.dunk.DrawScore)
            {
               foreach (Player player in Player.All)
               {
                  if (!player.Enabled) continue;
                  player.score.ComputeTextures();
               }
            }

            base.GraphicsDevice.Clear(Color.Black);

            // base.Draw is called before PrepareFor3D, so the components draw before the 3D state
            // is prepared.
            base.Draw(gameTime);

            draw2D.PrepareFor3D();
            
            foreach (Obj obj in objects)
            {
               // Each object starts from its own base transform and the default settings; the
               // branches below then change them by object ID.
               drawParams.Reset(obj.TransformsZero);

               //DunkContest
               if (AttachedToNet(obj.ID) && Managers.dunk.NetRotationEnabled)
               {
                  // The dunk net rotation is appended after the object transform, so it applies in
                  // world space to every net part, including the neon and the mesh.
                  drawParams.transforms *= (Managers.dunk.NetRotationMat);
               }

               if (obj.ID == Obj.IDenum.NetPlank)
               {
                  drawParams.hasLighting = false;
                  drawParams.lightingDir = DrawParams.LightDirNetPlank;
               }
               else if (obj.ID == Obj.IDenum.NetPillar)
               {
                  drawParams.lightingDir = DrawParams.LightDirNetPillar;
                  drawParams.isCustomColor = true;
                  drawParams.customColor = Color.Gray;
               }
               else if (obj.ID == Obj.IDenum.Filet)
               {
                  drawParams.lightingDir = DrawParams.LightDirFilet;
                  // The net mesh draws itself, and it handles the dunk rotation and the inverted
                  // net on its own, so the standard and mirrored draws below are skipped for it.
                  drawParams.skipStandardDraw = true;

                  //DunkContest and InvertNet
                  filet.render(cam.ViewMatrix, cam.ProjMatrix, drawParams.lightingDir
                     , Managers.dunk.NetRotationEnabled, Managers.dunk.NetRotationMat, GameState.InvertNet);
               }
               else if (obj.ID == Obj.IDenum.ScoreBoard)
               {
                  // The scoreboard and its plank appear only while the countdown is shown, moved
                  // to CountDownPos.
                  if (!GameState.DrawCountDown)
                  {
                     drawParams.skipStandardDraw = true;
                  }
                  else
                  {
                     drawParams.lightingDir = DrawParams.LightDirScoreBoard;
                     drawParams.customColor = DrawParams.ColorScoreBoard;
                     drawParams.isCustomColor = true;
                     drawParams.transforms *= Matrix.CreateTranslation(CountDownPos);
                  }
               }
               else if (obj.ID == Obj.IDenum.ScoreBoardPlank)
               {
               if (!GameState.DrawCountDown)
                  {
                     drawParams.skipStandardDraw = true;
                  }
                  else
                  {
                     drawParams.transforms *= Matrix.CreateTranslation(CountDownPos);
                  }
               }
               else if (obj.ID == Obj.IDenum.NeonSuccess)
               {
                  drawParams.hasCustomAmbientColor = true;
                  drawParams.isCustomColor = true;
                  drawParams.customColor = Color.Green;
                  drawParams.lightingDir = DrawParams.LightDirNeonSucces;
                  drawParams.customAmbientColor = drawParams.customColor;
                  // The neon is always drawn here, never by the generic draw. It shows the success
                  // colour while a success neon is active. Otherwise it shows red once the timer
                  // has started and finished outside the menu, but not during the dunk, because
                  // there the condition also needs an active neon.
                  drawParams.skipStandardDraw = true;

                  bool thereIsActiveNeon = GameState.SuccessNeon.IsActive(gameTime);

                  if ((GameState.Current != GameState.ID.IN_MENU &&
                     !(Managers.dunk.Enabled && (!Managers.dunk.DrawScore || !thereIsActiveNeon))
                     && countdown.IsTimerStarted && countdown.IsTimerFinished)
                     || thereIsActiveNeon)
                  {
                     Color color = thereIsActiveNeon ? GameState.SuccessNeon.Color : Color.Red;

                     Maximinus.Drawing3D.DrawModel(obj,
                        drawParams.transforms, drawParams.hasLighting, drawParams.isCustomColor,
                        color, cam.ViewMatrix, cam.ProjMatrix, drawParams.lightingDir,
                        drawParams.hasCustomAmbientColor, color);
                  }
               }
               else if (obj.ID == Obj.IDenum.Ball)
               {
                  if (ChooseAvatar.Enabled)
                  {
                     drawParams.lightingDir = DrawParams.LightDirBallChooseAvatar;
                  }
                  else
                  {
                     drawParams.lightingDir = DrawParams.LightDirBall;
                  }

                  // The shared ball model is never drawn directly; instead each enabled player
                  // with a loaded avatar renders its own ball. The two flags are true only for a
                  // CHOOSING player, or a player whose DrawTraj is set, outside the avatar-choice
                  // screen and the dunk.
                  drawParams.skipStandardDraw = true;

                  if ((GameState.Current != GameState.ID.IN_MENU || ChooseAvatar.Enabled) && (!Managers.dunk.Enabled || Managers.dunk.DrawAvatar))
                  {
                     foreach (var player in Player.All)
                     {
                        if (!player.Enabled || !player.avatar.IsLoaded) continue;

                        // On the choice screen, balls are hidden during transitions, while
                        // choosing opponents, and before the avatar animation has started playing.
                        if (ChooseAvatar.Enabled && (ChooseAvatar.Transitionning || ChooseAvatar.ChooseOpponnents || player.avatar.CurrentAnimPositionSeconds <= 0)) continue;

                        player.ball.Render(gameTime, drawParams.lightingDir,
                           player.state.Current == PlayerState.ID.CHOOSING && !ChooseAvatar.Enabled && !Managers.dunk.Enabled,
                           player.state.DrawTraj && !ChooseAvatar.Enabled && !Managers.dunk.Enabled);
                     }
                  }
               }
               else if (obj.ID == Obj.IDenum.Court || obj.ID == Obj.IDenum.CourtCicle)
               {
                  drawParams.isCustomColor = true;

                  // The court circle is lit with a 0.2 gray used as both its ambient and its
                  // diffuse colour.
                  if (obj.ID == Obj.IDenum.CourtCicle)
                  {
                     drawParams.hasLighting = true;
                     drawParams.customAmbientColor = new Color(Vector3.One * 0.2f);
                     drawParams.hasCustomAmbientColor = true;
                     drawParams.isCustomColor = true;
                     drawParams.customColor = drawParams.customAmbientColor;
                  }


                  // The court draws a second copy turned 180° about Y and moved 80 along X, in
                  // addition to the standard draw below, so both halves of the court appear.
                  Maximinus.Drawing3D.DrawModel(obj,
                     drawParams.transforms * Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateTranslation(new Vector3(80, 0, 0)),
                     drawParams.hasLighting, drawParams.isCustomColor,
                     drawParams.customColor, cam.ViewMatrix, cam.ProjMatrix,
                     drawParams.lightingDir, drawParams.hasCustomAmbientColor, drawParams.customAmbientColor);
               }
               else if (obj.ID == Obj.IDenum.Bench)
               {
                  drawParams.isCustomColor = true;

                  // The bench draws one copy moved 21 along X, then its transform takes
                  // Crowd.XCorrectionMat so that the standard draw places a second bench at the
                  // corrected position.
                  Maximinus.Drawing3D.DrawModel(obj,
                     drawParams.transforms * Matrix.CreateTranslation(Vector3.UnitX * 21) * Crowd.XCorrectionMat,
                     drawParams.hasLighting, drawParams.isCustomColor,
                     drawParams.customColor, cam.ViewMatrix, cam.ProjMatrix,
                     drawParams.lightingDir, drawParams.hasCustomAmbientColor, drawParams.customAmbientColor);
                  drawParams.transforms *= Crowd.XCorrectionMat;
               }

               //DunkContest
               if (AttachedToNet(obj.ID) && GameState.InvertNet && !drawParams.skipStandardDraw)
               {
                  Maximinus.Drawing3D.DrawModel(obj,
                     drawParams.transforms * Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateTranslation(new Vector3(80, 0, 0)),
                     drawParams.hasLighting, drawParams.isCustomColor,
                     drawParams.customColor, cam.ViewMatrix, cam.ProjMatrix,
                     drawParams.lightingDir,
                     drawParams.hasCustomAmbientColor, drawParams.customAmbientColor);
               }

               if (!drawParams.skipStandardDraw)
                  Maximinus.Drawing3D.DrawModel(obj, drawParams.transforms, drawParams.hasLighting, drawParams.isCustomColor,
                  drawParams.customColor, cam.ViewMatrix, cam.ProjMatrix, drawParams.lightingDir,
                  drawParams.hasCustomAmbientColor, drawParams.customAmbientColor);
            }

            drawParams.isCustomColor = false;

            Managers.crowd.Draw(gameTime);

            floor.Draw(cam.ViewMatrix, cam.Pos);

            if (GameState.IsPlaying || (ChooseAvatar.Enabled && !ChooseAvatar.Transitionning && !ChooseAvatar.ChooseOpponnents) || Managers.dunk.DrawAvatar)
            {
               foreach (var player in Player.All)
               {
                  if (!player.Enabled) continue;
                  player.avatar.Draw(gameTime);
               }
            }

            if (GameState.DrawCountDown)
            {
               countdown.Draw(cam.ViewMatrix, cam.ProjMatrix);
            }
         }

         
         
         // BackToFront sorting puts the black cover at depth 0.1 behind the splash at depth 0.
         spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.None);
         if (GameState.LoadingFirstPartFinished)
         {
            Managers.dunk.Draw(gameTime);
            Managers.menus.render(gameTime);

            if (GameState.IsPlaying || Managers.dunk.DrawScore)
            {
               foreach (var player in Player.All)
               {
                  if (!player.Enabled) continue;
                  player.score.Render(draw2D.SpriteBatch, draw2D.ScreenSize, cam.ViewMatrix, cam.ProjMatrix);
               }
            }
         }

         // The offset stays 0 until the first loading stage ends. From then on it grows each frame
         // as (int)(offset × 1.15) + 1: 1, 2, 3, 4, 5, 6, 7, 9, and so on, so the splash slides
         // right faster and faster.
         if (GameState.LoadingFirstPartFinished && GameState.SplashOffset == 0)
            GameState.SplashOffset = 1;

         if (!GameState.SplashFinished)
         {
            // The black cover and the splash are both moved right by SplashOffset, which reveals
            // the scene from the left as they slide away.
            spriteBatch.Draw(draw2D.BlankTex, new Rectangle(GameState.SplashOffset, 0,
                                spriteBatch.GraphicsDevice.Viewport.Width, spriteBatch.GraphicsDevice.Viewport.Height), null, Color.Black, 0.0f, Vector2.Zero, SpriteEffects.None, 0.1f);
            spriteBatch.Draw(splash, new Rectangle(spriteBatch.GraphicsDevice.Viewport.Width / 2 - splash.Width / 2 + GameState.SplashOffset,
               spriteBatch.GraphicsDevice.Viewport.Height / 2 - splash.Height / 2, splash.Width, splash.Height), null, Color.White, 0.0f, Vector2.Zero, SpriteEffects.None, 0);

            if (GameState.LoadingFirstPartFinished)
               GameState.SplashOffset = (int)(GameState.SplashOffset * 1.15f) + 1;
         }

         spriteBatch.End();
      }
   }
}
