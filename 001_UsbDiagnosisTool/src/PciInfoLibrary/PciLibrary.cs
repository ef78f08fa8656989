/*
 * Reads motherboard and BIOS identity through WMI, and each method keeps only the first instance
 * its query returns. Both public methods start from empty strings, fill them through GetText and
 * swallow any exception, so a caller always gets a value back. Nothing is kept between calls, so
 * they can be called in any order and repeated.
 */
using System;
using System.Management;

namespace PciInfoLibrary
{
    /// <summary>
    /// Motherboard and BIOS facts from WMI. A value WMI does not give, or a WMI failure, leaves "".
    /// </summary>
    public class PciLibrary
    {
        public struct BaseBoardInfo
        {
            public string strManufacturer;
            public string strProductName;
            public string strVersion;
        }

        public PciLibrary()
        {
        }

        #region === Public Function ===

        /// <summary>
        /// Manufacturer, Product and Version of the first Win32_BaseBoard.
        /// </summary>
        public BaseBoardInfo GetBaseBoard()
        {
            // The fields start as "" so that a query with no rows gives "" rather than null. If an
            // exception is thrown partway, the fields already read keep their values and the rest
            // stay "".
            BaseBoardInfo oInfo = new BaseBoardInfo();
            oInfo.strManufacturer = string.Empty;
            oInfo.strProductName = string.Empty;
            oInfo.strVersion = string.Empty;

            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select Manufacturer, Product, Version from Win32_BaseBoard"))
                {
                    foreach (ManagementObject queryObj in searcher.Get())
                    {
                        oInfo.strManufacturer = GetText(queryObj, "Manufacturer");
                        oInfo.strProductName = GetText(queryObj, "Product");
                        oInfo.strVersion = GetText(queryObj, "Version");
                        // The break keeps only the first board. On a machine that reports two, the
                        // second is never read.
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            return oInfo;
        }

        /// <summary>
        /// SMBIOSBIOSVersion of the first Win32_BIOS (the version the vendor prints, e.g. "1401"),
        /// or its Version when that is blank.
        /// </summary>
        public string GetBiosVersion()
        {
            string strVersion = string.Empty;

            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select SMBIOSBIOSVersion, Version from Win32_BIOS"))
                {
                    foreach (ManagementObject queryObj in searcher.Get())
                    {
                        strVersion = GetText(queryObj, "SMBIOSBIOSVersion");
                        // The fallback runs when SMBIOSBIOSVersion is null, empty or only blanks,
                        // because GetText turns a missing value into "" and a blank value is also
                        // caught here.
                        if (string.IsNullOrWhiteSpace(strVersion))
                        {
                            strVersion = GetText(queryObj, "Version");
                        }
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            return strVersion;
        }

        #endregion === Public Function ===

        /// <summary>
        /// GetText is the one place where a WMI property becomes text. A null property maps to "",
        /// so neither public method ever returns null in a field.
        /// </summary>
        private static string GetText(ManagementObject queryObj, string strProperty)
        {
            object value = queryObj[strProperty];
            return value == null ? string.Empty : value.ToString();
        }
    }
}
