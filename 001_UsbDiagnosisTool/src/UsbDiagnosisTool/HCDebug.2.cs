/*
 * Debug logging helpers whose calls are compiled in only when DEBUG or TRACE is defined. The two
 * Log overloads have empty bodies. LogToFileWithTime appends one timestamped line to a file,
 * serialized across threads by a static lock, and routes any exception to Log instead of throwing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Diagnostics;
using System.IO;

namespace UsbDiagnosisTool
{
    internal sealed class HCDebug
    {
        /// <summary>
        /// With Conditional, calls and their argument evaluation are removed from callers built
        /// without DEBUG or TRACE.
        /// </summary>
        [Conditional( "DEBUG" )]
        [Conditional( "TRACE" )]
        public static void Log( string msg, params object[] args )
        {
        }

        [Conditional( "DEBUG" )]
        [Conditional( "TRACE" )]
        public static void Log( object obj )
        {
        }

        internal static string strDebugLogFilePath
        {
            get;
            set;
        }
        /// <summary>
        /// One shared lock for every file write, so concurrent lines do not interleave.
        /// </summary>
        static Object m_lock = new Object();

        [Conditional("DEBUG")]
        [Conditional("TRACE")]
        static public void LogToFileWithTime(string strFilePath, string strMsg)
        {
            lock (m_lock)
            {
                try
                {
                    using (StreamWriter streamWriter = File.AppendText(strFilePath))
                    {
                        // Line layout is the local time as yyyy/MM/dd HH:mm:ss, a tab, then the
                        // message.
                        streamWriter.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "\t" + strMsg);
                        streamWriter.Close();
                    }
                }
                catch (Exception ex)
                {
                    // The exception is swallowed so that a logging failure never reaches the
                    // caller.
                    HCDebug.Log("error:" + ex);
                }
            }
        }

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        internal static string GetCaller( )
        {
            return "";
        }
    }
}
