/*
 * Defines the data shapes for describing a Windows installation: an enum of known editions and a
 * struct that groups collected details. Each named enum member except Init carries a Description
 * attribute whose text can be read through System.ComponentModel for display. OsInfo pairs string
 * details and a bitness flag with one enum tag.
 */
using System;
using Microsoft.Win32;
using System.ComponentModel;
using System.Management;

namespace PlatformAbility
{
    public enum OS_ENUM
    {
        /// <summary>
        /// Init is -1, below every named edition, and has no Description text.
        /// </summary>
        Init                             = -1,

        [Description("Windows 2000")]
        Windows_2000                     = 50000,
        [Description("Windows 2000 SP1")]
        Windows_2000_SP1                 = 50001,
        [Description("Windows 2000 SP2")]
        Windows_2000_SP2                 = 50002,
        [Description("Windows 2000 SP3")]
        Windows_2000_SP3                 = 50003,
        [Description("Windows 2000 SP4")]
        Windows_2000_SP4                 = 50004,

        [Description("Windows XP Home")]
        Windows_XP_Home                  = 51010,
        [Description("Windows XP Home SP1")]
        Windows_XP_Home_SP1              = 51011,
        [Description("Windows XP Home SP2")]
        Windows_XP_Home_SP2              = 51012,

        [Description("Windows XP Professional")]
        Windows_XP_Professional          = 51020,
        [Description("Windows XP Professional SP1")]
        Windows_XP_Professional_SP1      = 51021,
        [Description("Windows XP Professional SP2")]
        Windows_XP_Professional_SP2      = 51022,
        [Description("Windows XP Professional SP3")]
        Windows_XP_Professional_SP3      = 51023,

        [Description("Windows Vista 32bit")]
        Windows_Vista32                  = 60000,
        [Description("Windows Vista 64bit")]
        Windows_Vista64                  = 60100,

        [Description("Windows 7 32bit")]
        Windows_7_32                    = 61000,
        [Description("Windows 7 64bit")]
        Windows_7_64                    = 61100,

        [Description("Windows 8 32bit")]
        Windows_8_32                    = 62000,
        [Description("Windows 8 64bit")]
        Windows_8_64                    = 62100,

        [Description("Windows 10 32bit")]
        Windows_10_32                   = 100000,
        [Description("Windows 10 64bit")]
        Windows_10_64                   = 100100,

        /// <summary>
        /// Other is the largest value, one above Windows_10_64.
        /// </summary>
        [Description("Other")]
        Other                           = 100101
    }
    /// <summary>
    /// Being a struct, each copy holds its own fields, so changes to a copy are not seen by the
    /// original.
    /// </summary>
    public struct OsInfo
    {
        public String strException;
        public bool bIsX64;
        public String strOsFormatName;
        public String strOsProductName;
        public String strBuild;
        public String strReleaseId;
        public String strCsdVersion;
        /// <summary>
        /// A default OsInfo has eTag 0, which matches no member, not even Init.
        /// </summary>
        public OS_ENUM eTag;
    }
}
