// Stand-in for PlazSharp's ClientMessageReceived delegate (PlazSharp.Network.Helpers).
namespace PlazSharp.Network.Helpers
{
    /// <summary>A message arrived at a client: its bytes are buffer[offset .. offset+count).</summary>
    public delegate void ClientMessageReceived(byte[] buffer, int offset, int count);
}
