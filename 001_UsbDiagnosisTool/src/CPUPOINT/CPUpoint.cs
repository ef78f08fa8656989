/*
 * Rates a CPU by name. It loads a list of name/score pairs, finds the entry whose words best match
 * the given name, and returns that entry's score, or a negative code on failure. The list comes
 * from an AES-encrypted cache file in the temp folder. When no cache exists, the list is
 * downloaded and parsed from a web page's HTML tables, and if the download fails, a copy embedded
 * in the assembly is extracted instead. Each call that finds the cache also starts a background
 * thread that downloads a fresh list into a second file, which the next call swaps in over the
 * first.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Text.RegularExpressions;
using System.Net;
using System.Reflection;
using System.Collections.Generic;
using System.Globalization;

namespace CPUPOINT
{
    public class CPUpoint
    {
        #region Variables
        
        /// <summary>
        /// NOFOUND_OR_UNKNOW_ERROR is what StartGetCPUInfo stores when rating throws. Callers such
        /// as the static GetCPUPoint treat any negative result as a failure rather than a score.
        /// </summary>
        public enum CPUCompareResult
        {
            SUCCESS = 0,
            GET_EMBED_RESOURCE_ERROR = -1,
            HTML_SPLITTING_ERROR = -2,
            GET_CPU_INFOLIST_ERROR = -3,
            SAVE_TMP_ERROR = -4,
            NOFOUND_OR_UNKNOW_ERROR = -5
        }

        /// <summary>
        /// Pairs a name with its score. As a struct, its default value has a null name, which the
        /// matching method uses to tell whether any entry was chosen.
        /// </summary>
        public struct CPUInfo
        {
            public string strCPUName;
            public double dCPUPoint;
        }

        private enum StateFront
        {
            Success = 0,
            FailAndWait = 1
        }

        /// <summary>
        /// Set by StartGetCPUInfo: the name given to the constructor and its score or negative code.
        /// </summary>
        public CPUInfo oResult;

        /// <summary>
        /// Name rated by StartGetCPUInfo; it stays null when the parameterless constructor is used.
        /// </summary>
        private string m_strCPUName;
        #endregion

        #region Constructor
        public CPUpoint()
        {
        }

        public CPUpoint(string _strUserCPUName)
        {
            m_strCPUName = _strUserCPUName;
        }
        #endregion

        #region StaticFunctions
        /// <summary>
        /// Rates a name with a fresh instance. ResultPoint receives the score or the negative code,
        /// and the return value is false for a negative code. If rating throws, the method returns
        /// false and ResultPoint keeps the caller's value.
        /// </summary>
        public static bool GetCPUPoint(string _strUserCPUName, ref double ResultPoint)
        {
            double nGetCPUPoint = 0;
            try
            {
                CPUpoint cCPUpoint = new CPUpoint();
                nGetCPUPoint = cCPUpoint.StartGettingCPUInfo(_strUserCPUName);
                ResultPoint = nGetCPUPoint;
                if (nGetCPUPoint < 0) return false;
                return true;
            }
            catch 
            {
                return false;
            } 
        }
        #endregion

        #region PublicFunctions
        /// <summary>
        /// Rates the constructor's name into oResult. dCPUPoint takes StartGettingCPUInfo's value
        /// unchanged, negative codes included; an exception gives NOFOUND_OR_UNKNOW_ERROR.
        /// </summary>
        public void StartGetCPUInfo()
        {
            oResult = new CPUInfo();
            oResult.strCPUName = m_strCPUName;
            try
            {
                oResult.dCPUPoint = StartGettingCPUInfo(m_strCPUName);
            }
            catch
            {
                oResult.dCPUPoint = (double)CPUCompareResult.NOFOUND_OR_UNKNOW_ERROR;
            }
        }

        /// <summary>
        /// Last refresh thread started. It is read and replaced only under lock(this), so a new
        /// request can abort a refresh that is still running before starting its own.
        /// </summary>
        Thread ThreadGetInfo;
        /// <summary>
        /// Starts a background refresh. The thread downloads the page, extracts the table bodies,
        /// parses the rows and writes them to CPUINFO_BACK.avr (type 2), leaving CPUINFO.avr
        /// untouched; StartGettingCPUInfo swaps the backup in on its next call. Any failing step
        /// ends the thread without a report, and the outer catch swallows errors from starting it.
        /// </summary>
        public void GetInfoInBackground()
        {
            try
            {
                lock (this)
                {
                    if (ThreadGetInfo != null)
                    {
                        if (ThreadGetInfo.IsAlive)
                        {
                            ThreadGetInfo.Abort();
                            ThreadGetInfo = null;
                        }
                    }
                    #region Background Thread
                    ThreadGetInfo = new Thread(() =>
                      {
                          string strHTMLBody = "";

                          if (GetWebString(ref strHTMLBody))
                          {
                              string strCPUBody = SplitTBODYInfo(strHTMLBody);

                              if (string.IsNullOrEmpty(strCPUBody))
                              {
                                  return;
                              }

                              List<CPUpoint.CPUInfo> _listNewGeneralInfo;
                              if (!GetCPUList(strCPUBody, out _listNewGeneralInfo))
                              {
                                  return;
                              }

                              if (!SAVENewCompareTXT(_listNewGeneralInfo, 2))
                              {
                                  return;
                              }
                          }
                      }
                    );
                    #endregion

                    // A background thread does not keep the process alive, so a refresh still
                    // running at exit is dropped and its backup file may not be written.
                    ThreadGetInfo.IsBackground = true;
                    ThreadGetInfo.Start();
                }
            }
            catch
            {
            }
        }
        #endregion

        #region PrivateFunctions

        

        /// <summary>
        /// Returns the score of the best-matching entry, or a negative code. The codes are: -1, the
        /// embedded list could not be extracted; -2 or -7, the extracted or cached file could not
        /// be read; -3, the page held fewer than two table bodies; -4, GetCPUList reported failure;
        /// -5, the new list could not be saved; -6, no entry matched. Exceptions the helpers do not
        /// catch propagate to the public callers, which catch them.
        /// </summary>
        double StartGettingCPUInfo(string _strUserCPUName)
        {
            List<CPUpoint.CPUInfo> _listGeneralInfo = new List<CPUpoint.CPUInfo>();
            string strHTMLBody = "";

            bool bIsGeneralExists = false;
            bool bIsBackGeneralExists = false;

            //TMP File Check
            #region TMP File Check
            bIsGeneralExists = File.Exists(Path.GetTempPath() + "CPUINFO.avr");
             bIsBackGeneralExists = File.Exists(Path.GetTempPath() + "CPUINFO_BACK.avr");

            // Both files being present means a refresh has written a backup since the cache was
            // last read, so the backup replaces the cache. If the delete fails, the catch leaves
            // the old cache in use and the backup stays in place for a later call.
            if (bIsGeneralExists && bIsBackGeneralExists)
            {
                //Try Restore CPUINFO.avr
                try
                {
                    // The delete must come first because File.Move fails when the target file
                    // already exists.
                    File.Delete(Path.GetTempPath() + "CPUINFO.avr");
                    if (!File.Exists(Path.GetTempPath() + "CPUINFO.avr"))
                    {
                        File.Move(Path.GetTempPath() + "CPUINFO_BACK.avr", Path.GetTempPath() + "CPUINFO.avr");
                    }
                }
                catch
                {
                }
            }
            #endregion

            //TMP File Check
            #region TMP File Check
            bIsGeneralExists = File.Exists(Path.GetTempPath() + "CPUINFO.avr");
            bIsBackGeneralExists = File.Exists(Path.GetTempPath() + "CPUINFO_BACK.avr");
            #endregion

            #region File Exists
            // Existence is re-read because the swap above may have moved the files or failed to.
            // With a cache, this call reads the list from disk at once; the fresh download only
            // lands in the backup, so this call still uses the older data.
            if (bIsGeneralExists)
            {
                //Do Background Get The New CPU Info
                GetInfoInBackground();

                if (!GetOldCompareTXT(out _listGeneralInfo))
                {
                    return -7;
                }
            }
            #endregion

            #region File No Exists
            // Without a cache, this call blocks on the download and writes the parsed list
            // straight to CPUINFO.avr (type 1). If the page cannot be fetched, the embedded copy
            // is extracted into the temp folder as the cache and read back.
            if (!bIsGeneralExists)
            {
                if (GetWebString(ref strHTMLBody))
                {

                    //Update Newest CPU Info
                    #region Download Current CPU Info
                    string strCPUBody = SplitTBODYInfo(strHTMLBody);

                    if (string.IsNullOrEmpty(strCPUBody))
                    {
                        return -3;
                    }

                    if (!GetCPUList(strCPUBody, out _listGeneralInfo))
                    {
                        return -4;
                    }

                    if (!SAVENewCompareTXT(_listGeneralInfo, 1))
                    {
                        return -5;
                    }
                    #endregion

                }
                else
                {
                    //Extract Embed File
                    if (!ExtractEmbeddedResource(Path.GetTempPath(), "CPUINFO.avr"))
                    {
                        return -1;
                    }

                    if (!GetOldCompareTXT(out _listGeneralInfo))
                    {
                        return -2;
                    }

                }

            }
            #endregion

            CPUInfo _result = new CPUInfo();
            // False here means the list is empty or no entry shares a word with the name.
            if (!GetCPUPoint(_strUserCPUName, _listGeneralInfo, ref _result))
            {
                return -6;
            }

            return _result.dCPUPoint;
        }

        

        #region TMPFILE FUNCTION
        /// <summary>
        /// Get Old Compare TXT
        /// </summary>
        /// <param name="_list"></param>
        /// <returns></returns>
        bool GetOldCompareTXT(out List<CPUpoint.CPUInfo> _list)
        {
            // The list is created before any read, so the caller gets a non-null list on every
            // return, even false. A missing file yields true with an empty list, which matching
            // later reports as -6.
            _list = new List<CPUpoint.CPUInfo>();

            try
            {
                if (File.Exists(Path.GetTempPath() + "CPUINFO.avr"))
                {
                    //讀取帶enc的cpu原始資料
                    var decrypt = aesDecrypt(Path.GetTempPath() + "CPUINFO.avr");
                    // Decryption errors throw, and the catch below turns them into false.
                    string strOriginString = Encoding.ASCII.GetString(decrypt);
                    if (strOriginString.Length <= 0)
                    {
                        return false;
                    }

                    // Splitting on ',' gives an empty first piece for the leading separator, which
                    // is skipped. For ",A<1.5>", the piece "A<1.5>" splits on '<' into "A" and
                    // "1.5>", and the text before '>' is read as 1.5 in the invariant culture. A
                    // piece without '<' or with an unparsable score throws, so one bad entry makes
                    // the whole read return false.
                    foreach (string strCurrentCPUawINFO in strOriginString.Split(char.Parse(",")))
                    {
                        if (!string.IsNullOrEmpty(strCurrentCPUawINFO))
                        {
                            //組Array
                            CPUpoint.CPUInfo _cpuInfo = new CPUpoint.CPUInfo();
                            string[] sListString = strCurrentCPUawINFO.Split(new char[] { '<' });

                            _cpuInfo.strCPUName = sListString[0];
                            _cpuInfo.dCPUPoint = double.Parse(sListString[1].Split(new char[] { '>' })[0], CultureInfo.InvariantCulture);
                            _list.Add(_cpuInfo);
                        }
                    }
                }
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Save New Compare TXT    
        /// </summary>
        /// <param name="_list"></param>
        /// <returns></returns>
        bool SAVENewCompareTXT(List<CPUInfo> _list, int n_Type = 1)
        {
            try
            {
                // Each entry becomes ",name<score>", e.g. two entries give ",A<1.5>,B<2>". The
                // score is written with '.' whatever the culture, so it never holds the ','
                // separator. Encoding.ASCII turns non-ASCII characters in names into '?'.
                string strWriteString = "";
                foreach (CPUInfo _cpuInfo in _list)
                {
                    strWriteString += ("," + _cpuInfo.strCPUName + "<" + _cpuInfo.dCPUPoint.ToString(CultureInfo.InvariantCulture) + ">");
                }

                // n_Type picks the target: 1 overwrites the cache CPUINFO.avr, and 2 writes the
                // backup CPUINFO_BACK.avr that the next StartGettingCPUInfo swaps in. Any other
                // value writes nothing and returns false.
                if (n_Type == 1)
                {
                    aesEncrypt(Encoding.ASCII.GetBytes(strWriteString), Path.GetTempPath() + "CPUINFO.avr");
                }
                else if (n_Type == 2)
                {
                    aesEncrypt(Encoding.ASCII.GetBytes(strWriteString), Path.GetTempPath() + "CPUINFO_BACK.avr");
                }
                else
                {
                    return false;
                }

                return true;
            }
            catch
            {
            }
            return false;

        }
        #endregion

        #region WEB FUNCTION
        /// <summary>
        /// Get web String
        /// </summary>
        /// <param name="strWebString"></param>
        /// <returns></returns>
        bool GetWebString(ref string strWebString)
        {
            try
            {
                // Fetches the whole list page synchronously. Any network or HTTP error comes back
                // as false with strWebString unchanged.
                WebClient wClient = new WebClient();

                strWebString = wClient.DownloadString("https://www.cpubenchmark.net/cpu_list.php");

                return true;
            }
            catch
            {
            }
            return false;
        }
        #endregion

        #region Parsing FUNCTION
        /// <summary>
        /// Split TBODY Info from Web_HTML
        /// </summary>
        /// <param name="_strHTML"></param>
        /// <returns></returns>
        string SplitTBODYInfo(string _strHTML)
        {

            #region Parsing TBODY
            // The page must contain "<TBODY>" at least twice (three pieces), and the first two
            // table bodies, each cut at its "</TBODY>", are joined into one run of rows. For
            // example, "x<TBODY>a</TBODY>y<TBODY>b</TBODY>" gives "ab". The split is
            // case-sensitive, so lowercase tags give an empty result.
            string[] _strTBODYParse = SplitString(_strHTML, "<TBODY>");
            if (_strTBODYParse.Length < 3)
            {
                return "";
            }

            return SplitString(_strTBODYParse[1], @"</TBODY>")[0] + SplitString(_strTBODYParse[2], @"</TBODY>")[0];
            #endregion
        }

        /// <summary>
        /// List CPU Info From TBODY String
        /// </summary>
        /// <param name="_strBody"></param>
        /// <param name="listCPUInfo"></param>
        /// <returns></returns>
        bool GetCPUList(string _strBody, out List<CPUInfo> listCPUInfo)
        {
            listCPUInfo = new List<CPUInfo>();

            #region Get CPU List
            // Rows end at "</TR>" and cells start at "<TD>". Cell 1 holds the name between its
            // first '>' and the next "</", and cell 2 holds the score up to "</TD>"; a row without
            // cell 2 is skipped. Example:
            // "<TR><TD><A href=x>N (2)</A></TD><TD>512</TD>" gives name "N " and score 512.
            string[] _strTRBodySplit = SplitString(_strBody, @"</TR>");
            if (_strTRBodySplit.Length > 0)
            {
               foreach(string _strTRBody in _strTRBodySplit)
                {
                    if (!string.IsNullOrEmpty(_strTRBody))
                    {
                        string[] _strCPUNameBodySplit = SplitString(_strTRBody, @"<TD>");
                        if (_strCPUNameBodySplit.Length > 2)
                        {
                            if (!string.IsNullOrEmpty(_strCPUNameBodySplit[1]))
                            {
                                string _strCPUNameSplit = SplitString(_strCPUNameBodySplit[1], @">")[1];
                                if (!string.IsNullOrEmpty(_strCPUNameSplit))
                                {
                                    string _strCPUName = SplitString(_strCPUNameSplit, "</")[0];
                                    if (!string.IsNullOrEmpty(_strCPUName))
                                    {
                                        if (!string.IsNullOrEmpty(_strCPUNameBodySplit[2]))
                                        {
                                            string _strCPUPoint = SplitString(_strCPUNameBodySplit[2], @"</TD>")[0];
                                            if (!string.IsNullOrEmpty(_strCPUPoint))
                                            {
                                                double dCPUPoint = -1;
                                                // Read in the invariant format, whatever the culture.
                                                // TryParse leaves 0 on failure, so an unparsable
                                                // score drops the row just like a literal 0.
                                                double.TryParse(_strCPUPoint, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dCPUPoint);

                                                if(dCPUPoint!=0)
                                                {
                                                    #region Remove Cipher
                                                    // Names lose "Processor" in three casings and all
                                                    // parenthesized parts before they are stored,
                                                    // leaving fewer words for CompareName to score. For
                                                    // example, "AMD X Processor (4 cores)" becomes "AMD
                                                    // X  ".
                                                    _strCPUName = _strCPUName.Replace("Processor", "");
                                                    _strCPUName = _strCPUName.Replace("processor", "");
                                                    _strCPUName = _strCPUName.Replace("PROCESSOR", "");
                                                    _strCPUName = RemoveParentheses(_strCPUName);
                                                    #endregion

                                                    #region Set To Class
                                                    CPUpoint.CPUInfo cInfo = new CPUpoint.CPUInfo();
                                                    cInfo.dCPUPoint = dCPUPoint;
                                                    cInfo.strCPUName = _strCPUName;
                                                    #endregion

                                                    listCPUInfo.Add(cInfo);
                                                }
                                                
                                            }
                                        }
                                        
                                    }
                                    
                                }
                            }
                        }
                    }
                }
                // True is returned even when no row was kept. In that case this call returns -6,
                // and the empty list saved to disk makes later reads of that file return -7.
                return true;
            }
            #endregion
            return false;
        }


        #endregion

        #region String Processing
        /// <summary>
        /// Remove Parentheses and the String inside. e.g A (12) B (15) => A  B
        /// </summary>
        /// <param name="_strSourceString"></param>
        /// <returns></returns>
        string RemoveParentheses(string _strSourceString)
        {
            try
            {
                // Null or empty input gives null, not an empty string.
                if (string.IsNullOrEmpty(_strSourceString)) return null;
                int nParentheses_A = _strSourceString.IndexOf("(");
                int nParentheses_B = _strSourceString.IndexOf(")");
                // Each pass cuts from the first '(' to the first ')', replaces every copy of that
                // span, and recurses until none is left. Nested text is cut at the first ')': "X
                // (a (b) c)" loses "(a (b)" and becomes "X  c)". If the first ')' comes before the
                // first '(', as in "a) (b)", nothing is removed.
                if (nParentheses_A >= 0 && nParentheses_B >= 0 && nParentheses_B > nParentheses_A)
                {
                    string _strRemovePart = _strSourceString.Substring(nParentheses_A, nParentheses_B - nParentheses_A + 1);
                    _strSourceString = RemoveParentheses(_strSourceString.Replace(_strRemovePart, ""));
                }
                return _strSourceString;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Ordinal split that keeps empty pieces, so piece n always follows the n-th separator. A
        /// null or empty source or separator yields null.
        /// </summary>
        string[] SplitString(string _strSource, string _strSplitWord)
        {
            try
            {
                if (string.IsNullOrEmpty(_strSource) || string.IsNullOrEmpty(_strSplitWord)) return null;
                return _strSource.Split(new string[] { _strSplitWord }, StringSplitOptions.None);
            }
            catch
            {
            }
            return null;
        }

        #endregion

        #region CountCPU_Get Function
        /// <summary>
        /// Scans from the end, and the first exact match wins. Otherwise the highest partial score
        /// is kept, and because ties use &lt;=, the entry nearest the start wins among equals. An
        /// entry that scores 0 is never kept, so a name sharing no word with the list gives false.
        /// </summary>
        bool GetCPUPoint(string _strUserCPUName, List<CPUInfo> _ListCPUInfo, ref CPUInfo result)
        {
            double _currentMaxCompareNumber = 0.0;

            for (int i = _ListCPUInfo.Count - 1; i >= 0; i--)
            {
                double nCompareNumber = 0.0;

                if (CompareName(_strUserCPUName, _ListCPUInfo[i].strCPUName, ref nCompareNumber))
                {
                    result = _ListCPUInfo[i];
                    return true;
                }
                else
                {
                    if (nCompareNumber > 0 && _currentMaxCompareNumber <= nCompareNumber)
                    {
                        _currentMaxCompareNumber = nCompareNumber;
                        result = _ListCPUInfo[i];
                    }
                }
            }

            // The caller passes a new CPUInfo, whose name is null, so a name that is still empty
            // here means no entry was kept.
            if (string.IsNullOrEmpty(result.strCPUName))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Scores how well name A matches name B. Both names lose parenthesized parts and brackets
        /// and are split on single spaces, and each word of A is cleaned and compared with each
        /// word of B. An equal word adds 1, while a word of B that merely contains the A word adds
        /// A's length divided by B's length. The method returns true only when the total equals the
        /// number of pieces of A; otherwise the total goes to nCompareNumber and it returns false.
        /// </summary>
        bool CompareName(string _strNameA, string _strNameB, ref double nCompareNumber)
        {
            _strNameA = RemoveParentheses(_strNameA);
            _strNameA = _strNameA.Replace("[", "");
            _strNameA = _strNameA.Replace("]", "");

            _strNameB = RemoveParentheses(_strNameB);
            _strNameB = _strNameB.Replace("[", "");
            _strNameB = _strNameB.Replace("]", "");

            string[] _strNameListA = _strNameA.Split(new char[] { ' ' });
            string[] _strNameListB = _strNameB.Split(new char[] { ' ' });

            double nCurrentCompareNumber = 0;
            foreach (string _strPartNameA in _strNameListA)
            {
                //Check Name Part A   
                if (!string.IsNullOrWhiteSpace(_strPartNameA))
                {

                    foreach (string _strPartNameB in _strNameListB)
                    {
                        //Check Name Part B
                        if (!string.IsNullOrWhiteSpace(_strPartNameB))
                        {
                            string _strCleanNameB = CleanNonWordInput(_strPartNameB);
                            string _strCleanNameA = CleanNonWordInput(_strPartNameA);

                            //compare Range
                            if (_strCleanNameB.Equals(_strCleanNameA, StringComparison.InvariantCultureIgnoreCase))
                            {
                                // An equal word ends the scan of B for this A word, but partial
                                // matches found earlier in B still count toward the total.
                                nCurrentCompareNumber += 1;
                                break;
                            }
                            else
                            {
                                if (_strCleanNameB.ToLower().Contains(_strCleanNameA.ToLower()))
                                {
                                    if (_strCleanNameB.Length != 0)
                                        nCurrentCompareNumber += (_strCleanNameA.Length * 10.0 / _strCleanNameB.Length) / 10.0;
                                }
                            }

                        }
                    }

                }
            }

            // Empty pieces from repeated spaces in A never score but are still counted here, so
            // they rule out an exact match. B may have extra words: "Core i5-750" against "Intel
            // Core i5-750" scores 1 + 1 = 2, which equals A's two pieces, so the match is exact.
            if (nCurrentCompareNumber != _strNameListA.Length)
            {
                nCompareNumber = nCurrentCompareNumber;
                return false;
            }
            else
            {
                return true;
            }
        }

        string CleanNonWordInput(string strIn)
        {
            // Keeps only word characters (letters, digits, underscore), '.' and '+'. For example,
            // "i5-750" becomes "i5750" and "[X]" becomes "X".
            return Regex.Replace(strIn, @"[^\w\.\+]", "");
        }
        #endregion

        #region CryptFunciton
        /// <summary>
        /// Encrypts the whole buffer in memory and then writes it to strPath, replacing any file
        /// there. The provider's defaults apply, which are CBC mode with PKCS7 padding, and
        /// FlushFinalBlock emits the final padded block before the buffer is copied out.
        /// </summary>
        private static void aesEncrypt(byte[] source, string strPath)
        {
            var aes = new AesCryptoServiceProvider();
            var md5 = new MD5CryptoServiceProvider();
            var sha256 = new SHA256CryptoServiceProvider();
            // The key is the SHA-256 hash of a fixed string (32 bytes, so AES-256), and the IV is
            // the MD5 hash of another (16 bytes, one AES block). aesDecrypt derives both the same
            // way, and the two must stay identical, or existing cache files fail to read and give
            // -7.
            byte[] key = sha256.ComputeHash(Encoding.ASCII.GetBytes("CPUINFO_KEY_PLACEHOLDER"));
            byte[] iv = md5.ComputeHash(Encoding.ASCII.GetBytes("CPUINFO_IV_PLACEHOLDER"));
            byte[] src = source;
            aes.Key = key;
            aes.IV = iv;
            using (MemoryStream memStream = new MemoryStream())
            {
                using (CryptoStream encStream = new CryptoStream(memStream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    encStream.Write(src, 0, src.Length);
                    encStream.FlushFinalBlock();

                    using (FileStream fileStream = new FileStream(strPath, FileMode.Create, FileAccess.Write))
                    {
                        byte[] data = new byte[memStream.Length];
                        memStream.Position = 0;
                        memStream.Read(data, 0, (int)memStream.Length);
                        fileStream.Write(data, 0, data.Length);
                        memStream.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Reads the whole file and decrypts it in memory with the same key and IV as aesEncrypt.
        /// FlushFinalBlock strips the padding, and a padding error there throws to the caller.
        /// </summary>
        static byte[] aesDecrypt(string strPath)
        {
            byte[] sourceFile = GetFileData(strPath);
            var aes = new AesCryptoServiceProvider();
            var md5 = new MD5CryptoServiceProvider();
            var sha256 = new SHA256CryptoServiceProvider();
            byte[] key = sha256.ComputeHash(Encoding.ASCII.GetBytes("CPUINFO_KEY_PLACEHOLDER"));
            byte[] iv = md5.ComputeHash(Encoding.ASCII.GetBytes("CPUINFO_IV_PLACEHOLDER"));
            aes.Key = key;
            aes.IV = iv;

            using (MemoryStream memStream = new MemoryStream())
            {
                using (CryptoStream decryptedStream = new CryptoStream(memStream, aes.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    decryptedStream.Write(sourceFile, 0, sourceFile.Length);
                    decryptedStream.FlushFinalBlock();
                    byte[] dest = new byte[memStream.Length];
                    memStream.Position = 0;
                    memStream.Read(dest, 0, (int)memStream.Length);
                    memStream.Close();

                    return dest;
                }
            }
        }
        #endregion

        #region Resource Extract And Get
        /// <summary>
        /// Get Filedata from OriginFile
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        static byte[] GetFileData(string filename)
        {
            // Returns null both when the file is missing and when reading throws, so callers
            // cannot tell the two cases apart.
            if (!File.Exists(filename)) return null;
            try
            {
                return File.ReadAllBytes(filename);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Extract File From Embedded Resource generic
        /// </summary>
        /// <param name="outputDir"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        static bool ExtractEmbeddedResource(string outputDir, string file)
        {
            try
            {
                // If no resource matches, the stream is null and reading its Length throws inside
                // this try, so the method returns false. By then the output file has already been
                // created, empty.
                using (Stream stream = GetEmbeddedStream(file))
                {

                    using (FileStream fileStream = new FileStream(Path.Combine(outputDir, file), FileMode.Create))
                    {
                        // Copies one byte per step for the stream's full Length into outputDir
                        // under the same file name, overwriting any existing file.
                        for (int i = 0; i < stream.Length; i++)
                        {
                            fileStream.WriteByte((byte)stream.ReadByte());
                        }
                        fileStream.Close();
                    }
                }
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Setup Resource Stream For Resource File
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        static Stream GetEmbeddedStream(string fileName)
        {
            // Takes the first manifest resource whose name contains fileName as a substring, so
            // "CPUINFO.avr" also matches a name with a namespace prefix. Returns null when no name
            // matches.
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();                         //Current File Assembly
            Stream fileStream = null;
            string manifestName = "";
            foreach (var currInterfName in assembly.GetManifestResourceNames())
            {
                if (currInterfName.Contains(fileName))
                {
                    manifestName = currInterfName;
                    break;
                }
            }
            if (manifestName.Equals(""))
            {
                return null;
            }

            try
            {
                fileStream = assembly.GetManifestResourceStream(manifestName);
            }
            catch (Exception ex)
            {
                //File not found
                if (ex is FileNotFoundException) return null;
                throw ex;
            }

            return fileStream;
        }
        #endregion
        #endregion 
    }
}
