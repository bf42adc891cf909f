using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using XEL;
using XEL.Input;
using Yargis.GUI;

namespace Yargis
{
  //Representation of one whole "action" that a player can take
  //the user interface, ultimately, will be about setting what triggers fire an action.
  //Your runtime should be about looking for triggers in the input, and firing the action related to it

  public class InputAction
  {
    /// <summary>
    /// Describes all of the conditions that need to be met in order
    /// for this action to be "triggered".
    /// </summary>
    public List<IInputCondition> Conditions;
    /// <summary>
    /// The type of action to execute when this action is invoked.
    /// </summary>
    public GameplayAction Action;
    /// <summary>
    /// When upon all conditions being met should this action fire?
    /// </summary>
    InputChange triggerState;

    public InputAction() {
      Conditions = new List<IInputCondition>();
    }
    /// <summary>
    /// Passing a null array selects the params overload, which leaves Conditions empty.
    /// </summary>
    public InputAction(GameplayAction act) : this(act, default(IInputCondition[])) { }
    /// <summary>
    /// When conditions are passed without a trigger state, the action chooses its own default.
    /// </summary>
    public InputAction(GameplayAction act, params IInputCondition[] conditions)
      : this(act, act.DefaultTriggerState(), conditions)
    { }
    public InputAction(GameplayAction act, InputChange triggerState)
      : this(act, triggerState, null) { }
    public InputAction(GameplayAction act, InputChange triggerState, params IInputCondition[] conditions) : this() {
      Action = act;
      TriggerState = triggerState;
      // Null is allowed here and adds no conditions.
      if (conditions != null) Conditions.AddRange(conditions);
    }
    /// <summary>
    /// When upon all conditions being met should this action fire?
    /// </summary>
    public InputChange TriggerState {
      get { return triggerState; }
      set {
        triggerState = value;
      }
    }
    /// <summary>
    /// Creates a new <see cref="InputAction"/> object suitable for
    /// a <see cref="MouseButtonCondition"/>.
    /// </summary>
    /// <param name="act">The <see cref="GameplayAction"/> bound to
    /// this action</param>
    /// <param name="btns">The desired <see cref="MouseButtons"/> to trigger
    /// this action on,</param>
    /// <returns>An InputAction with those conditions.</returns>
    public static InputAction FromMouseButtons(
      GameplayAction act, params MouseButtons[] btns) {
      // The mouse buttons are added after construction, so the default trigger state comes from an
      // empty condition list.
      InputAction inputAction = new InputAction(act);
      for (int i = 0; i < btns.Length; i++)
        inputAction.Conditions.Add(new MouseButtonCondition(btns[i]));
      return inputAction;
    }
    /// <summary>
    /// Creates a new <see cref="InputAction"/> object suitable for
    /// a <see cref="MouseButtonCondition"/>.
    /// </summary>
    /// <param name="act">The <see cref="GameplayAction"/> bound to
    /// this action</param>
    /// <param name="triggerState">The desired <see cref="InputChange"/>
    /// state to trigger the action on</param>
    /// <param name="btns">The desired <see cref="MouseButtons"/> to trigger
    /// this action on,</param>
    /// <returns>An InputAction with those conditions.</returns>
    public static InputAction FromMouseButtons(GameplayAction act,
      InputChange triggerState, params MouseButtons[] btns) {
      InputAction inputAction = new InputAction(act, triggerState);
      for (int i = 0; i < btns.Length; i++)
        inputAction.Conditions.Add(new MouseButtonCondition(btns[i]));
      return inputAction;
    }
    /// <summary>
    /// Creates a new <see cref="InputAction"/> object suitable for
    /// a <see cref="KeyCondition"/>.
    /// </summary>
    /// <param name="act">The <see cref="GameplayAction"/> bound to
    /// this action</param>
    /// <param name="triggerState">The desired <see cref="InputChange"/>
    /// state to trigger the action on</param>
    /// <param name="keys">The desired <see cref="Keys"/> to trigger
    /// this action on,</param>
    /// <returns>An InputAction with those conditions.</returns>
    public static InputAction FromKeys(GameplayAction act,
      InputChange triggerState, params Keys[] keys) {
      InputAction inputAction = new InputAction(act, triggerState);
      for (int i = 0; i < keys.Length; i++)
        inputAction.Conditions.Add(new KeyCondition(keys[i]));
      return inputAction;
    }
    /// <summary>
    /// Creates a new <see cref="InputAction"/> object suitable for
    /// a <see cref="KeyCondition"/>.
    /// </summary>
    /// <param name="act">The <see cref="GameplayAction"/> bound to
    /// this action</param>
    /// <param name="keys">The desired <see cref="Keys"/> to trigger
    /// this action on,</param>
    /// <returns>An InputAction with those conditions.</returns>
    public static InputAction FromKeys(GameplayAction act, params Keys[] keys) {
      InputAction inputAction = new InputAction(act);
      for (int i = 0; i < keys.Length; i++)
        inputAction.Conditions.Add(new KeyCondition(keys[i]));
      return inputAction;
    }
    /// <summary>
    /// Creates a new <see cref="InputAction"/> object suitable for
    /// a <see cref="ButtonCondition"/>.
    /// </summary>
    /// <param name="act">The <see cref="GameplayAction"/> bound to
    /// this action</param>
    /// <param name="buttons">The desired <see cref="Buttons"/> to trigger
    /// this action on,</param>
    /// <returns>An InputAction with those conditions.</returns>
    public static InputAction FromButtons(GameplayAction act, params Buttons[] buttons) {
      InputAction inputAction = new InputAction(act);
      for (int i = 0; i < buttons.Length; i++)
        inputAction.Conditions.Add(new ButtonCondition(buttons[i]));
      return inputAction;
    }
    /// <summary>
    /// Determines whether this action has been met by the specified player.
    /// </summary>
    /// <param name="player">The player to determine for.</param>
    /// <returns>True if the action was executed.</returns>
    public bool Matches(Player player) {
      return Matches(player, TriggerState);
    }
    /// <summary>
    /// Determines whether this action has been met by the specified player.
    /// </summary>
    /// <param name="player">The player to determine for.</param>
    /// <param name="overrideChange">The specific direction that the input has changed recently
    /// to be considered pertinent.  This only applies to the first container conditions</param>
    /// <returns>True if the action was executed.</returns>
    public bool Matches(Player player, InputChange overrideChange) {
      //run through every condition
      for (int i = 0; i < Conditions.Count; i++) {
        //evaluate it, if we fail one: false
        //first match against an overriden input aalways
        if (!Conditions[i].Matches(Xel.Input, player.InputPlayerIndex, overrideChange)) {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// Invokes the internal action, representing this action being performed by a player.
    /// </summary>
    /// <param name="player">The player who performed this action.</param>
    public void Fire(Player player) {
      // The action is only invoked when it has an entry in the action map; with no entry, firing
      // does nothing and throws no error.
      if(CanFireActionNow(player) && 
        InputGamePlay.ActionMap.ContainsKey(Action))
        InputGamePlay.ActionMap[Action](this, player,
          GetIntensity(Xel.Input, player.InputPlayerIndex));
    }
    /// <summary>
    /// Executes this action containg inside by invoking <see cref="Fire"/>
    /// if this action is matched, for the specified player.
    /// </summary>
    /// <param name="player">The player this action occurred for.</param> 
    public void Execute(Player player) {
      if (Matches(player)) Fire(player);
    }
    /// <summary>
    /// Gets the "intensity" of the input relative to each <see cref="IInputCondition"/>.
    /// If any condition is a <see cref="ButtonCondition"/> (i.e. gamepad buttons)
    /// then the intensity of that value replaces the intensity of the button
    /// (in this way, the values are multiplied, i.e. a positive X gamepad axis 
    /// satisfies our condition automatically--since it has a value, we mutate the returned intensity)
    /// </summary>
    /// <param name="input">The input manager instance containing the player's input data.</param>
    /// <param name="index">The player index of a player.  If this is null, the intensity
    /// returned is always one.</param>
    /// <returns>Intensity between zero and one.
    /// On unimplemented methods, this returns 1.0f.</returns>
    public float GetIntensity(XEL.Input.InputManager input, PlayerIndex? index) {
      // With no player index there is no gamepad to read, so the full intensity of one is used.
      if (!index.HasValue) return 1.0f;
      // Stays at one when no thumbstick direction is bound, which covers keys, mouse buttons and
      // ordinary gamepad buttons.
      float intensity = 1.0f;
      var buttonVals = new Buttons[] { Buttons.LeftThumbstickDown, Buttons.LeftThumbstickLeft,
        Buttons.LeftThumbstickRight, Buttons.LeftThumbstickUp, Buttons.RightThumbstickDown,
        Buttons.RightThumbstickLeft, Buttons.RightThumbstickRight, Buttons.RightThumbstickUp};
      // Every bound stick direction multiplies into the result, so two directions combine as a
      // product; for example, Right at 0.5 and Up at 0.6 give 0.3, and Right with Left gives a
      // negative or zero value.
      for (int i = 0; i < buttonVals.Length; i++) {
        // The cast relies on a conversion from Buttons to ButtonCondition and on
        // ButtonCondition.Equals, so a stick direction counts only when an equal condition is in
        // the list.
        if (this.Conditions.Contains((ButtonCondition)buttonVals[i])) {  //find the ones we're using
          switch (buttonVals[i]) {
            case Buttons.LeftThumbstickDown:
              // Down and Left negate the axis so that pushing in the bound direction gives a
              // positive factor; for example, a stick Y of -0.8 bound to Down gives 0.8.
              intensity *= -input.GamePad[index.Value].Current.LeftThumbStick.Y;
              break;
            case Buttons.LeftThumbstickLeft:
              intensity *= -input.GamePad[index.Value].Current.LeftThumbStick.X;
              break;
            case Buttons.LeftThumbstickRight:
              intensity *= input.GamePad[index.Value].Current.LeftThumbStick.X;
              break;
            case Buttons.LeftThumbstickUp:
              intensity *= input.GamePad[index.Value].Current.LeftThumbStick.Y;
              break;
            case Buttons.RightThumbstickDown:
              intensity *= -input.GamePad[index.Value].Current.RightThumbStick.Y;
              break;
            case Buttons.RightThumbstickLeft:
              intensity *= -input.GamePad[index.Value].Current.RightThumbStick.X;
              break;
            case Buttons.RightThumbstickRight:
              intensity *= input.GamePad[index.Value].Current.RightThumbStick.X;
              break;
            case Buttons.RightThumbstickUp:
              intensity *= input.GamePad[index.Value].Current.RightThumbStick.Y;
              break;
            default:
              break;
          }
        }
      }
      return intensity;
    }
    /// <summary>
    /// Determines whether the current session is a valid "play session" and whether
    /// the <see cref="Player"/> has a ship in this session.
    /// </summary>
    /// <param name="session">The session.</param>
    /// <param name="activator">The activating player.</param>
    /// <returns>True if we are in a session type that allows gameplay and the player has a Ship.</returns>
    public bool CanFireActionNow(GameSession session, Player activator) {
      // With no current session nothing can fire, not even actions that fire while paused.
      if (session == null) return false;
      // Actions that fire while paused skip both the pause check and the ship check; all other
      // actions need an unpaused session and a ship for the player.
      return Action.FiresWhenPaused() || (!session.Paused && activator.CurrentShipInSession != null);
    }
    /// <summary>
    /// Determines whether the current session is a valid "play session" and whether
    /// the <see cref="Player"/> has a ship in this session.
    /// </summary>
    /// <param name="activator">The activating player.</param>
    /// <returns>True if we are in a session type that allows gameplay and the player has a Ship.</returns>
    public bool CanFireActionNow(Player activator) {
      return CanFireActionNow(Global.Session, activator);
    }
    #region Helpers
    /// <summary>
    /// Determines whether this action uses a key.
    /// </summary>
    public bool UsesKeys { get { return Conditions.Any(a => a is KeyCondition); } }
    /// <summary>
    /// Determines whether this action uses a gamepad button/trigger/etc.
    /// </summary>
    public bool UsesGamePad { get { return Conditions.Any(a => a is ButtonCondition); } }
    /// <summary>
    /// Determines whether this instance has a KeyCondition for the specified
    /// key.
    /// </summary>
    public bool HasKey(Keys k) {
      // The parameter is copied into a local before the lambda captures it.
      Keys key = k;
      return Conditions.Any(a => a is KeyCondition && ((KeyCondition)a).Key == key);
    }
    /// <summary>
    /// True if this action fires only keys.
    /// </summary>
    public bool IsKeysOnly { get { return Conditions.TrueForAll(a => a is KeyCondition); } }
    /// <summary>
    /// Sets the first key in this <see cref="InputAction"/> to the
    /// specified key.
    /// </summary>
    /// <param name="k">The <see cref="Keys"/> to set the first <see cref="KeyCondition"/> 
    /// to.</param>
    public void SetFirstKey(Keys k) {
      var firstKey = FirstKey;
      // Does nothing when the action has no key condition.
      if(firstKey != null) firstKey.SetKey(k);
    }
    /// <summary>
    /// First <see cref="KeyCondition"/> of this object.
    /// </summary>
    public KeyCondition FirstKey { get { return GetByType<KeyCondition>(); } }
    /// <summary>
    /// First <see cref="MouseButtonCondition"/> of this object.
    /// </summary>
    public MouseButtonCondition FirstMouseButton { get { return GetByType<MouseButtonCondition>(); } }
    /// <summary>
    /// First <see cref="ButtonCondition"/> of this object.
    /// </summary>
    public ButtonCondition FirstGamePadButton { get { return GetByType<ButtonCondition>(); } }
    /// <summary>
    /// Gets the first IInputCondition by the specified type.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public T GetByType<T>() where T : IInputCondition {
      // Gives null or default when no condition of type T exists.
      return (T)Conditions.FirstOrDefault(a => a is T);
    }
    /// <summary>
    /// Gets all conditions by de specified type.
    /// </summary>
    public T[] GetAllByType<T>() where T : IInputCondition {
      return Conditions.OfType<T>().ToArray();
    }
    #endregion
    #region Overrides
    /// <inheritdoc />
    public bool HasSameAction(InputAction evt) {
      return Action == evt.Action;
    }
    /// <inheritdoc />
    public override string ToString() {
      if (Conditions.Count > 0) {
        var sb = new StringBuilder();
        for (int i = 0; i < Conditions.Count; i++) {
          // Conditions are joined with " + " in list order, for example "A + B".
          if (i != 0)
            sb.Append(" + ");
          sb.Append(Conditions[i].ToString());
        }
        return sb.ToString();
      }
     
      // A binding with no conditions is shown with the unset text rather than an empty string.
      return KeyMapping.UNSET_EVENT_TEXT;
    }
    /// <inheritdoc />
    public override bool Equals(object obj) {
      InputAction evt = obj as InputAction;
      if (!ReferenceEquals(evt, null)) {
        // Equality compares conditions in order and ignores Action and TriggerState, so two
        // bindings for different actions with the same inputs compare as equal.
        if (Conditions.Count != evt.Conditions.Count) {
          return false;
        }
        for (int i = 0; i < evt.Conditions.Count; i++) {
          if (!Conditions[i].Equals(evt.Conditions[i])) {
            return false;
          }
        }
        return true;
      }

      // Reached only when obj is not an InputAction, so this falls back to reference equality.
      return base.Equals(obj);
    }
    /// <inheritdoc />
    public static bool operator ==(InputAction c1, InputAction c2) {
      // Handles null on either side before calling Equals, so comparing with null never
      // dereferences a null operand.
      if (ReferenceEquals(c1, null)) {
        return ReferenceEquals(c2, null);
      }
      else if (ReferenceEquals(c2, null)) {
        return ReferenceEquals(c1, null);
      }
      return c1.Equals((object)c2);
    }
    /// <inheritdoc />
    public static bool operator !=(InputAction c1, InputAction c2) {
      return !(c1 == c2);
    }
    /// <inheritdoc />
    public override int GetHashCode() {
      // Equals compares only the conditions, so the hash uses only the condition count; equal
      // actions therefore always hash the same when used as keys.
      return Conditions.Count;
    }
    #endregion    
  }
}
