using System.IO;
using System.Linq;
using System.Windows.Forms;
using Yargis;
using Yargis.Components;

namespace HostEditor
{
    // The host editor's part: a window whose panel the game draws into (YargisGame with the panel's
    // handle), a list of an entity's components, each shown by its friendly name, and an Export
    // button that writes the selected component's embedded texture or audio to a file.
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

        /// <summary>Writes what the component's Export property holds (its embedded data) to the file.</summary>
        public static void Export(IEntityComponent component, string path)
        {
            var data = (EditorExport)component.GetType().GetProperty("Export").GetValue(component, null);
            File.WriteAllBytes(path, data.Data);
        }

        void ExportSelected()
        {
            var component = components.SelectedItem as IEntityComponent;
            if (component == null || component.GetType().GetProperty("Export") == null) return;
            using (var dialog = new SaveFileDialog { FileName = component.Name })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK) Export(component, dialog.FileName);
            }
        }
    }
}
