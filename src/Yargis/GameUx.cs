// The game's registration in the Windows Games Explorer, done through the system's GameUX install helper; where it is missing it fails.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Yargis
{
    public static class GameUx
    {
        /// <summary>GAME_INSTALL_SCOPE: installed for all users.</summary>
        private const int AllUsers = 3;

        [DllImport("GameUXInstallHelper.dll", CharSet = CharSet.Unicode)]
        private static extern int GameExplorerInstallW(string gdfBinPath, string gameInstallPath, int installScope);

        [DllImport("GameUXInstallHelper.dll", CharSet = CharSet.Unicode)]
        private static extern int GameExplorerUninstallW(string gdfBinPath);

        /// <summary>Adds the game (its executable holds the game definition). Returns 0 on success, else an error code.</summary>
        public static int Add()
        {
            string exe = Assembly.GetExecutingAssembly().Location;
            try
            {
                return GameExplorerInstallW(exe, Path.GetDirectoryName(exe), AllUsers);
            }
            catch (DllNotFoundException)
            {
                return 1;
            }
            catch (EntryPointNotFoundException)
            {
                return 1;
            }
        }

        /// <summary>Removes the game. Returns 0 on success, else an error code.</summary>
        public static int Remove()
        {
            try
            {
                return GameExplorerUninstallW(Assembly.GetExecutingAssembly().Location);
            }
            catch (DllNotFoundException)
            {
                return 1;
            }
            catch (EntryPointNotFoundException)
            {
                return 1;
            }
        }
    }
}
