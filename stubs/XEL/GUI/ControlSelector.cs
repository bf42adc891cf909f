// Stand-in for XEL's control selector (the engine library XEL can't be had): finds controls by a
// CSS-like path such as "Window", "#name", ".group" (or name), "button:hover", "HUD[Name=x]" or
// "GameSetupScreen > LevelDD"; the theme uses the same selectors to pick the controls it styles.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using XEL.GUI.Controls;

namespace XEL.GUI
{
    public class ControlSelector
    {
        /// <summary>Bumped when the tree or a control's state changes, so cached cascades rebuild.</summary>
        internal static int TreeVersion;

        public ControlSelector()
        {
            Groups = new List<string>();
            Flags = new List<string>();
            Attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>The part an ancestor must match (the part before this one in the path), or null.</summary>
        internal ControlSelector Ancestor { get; set; }

        /// <summary>A type name (or, leniently, a name or group); null matches any control.</summary>
        internal string Type { get; set; }
        internal string Name { get; set; }
        internal List<string> Groups { get; private set; }

        /// <summary>One group to match.</summary>
        public string Group
        {
            get { return Groups.FirstOrDefault(); }
            set { Groups.Clear(); if (!string.IsNullOrEmpty(value)) Groups.Add(value); }
        }

        /// <summary>States after ':' (hover, active, checked, disabled, focus, selected) or groups.</summary>
        public List<string> Flags { get; set; }
        internal Dictionary<string, string> Attributes { get; private set; }

        public static implicit operator ControlSelector(string text) { return Parse(text); }

        public static ControlSelector Parse(string text)
        {
            ControlSelector last = null;
            string[] parts = (text ?? string.Empty).Replace(">", " ").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string part in parts)
            {
                ControlSelector sel = ParsePart(part);
                sel.Ancestor = last;
                last = sel;
            }
            return last ?? new ControlSelector();
        }

        private static ControlSelector ParsePart(string part)
        {
            var sel = new ControlSelector();
            int i = 0;
            while (i < part.Length)
            {
                char kind = part[i];
                if (kind == '[')
                {
                    int end = part.IndexOf(']', i);
                    if (end < 0) end = part.Length;
                    string[] kv = part.Substring(i + 1, end - i - 1).Split('=');
                    sel.Attributes[kv[0].Trim()] = kv.Length > 1 ? kv[1].Trim().Trim('"', '\'') : null;
                    i = end + 1;
                    continue;
                }
                int start = (kind == '#' || kind == '.' || kind == ':') ? i + 1 : i;
                int stop = start;
                while (stop < part.Length && "#.:[".IndexOf(part[stop]) < 0) stop++;
                string word = part.Substring(start, stop - start);
                if (kind == '#') sel.Name = word;
                else if (kind == '.') { if (word.Length > 0) sel.Groups.Add(word); }
                else if (kind == ':') { if (word.Length > 0) sel.Flags.Add(word); }
                else if (word != "*") sel.Type = word;
                i = stop;
            }
            return sel;
        }

        /// <summary>The first control (the root itself or below it, in tree order) the selector matches.</summary>
        public Control Get(Control root)
        {
            if (root == null) return null;
            return root.GetAllControls().FirstOrDefault(Matches);
        }

        /// <summary>The last control (the one added last, on top) the selector matches.</summary>
        public Control GetReverse(Control root)
        {
            if (root == null) return null;
            return root.GetAllControls().LastOrDefault(Matches);
        }

        /// <summary>True when the control matches this part and its ancestors match the parts before.</summary>
        internal bool Matches(Control control)
        {
            if (!MatchesPart(control)) return false;
            if (Ancestor == null) return true;
            for (Control p = control.Parent; p != null; p = p.Parent)
            {
                if (Ancestor.Matches(p)) return true;
            }
            return false;
        }

        private bool MatchesPart(Control c)
        {
            if (Type != null && !IsType(c, Type) && !Same(c.Name, Type) && !HasGroup(c, Type)) return false;
            if (Name != null && !Same(c.Name, Name)) return false;
            foreach (string g in Groups)
            {
                if (!HasGroup(c, g) && !Same(c.Name, g)) return false;
            }
            if (Flags != null)
            {
                foreach (string f in Flags)
                {
                    if (!HasState(c, f) && !HasGroup(c, f)) return false;
                }
            }
            foreach (var a in Attributes)
            {
                string value;
                switch (a.Key.ToLowerInvariant())
                {
                    case "name": value = c.Name; break;
                    case "group": if (HasGroup(c, a.Value)) continue; value = c.Group; break;
                    case "text": value = c.Text; break;
                    default: object rule = c.Style.Get(a.Key); value = rule == null ? null : rule.ToString(); break;
                }
                if (a.Value == null ? value == null : !Same(value, a.Value)) return false;
            }
            return true;
        }

        private static bool Same(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

        private static bool IsType(Control c, string type)
        {
            for (Type t = c.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (t.Name.StartsWith(type, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

        internal static bool HasGroup(Control c, string group)
        {
            if (string.IsNullOrEmpty(c.Group) || string.IsNullOrEmpty(group)) return false;
            return c.Group.Split(' ').Any(g => Same(g, group));
        }

        private static bool HasState(Control c, string state)
        {
            switch (state.ToLowerInvariant())
            {
                case "hover": return c.State != ClickState.NotClicked;
                case "active":
                case "down": return c.State == ClickState.MouseDown;
                case "checked": return c is ICheckable && ((ICheckable)c).IsChecked;
                case "disabled": return !c.Enabled;
                case "enabled": return c.Enabled;
                case "focus": return Control.GUI != null && Control.GUI.FocusHolder == c;
                case "selected": return c.IsSelected;
                default: return false;
            }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            if (Ancestor != null) sb.Append(Ancestor).Append(Control.Interchange);
            if (Type != null) sb.Append(Type);
            if (Name != null) sb.Append('#').Append(Name);
            foreach (string g in Groups) sb.Append('.').Append(g);
            if (Flags != null) foreach (string f in Flags) sb.Append(':').Append(f);
            foreach (var a in Attributes) sb.Append('[').Append(a.Key).Append('=').Append(a.Value).Append(']');
            return sb.ToString();
        }
    }

    /// <summary>A control with a checked state (check boxes and toggle buttons).</summary>
    public interface ICheckable
    {
        bool IsChecked { get; set; }
    }
}
