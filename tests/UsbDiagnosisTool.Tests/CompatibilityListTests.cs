using System;
using System.Collections.Generic;
using System.IO;
using UsbDiagnosisTool.Util;
using Xunit;

namespace UsbDiagnosisTool.Tests
{
    public class CompatibilityListTests
    {
        [Fact]
        public void ShippedListHoldsTheDiagnosedDevice()
        {
            // These asserts tie the test to the exact contents of the list copied next to the test
            // assembly, version "1.0.3".
            UsbCompatiblity oList = UsbCompatiblity.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "platformlimitation.xml"));
            UsbCompatiblity.DeviceList oDevice = oList.GetDeviceList("GC553");

            Assert.Equal("1.0.3", oList.ListVersion);
            Assert.Equal(4, oDevice.devicePlatformLimit.oPlatformLimitationInfo.Count);
            Assert.Contains(oDevice.devicePlatformLimit.oPlatformLimitationInfo, x => x.type == UsbCompatiblity.DisplayCardType.CpuOnly && x.oSupportInfo.Count == 2);
            // Resolution and colour size is width × height × 3, e.g. 3840 × 2160 × 3 = 24,883,200;
            // fps and times is 30 × 6 = 180.
            Assert.Contains(oDevice.speedTestInfo, x => x.lResolutionAndColorSize == 3840L * 2160 * 3 && x.lFpsAndTimes == 30 * 6);
            Assert.True(oDevice.usbLimit.bIsNeedU3);
            Assert.Equal(new[] { "1.16.2.0", "1.16.10.0" }, oDevice.usbLimit.BlackList[0].driverList);
            // A blacklist entry may carry an empty driver list.
            Assert.Empty(oDevice.usbLimit.BlackList[1].driverList);
            Assert.NotEmpty(oDevice.usbLimit.WhiteList);
            Assert.StartsWith("https://", oDevice.urlInfo.strUrlEnUS);
        }

        [Fact]
        public void UnreadableListGivesNoLimits()
        {
            // A missing file gives empty lists, not an exception, but oPlatformLimitationInfo
            // stays null, so readers must check it.
            UsbCompatiblity.DeviceList oDevice = UsbCompatiblity.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "missing.xml")).GetDeviceList("GC553");

            Assert.Null(oDevice.devicePlatformLimit.oPlatformLimitationInfo);
            Assert.Empty(oDevice.speedTestInfo);
            Assert.Empty(oDevice.usbLimit.BlackList);
            Assert.Empty(oDevice.motherBoardLimit.WhiteList);
        }

        [Fact]
        public void DriverVersionIsInListOnlyWhenListed()
        {
            List<string> listDriver = new List<string> { "1.16.2.0", "1.16.10.0" };

            // Surrounding spaces are trimmed before matching; the third argument is true when the
            // list is a deny list.
            Assert.True(UsbCompatiblity.IsInList(listDriver, " 1.16.10.0 ", true));
            Assert.False(UsbCompatiblity.IsInList(listDriver, "1.16.1.0", true));
            Assert.True(UsbCompatiblity.IsInList(listDriver, "1.16.2.0", false));
            // An unknown driver is denied by a deny list and not vouched for by an allow list.
            Assert.True(UsbCompatiblity.IsInList(listDriver, "", true));
            Assert.False(UsbCompatiblity.IsInList(listDriver, null, false));
        }
    }
}
