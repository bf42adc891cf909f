using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Yargis;
using Yargis.Components;

namespace HostEditor
{
    // The host editor's part: a window whose panel the game draws into (YargisGame with the panel's
    // handle), a list of an entity's components, each shown by its friendly name, and an Export
    // button that writes the selected component's embedded texture or audio to a file (or says there is
    // nothing to export).
    public class EditorForm : Form
    {
        readonly Panel view = new Panel { Dock = DockStyle.Fill };
        readonly ListBox components = new ListBox { Dock = DockStyle.Right, Width = 240 };
        readonly Button export = new Button { Dock = DockStyle.Bottom, Text = "Export..." };

        /// <summary>
        /// Opens the window and makes the game from the switches given, sized to the panel; once it
        /// has loaded, the list shows the components of the active player's ship.
        /// </summary>
        public EditorForm(string[] args)
        {
            Text = "Host editor";
            ClientSize = new System.Drawing.Size(1040, 600);
            Controls.Add(view);
            Controls.Add(components);
            Controls.Add(export);
            export.Click += (o, e) => ExportSelected();
            Show();

            string[] size = { "windowed", "width", view.Width.ToString(), "height", view.Height.ToString() };
            Game = new YargisGame(new YargisArguments(args.Concat(size).ToArray()), view.Handle);
            Game.LoadContentDone += () => ShowEntity(Global.ActivePlayer.CurrentShip);
        }

        public YargisGame Game { get; private set; }

        public Panel View { get { return view; } }

        public ListBox Components { get { return components; } }

        /// <summary>Lists the entity's components; a component shows as its name and friendly name.</summary>
        public void ShowEntity(Entity entity)
        {
            components.Items.Clear();
            components.Items.AddRange(entity.Components.ToArray());
        }

        /// <summary>What the component's Export property holds (its embedded data), or null if none.</summary>
        static byte[] Embedded(IEntityComponent component)
        {
            PropertyInfo export = component.GetType().GetProperty("Export");
            var data = export == null ? null : (EditorExport)export.GetValue(component, null);
            return data != null && data.HasData ? data.Data : null;
        }

        /// <summary>Writes the component's embedded data to the file; false, writing nothing, if it has none.</summary>
        public static bool Export(IEntityComponent component, string path)
        {
            byte[] data = Embedded(component);
            if (data != null) File.WriteAllBytes(path, data);
            return data != null;
        }

        void ExportSelected()
        {
            var component = components.SelectedItem as IEntityComponent;
            if (component == null) return;
            if (Embedded(component) == null)
            {
                MessageBox.Show(this, "Nothing to export: " + component.Name + " holds no embedded texture or audio.", Text);
                return;
            }
            using (var dialog = new SaveFileDialog { FileName = component.Name })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK) Export(component, dialog.FileName);
            }
        }
    }
}
