using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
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

        [Fact]
        public void RefreshedTableIsParsedAndCachedUnderACommaCulture()
        {
            CultureInfo oCulture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // What the background refresh does with a download: a row with only a name cell
                // is skipped, and the score is read and cached in the list's own number format.
                CPUpoint oCPUPoint = new CPUpoint();
                object[] oArgs = { "<TR><TD><A href=x>Alone</A></TD></TR><TR><TD><A href=x>Maker X 100</A></TD><TD>1234.5</TD></TR>", null };
                Assert.True((bool)typeof(CPUpoint).GetMethod("GetCPUList", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(oCPUPoint, oArgs));
                List<CPUpoint.CPUInfo> listInfo = (List<CPUpoint.CPUInfo>)oArgs[1];
                Assert.Single(listInfo);
                Assert.True((bool)typeof(CPUpoint).GetMethod("SAVENewCompareTXT", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(oCPUPoint, new object[] { listInfo, 1 }));

                double dPoint = 0;
                Assert.True(CPUpoint.GetCPUPoint("Maker X 100", ref dPoint));
                Assert.Equal(1234.5, dPoint);
            }
            finally
            {
                CultureInfo.CurrentCulture = oCulture;
            }
        }
    }
}
