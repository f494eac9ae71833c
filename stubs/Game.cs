// Stand-in for XNA Framework 3.1 (see README): the game loop, with no window. Each frame whose
// drawn texts differ from the last printed frame prints them on one line of standard output.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        public TimeSpan ElapsedGameTime { get; private set; }

        /// <summary>
        /// The first argument is dropped, so no total game time is kept, unlike XNA's GameTime,
        /// which also reports TotalGameTime.
        /// </summary>
        public GameTime(TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            ElapsedGameTime = elapsedGameTime;
        }
    }

    public class GameComponent
    {
        public Game Game { get; private set; }

        public GameComponent(Game game)
        {
            Game = game;
        }

        public virtual void Initialize() { }

        public virtual void Update(GameTime gameTime) { }
    }

    public class DrawableGameComponent : GameComponent
    {
        public DrawableGameComponent(Game game) : base(game) { }

        public GraphicsDevice GraphicsDevice
        {
            get { return Game.GraphicsDevice; }
        }

        public override void Initialize()
        {
            LoadContent();
        }

        protected virtual void LoadContent() { }

        public virtual void Draw(GameTime gameTime) { }
    }

    public class GameComponentCollection : List<GameComponent> { }

    public class Game : IDisposable
    {
        static readonly TimeSpan FRAME = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
        bool exit_requested;
        string last_printed;
        readonly Stopwatch clock = new Stopwatch();

        public ContentManager Content { get; private set; }
        public GameComponentCollection Components { get; private set; }
        public GraphicsDevice GraphicsDevice { get; internal set; }

        public Game()
        {
            Content = new ContentManager();
            Components = new GameComponentCollection();
        }

        public void Run()
        {
            Initialize();
            LoadContent();
            clock.Start();
            TimeSpan last = TimeSpan.Zero;
            while (!exit_requested)
            {
                TimeSpan now = clock.Elapsed;
                // Each Update gets the real time since the previous frame, whereas XNA by default
                // uses a fixed step of one sixtieth of a second and calls Update more than once to
                // catch up when frames run late.
                GameTime time = new GameTime(now, now - last);
                last = now;
                Update(time);
                if (BeginDraw())
                {
                    Draw(time);
                    EndDraw();
                }
                TimeSpan wait = FRAME - (clock.Elapsed - now);
                if (wait > TimeSpan.Zero)
                    Thread.Sleep(wait);
            }
            UnloadContent();
        }

        public void Exit()
        {
            exit_requested = true;
        }

        protected virtual void Initialize()
        {
            foreach (GameComponent component in Components)
                component.Initialize();
        }

        protected virtual void LoadContent() { }

        protected virtual void UnloadContent() { }

        protected virtual void Update(GameTime gameTime)
        {
            foreach (GameComponent component in Components)
                component.Update(gameTime);
        }

        protected virtual bool BeginDraw()
        {
            if (GraphicsDevice != null)
                GraphicsDevice.DrawnTexts.Clear();
            return true;
        }

        protected virtual void Draw(GameTime gameTime)
        {
            foreach (GameComponent component in Components)
                if (component is DrawableGameComponent drawable)
                    drawable.Draw(gameTime);
        }

        protected virtual void EndDraw()
        {
            if (GraphicsDevice == null || GraphicsDevice.DrawnTexts.Count == 0)
                return;
            string line = string.Join(" | ", GraphicsDevice.DrawnTexts);
            if (line != last_printed)
            {
                Console.WriteLine(line);
                last_printed = line;
            }
        }

        public void Dispose() { }
    }

    public class GraphicsDeviceManager
    {
        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public bool IsFullScreen { get; set; }
        public bool PreferMultiSampling { get; set; }
        public bool SynchronizeWithVerticalRetrace { get; set; }
        public GraphicsDevice GraphicsDevice { get; private set; }

        public GraphicsDeviceManager(Game game)
        {
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
            GraphicsDevice = new GraphicsDevice();
            game.GraphicsDevice = GraphicsDevice;
            ApplyChanges();
        }

        public void ApplyChanges()
        {
            GraphicsDevice.Viewport = new Viewport(PreferredBackBufferWidth, PreferredBackBufferHeight);
        }
    }
}
