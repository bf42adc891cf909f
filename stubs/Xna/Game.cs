// Stand-in for XNA's Game, GameTime, GameWindow, GameServiceContainer and PlayerIndex (Microsoft.Xna.Framework): a real loop in a WinForms window.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex
    {
        One,
        Two,
        Three,
        Four
    }

    public class GameTime
    {
        public GameTime() { }

        public GameTime(TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            TotalGameTime = totalGameTime;
            ElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan TotalGameTime { get; set; }
        public TimeSpan ElapsedGameTime { get; set; }
    }

    /// <summary>Services by type, handed to content managers.</summary>
    public class GameServiceContainer : IServiceProvider
    {
        readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService(Type type, object provider) { services.Add(type, provider); }

        public object GetService(Type serviceType)
        {
            object service;
            services.TryGetValue(serviceType, out service);
            return service;
        }
    }

    public abstract class GameWindow
    {
        public abstract IntPtr Handle { get; }
        public abstract Rectangle ClientBounds { get; }
        public abstract bool AllowUserResizing { get; set; }

        public abstract string Title { get; set; }

        public event EventHandler<EventArgs> ClientSizeChanged;
        public event EventHandler<EventArgs> ScreenDeviceNameChanged;

        protected void OnClientSizeChanged() { if (ClientSizeChanged != null) ClientSizeChanged(this, EventArgs.Empty); }
        protected void OnScreenDeviceNameChanged() { if (ScreenDeviceNameChanged != null) ScreenDeviceNameChanged(this, EventArgs.Empty); }
    }

    /// <summary>The game's window: a WinForms form whose key and mouse events feed Keyboard and Mouse.</summary>
    sealed class FormGameWindow : GameWindow
    {
        internal readonly Form Form;
        bool allowUserResizing;
        string screenDeviceName;

        internal FormGameWindow()
        {
            Form = new GameForm();
            Form.Text = "";
            Form.ClientSize = new System.Drawing.Size(GraphicsDeviceManager.DefaultBackBufferWidth, GraphicsDeviceManager.DefaultBackBufferHeight);
            Form.StartPosition = FormStartPosition.CenterScreen;
            AllowUserResizing = false;
            screenDeviceName = CurrentScreenName();

            Listen(Form, Form);
            Form.ClientSizeChanged += (o, e) => OnClientSizeChanged();
            Form.Move += (o, e) =>
            {
                string name = CurrentScreenName();
                if (name != screenDeviceName)
                {
                    screenDeviceName = name;
                    OnScreenDeviceNameChanged();
                }
            };

            // Creates the native window now, so Handle is valid from the game's constructor on.
            IntPtr handle = Form.Handle;
        }

        /// <summary>Feeds Keyboard from the form's key events and Mouse from the control's mouse events.</summary>
        internal static void Listen(Form form, Control control)
        {
            // Keys typed anywhere in the form reach the game, as XNA reads the whole keyboard.
            form.KeyPreview = true;
            form.KeyDown += (o, e) => InputState.KeyDown(e.KeyCode);
            form.KeyUp += (o, e) => InputState.KeyUp(e.KeyCode);
            form.Deactivate += (o, e) => InputState.ReleaseAll();
            control.MouseMove += (o, e) => InputState.MouseMove(e.X, e.Y);
            control.MouseDown += (o, e) => { InputState.MouseMove(e.X, e.Y); InputState.MouseButton(e.Button, true); };
            control.MouseUp += (o, e) => { InputState.MouseMove(e.X, e.Y); InputState.MouseButton(e.Button, false); };
            control.MouseWheel += (o, e) => InputState.MouseWheel(e.Delta);
        }

        string CurrentScreenName()
        {
            try { return Screen.FromControl(Form).DeviceName; }
            catch { return ""; }
        }

        public override IntPtr Handle { get { return Form.Handle; } }

        public override Rectangle ClientBounds
        {
            get
            {
                System.Drawing.Rectangle r = Form.RectangleToScreen(Form.ClientRectangle);
                return new Rectangle(r.X, r.Y, r.Width, r.Height);
            }
        }

        public override bool AllowUserResizing
        {
            get { return allowUserResizing; }
            set
            {
                allowUserResizing = value;
                Form.FormBorderStyle = value ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
                Form.MaximizeBox = value;
            }
        }

        /// <summary>Full screen is a borderless window at the screen's corner.</summary>
        internal void SetFullScreen(bool fullScreen)
        {
            if (fullScreen)
            {
                Form.FormBorderStyle = FormBorderStyle.None;
                Form.Location = System.Drawing.Point.Empty;
            }
            else
            {
                AllowUserResizing = allowUserResizing;
            }
        }

        public override string Title
        {
            get { return Form.Text; }
            set { Form.Text = value; }
        }
    }

    /// <summary>
    /// The game's form reports a show once Visible reads true, as Windows does: Mono raises
    /// VisibleChanged for the show of a window made beforehand (the game's is made at once) while
    /// Visible still reads false.
    /// </summary>
    sealed class GameForm : Form
    {
        bool showing;

        protected override void SetVisibleCore(bool value)
        {
            showing = value && !Visible;
            base.SetVisibleCore(value);
            if (showing)
            {
                showing = false;
                OnVisibleChanged(EventArgs.Empty);
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (!showing) base.OnVisibleChanged(e);
        }
    }

    /// <summary>
    /// Runs the game: Run creates the graphics device, calls Initialize (whose base calls
    /// LoadContent), shows the window and then calls Update and Draw, pumping the window's
    /// messages, until Exit is called or the window is closed. UnloadContent runs at the end.
    /// </summary>
    public class Game : IDisposable
    {
        readonly FormGameWindow window;
        readonly GameServiceContainer services = new GameServiceContainer();
        ContentManager content;
        internal GraphicsDeviceManager graphicsDeviceManager;
        volatile bool exitRequested;
        bool suppressDraw;
        bool isActive = true;
        bool isDisposed;

        public Game()
        {
            window = new FormGameWindow();
            window.Form.Activated += (o, e) => isActive = true;
            window.Form.Deactivate += (o, e) => isActive = false;
            window.Form.FormClosing += (o, e) => exitRequested = true;
            content = new ContentManager(services);
            IsFixedTimeStep = true;
            TargetElapsedTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
        }

        public GameWindow Window { get { return window; } }
        public GameServiceContainer Services { get { return services; } }

        public ContentManager Content
        {
            get { return content; }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                content = value;
            }
        }

        public GraphicsDevice GraphicsDevice
        {
            get
            {
                IGraphicsDeviceService service = (IGraphicsDeviceService)services.GetService(typeof(IGraphicsDeviceService));
                return service == null ? null : service.GraphicsDevice;
            }
        }

        public bool IsActive { get { return isActive; } }
        public bool IsFixedTimeStep { get; set; }
        public TimeSpan TargetElapsedTime { get; set; }

        public bool IsMouseVisible { get; set; }

        public void Run()
        {
            if (graphicsDeviceManager != null)
            {
                graphicsDeviceManager.CreateDevice();
                TakeHostControl(graphicsDeviceManager.GraphicsDevice.PresentationParameters.DeviceWindowHandle);
            }

            Initialize();
            window.Form.Show();

            Stopwatch clock = Stopwatch.StartNew();
            TimeSpan last = TimeSpan.Zero;
            TimeSpan total = TimeSpan.Zero;
            TimeSpan pending = TimeSpan.Zero;
            GameTime gameTime = new GameTime();

            while (!exitRequested)
            {
                Application.DoEvents();
                if (exitRequested) break;
                Audio.DynamicSoundEffectInstance.UpdateAll();

                TimeSpan now = clock.Elapsed;
                TimeSpan elapsed = now - last;
                last = now;

                if (IsFixedTimeStep)
                {
                    pending += elapsed;
                    if (pending < TargetElapsedTime)
                    {
                        int wait = (int)(TargetElapsedTime - pending).TotalMilliseconds;
                        if (wait > 0) Thread.Sleep(wait);
                        continue;
                    }
                    // Catches up with at most a few steps, then drops the rest.
                    int steps = 0;
                    while (pending >= TargetElapsedTime && steps < 5 && !exitRequested)
                    {
                        pending -= TargetElapsedTime;
                        total += TargetElapsedTime;
                        steps++;
                        gameTime = new GameTime(total, TargetElapsedTime);
                        Update(gameTime);
                    }
                    if (pending >= TargetElapsedTime) pending = TimeSpan.Zero;
                }
                else
                {
                    total += elapsed;
                    gameTime = new GameTime(total, elapsed);
                    Update(gameTime);
                }

                if (exitRequested) break;
                if (suppressDraw)
                {
                    suppressDraw = false;
                }
                else
                {
                    Draw(gameTime);
                }
            }

            UnloadContent();
            if (!window.Form.IsDisposed)
                window.Form.Hide();
        }

        /// <summary>
        /// A device made for another control (a host application's, whose handle it was given) draws
        /// into that control, so the control is the game's window: the focus of its form is the
        /// game's, its keys and mouse are the game's input, and a resize resets the device.
        /// </summary>
        void TakeHostControl(IntPtr handle)
        {
            Control host = Control.FromHandle(handle);
            if (host == window.Form) return;
            Form form = host.FindForm();
            FormGameWindow.Listen(form, host);
            form.Activated += (o, e) => isActive = true;
            form.Deactivate += (o, e) => isActive = false;
            host.ClientSizeChanged += (o, e) => graphicsDeviceManager.ApplyChanges();
        }

        public void Exit() { exitRequested = true; }

        public void SuppressDraw() { suppressDraw = true; }

        protected virtual void Initialize()
        {
            LoadContent();
        }

        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }
        protected virtual void Update(GameTime gameTime) { }
        protected virtual void Draw(GameTime gameTime) { }

        public void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;
            content.Dispose();
            if (graphicsDeviceManager != null) graphicsDeviceManager.Dispose();
            if (!window.Form.IsDisposed) window.Form.Dispose();
        }
    }
}
