using System;
using System.IO;
using System.Net;
using CPUPOINT;
using Xunit;

namespace UsbDiagnosisTool.Tests
{
    /// <summary>
    /// No network (a proxy on a closed local port) and no cache: the score comes from the list
    /// embedded in the program.
    /// </summary>
    public class CpuPointTests : IDisposable
    {
        public CpuPointTests()
        {
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
            DeleteCache();
        }

        public void Dispose()
        {
            DeleteCache();
        }

        private static void DeleteCache()
        {
            File.Delete(Path.GetTempPath() + "CPUINFO.avr");
            File.Delete(Path.GetTempPath() + "CPUINFO_BACK.avr");
        }

        [Fact]
        public void ProcessorIsRatedFromTheEmbeddedList()
        {
            CPUpoint oCPUPoint = new CPUpoint("Intel(R) Core(TM) i5-10400 CPU @ 2.90GHz");
            oCPUPoint.StartGetCPUInfo();

            Assert.Equal(12300, oCPUPoint.oResult.dCPUPoint);
            Assert.True(File.Exists(Path.GetTempPath() + "CPUINFO.avr"));
        }

        [Fact]
        public void ListNameMatchesExactlyAndWmiNameByItsBestPartialMatch()
        {
            double dPoint = 0;
            Assert.True(CPUpoint.GetCPUPoint("Intel Core i7-8700K @ 3.70GHz", ref dPoint));
            Assert.Equal(13800, dPoint);

            // "8-Core" and "Processor" match no word of the entry, so it is not an exact match.
            Assert.True(CPUpoint.GetCPUPoint("AMD Ryzen 7 3700X 8-Core Processor", ref dPoint));
            Assert.Equal(22700, dPoint);
        }
    }
}
