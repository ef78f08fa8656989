using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using PlatformAbility;
using UsbDiagnosisTool.Util;
using Xunit;
using static UsbDiagnosisTool.Controllayer;

namespace UsbDiagnosisTool.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void HostControllerInfoTakesMakerAndDateAndKeepsCaption()
        {
            USB_INFO oInfo = new USB_INFO { strCaption = "xHCI", strDriverVersion = "10.0.1" };

            // The PnP id works without a "PCI\" prefix; caption and driver version are left as the
            // caller set them.
            Assert.True(Api.GetUsb3HostCtrlInfo(0, ref oInfo, false, @"VEN_1B21&DEV_1142&SUBSYS_11421B21&REV_02", false));
            Assert.Equal(HOST_CTRL_MFG.ASMedia, oInfo.eManufacturer);
            Assert.Equal("07-01-2014", oInfo.strRequestVersionDate);
            Assert.Equal("xHCI", oInfo.strCaption);
            Assert.Equal("10.0.1", oInfo.strDriverVersion);
        }

        /// <summary>
        /// The same id gives a generic maker with a fixed date when bIsSure is true, and a chipset
        /// family with its own date when false; an unknown vendor gives Unknown and "".
        /// </summary>
        [Theory]
        [InlineData(@"PCI\VEN_8086&DEV_A12F&SUBSYS_07601028", true, HOST_CTRL_MFG.Intel, "01-01-1000")]
        [InlineData(@"PCI\VEN_8086&DEV_A12F&SUBSYS_07601028", false, HOST_CTRL_MFG.Intel_8_9_100, "05-24-2015")]
        [InlineData(@"PCI\VEN_10DE&DEV_1B80", true, HOST_CTRL_MFG.Unknown, "")]
        public void ManufacturerFollowsThePnpId(string strPnpID, bool bIsSure, HOST_CTRL_MFG eExpected, string strExpectedDate)
        {
            // Non-default starting values prove that both outputs are overwritten, even for
            // Unknown.
            HOST_CTRL_MFG eMFG = HOST_CTRL_MFG.AMD;
            string strDate = null;

            Assert.True(Api.GetManufacturerInfo(strPnpID, ref eMFG, ref strDate, bIsSure));
            Assert.Equal(eExpected, eMFG);
            Assert.Equal(strExpectedDate, strDate);
        }

        [Fact]
        public void PcInfoRefusesAClassNameThatIsNotPlain()
        {
            string strValue = "Name";

            // A class name carrying a where clause is refused, and the value is cleared to ""
            // rather than left unchanged.
            Assert.False(Api.GetPCInfo("Win32_Processor where Name=''", ref strValue, false));
            Assert.Equal("", strValue);
        }

        [Fact]
        public void DisplayCardsAreRatedFromTheScoreList()
        {
            DisplayCardPoint oPoint = new DisplayCardPoint(new List<DisplayCardPoint.DisplayCardInfo>
            {
                new DisplayCardPoint.DisplayCardInfo { strDisplayCardName = "NVIDIA GeForce GTX 1660 SUPER", strPnpid = "" },
                new DisplayCardPoint.DisplayCardInfo { strDisplayCardName = "Microsoft Basic Display Adapter", strPnpid = "" },
            });
            // Results are read straight after this call, in input order. The maker prefix is
            // dropped from the match, and an unmatched card gets null and 0 points.
            oPoint.StartGetDisplayCardInfo();

            Assert.Equal("GeForce GTX 1660 SUPER", oPoint.oResultList[0].strCompatibility);
            Assert.Equal(12700, oPoint.oResultList[0].dDisplayCardPoint);
            Assert.Null(oPoint.oResultList[1].strCompatibility);
            Assert.Equal(0, oPoint.oResultList[1].dDisplayCardPoint);
        }

        [Fact]
        public void EmbeddedResourceIsExtractedOnlyWhenPresent()
        {
            string strDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strDir);
            try
            {
                // "CPUINFO.avr" must be embedded in the assembly; the copy is written under the
                // new file name.
                Assert.True(EmbeddedResourceTool.ExtractEmbeddedResource(strDir, "CPUINFO.avr", "copy.avr"));
                Assert.NotEqual(0, new FileInfo(Path.Combine(strDir, "copy.avr")).Length);

                Assert.False(EmbeddedResourceTool.ExtractEmbeddedResource(strDir, "NOTHING.avr", "none.avr"));
            }
            finally
            {
                Directory.Delete(strDir, true);
            }
        }

        [Fact]
        public void CollectedPlatformInfoLeavesTheCallersList()
        {
            List<USB_INFO> listUsbInfo = new List<USB_INFO> { new USB_INFO { strCaption = "xHCI" } };
            // Creating the instance in a separate method leaves it unreachable here, so any
            // PlatformInfo finalizer runs before the check and must leave the caller's list
            // intact.
            BuildPlatformInfo(listUsbInfo);
            GC.Collect();
            GC.WaitForPendingFinalizers();

            Assert.Single(listUsbInfo);
        }

        /// <summary>
        /// NoInlining keeps the instance confined to that frame, so its lifetime cannot stretch
        /// into the test.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void BuildPlatformInfo(List<USB_INFO> listUsbInfo)
        {
            new PlatformInfo(default(PC_INFO), listUsbInfo);
        }
    }
}
