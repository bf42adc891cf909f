// Stand-in for XEL's game base class (the engine library XEL can't be had): an XNA Game that owns the
// graphics device manager, roots its content in the "Content" folder, sets up the Xel statics in LoadContent, reads input and measures frame timing.
using System.Diagnostics;
using Microsoft.Xna.Framework;
using XEL.Input;
using XEL.IO;

namespace XEL
{
    public class XELGame : Game
    {
        private readonly Stopwatch second = Stopwatch.StartNew();
        private readonly Stopwatch sinceDraw = Stopwatch.StartNew();
        private int updatesThisSecond;
        private int drawsThisSecond;

        public XELGame()
        {
            this.GDM = new GraphicsDeviceManager(this);
            this.Content.RootDirectory = "Content";
            this.TargetFPS = 60f;
        }

        /// <summary>The graphics device manager of this game.</summary>
        public GraphicsDeviceManager GDM { get; private set; }

        /// <summary>The frame rate the game is tuned for.</summary>
        public float TargetFPS { get; set; }

        /// <summary>Seconds of game time the current update covers (same as Xel.DeltaTime).</summary>
        public float DeltaTime { get { return Xel.DeltaTime; } }

        /// <summary>The draw rate measured from the time between the last two draws (infinite when no time passed).</summary>
        public float DrawsPerSecondFloat { get; private set; }

        /// <summary>Whether the game really has the focus; by default what XNA says.</summary>
        public virtual bool IsActive_Real { get { return this.IsActive; } }

        /// <summary>Sets up the Xel statics with fresh managers for this game's device and content.</summary>
        protected override void LoadContent()
        {
            Xel.Initialize(this, new GraphicsManager(this, this.GDM), new InputManager(), new AssetManager(this.Content));
            base.LoadContent();
        }

        /// <summary>
        /// Reads this frame's input and the elapsed time, then updates the game's components.
        /// The GUI manager is updated by the derived game (Xel.GUI.Update), not here.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            Xel.DeltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Xel.Input.Update();
            this.updatesThisSecond++;
            this.CountSecond();
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            this.drawsThisSecond++;
            this.DrawsPerSecondFloat = (float)(1.0 / this.sinceDraw.Elapsed.TotalSeconds);
            this.sinceDraw.Restart();
            this.CountSecond();
            base.Draw(gameTime);
        }

        /// <summary>Once a second has passed, publishes the counts of updates and draws in it.</summary>
        private void CountSecond()
        {
            double seconds = this.second.Elapsed.TotalSeconds;
            if (seconds >= 1.0)
            {
                Xel.FPS = (int)(this.drawsThisSecond / seconds);
                Xel.UpdatesPerSecondFloat = (float)(this.updatesThisSecond / seconds);
                this.drawsThisSecond = 0;
                this.updatesThisSecond = 0;
                this.second.Restart();
            }
        }
    }
}
