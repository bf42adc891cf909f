// Stand-in for XNA's GraphicsDeviceManager, GraphicsDeviceInformation and PreparingDeviceSettingsEventArgs (Microsoft.Xna.Framework): creates the stand-in device with the preferred settings.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class GraphicsDeviceInformation
    {
        public GraphicsAdapter Adapter { get; set; }
        public GraphicsProfile GraphicsProfile { get; set; }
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

    /// <summary>
    /// Registers itself with the game; the device is made when the game runs (or on ApplyChanges)
    /// from the preferred settings, after PreparingDeviceSettings has had its say.
    /// </summary>
    public class GraphicsDeviceManager : IGraphicsDeviceService, IDisposable
    {
        public static readonly int DefaultBackBufferWidth = 800;
        public static readonly int DefaultBackBufferHeight = 480;

        readonly Game game;
        GraphicsDevice device;

        public GraphicsDeviceManager(Game game)
        {
            if (game == null) throw new ArgumentNullException("game");
            this.game = game;
            PreferredBackBufferWidth = DefaultBackBufferWidth;
            PreferredBackBufferHeight = DefaultBackBufferHeight;
            PreferredBackBufferFormat = SurfaceFormat.Color;
            SynchronizeWithVerticalRetrace = true;
            GraphicsProfile = GraphicsProfile.Reach;
            game.graphicsDeviceManager = this;
            game.Services.AddService(typeof(IGraphicsDeviceService), this);
            game.Window.ClientSizeChanged += (o, e) => FollowWindowSize();
        }

        /// <summary>A windowed back buffer takes the window's new client size (as when the user resizes it).</summary>
        void FollowWindowSize()
        {
            if (device == null || IsFullScreen) return;
            PresentationParameters pp = device.PresentationParameters;
            Rectangle client = game.Window.ClientBounds;
            if (pp.DeviceWindowHandle != game.Window.Handle || client.Width <= 0 || client.Height <= 0) return;
            if (client.Width == pp.BackBufferWidth && client.Height == pp.BackBufferHeight) return;
            PresentationParameters resized = pp.Clone();
            resized.BackBufferWidth = client.Width;
            resized.BackBufferHeight = client.Height;
            device.Reset(resized);
        }

        public GraphicsDevice GraphicsDevice { get { return device; } }
        public GraphicsProfile GraphicsProfile { get; set; }
        public bool IsFullScreen { get; set; }
        public bool PreferMultiSampling { get; set; }
        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public SurfaceFormat PreferredBackBufferFormat { get; set; }
        public bool SynchronizeWithVerticalRetrace { get; set; }

        public event EventHandler<PreparingDeviceSettingsEventArgs> PreparingDeviceSettings;

        PresentationParameters MakePresentationParameters()
        {
            PresentationParameters pp = new PresentationParameters();
            pp.BackBufferWidth = PreferredBackBufferWidth;
            pp.BackBufferHeight = PreferredBackBufferHeight;
            pp.BackBufferFormat = PreferredBackBufferFormat;
            pp.DeviceWindowHandle = game.Window.Handle;
            pp.IsFullScreen = IsFullScreen;
            pp.MultiSampleCount = PreferMultiSampling ? 4 : 0;
            pp.PresentationInterval = SynchronizeWithVerticalRetrace ? PresentInterval.One : PresentInterval.Immediate;
            return pp;
        }

        GraphicsDeviceInformation Prepare()
        {
            GraphicsDeviceInformation info = new GraphicsDeviceInformation();
            info.Adapter = GraphicsAdapter.DefaultAdapter;
            info.GraphicsProfile = GraphicsProfile;
            info.PresentationParameters = MakePresentationParameters();
            if (PreparingDeviceSettings != null)
                PreparingDeviceSettings(this, new PreparingDeviceSettingsEventArgs(info));
            return info;
        }

        internal void CreateDevice()
        {
            if (device != null) return;
            GraphicsDeviceInformation info = Prepare();
            // Creating or resetting the device raises no DeviceCreated, DeviceResetting or
            // DeviceReset event here, unlike XNA's GraphicsDeviceManager, which raises them around
            // these steps.
            device = new GraphicsDevice(info.Adapter, info.GraphicsProfile, info.PresentationParameters);
            SizeWindow(info.PresentationParameters);
        }

        /// <summary>Makes the device on first call, afterwards resets it with the current preferences.</summary>
        public void ApplyChanges()
        {
            if (device == null)
            {
                CreateDevice();
                return;
            }
            GraphicsDeviceInformation info = Prepare();
            device.Reset(info.PresentationParameters);
            SizeWindow(info.PresentationParameters);
        }

        void SizeWindow(PresentationParameters pp)
        {
            FormGameWindow window = game.Window as FormGameWindow;
            if (window == null || pp.DeviceWindowHandle != window.Handle) return;
            window.SetFullScreen(pp.IsFullScreen);
            window.Form.ClientSize = new System.Drawing.Size(pp.BackBufferWidth, pp.BackBufferHeight);
        }

        public void Dispose()
        {
            if (device != null)
            {
                device.Dispose();
                device = null;
            }
        }
    }
}
