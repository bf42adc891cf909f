using Microsoft.Xna.Framework.Input;
using XEL;
using XEL.Input;
using Xunit;

namespace Yargis.Tests
{
    // Issue 3 (XEL core): the game's key bindings (InputMap, InputAction, KeyCondition and the
    // actions' default trigger states) read key presses through XEL's input managers.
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
        public void DefaultKeyMapFiresWeaponOncePerPressAndMovesWhileHeld()
        {
            WithInput(kb =>
            {
                var player = new Player("p");
                InputMap map = InputMap.DefaultMapKey();
                InputAction fire = map.GetEventByAction(GameplayAction.fireWeapon1);   // V
                InputAction forward = map.GetEventByAction(GameplayAction.moveForward); // W

                kb.Update(new KeyboardState(Keys.V, Keys.W));
                Assert.True(fire.Matches(player));

                kb.Update(new KeyboardState(Keys.V, Keys.W));
                Assert.False(fire.Matches(player));
                Assert.True(forward.Matches(player));

                kb.Update(new KeyboardState());
                Assert.False(fire.Matches(player));
                Assert.False(forward.Matches(player));
            });
        }

        // Pause, chat and scores trigger on PressOrRelease (GameplayActionExtensions.DefaultTriggerState).
        [Fact]
        public void EscapeOpensPauseOnPressAndOnRelease()
        {
            WithInput(kb =>
            {
                var player = new Player("p");
                InputAction pause = InputMap.DefaultMapKey().GetEventByAction(GameplayAction.pause); // Escape

                kb.Update(new KeyboardState(Keys.Escape));
                Assert.True(pause.Matches(player));
                kb.Update(new KeyboardState(Keys.Escape));
                Assert.False(pause.Matches(player));
                kb.Update(new KeyboardState());
                Assert.True(pause.Matches(player));
            });
        }
    }
}
