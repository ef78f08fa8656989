/*
 * Provides static debug-logging helpers. The compiler keeps calls to them only when the calling
 * code is built with TRACE or DEBUG defined. The two LogToFileWithTime overloads each append a
 * timestamped line to a text file: one writes to a path given per call, and the other writes to
 * the path held in strDebugLogFilePath, which must be set first. Both overloads share m_lock, so
 * writes from different threads are serialized.
 */
namespace UsbDiagnosisTool {
    internal sealed class HCDebug {
        /// <summary>
        /// Target of the one-argument LogToFileWithTime. While this is null or not a writable path,
        /// AppendText throws and that log line is silently dropped.
        /// </summary>
        internal static string strDebugLogFilePath {
            get;
            set;
        }
        /// <summary>
        /// Both file overloads share this lock, so concurrent appends never run at the same time.
        /// </summary>
        private static object m_lock = new object();
        [System.Diagnostics.Conditional("TRACE"), System.Diagnostics.Conditional("DEBUG")]
        public static void Log(string msg, params object[] args) {
        }
        [System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("TRACE")]
        public static void Log(object obj) {
        }
        
        [System.Diagnostics.Conditional("TRACE"), System.Diagnostics.Conditional("DEBUG")]
        public static void LogToFileWithTime(string strFilePath, string strMsg) {
            // lockTaken tells the finally block whether Enter actually acquired the lock, so Exit
            // is only called on a monitor this thread holds.
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(UsbDiagnosisTool.HCDebug.m_lock, ref lockTaken);
                using (System.IO.StreamWriter streamWriter = System.IO.File.AppendText(strFilePath)) {
                    // Each line is the local time formatted as yyyy/MM/dd HH:mm:ss, then a tab,
                    // then the message.
                    streamWriter.WriteLine(System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "\t" + strMsg);
                    streamWriter.Close();
                }
            }
            catch (System.Exception) {
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(UsbDiagnosisTool.HCDebug.m_lock);
                }
            }
        }
        
        [System.Diagnostics.Conditional("TRACE"), System.Diagnostics.Conditional("DEBUG")]
        public static void LogToFileWithTime(string strMsg) {
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(UsbDiagnosisTool.HCDebug.m_lock, ref lockTaken);
                using (System.IO.StreamWriter streamWriter = System.IO.File.AppendText(UsbDiagnosisTool.HCDebug.strDebugLogFilePath)) {
                    streamWriter.WriteLine(System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "\t" + strMsg);
                    streamWriter.Close();
                }
            }
            catch (System.Exception) {
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(UsbDiagnosisTool.HCDebug.m_lock);
                }
            }
        }
        internal static string GetCaller() {
            return "";
        }
    }
}
