using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace PlatformAbility
{
    /// <summary>
    /// Rates display cards from the score list embedded as DisplayCardPoint.txt, one
    /// "name&lt;TAB&gt;score" line per card.
    /// </summary>
    public class DisplayCardPoint
    {
        #region Variables
        public struct DisplayCardInfo
        {
            public string strDisplayCardName;
            public string strPnpid;
            /// <summary>
            /// Name of the matched score-list entry; null when no entry matched.
            /// </summary>
            public string strCompatibility;
            public double dDisplayCardPoint;
        }

        /// <summary>
        /// Rated copies of the input cards, in input order. Empty until StartGetDisplayCardInfo.
        /// </summary>
        public List<DisplayCardInfo> oResultList;

        private List<DisplayCardInfo> m_listDisplayCard;

        private const string RESOURCE_NAME = "DisplayCardPoint.txt";
        #endregion

        #region Constructor
        public DisplayCardPoint(List<DisplayCardInfo> _listDisplayCard)
        {
            m_listDisplayCard = _listDisplayCard;
            oResultList = new List<DisplayCardInfo>();
        }
        #endregion

        #region PublicFunctions
        /// <summary>
        /// Fills oResultList with a rated copy of each input card. A card with no matching entry
        /// keeps its score and strCompatibility as they came. A null input gives an empty list.
        /// </summary>
        public void StartGetDisplayCardInfo()
        {
            oResultList = new List<DisplayCardInfo>();
            if (m_listDisplayCard == null)
            {
                return;
            }

            List<KeyValuePair<string, double>> listScore = GetScoreList();
            foreach (DisplayCardInfo oCard in m_listDisplayCard)
            {
                DisplayCardInfo oResult = oCard;
                int nIndex = FindEntry(oCard.strDisplayCardName, listScore);
                if (nIndex >= 0)
                {
                    oResult.strCompatibility = listScore[nIndex].Key;
                    oResult.dDisplayCardPoint = listScore[nIndex].Value;
                }
                oResultList.Add(oResult);
            }
        }
        #endregion

        #region PrivateFunctions
        /// <summary>
        /// Matching rule: both names are compared lower-cased, with parenthesized parts such as
        /// "(R)" or "(TM)" removed and spaces collapsed. An equal entry wins at once; otherwise the
        /// longest entry found in the card name as whole words wins, the first listed among equal
        /// lengths. Example: "NVIDIA GeForce GTX 1660 SUPER" picks "GeForce GTX 1660 SUPER" over
        /// "GeForce GTX 1660". Returns -1 when nothing matches.
        /// </summary>
        private int FindEntry(string _strCardName, List<KeyValuePair<string, double>> _listScore)
        {
            string strCard = NormalizeName(_strCardName);
            if (strCard.Length == 0)
            {
                return -1;
            }

            int nBestIndex = -1;
            int nBestLength = 0;
            for (int i = 0; i < _listScore.Count; i++)
            {
                string strEntry = NormalizeName(_listScore[i].Key);
                if (strEntry.Length == 0)
                {
                    continue;
                }
                if (strEntry == strCard)
                {
                    return i;
                }
                if (strEntry.Length > nBestLength && (" " + strCard + " ").Contains(" " + strEntry + " "))
                {
                    nBestIndex = i;
                    nBestLength = strEntry.Length;
                }
            }
            return nBestIndex;
        }

        private string NormalizeName(string _strName)
        {
            string strName = Regex.Replace(_strName ?? "", @"\([^)]*\)", " ");
            return Regex.Replace(strName, @"\s+", " ").Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Reads the embedded score list. Lines without a tab or a number are skipped; a missing
        /// resource gives an empty list.
        /// </summary>
        private List<KeyValuePair<string, double>> GetScoreList()
        {
            List<KeyValuePair<string, double>> listScore = new List<KeyValuePair<string, double>>();
            try
            {
                Assembly oAssembly = typeof(DisplayCardPoint).Assembly;
                foreach (string strResourceName in oAssembly.GetManifestResourceNames())
                {
                    if (!strResourceName.EndsWith(RESOURCE_NAME, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    using (StreamReader oReader = new StreamReader(oAssembly.GetManifestResourceStream(strResourceName)))
                    {
                        string strLine;
                        while ((strLine = oReader.ReadLine()) != null)
                        {
                            string[] strParts = strLine.Split('\t');
                            double dPoint;
                            if (strParts.Length >= 2 && double.TryParse(strParts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out dPoint))
                            {
                                listScore.Add(new KeyValuePair<string, double>(strParts[0].Trim(), dPoint));
                            }
                        }
                    }
                    break;
                }
            }
            catch
            {
            }
            return listScore;
        }
        #endregion
    }
}
