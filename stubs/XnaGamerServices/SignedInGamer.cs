// Stand-in for XNA's GamerServices assembly, version 3.1, whose SignedInGamer type the game looks up by name
// to see that XNA is installed (XNAInstallStatus); the game uses nothing else of it.
[assembly: System.Reflection.AssemblyVersion("3.1.0.0")]

namespace Microsoft.Xna.Framework.GamerServices
{
    public class SignedInGamer
    {
    }
}
