/*
 * InputMap keeps an ordered list of InputAction bindings, each of which pairs a GameplayAction
 * with keys or gamepad buttons. Activate hands a Player to every binding in list order, and each
 * binding's Execute decides whether to act. The constructors, ReplaceWith and the AddRange methods
 * copy references between lists, so several maps can end up holding the same InputAction objects.
 * The lookup methods filter the list by key or by action, and they return empty results rather
 * than fail when nothing matches. The static factory methods build the preset keyboard and gamepad
 * maps, and each call returns a fresh map that the caller may change freely.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using System.Linq;
namespace Yargis
{
  public class InputMap
  {

    /// <summary>
    /// Starts with an empty list, so every other member can use Events without a null check.
    /// </summary>
    public InputMap()
    {
      Events = new List<InputAction>();
    }
    /// <summary>
    /// Chains to this() so the list exists before the copy. The new map then holds the same
    /// InputAction objects as 'that' in the same order, while the two lists stay separate. A null
    /// 'that' fails with NullReferenceException when Events is read.
    /// </summary>
    public InputMap(InputMap that) : this()
    {
      Events.AddRange(that.Events);
    }

    /// <summary>
    /// Overload resolution picks the copy constructor for a single InputMap argument and the
    /// parameterless one for no arguments, so this form only runs for two or more maps or an
    /// explicit array. It does not chain to this(), so it has to create the list itself.
    /// </summary>
    public InputMap(params InputMap[] maps)
    {
      Events = new List<InputAction>();
      // Concatenates in argument order and keeps duplicates. For example, maps A = [fire, move]
      // and B = [fire] give [fire, move, fire], and Activate then runs fire twice. A null element
      // fails with NullReferenceException partway through.
      for (int i = 0; i < maps.Length; i++)
      {// for each inputmap in maps[]
        Events.AddRange(maps[i].Events);
      }
    }
    /// <summary>
    /// Only derived classes can swap the list, but the list's contents can still be changed through
    /// the getter by anyone. Entries added that way skip the null check in Add.
    /// </summary>
    public List<InputAction> Events
    {
      get;
      protected set;
    }
    /// <summary>
    /// Runs each binding once per call, in insertion order. An empty map does nothing. Two bindings
    /// for the same action both execute.
    /// </summary>
    public void Activate(Player player)
    {
      for (int i = 0; i < Events.Count; i++)
      {
        Events[i].Execute(player);
      }
    } // Activate

    /// <summary>
    /// Rejecting null here keeps the loops in RemoveAction, GetByKey and the lookups from
    /// dereferencing a null entry added through this path. Duplicates are not rejected.
    /// </summary>
    public void Add(InputAction evt)
    {
      if (evt == null)
        throw new ArgumentNullException("evt", "Attempted to add a null InputAction to an InputMap.");
      Events.Add(evt);
    }// Add
    /// <summary>
    /// A null array throws NullReferenceException at evts.Length before anything is added.
    /// </summary>
    public void AddRange(InputAction[] evts)
    {
      for (int i = 0; i < evts.Length; i++)
      {
        // Elements are checked one at a time while being added, so a failure leaves the earlier
        // ones in place. For example, [a, null, b] adds a and then throws, reporting index 1, and
        // b is never added.
        if (evts[i] == null)
          throw new ArgumentNullException("evt", "Attempted to add the null InputAction (at index '"
              + i + "') to an InputMap.");
        Add(evts[i]);
      }
    }

    /// <summary>
    /// List.Remove removes only the first entry equal to evt and does nothing if none matches.
    /// Duplicates added earlier stay behind.
    /// </summary>
    public void Remove(InputAction evt)
    {
      Events.Remove(evt);
    }
    public void Clear()
    {
      Events.Clear();
    }
    /// <summary>
    /// The null check comes before Clear, so a null argument throws and leaves this map unchanged.
    /// </summary>
    public void ReplaceWith(InputMap other)
    {
      if (other == null)
        throw new ArgumentNullException("other", "Attempted to replace the contents of an InputMap with a null InputMap.");
      // If 'other' is this same map, Clear empties the shared list before the copy, so the map
      // ends up empty.
      Events.Clear();
      Events.AddRange(other.Events);
    } // ReplaceWith
    /// <summary>
    /// Removes all Events associated with a GameplayAction in this inputmap ('act').
    /// </summary>
    public void RemoveAction(GameplayAction act)
    {
      // Walking backwards keeps RemoveAt from shifting entries that have not been visited yet.
      // Going forwards over [fire, fire, move] would remove index 0, move the second fire into
      // index 0, then continue at index 1 and skip it.
      for (int i = Events.Count - 1; i > -1; i--)
      {
        if (Events[i].Action == act)
          Events.RemoveAt(i);
      }//for i->Events
    }// RemoveAction

    /// <summary>
    /// Matching is decided by each binding's HasKey. The result is a new list in map order, and it
    /// is empty when no binding matches.
    /// </summary>
    public List<InputAction> GetByKey(Keys k)
    {
      List<InputAction> keyList = new List<InputAction>();
      for (int i = 0; i < Events.Count; i++)
      {
        if (Events[i].HasKey(k))
        {
          keyList.Add(Events[i]);
        }
      }
      return keyList;
    }

    /// <summary>
    /// Finds the first Event associated with the GameplayAction 'act'. 
    /// Returns null if such an event does not exist.
    /// </summary>
    /// <param name="act">The gameplay action</param>
    /// <returns>The event associated with 'act', or null if it does not exist.</returns>
    public InputAction GetEventByAction(GameplayAction act)
    {
      // Returns the earliest matching binding in insertion order, so when an action is bound more
      // than once, later bindings are never returned.
      for (int i = 0; i < Events.Count; i++)
      {
        if (Events[i].Action == act)
          return Events[i];
      }
      return null;
    }// GetEvent
    /// <summary>
    /// Builds the result eagerly. Changing the returned list does not change the map, and later
    /// changes to the map are not reflected in it.
    /// </summary>
    public List<InputAction> GetEventsByAction(GameplayAction act)
    {
      List<InputAction> list = new List<InputAction>();
      for (int i = 0; i < Events.Count; i++)
      {
        if (Events[i].Action == act)
          list.Add(Events[i]);
      }
      return list;
    }

    /// <summary>
    /// The filter is deferred, so it runs only when the result is enumerated and sees the list as
    /// it is at that time. Changing Events during that enumeration makes List's enumerator throw
    /// InvalidOperationException.
    /// </summary>
    public IEnumerable<InputAction> EventsByAction(GameplayAction act)
    {
      return Events.Where((a) => a.Action == act);
    }
    /// <summary>
    /// Uses List.Contains, which compares with the element type's default equality.
    /// </summary>
    public bool Contains(InputAction evt)
    {
      return Events.Contains(evt);
    }
    #region Factory Methods

    /// <summary>
    /// Produces the default settings for a keyboard keypad.
    /// </summary>
    public static InputMap DefaultMapKey()
    {
      // Fifteen bindings, one per action: the V, B, N and M keys fire weapons 1 to 4, and the W,
      // A, S, D, Q and E keys move and rotate. The same sequence of actions is used by the other
      // keyboard presets, which change only the keys.
      InputMap imap = new InputMap();

      InputAction evt = InputAction.FromKeys(GameplayAction.fireWeapon1,
          Keys.V);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.fireWeapon2,
          Keys.B);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.fireWeapon3,
          Keys.N);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.fireWeapon4,
          Keys.M);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.rotateLeft,
          Keys.A);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.rotateRight,
          Keys.D);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.moveForward,
          Keys.W);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.moveBackward,
          Keys.S);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.moveLeft,
          Keys.Q);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.moveRight,
          Keys.E);
      imap.Add(evt);

      // Only the left Shift key is bound here; the right Shift key is used for boost by
      // DefaultMapKey3.
      evt = InputAction.FromKeys(GameplayAction.boost,
          Keys.LeftShift); // Shift
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.brake,
          Keys.Space);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.showScores,
          Keys.Tab);
      imap.Add(evt);

      // Escape for pause and T for chat appear in every keyboard preset, so one press matches a
      // binding in each keyboard map built here.
      evt = InputAction.FromKeys(GameplayAction.pause,
          Keys.Escape);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.chat,
          Keys.T);
      imap.Add(evt);

      return imap;
    }// DefaultMapKey

    /// <summary>
    /// Produces a "default" input mapping for tournmanent play
		/// - for inputmap1
    /// </summary>
    /// <returns>A new input map, mapped to the tournmanent keys, per inputmap1.</returns>
    public static InputMap DefaultMapKey2()
    {
      // Puts movement and rotation on the numeric keypad (8, 5, 4, 6, 7, 9) and the weapons on the
      // keys to the right of P on the main row.
      InputMap imap = new InputMap();

      InputAction evt = InputAction.FromKeys(GameplayAction.fireWeapon1,
          Keys.OemPipe);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.fireWeapon2,
          Keys.OemCloseBrackets);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.fireWeapon3,
          Keys.OemOpenBrackets);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.fireWeapon4,
          Keys.P);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.rotateLeft,
          Keys.NumPad4);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.rotateRight,
          Keys.NumPad6);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.moveForward,
          Keys.NumPad8);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.moveBackward,
          Keys.NumPad5);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.moveLeft,
          Keys.NumPad7);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.moveRight,
          Keys.NumPad9);
      imap.Add(evt);

      // Keys.Subtract and Keys.Add are the keypad minus and plus keys. Keys.OemMinus, used below
      // for showScores, is the minus key on the main row.
      evt = InputAction.FromKeys(GameplayAction.boost,
          Keys.Subtract);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.brake,
          Keys.Add);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.showScores,
          Keys.OemMinus);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.pause,
          Keys.Escape);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.chat,
          Keys.T);
      imap.Add(evt);

      return imap;
    }// DefaultMapKey2

    /// <summary>
    /// Produces a "default" input mapping for tournament play 
		/// - for inputmap2
    /// </summary>
    /// <returns>A new input map, mapped to the alternate tournmanent keys, 
		/// per inputmap2.</returns>
    public static InputMap DefaultMapKey3()
    {
      // Uses the arrow keys for movement and rotation and the Insert, Delete, End and PageDown
      // keys for weapons. Right Control, keypad 0 and keypad 1 take moveLeft, moveRight and brake.
      InputMap imap = new InputMap();

      InputAction evt = InputAction.FromKeys(GameplayAction.fireWeapon1,
          Keys.Insert);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.fireWeapon2,
          Keys.Delete);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.fireWeapon3,
          Keys.End);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.fireWeapon4,
          Keys.PageDown);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.rotateLeft,
          Keys.Left);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.rotateRight,
          Keys.Right);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.moveForward,
          Keys.Up);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.moveBackward,
          Keys.Down);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.moveLeft,
          Keys.RightControl);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.moveRight,
          Keys.NumPad0);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.boost,
          Keys.RightShift);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.brake,
          Keys.NumPad1);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.showScores,
          Keys.Back);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.pause,
          Keys.Escape);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.chat,
          Keys.T);
      imap.Add(evt);
      return imap;
    }// DefaultMapKey3
    /// <summary>
    /// Produces a "default" input mapping for tournament play.
		/// - for inputmap3
    /// </summary>
    /// <returns>A new input map, mapped to the alternate tournmanent keys, 
		/// per inputmap3.</returns>
    public static InputMap DefaultMapKey4()
    {

      // Binds the same four weapon keys as DefaultMapKey2, but in reverse order: P, [, ] and the
      // pipe key fire weapons 1 to 4. Movement is on I, J, K, L, U and O.
      InputMap imap = new InputMap();

      InputAction evt = InputAction.FromKeys(GameplayAction.fireWeapon1,
          Keys.P);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.fireWeapon2,
          Keys.OemOpenBrackets);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.fireWeapon3,
          Keys.OemCloseBrackets);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.fireWeapon4,
          Keys.OemPipe);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.rotateLeft,
          Keys.J);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.rotateRight,
          Keys.L);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.moveForward,
          Keys.I);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.moveBackward,
          Keys.K);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.moveLeft,
          Keys.U);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.moveRight,
          Keys.O);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.boost,
          Keys.OemSemicolon);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.brake,
          Keys.OemQuotes);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.showScores,
          Keys.OemPlus);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.pause,
          Keys.Escape);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.chat,
          Keys.T);
      imap.Add(evt);

      return imap;
    }// DefaultMapKey4
    /// <summary>
    /// Produces a "default" input mapping for tournament play.
		/// - for inputmap4
    /// </summary>
    /// <returns>A new input map, mapped to the alternate tournmanent keys, 
		/// per inputmap4.</returns>
    public static InputMap DefaultMapKey5()
    {
      // Identical to DefaultMapKey except that weapons 1 to 4 use the top-row digit keys D1 to D4
      // instead of V, B, N and M.
      InputMap imap = new InputMap();

      InputAction evt = InputAction.FromKeys(GameplayAction.fireWeapon1,
          Keys.D1);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.fireWeapon2,
          Keys.D2);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.fireWeapon3,
          Keys.D3);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.fireWeapon4,
          Keys.D4);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.rotateLeft,
          Keys.A);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.rotateRight,
          Keys.D);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.moveForward,
          Keys.W);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.moveBackward,
          Keys.S);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.moveLeft,
          Keys.Q);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.moveRight,
          Keys.E);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.boost,
          Keys.LeftShift); // Shift
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.brake,
          Keys.Space);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.showScores,
          Keys.Tab);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.pause,
          Keys.Escape);
      imap.Add(evt);

      evt = InputAction.FromKeys(GameplayAction.chat,
          Keys.T);
      imap.Add(evt);

      return imap;
    }// DefaultMapKey5

    /// <summary>
    /// Fifteen button bindings. Rotation uses the left thumbstick's directions, and movement uses
    /// the right thumbstick's directions, each treated as a button.
    /// </summary>
    public static InputMap DefaultMapPad()
    {
      // A default mapping for 360 Controller

      InputMap imap = new InputMap();

      InputAction evt = InputAction.FromButtons(GameplayAction.fireWeapon1,
          Buttons.RightTrigger);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.fireWeapon2,
          Buttons.LeftTrigger);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.fireWeapon3,
          Buttons.RightShoulder);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.fireWeapon4,
          Buttons.LeftShoulder);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.rotateLeft,
          Buttons.LeftThumbstickLeft);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.rotateRight,
          Buttons.LeftThumbstickRight);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.moveForward,
          Buttons.RightThumbstickUp);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.moveBackward,
          Buttons.RightThumbstickDown);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.moveLeft,
          Buttons.RightThumbstickLeft);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.moveRight,
          Buttons.RightThumbstickRight);
      imap.Add(evt);

      // Boost and brake are clicks of the thumbsticks themselves, not their directions.
      evt = InputAction.FromButtons(GameplayAction.boost,
          Buttons.RightStick);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.brake,
          Buttons.LeftStick);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.pause,
          Buttons.Start);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.showScores,
          Buttons.X);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.chat,
          Buttons.Y);
      imap.Add(evt);

      return imap;
    }// DefaultMapPad

    /// <summary>
    /// Fourteen bindings with no showScores entry. Face buttons fire weapons, the D-pad moves and
    /// rotates, and the shoulders strafe.
    /// </summary>
    public static InputMap DefaultMapPad2()
    {
      // A default mapping for 360 Controller

      InputMap imap = new InputMap();

      InputAction evt = InputAction.FromButtons(GameplayAction.fireWeapon1,
          Buttons.A);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.fireWeapon2,
          Buttons.B);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.fireWeapon3,
          Buttons.X);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.fireWeapon4,
          Buttons.Y);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.rotateLeft,
          Buttons.DPadLeft);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.rotateRight,
          Buttons.DPadRight);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.moveForward,
          Buttons.DPadUp);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.moveBackward,
          Buttons.DPadDown);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.moveLeft,
          Buttons.LeftShoulder);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.moveRight,
          Buttons.RightShoulder);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.boost,
          Buttons.RightTrigger);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.brake,
          Buttons.LeftTrigger);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.pause,
          Buttons.Start);
      imap.Add(evt);

      // The one keyboard binding in this map: chat is on the Enter key, built with FromKeys rather
      // than FromButtons.
      evt = InputAction.FromKeys(GameplayAction.chat,
          Keys.Enter);
      imap.Add(evt);

      return imap;
    }// DefaultMapPad2

    /// <summary>
    /// A default mapping for 360 Controller
    /// </summary>
    public static InputMap DefaultMapPad3()
    {

      // Only five bindings: A moves forward and B boosts. There are no rotation, weapon, brake or
      // chat bindings.
      InputMap imap = new InputMap();
      // A default mapping for 360 Controller

      InputAction evt = InputAction.FromButtons(GameplayAction.moveForward,
          Buttons.A);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.boost,
          Buttons.B);
      imap.Add(evt);

      // Pause and the two zoom actions come from keyboard keys even in this gamepad preset.
      evt = InputAction.FromKeys(GameplayAction.pause,
         Keys.Pause);
      imap.Add(evt);
      // DefaultMapPad3 and DefaultMapPad5 are the only presets here that bind zoomIn and zoomOut,
      // using the main-row plus and minus keys.
      evt = InputAction.FromKeys(GameplayAction.zoomIn,
         Keys.OemPlus);
      imap.Add(evt);
      evt = InputAction.FromKeys(GameplayAction.zoomOut,
         Keys.OemMinus);
      imap.Add(evt);

      return imap;
    }// DefaultMapPad3
     /// <summary>
     /// produces a default mapping for 360 controller
     /// </summary>
     /// <returns>Input Map for 360 controller</returns>
    public static InputMap DefaultMapPad4()
    {
      // A default mapping for 360 Controller

      InputMap imap = new InputMap();

      // Follows DefaultMapPad2's layout, with these differences: weapons use A, X, B and Y in that
      // order, rotation moves to the right thumbstick, and showScores is on Back.
      InputAction evt = InputAction.FromButtons(GameplayAction.fireWeapon1,
          Buttons.A);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.fireWeapon2,
          Buttons.X);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.fireWeapon3,
          Buttons.B);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.fireWeapon4,
          Buttons.Y);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.rotateLeft,
          Buttons.RightThumbstickLeft);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.rotateRight,
          Buttons.RightThumbstickRight);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.moveForward,
          Buttons.DPadUp);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.moveBackward,
          Buttons.DPadDown);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.moveLeft,
          Buttons.LeftShoulder);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.moveRight,
          Buttons.RightShoulder);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.boost,
          Buttons.RightTrigger);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.brake,
          Buttons.LeftTrigger);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.pause,
          Buttons.Start);
      imap.Add(evt);

      evt = InputAction.FromButtons(GameplayAction.showScores,
          Buttons.Back);
      imap.Add(evt);

      // As in DefaultMapPad2, chat is bound to the keyboard's Enter key.
      evt = InputAction.FromKeys(GameplayAction.chat,
          Keys.Enter);
      imap.Add(evt);

      return imap;
    }// DefaultMapPad4
     /// <summary>
     /// Default input mapping for 360 controller #5
     /// </summary>
     /// <returns>Returns input Map for controller #5</returns>
    public static InputMap DefaultMapPad5()
    {

      // Has no gamepad buttons at all: it holds the same three keyboard bindings as DefaultMapPad3
      // (Pause, OemPlus and OemMinus) without that map's A and B entries.
      InputMap imap = new InputMap();

      InputAction evt = InputAction.FromKeys(GameplayAction.pause,
          Keys.Pause);

      imap.Add(evt);
      evt = InputAction.FromKeys(GameplayAction.zoomIn,
         Keys.OemPlus);
      imap.Add(evt);
      evt = InputAction.FromKeys(GameplayAction.zoomOut,
      Keys.OemMinus);
      imap.Add(evt);

      return imap;
    }// DefaultMapPad5
    #endregion

  }
}
