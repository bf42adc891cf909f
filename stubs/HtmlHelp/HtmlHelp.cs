// Stand-in for hh.exe, the Windows HTML Help viewer, a host program these machines lack: started on
// "<help file>::/<topic>", it opens a small window showing that help file and topic (or that it
// cannot open the file) and does no more.
using System;
using System.IO;
using System.Windows.Forms;

namespace HtmlHelp
{
    static class Viewer
    {
        [STAThread]
        static void Main(string[] args)
        {
            string request = string.Join(" ", args);
            int topic = request.IndexOf("::/");
            string file = topic < 0 ? request : request.Substring(0, topic);
            var label = new Label { Dock = DockStyle.Fill, Text = File.Exists(file)
                ? "Help file: " + file + "\nTopic: " + (topic < 0 ? "(none)" : request.Substring(topic + 3))
                : "Cannot open the file: " + file };
            Application.Run(new Form { Text = "HTML Help", Width = 480, Height = 120, Controls = { label } });
        }
    }
}
