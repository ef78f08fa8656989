using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using UsbDiagnosisTool.CommandMethod;
using Xunit;

namespace UsbDiagnosisTool.Tests
{
    public class CommandModeTests
    {
        static CommandModeTests()
        {
            // Mono keeps HKCU in files under ~/.mono/registry: point it at a fresh folder before the
            // first registry call, so these tests never touch the machine's own.
            string strStore = Path.Combine(Path.GetTempPath(), "UsbDiagnosisTool.Tests.registry");
            // Wiping the folder makes every run start with no levels stored by an earlier run.
            if (Directory.Exists(strStore))
            {
                Directory.Delete(strStore, true);
            }
            // This reaches a private Mono type by reflection. Where that type does not exist,
            // GetType returns null, this line throws, and every test in the class fails.
            typeof(object).Assembly.GetType("Microsoft.Win32.KeyHandler")
                .GetField("user_store", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, strStore);
        }

        [Fact]
        public void CommandLineSelectsActionsSilenceAndLastPage()
        {
            CommandMode oMode;
            // Element 0 is the program path. "Info|Speed" gives two actions in that order, "S"
            // sets silence and "LAST" stops at the last result page.
            bool bResult = new CommandTool().AnalyticsCommand(new[] { "tool.exe", "Info|Speed", "S", "LAST" }, out oMode);

            Assert.True(bResult);
            Assert.Equal(new List<CommandAction> { CommandAction.INFO_TEST, CommandAction.SPEED_TEST }, oMode.ActionList);
            Assert.True(oMode.bIsSilence);
            Assert.True(oMode.bIsNeedToStopAtLastResultPage);
        }

        [Fact]
        public void CommandLineWithoutActionIsNoCommandMode()
        {
            CommandMode oMode;
            // With no action the result is false, yet later flags such as a lowercase "s" are
            // still read.
            Assert.False(new CommandTool().AnalyticsCommand(new[] { "tool.exe", "", "s", "Foo|Bar" }, out oMode));
            Assert.Empty(oMode.ActionList);
            Assert.True(oMode.bIsSilence);

            // The program path in element 0 is never read as an action.
            Assert.False(new CommandTool().AnalyticsCommand(new[] { "Info" }, out oMode));
        }

        [Fact]
        public void ParsingAgainReplacesTheActions()
        {
            bool bSilence = false, bLast = false;
            string strDevice = "";
            // The list starts with INFO_TEST and afterwards holds only SPEED_TEST, so parsing
            // replaces the caller's list rather than appending; lowercase "speed" still matches.
            List<CommandAction> listAction = new List<CommandAction> { CommandAction.INFO_TEST };

            Assert.True(new CommandTool().AnalyticsCommand(new[] { "tool.exe", "speed" }, ref bSilence, ref bLast, ref strDevice, ref listAction));
            Assert.Equal(new List<CommandAction> { CommandAction.SPEED_TEST }, listAction);
        }

        [Fact]
        public void ResultsAreStoredAsLevels()
        {
            // A fresh port name per run means its subkey cannot exist beforehand.
            string strPort = "Port_" + Guid.NewGuid().ToString("N");
            Assert.True(new CommandTool().WriteRegistry(new DetectResult { eInfoTestResult = TestResult.PART_SUPPORT, eSpeedTestResult = TestResult.All_SUPPORT, strHostAndPort = strPort }));

            using (RegistryKey oKey = Registry.CurrentUser.OpenSubKey(@"Software\DorteRo\RECentral 3\U3"))
            {
                // Levels are stored as the int value of TestResult.
                Assert.Equal((int)TestResult.PART_SUPPORT, oKey.GetValue("PC Level"));
                Assert.Equal((int)TestResult.All_SUPPORT, oKey.OpenSubKey(strPort).GetValue("Speed Level"));
            }
        }

        [Fact]
        public void UnknownResultsAndMissingPortLeaveStoredLevels()
        {
            string strPort = "Port_" + Guid.NewGuid().ToString("N");
            CommandTool oTool = new CommandTool();
            Assert.True(oTool.WriteRegistry(new DetectResult { eInfoTestResult = TestResult.NOT_SUPPORT, eSpeedTestResult = TestResult.NOT_SUPPORT, strHostAndPort = strPort }));
            // The count is taken after the first write, so it already includes strPort's subkey.
            int nPortCount = Registry.CurrentUser.OpenSubKey(@"Software\DorteRo\RECentral 3\U3").SubKeyCount;

            // UNKNOW_OR_FAIL writes nothing over an earlier level, yet the call still returns
            // true.
            Assert.True(oTool.WriteRegistry(new DetectResult { eInfoTestResult = TestResult.UNKNOW_OR_FAIL, eSpeedTestResult = TestResult.UNKNOW_OR_FAIL, strHostAndPort = strPort }));
            // An empty port name creates no subkey.
            Assert.True(oTool.WriteRegistry(new DetectResult { eInfoTestResult = TestResult.UNKNOW_OR_FAIL, eSpeedTestResult = TestResult.All_SUPPORT, strHostAndPort = "" }));

            using (RegistryKey oKey = Registry.CurrentUser.OpenSubKey(@"Software\DorteRo\RECentral 3\U3"))
            {
                Assert.Equal((int)TestResult.NOT_SUPPORT, oKey.GetValue("PC Level"));
                Assert.Equal((int)TestResult.NOT_SUPPORT, oKey.OpenSubKey(strPort).GetValue("Speed Level"));
                Assert.Equal(nPortCount, oKey.SubKeyCount);
            }
        }
    }
}
