// Stand-in for XEL's control events (the engine library XEL can't be had): named lists of handlers
// (each also a property, so `Events = { OnDestroy = ... }` and += both work);
// the GUI manager raises them from the mouse and keyboard, the game by name through Invoke.
using System.Collections.Generic;

namespace XEL.GUI.Controls
{
    /// <summary>The names of the events, for Control.On.</summary>
    public static class EventType
    {
        public const string OnLeftClick = "LeftClick";
        public const string OnDoubleLeftClick = "DoubleLeftClick";
        public const string OnSelectItem = "SelectItem";
        public const string OnUpdate = "Update";
    }

    public class ControlEvents
    {
        private readonly Dictionary<string, ControlEventHandler> handlers = new Dictionary<string, ControlEventHandler>();

        /// <summary>
        /// One key per event whatever the spelling: "OnLeftClick", "onLeftClick", "LeftClick" and
        /// "ControlEvent_Left_Up" are the same event; "DropIn" is the catch-drop event.
        /// </summary>
        internal static string Key(string name)
        {
            string k = name.Replace("_", "").ToLowerInvariant();
            if (k.StartsWith("controlevent")) k = k.Substring("controlevent".Length);
            if (k.StartsWith("on")) k = k.Substring(2);
            switch (k)
            {
                case "leftup": return "leftclick";
                case "dropin": return "catchdrop";
                default: return k;
            }
        }

        public string LeftClickEvent { get { return EventType.OnLeftClick; } }

        public void Add(string name, ControlEventHandler handler)
        {
            Set(name, Get(name) + handler);
        }

        public void Remove(string name, ControlEventHandler handler)
        {
            Set(name, Get(name) - handler);
        }

        /// <summary>Drops every handler of the event.</summary>
        public void Clear(string name) { handlers.Remove(Key(name)); }

        private ControlEventHandler Get(string name)
        {
            ControlEventHandler list;
            handlers.TryGetValue(Key(name), out list);
            return list;
        }

        private void Set(string name, ControlEventHandler list) { handlers[Key(name)] = list; }

        internal bool Has(string name) { return Get(name) != null; }

        /// <summary>Runs the event's handlers with the given control.</summary>
        public void Invoke(string name, Control sender)
        {
            ControlEventHandler list = Get(name);
            if (list != null) list(sender);
        }

        public ControlEventHandler OnLeftClick { get { return Get("LeftClick"); } set { Set("LeftClick", value); } }
        public ControlEventHandler OnRightClick { get { return Get("RightClick"); } set { Set("RightClick", value); } }
        public ControlEventHandler OnDoubleLeftClick { get { return Get("DoubleLeftClick"); } set { Set("DoubleLeftClick", value); } }
        public ControlEventHandler OnMouseLeftDown { get { return Get("MouseLeftDown"); } set { Set("MouseLeftDown", value); } }
        public ControlEventHandler OnMouseEnter { get { return Get("MouseEnter"); } set { Set("MouseEnter", value); } }
        public ControlEventHandler OnMouseExit { get { return Get("MouseExit"); } set { Set("MouseExit", value); } }
        public ControlEventHandler OnKeyPress { get { return Get("KeyPress"); } set { Set("KeyPress", value); } }
        public ControlEventHandler OnKeyDown { get { return Get("KeyDown"); } set { Set("KeyDown", value); } }
        public ControlEventHandler OnUpdate { get { return Get("Update"); } set { Set("Update", value); } }
        public ControlEventHandler OnDestroy { get { return Get("Destroy"); } set { Set("Destroy", value); } }
        public ControlEventHandler OnUnFocus { get { return Get("UnFocus"); } set { Set("UnFocus", value); } }
        public ControlEventHandler OnCheckChanged { get { return Get("CheckChanged"); } set { Set("CheckChanged", value); } }
        public ControlEventHandler OnSelectItem { get { return Get("SelectItem"); } set { Set("SelectItem", value); } }
        public ControlEventHandler OnStartDrag { get { return Get("StartDrag"); } set { Set("StartDrag", value); } }
        public ControlEventHandler OnDrop { get { return Get("Drop"); } set { Set("Drop", value); } }
        public ControlEventHandler OnCatchDrop { get { return Get("CatchDrop"); } set { Set("CatchDrop", value); } }
        public ControlEventHandler OnCancelDrag { get { return Get("CancelDrag"); } set { Set("CancelDrag", value); } }
        public ControlEventHandler OnDialogResponse { get { return Get("DialogResponse"); } set { Set("DialogResponse", value); } }
    }
}
