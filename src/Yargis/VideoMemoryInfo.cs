/*
 * Holds four fixed video memory figures in bytes, and its ToString shows each one in megabytes.
 * GetTotalMemory adds the dedicated video, dedicated system and shared system figures, and uses
 * the reported figure only when that sum is zero.
 */
using br=Yargis.ByteReplace;
namespace Yargis
{
    internal sealed class VideoMemoryInfo
    {
        private readonly uint reportedMemory;

        private readonly uint dedicatedVideoMemory;

        private readonly uint dedicatedSystemMemory;

        private readonly uint sharedSystemMemory;

        public VideoMemoryInfo(uint reported, uint dedicatedVideo, uint dedicatedSystem, uint sharedSystem)
        {
            reportedMemory = reported;
            dedicatedVideoMemory = dedicatedVideo;
            dedicatedSystemMemory = dedicatedSystem;
            sharedSystemMemory = sharedSystem;
        }

        public uint GetReportedMemory() => reportedMemory;

        public uint GetDedicatedVideoMemory() => dedicatedVideoMemory;

        public uint GetDedicatedSystemMemory() => dedicatedSystemMemory;

        public uint GetSharedSystemMemory() => sharedSystemMemory;

        public uint GetTotalMemory()
        {
            // For example, 512 MB of video, 0 of dedicated system and 256 MB of shared memory
            // total 768 MB; when all three are zero, the reported figure is returned.
            var total = GetDedicatedVideoMemory() + GetDedicatedSystemMemory() + GetSharedSystemMemory();
            return total == 0u ? GetReportedMemory() : total;
        }

        /// <summary>
        /// Each figure is shown in whole megabytes, rounded down by integer division.
        /// </summary>
        public override string ToString() => br.vc(1083430693) + (GetReportedMemory() / 1048576u) + br.vc(1083430859) + (GetDedicatedVideoMemory() / 1048576u) + br.vc(1083430909) +
                   (GetDedicatedSystemMemory() / 1048576u) + br.vc(1083430809) + (GetSharedSystemMemory() / 1048576u) + br.vc(1083430790);
    }
}
