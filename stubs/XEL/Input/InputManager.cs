// Stand-in for XEL's input manager (the engine library XEL can't be had): one keyboard, one mouse and
// four pads, read from XNA once per frame by Update().
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace XEL.Input
{
    public class InputManager
    {
        /// <summary>Set by the game while pads may steer the cursor; kept as a setting.</summary>
        public static bool ControllerControlsMouse { get; set; }

        public InputManager()
        {
            this.Keyboard = new KeyManager();
            this.Mouse = new MouseManager();
            this.GamePad = new Dictionary<PlayerIndex, GamePadManager>();
            foreach (PlayerIndex index in new[] { PlayerIndex.One, PlayerIndex.Two, PlayerIndex.Three, PlayerIndex.Four })
            {
                this.GamePad[index] = new GamePadManager(index);
            }
            this.LastInputUtc = DateTime.UtcNow;
        }

        public KeyManager Keyboard { get; private set; }

        public MouseManager Mouse { get; private set; }

        public Dictionary<PlayerIndex, GamePadManager> GamePad { get; private set; }

        /// <summary>When a key, button, stick or the mouse last changed.</summary>
        public DateTime LastInputUtc { get; set; }

        /// <summary>Reads the new frame's state of every device.</summary>
        public void Update()
        {
            bool changed = this.Keyboard.Update(Microsoft.Xna.Framework.Input.Keyboard.GetState());
            changed |= this.Mouse.Update(Microsoft.Xna.Framework.Input.Mouse.GetState());
            foreach (var pad in this.GamePad.Values)
            {
                changed |= pad.Update(Microsoft.Xna.Framework.Input.GamePad.GetState(pad.Index));
            }
            if (changed)
            {
                this.LastInputUtc = DateTime.UtcNow;
            }
        }
    }
}
