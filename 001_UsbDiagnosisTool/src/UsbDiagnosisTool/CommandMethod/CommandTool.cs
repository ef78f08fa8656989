/*
 * Turns command-line tokens into run options and an ordered list of test actions, and stores test
 * ratings as integer registry values. AnalyticsCommand fills a CommandMode: "s" and "last" set
 * flags, and every other token, or each piece of a '|'-joined token, is matched against the two
 * known action names. WriteRegistry opens or creates a fixed three-level key path under
 * HKCU\Software through CreateAndCreateRegistry. It then writes the PC level there and writes the
 * speed level under a further subkey named after the host-and-port string.
 */
namespace UsbDiagnosisTool.CommandMethod
{
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Parses command-line tokens and stores ratings under HKCU\Software\DorteRo\RECentral 3\U3.
    /// </summary>
    public class CommandTool
    {
        /// <summary>
        /// Starts with silence off, an empty device name and no stop at the last page, then passes
        /// the fields by reference so the other overload fills them. Parsing never assigns the
        /// device name, so it stays empty.
        /// </summary>
        public bool AnalyticsCommand(string[] strCommandLineArray, out CommandMode oCommandMode)
        {
            oCommandMode = new CommandMode {
                bIsSilence = false,
                strDeviceName = "",
                bIsNeedToStopAtLastResultPage = false
            };
            return this.AnalyticsCommand(strCommandLineArray, ref oCommandMode.bIsSilence, ref oCommandMode.bIsNeedToStopAtLastResultPage, ref oCommandMode.strDeviceName, ref oCommandMode.ActionList);
        }

        /// <summary>
        /// Matching is case-insensitive. Example: {"app", "S", "Info|Speed"} sets bIsSilence and
        /// yields [INFO_TEST, SPEED_TEST], returning true.
        /// </summary>
        public bool AnalyticsCommand(string[] strCommandLineArray, ref bool bIsSilence, ref bool bIsNeedToStopAtLastResultPage, ref string strDeviceName, ref List<CommandAction> ActionList)
        {
            try
            {
                // The list is reused after being cleared, or created when null, so it never
                // carries actions from an earlier call.
                if (ActionList != null)
                {
                    ActionList.Clear();
                }
                if (ActionList == null)
                {
                    ActionList = new List<CommandAction>();
                }
                // Element 0 is skipped as the program path, so an array of length 0 or 1 yields no
                // actions and false.
                for (int i = 1; i < strCommandLineArray.Length; i++)
                {
                    string strCommand = strCommandLineArray[i];
                    if (!string.IsNullOrWhiteSpace(strCommand))
                    {
                        if ("s".Equals(strCommand, StringComparison.InvariantCultureIgnoreCase))
                        {
                            bIsSilence = true;
                        }
                        else if ("last".Equals(strCommand, StringComparison.InvariantCultureIgnoreCase))
                        {
                            bIsNeedToStopAtLastResultPage = true;
                        }
                        else if (strCommand.Contains("|"))
                        {
                            foreach (string strAction in strCommand.Split(new char[] { '|' }))
                            {
                                this.AddActionToList(strAction, ref ActionList);
                            }
                        }
                        else
                        {
                            this.AddActionToList(strCommand, ref ActionList);
                        }
                    }
                }
                // Flags alone do not count: "s last" returns false. On an exception, flags already
                // set stay set, but the result is still false.
                if (ActionList.Count > 0)
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Unknown names are dropped silently and duplicates are kept, so action order follows the
        /// tokens exactly.
        /// </summary>
        private void AddActionToList(string strCommand, ref List<CommandAction> ActionList)
        {
            if ("Info".Equals(strCommand, StringComparison.InvariantCultureIgnoreCase))
            {
                ActionList.Add(CommandAction.INFO_TEST);
            }
            else if ("Speed".Equals(strCommand, StringComparison.InvariantCultureIgnoreCase))
            {
                ActionList.Add(CommandAction.SPEED_TEST);
            }
        }

        /// <summary>
        /// Returns false if any key cannot be opened or created, or on any exception. Values
        /// written before such a failure remain.
        /// </summary>
        public bool WriteRegistry(DetectResult oDetectResult)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software", true))
                {
                    if (key == null)
                    {
                        return false;
                    }
                    RegistryKey oFirstKey = null;
                    if (!this.CreateAndCreateRegistry(key, "DorteRo", ref oFirstKey))
                    {
                        return false;
                    }
                    RegistryKey oSecondKey = null;
                    if (!this.CreateAndCreateRegistry(oFirstKey, "RECentral 3", ref oSecondKey))
                    {
                        return false;
                    }
                    RegistryKey oThirdKey = null;
                    if (!this.CreateAndCreateRegistry(oSecondKey, "U3", ref oThirdKey))
                    {
                        return false;
                    }
                    // Each call writes every result known so far, so a later speed call rewrites
                    // the PC level too. UNKNOW_OR_FAIL results leave existing values untouched.
                    if (oDetectResult.eInfoTestResult != TestResult.UNKNOW_OR_FAIL)
                    {
                        oThirdKey.SetValue("PC Level", (int) oDetectResult.eInfoTestResult);
                    }
                    // Speed levels are kept per host-and-port subkey, so different ports keep
                    // separate readings. An empty host-and-port skips the speed value entirely.
                    if ((oDetectResult.eSpeedTestResult != TestResult.UNKNOW_OR_FAIL) && !string.IsNullOrEmpty(oDetectResult.strHostAndPort))
                    {
                        RegistryKey oFourthKey = null;
                        if (!this.CreateAndCreateRegistry(oThirdKey, oDetectResult.strHostAndPort, ref oFourthKey))
                        {
                            return false;
                        }
                        int nSpeedValue = (int) oDetectResult.eSpeedTestResult;
                        oFourthKey.SetValue("Speed Level", nSpeedValue);
                        oFourthKey.Close();
                    }
                    oThirdKey.Close();
                    oSecondKey.Close();
                    oFirstKey.Close();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Opens the subkey writable, or creates it and reopens it writable. On success the caller
        /// owns the returned key and must close it. Any failure, including the thrown exception,
        /// returns false.
        /// </summary>
        public bool CreateAndCreateRegistry(RegistryKey MainKey, string strKeyName, ref RegistryKey refTargetKey)
        {
            try
            {
                refTargetKey = MainKey.OpenSubKey(strKeyName, true);
                if (refTargetKey == null)
                {
                    // The handle from CreateSubKey is closed, and the key is reopened through
                    // OpenSubKey so the returned key is opened writable.
                    MainKey.CreateSubKey(strKeyName).Close();
                    refTargetKey = MainKey.OpenSubKey(strKeyName, true);
                    if (refTargetKey == null)
                    {
                        throw new Exception("Create " + strKeyName + " key fail");
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
