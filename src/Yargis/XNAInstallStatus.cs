/*
 * Checks whether a type from the XNA GamerServices assembly can be resolved. If it cannot, shows
 * an error box and ends the process with exit code 1.
 */
using System;
using System.Windows.Forms;

namespace Yargis
{
    public static class XNAInstallStatus
    {
        public static void HandleXNANotInstalled()
        {
            if (!IsXNAInstalled())
            {
                MessageBox.Show("XNA version 3.1 is not installed on this computer. Please install it using " +
                    "WindowsUpdate, or visit www.microsoft.com, before trying to launch Yargis again.",
                    "Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                Environment.Exit(1);
            }
        }
        public static bool IsXNAInstalled()
        {
            try
            {
                // With throwOnError false, a missing type yields null; the catch turns other load
                // failures into false as well.
                Type t = Type.GetType("Microsoft.Xna.Framework.GamerServices.SignedInGamer, Microsoft.Xna.Framework.GamerServices, Version=3.1.0.0, Culture=neutral, PublicKeyToken=6d5c3888ef60e27d", false);
                return t != null;
            }
            catch
            {
                return false;
            }
        }
    }
}
