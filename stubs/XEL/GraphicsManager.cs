// Stand-in for XEL's graphics manager (the engine library XEL can't be had): wraps the game's graphics
// device manager, keeps the screen settings and a sprite batch; its 2D helpers draw nothing of their own.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XEL
{
    public class GraphicsManager
    {
        private readonly Game game;
        private SpriteBatch spriteBatch;
        private BasicEffect basicEffect;
        private Texture2D blankPixel;

        /// <summary>The surface format the engine asks for when it creates render targets.</summary>
        public static SurfaceFormat PreferredSurfaceFormat { get; set; } = SurfaceFormat.Color;

        public GraphicsManager(Game game, GraphicsDeviceManager deviceManager)
        {
            this.game = game;
            this.DeviceManager = deviceManager;
        }

        public GraphicsDeviceManager DeviceManager { get; private set; }

        public GraphicsDevice Device { get { return this.DeviceManager.GraphicsDevice; } }

        public GraphicsProfile Profile { get { return this.DeviceManager.GraphicsProfile; } }

        public SpriteBatch SpriteBatch
        {
            get { return this.spriteBatch ?? (this.spriteBatch = new SpriteBatch(this.Device)); }
        }

        public BasicEffect BasicEffect
        {
            get { return this.basicEffect ?? (this.basicEffect = new BasicEffect(this.Device)); }
        }

        /// <summary>A 1x1 white texture.</summary>
        public Texture2D BlankPixel
        {
            get
            {
                if (this.blankPixel == null)
                {
                    this.blankPixel = new Texture2D(this.Device, 1, 1);
                    this.blankPixel.SetData(new[] { Color.White });
                }
                return this.blankPixel;
            }
        }

        /// <summary>Back buffer width asked for; applied by ApplySettings.</summary>
        public float ScreenWidth
        {
            get { return this.DeviceManager.PreferredBackBufferWidth; }
            set { this.DeviceManager.PreferredBackBufferWidth = (int)value; }
        }

        /// <summary>Back buffer height asked for; applied by ApplySettings.</summary>
        public float ScreenHeight
        {
            get { return this.DeviceManager.PreferredBackBufferHeight; }
            set { this.DeviceManager.PreferredBackBufferHeight = (int)value; }
        }

        public bool FullScreen
        {
            get { return this.DeviceManager.IsFullScreen; }
            set { this.DeviceManager.IsFullScreen = value; }
        }

        public bool VSync
        {
            get { return this.DeviceManager.SynchronizeWithVerticalRetrace; }
            set { this.DeviceManager.SynchronizeWithVerticalRetrace = value; }
        }

        public bool MultiSampling
        {
            get { return this.DeviceManager.PreferMultiSampling; }
            set { this.DeviceManager.PreferMultiSampling = value; }
        }

        /// <summary>Whether the system's mouse pointer shows over the window.</summary>
        public bool ShowComputerMouse
        {
            get { return this.game.IsMouseVisible; }
            set { this.game.IsMouseVisible = value; }
        }

        /// <summary>Whether the engine should draw its own cursor (Cursor).</summary>
        public bool ShowGameMouse { get; set; }

        /// <summary>The cursor the engine draws while ShowGameMouse is on.</summary>
        public MouseCursor Cursor { get; set; }

        /// <summary>Applies the screen settings above to the device.</summary>
        public void ApplySettings()
        {
            this.DeviceManager.ApplyChanges();
        }

        public void Begin2D()
        {
            this.SpriteBatch.Begin();
        }

        public void End2D()
        {
            this.SpriteBatch.End();
        }

        public void DrawSprite(Texture2D texture, Rectangle destination, Color color)
        {
            this.SpriteBatch.Draw(texture, destination, color);
        }

        public void DrawSprite(Texture2D texture, Vector2 position, Color color)
        {
            this.SpriteBatch.Draw(texture, position, color);
        }

        public void DrawSprite(Texture2D texture, Vector2 position)
        {
            this.SpriteBatch.Draw(texture, position, Color.White);
        }
    }

    /// <summary>A cursor image (by asset name) and the offset of its hot spot.</summary>
    public class MouseCursor
    {
        public MouseCursor(Vector2 offset, string assetName)
        {
            this.Offset = offset;
            this.AssetName = assetName;
        }

        public Vector2 Offset { get; private set; }

        public string AssetName { get; private set; }
    }
}
