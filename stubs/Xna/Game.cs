// Stand-in for XNA Game Studio 3.1: the game loop (Game, GameTime, game components), run as steps of
// 18 frames at 60 frames a second, one step per line of standard input.
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        public GameTime() { }
        public GameTime(TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            TotalGameTime = totalGameTime;
            ElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan ElapsedGameTime { get; private set; }
        public TimeSpan TotalGameTime { get; private set; }
    }

    public interface IGameComponent
    {
        void Initialize();
    }

    public class GameComponent : IGameComponent, IDisposable
    {
        public GameComponent(Game game) { Game = game; Enabled = true; }
        public Game Game { get; private set; }
        public bool Enabled { get; set; }
        public virtual void Initialize() { }
        public virtual void Update(GameTime gameTime) { }
        public void Dispose() { }
    }

    public sealed class GameComponentCollection : Collection<IGameComponent> { }

    public class Game : IDisposable
    {
        internal const int FramesPerStep = 18;
        private static readonly TimeSpan FrameTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);

        internal GraphicsDeviceManager graphicsDeviceManager;
        private bool started;
        private TimeSpan total;
        private readonly Stopwatch clock = new Stopwatch();
        private long pacedFrames;

        public Game()
        {
            Components = new GameComponentCollection();
            Content = new ContentManager(null);
        }

        public GameComponentCollection Components { get; private set; }
        public ContentManager Content { get; set; }
        public GraphicsDevice GraphicsDevice
        {
            get { return graphicsDeviceManager == null ? null : graphicsDeviceManager.GraphicsDevice; }
        }
        public bool IsActive { get { return true; } }

        /// <summary>True once Exit() was called (or the input ended): the loop stops.</summary>
        internal bool Exiting { get; private set; }

        public void Exit() { Exiting = true; }

        protected virtual void Initialize()
        {
            foreach (IGameComponent component in Components) component.Initialize();
            LoadContent();
        }

        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }

        protected virtual void Update(GameTime gameTime)
        {
            foreach (IGameComponent component in Components)
            {
                GameComponent updateable = component as GameComponent;
                if (updateable != null && updateable.Enabled) updateable.Update(gameTime);
            }
        }

        protected virtual void Draw(GameTime gameTime) { }

        /// <summary>
        /// Start, read standard input on a background thread, play one step per line (an empty
        /// step while no line is ready) until Exit() or the input ended and was all played.
        /// </summary>
        public void Run()
        {
            Start();
            ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
            bool ended = false;
            TextReader input = GamePad.Input;
            Thread reader = new Thread(() =>
            {
                try
                {
                    string line;
                    while ((line = input.ReadLine()) != null) lines.Enqueue(line);
                }
                finally { Volatile.Write(ref ended, true); }
            });
            reader.IsBackground = true;
            reader.Start();

            while (!Exiting)
            {
                bool inputEnded = Volatile.Read(ref ended);
                string line;
                if (lines.TryDequeue(out line)) Step(line);
                else if (inputEnded) Exit();
                else Step("");
            }
            UnloadContent();
        }

        /// <summary>Initialize the game, once.</summary>
        internal void Start()
        {
            if (started) return;
            started = true;
            Initialize();
        }

        /// <summary>
        /// One step: the buttons named on the line are held for the first 3 of its 18 frames, then
        /// released; afterwards the screen is printed if it changed.
        /// </summary>
        internal void Step(string line)
        {
            Buttons buttons = GamePad.Parse(line);
            for (int frame = 0; frame < FramesPerStep && !Exiting; frame++)
            {
                GamePad.Held = frame < 3 ? buttons : 0;
                Frame();
            }
            GamePad.Held = 0;
            Screen.PrintIfChanged();
        }

        private void Frame()
        {
            Pace();
            total += FrameTime;
            GameTime time = new GameTime(total, FrameTime);
            Screen.BeginFrame();
            Update(time);
            Draw(time);
            Screen.EndFrame();
        }

        /// <summary>Waits for the frame's turn at 60 a second; when far behind, starts pacing afresh.</summary>
        private void Pace()
        {
            if (!clock.IsRunning) clock.Start();
            TimeSpan due = TimeSpan.FromTicks(FrameTime.Ticks * pacedFrames);
            TimeSpan now = clock.Elapsed;
            if (now > due + TimeSpan.FromMilliseconds(100))
            {
                clock.Restart();
                pacedFrames = 0;
            }
            else if (due > now)
            {
                Thread.Sleep(due - now);
            }
            pacedFrames++;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }
}
