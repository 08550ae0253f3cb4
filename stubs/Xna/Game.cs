// Stand-in for XNA 3.1's game loop (Microsoft.Xna.Framework.Game and its companions): a fixed-step loop driven by Tick(), paced at 60 Hz by Run().
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public class Game : IDisposable
    {
        internal GraphicsDeviceManager graphicsManager;
        private GraphicsDevice device;
        private readonly GameTime gameTime = new GameTime();
        private Stopwatch clock;
        private volatile bool exitRequested;

        public Game()
        {
            Components = new GameComponentCollection();
            Services = new GameServiceContainer();
            Content = new ContentManager(Services);
            // IsFixedTimeStep is stored but never read: every Tick advances game time by exactly
            // TargetElapsedTime, 1/60 s, however much real time passed.
            IsFixedTimeStep = true;
            TargetElapsedTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
        }

        public GameComponentCollection Components { get; private set; }
        public GameServiceContainer Services { get; private set; }
        public ContentManager Content { get; set; }
        public GraphicsDevice GraphicsDevice { get { return device; } }
        public bool IsFixedTimeStep { get; set; }
        public TimeSpan TargetElapsedTime { get; set; }

        protected virtual void Initialize()
        {
            foreach (GameComponent component in Components)
            {
                component.Initialize();
            }
            LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
            foreach (GameComponent component in Components)
            {
                if (component.Enabled)
                {
                    component.Update(gameTime);
                }
            }
        }

        protected virtual void Draw(GameTime gameTime)
        {
            foreach (GameComponent component in Components)
            {
                DrawableGameComponent drawable = component as DrawableGameComponent;
                if (drawable != null && drawable.Visible)
                {
                    drawable.Draw(gameTime);
                }
            }
        }

        public void Exit()
        {
            exitRequested = true;
        }

        public void Tick()
        {
            // The device is built and Initialize is run on the first Tick, after
            // PreparingDeviceSettings handlers have had the chance to change the presentation
            // parameters.
            if (clock == null)
            {
                clock = Stopwatch.StartNew();
                GraphicsDeviceInformation info = new GraphicsDeviceInformation();
                if (graphicsManager != null)
                {
                    graphicsManager.OnPreparingDeviceSettings(info);
                }
                device = new GraphicsDevice(info.PresentationParameters);
                if (graphicsManager != null)
                {
                    graphicsManager.GraphicsDevice = device;
                }
                Initialize();
            }
            KeyFeed.Pump();
            GamePad.Advance();
            TimeSpan real = clock.Elapsed;
            gameTime.ElapsedRealTime = real - gameTime.TotalRealTime;
            gameTime.TotalRealTime = real;
            gameTime.ElapsedGameTime = TargetElapsedTime;
            gameTime.TotalGameTime += TargetElapsedTime;
            // Each Tick runs one Update and one Draw, unlike XNA, which runs extra Updates to
            // catch up when it falls behind.
            Update(gameTime);
            Draw(gameTime);
        }

        public void Run()
        {
            KeyFeed.Start();
            Stopwatch pace = Stopwatch.StartNew();
            TimeSpan next = TimeSpan.Zero;
            while (!exitRequested)
            {
                KeyFeed.ReadTerminal();
                Tick();
                next += TargetElapsedTime;
                TimeSpan wait = next - pace.Elapsed;
                if (wait > TimeSpan.Zero)
                {
                    Thread.Sleep(wait);
                }
                else
                {
                    // When a frame overran, the schedule restarts from now instead of catching up.
                    next = pace.Elapsed;
                }
            }
        }

        public void Dispose()
        {
            exitRequested = true;
        }
    }

    public class GameTime
    {
        public GameTime()
        {
        }

        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            TotalRealTime = totalRealTime;
            ElapsedRealTime = elapsedRealTime;
            TotalGameTime = totalGameTime;
            ElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan TotalRealTime { get; internal set; }
        public TimeSpan ElapsedRealTime { get; internal set; }
        public TimeSpan TotalGameTime { get; internal set; }
        public TimeSpan ElapsedGameTime { get; internal set; }
    }

    public class GameComponent
    {
        public GameComponent(Game game)
        {
            Enabled = true;
        }

        public bool Enabled { get; set; }

        public virtual void Initialize()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }
    }

    public class DrawableGameComponent : GameComponent
    {
        public DrawableGameComponent(Game game) : base(game)
        {
            Visible = true;
        }

        public bool Visible { get; set; }

        public virtual void Draw(GameTime gameTime)
        {
        }
    }

    public class GameComponentCollection : Collection<GameComponent>
    {
    }

    public class GameServiceContainer : IServiceProvider
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        /// <summary>
        /// Nothing ever fills the dictionary, as there is no AddService, so this always returns
        /// null.
        /// </summary>
        public object GetService(Type type)
        {
            object provider;
            services.TryGetValue(type, out provider);
            return provider;
        }
    }

    public class GraphicsDeviceManager
    {
        public GraphicsDeviceManager(Game game)
        {
            game.graphicsManager = this;
            // The preferred sizes are never read; the device's viewport is always 1280 by 720.
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
        }

        public event EventHandler<PreparingDeviceSettingsEventArgs> PreparingDeviceSettings;

        public GraphicsDevice GraphicsDevice { get; internal set; }
        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }

        internal void OnPreparingDeviceSettings(GraphicsDeviceInformation info)
        {
            if (PreparingDeviceSettings != null)
            {
                PreparingDeviceSettings(this, new PreparingDeviceSettingsEventArgs(info));
            }
        }
    }

    public class GraphicsDeviceInformation
    {
        public GraphicsDeviceInformation()
        {
            PresentationParameters = new PresentationParameters();
        }

        public PresentationParameters PresentationParameters { get; set; }
    }

    public class PreparingDeviceSettingsEventArgs : EventArgs
    {
        public PreparingDeviceSettingsEventArgs(GraphicsDeviceInformation graphicsDeviceInformation)
        {
            GraphicsDeviceInformation = graphicsDeviceInformation;
        }

        public GraphicsDeviceInformation GraphicsDeviceInformation { get; private set; }
    }
}
