// Stand-in for PlazSharp's Checksums (PlazSharp.Network): the game only creates one and calls none of its members.
namespace PlazSharp.Network
{
    public class Checksums
    {
    }
}
