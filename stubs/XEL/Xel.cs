// Stand-in for XEL's static entry point (the engine library XEL can't be had): holds the running game,
// its graphics, input, asset and GUI managers, and the frame timing the game loop measures.
using Microsoft.Xna.Framework;
using XEL.GUI;
using XEL.Input;
using XEL.IO;

namespace XEL
{
    public static class Xel
    {
        public static Game Game { get; private set; }

        /// <summary>The running game when it is an XELGame, else null.</summary>
        public static XELGame XELGame { get { return Game as XELGame; } }

        public static GraphicsManager Graphics { get; private set; }

        public static InputManager Input { get; private set; }

        public static AssetManager Assets { get; private set; }

        public static GUIManager GUI { get; set; }

        /// <summary>The game's particle manager, kept for the game (XEL draws nothing with it).</summary>
        public static object Particles { get; set; }

        /// <summary>Seconds of game time the current update covers.</summary>
        public static float DeltaTime { get; set; }

        /// <summary>Frames drawn during the last whole second.</summary>
        public static int FPS { get; set; }

        /// <summary>Updates run during the last whole second.</summary>
        public static float UpdatesPerSecondFloat { get; set; }

        /// <summary>Sets the managers XEL hands out. A GUI manager is created when none is set yet.</summary>
        public static void Initialize(Game game, GraphicsManager graphics, InputManager input, AssetManager assets)
        {
            Game = game;
            Graphics = graphics;
            Input = input;
            Assets = assets;
            if (GUI == null)
            {
                GUI = new GUIManager();
            }
        }
    }
}
