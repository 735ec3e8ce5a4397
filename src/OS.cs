using System.Runtime.InteropServices;

namespace QuaraNo.Common.IO
{
    public static class OS
    {
        public enum RunningOS
        {
            Windows,
            Linux,
            macOS,
        }

        /// <summary>
        /// The system this process runs on; any system that is neither Windows nor macOS counts as Linux.
        /// </summary>
        public static RunningOS Current =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RunningOS.Windows
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RunningOS.macOS
            : RunningOS.Linux;
    }
}
