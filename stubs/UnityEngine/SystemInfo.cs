// Stand-in for UnityEngine.SystemInfo: this machine with Unity's null graphics device (nothing is drawn);
// each value can be overridden by the environment variable SYSTEMINFO_<member>, e.g. SYSTEMINFO_systemMemorySize=2048.
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class SystemInfo
    {
        static string Text(string value, [CallerMemberName] string member = null) { return Environment.GetEnvironmentVariable("SYSTEMINFO_" + member) ?? value; }
        static int Number(int value, [CallerMemberName] string member = null) { return int.TryParse(Text(null, member), out int v) ? v : value; }
        static bool Flag(bool value, [CallerMemberName] string member = null) { return bool.TryParse(Text(null, member), out bool v) ? v : value; }

        public static string deviceModel { get { return Text(RuntimeInformation.OSDescription); } }
        public static string deviceName { get { return Text(Environment.MachineName); } }
        public static string processorType
        {
            get
            {
                // Outside Linux this gives only the architecture name, such as X64, not the
                // processor model Unity reports.
                string cpu = File.Exists("/proc/cpuinfo") ? File.ReadLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith("model name")) : null;
                return Text(cpu != null ? cpu.Substring(cpu.IndexOf(':') + 1).Trim() : RuntimeInformation.ProcessArchitecture.ToString());
            }
        }
        public static int processorCount { get { return Number(Environment.ProcessorCount); } }
        /// <summary>
        /// This is the memory the garbage collector may use, which a container limit or a heap hard
        /// limit can make smaller than the physical memory Unity reports.
        /// </summary>
        public static int systemMemorySize { get { return Number((int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024))); } }

        public static string graphicsDeviceName { get { return Text("Null Device"); } }
        public static string graphicsDeviceVendor { get { return Text("Unity Technologies"); } }
        public static string graphicsDeviceVersion { get { return Text("NULL 1.0 [1.0]"); } }
        public static int graphicsDeviceID { get { return Number(0); } }
        public static int graphicsDeviceVendorID { get { return Number(0); } }
        public static int graphicsMemorySize { get { return Number(0); } }
        /// <summary>-1: unknown, as Unity reports it.</summary>
        public static int graphicsPixelFillrate { get { return Number(-1); } }
        public static int graphicsShaderLevel { get { return Number(0); } }
        public static int maxTextureSize { get { return Number(0); } }
        public static int supportedRenderTargetCount { get { return Number(0); } }
        public static int supportsStencil { get { return Number(0); } }
        public static bool supportsAccelerometer { get { return Flag(false); } }
        public static bool supportsGyroscope { get { return Flag(false); } }
        public static bool supportsComputeShaders { get { return Flag(false); } }
        public static bool supportsInstancing { get { return Flag(false); } }
        public static bool supportsRenderTextures { get { return Flag(false); } }
        public static bool supportsShadows { get { return Flag(false); } }
        public static bool supportsVertexPrograms { get { return Flag(false); } }
    }
}
