// Stand-in for CoreClasses' Activation (licence check and splash control): the check always refuses.
using System.Drawing;
using System.Windows.Forms;

namespace CoreClasses
{
    public class Activation
    {
        /// <summary>
        /// The caller passes its product details (hidden strings, numbers, an icon, a path and
        /// options); the stand-in keeps none of them, as no licence can pass.
        /// </summary>
        public Activation(string name, int number1, int number2, string text1, Icon icon, string text2,
            string path, string text3, object owner, bool option1, bool option2)
        {
        }

        /// <summary>The licence check. The stand-in always refuses: no key, setting, file or date passes it.</summary>
        public bool Activated()
        {
            return false;
        }

        /// <summary>Shows the splash form again; a plain one is made if none is open.</summary>
        public static void ShowSplash()
        {
            Form splash = Global.frmSplash;
            if (splash != null && !splash.IsDisposed && splash.IsHandleCreated && splash.Visible)
                return;
            Global.frmSplash = SplashForm.ShowThreaded();
        }

        /// <summary>Closes the splash form, if one is open, on the thread that shows it.</summary>
        public static void CloseSplash()
        {
            Form splash = Global.frmSplash;
            if (splash == null || splash.IsDisposed || !splash.IsHandleCreated || !splash.Visible)
                return;
            splash.Invoke(new MethodInvoker(splash.Close));
        }
    }
}
