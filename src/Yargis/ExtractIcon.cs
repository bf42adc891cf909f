// The game's helper that takes the icon shown for a file (the game's own executable) for its windows.
using System;
using System.Drawing;

namespace Yargis
{
    public sealed class ExtractIcon : IDisposable
    {
        public ExtractIcon(string path)
        {
            Icon = Icon.ExtractAssociatedIcon(path);
        }

        /// <summary>The file's icon; null after Dispose.</summary>
        public Icon Icon { get; private set; }

        public void Dispose()
        {
            if (Icon != null)
            {
                Icon.Dispose();
                Icon = null;
            }
        }
    }
}
