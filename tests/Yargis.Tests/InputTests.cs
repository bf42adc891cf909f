using Microsoft.Xna.Framework.Input;
using XEL;
using XEL.Input;
using Xunit;

namespace Yargis.Tests
{
    // Key bindings: the game's default key map (InputMap, InputAction, KeyCondition and the actions'
    // default trigger states) reads key presses through XEL's input managers; the other keyboard
    // presets bind each action to a key of its own, named as the key settings show it.
    public class InputTests
    {
        static void WithInput(System.Action<KeyManager> body)
        {
            InputManager previous = Xel.Input;
            Xel.Initialize(Xel.Game, Xel.Graphics, new InputManager(), Xel.Assets);
            try { body(Xel.Input.Keyboard); }
            finally { Xel.Initialize(Xel.Game, Xel.Graphics, previous, Xel.Assets); }
        }

        [Fact]
        public void DefaultKeyMapFiresOncePerPressMovesWhileHeldAndPausesOnPressAndOnRelease()
        {
            WithInput(kb =>
            {
                var player = new Player("p");
                InputMap map = InputMap.DefaultMapKey();
                InputAction fire = map.GetEventByAction(GameplayAction.fireWeapon1);   // V
                InputAction forward = map.GetEventByAction(GameplayAction.moveForward); // W
                InputAction pause = map.GetEventByAction(GameplayAction.pause);         // Escape

                kb.Update(new KeyboardState(Keys.V, Keys.W, Keys.Escape));
                Assert.True(fire.Matches(player));
                Assert.True(pause.Matches(player));

                kb.Update(new KeyboardState(Keys.V, Keys.W, Keys.Escape));
                Assert.False(fire.Matches(player));
                Assert.True(forward.Matches(player));
                Assert.False(pause.Matches(player));

                kb.Update(new KeyboardState());
                Assert.False(fire.Matches(player));
                Assert.False(forward.Matches(player));
                Assert.True(pause.Matches(player));
            });
        }

        [Fact]
        public void NumpadPresetStrafesRightWithoutBoostingAndBindingsShowTheirKeys()
        {
            WithInput(kb =>
            {
                var player = new Player("p");
                InputMap numpad = InputMap.DefaultMapKey2();
                kb.Update(new KeyboardState(Keys.NumPad9));
                kb.Update(new KeyboardState(Keys.NumPad9)); // held, as moving and boosting are read
                Assert.True(numpad.GetEventByAction(GameplayAction.moveRight).Matches(player));
                Assert.False(numpad.GetEventByAction(GameplayAction.boost).Matches(player));

                // The IJKL preset's boost and weapon keys, as the key settings show them.
                InputMap ijkl = InputMap.DefaultMapKey4();
                Assert.Equal(";", ijkl.GetEventByAction(GameplayAction.boost).ToString());
                Assert.Equal("[", ijkl.GetEventByAction(GameplayAction.fireWeapon2).ToString());
            });
        }
    }
}
