/*
 * Builds a fixed table of capture resolutions with their bandwidths, judges each against one
 * average rate, and sums the outcome into one result. The constructor fills the list and only then
 * runs CompateItems over it, so CompareResult reflects the table as built. That result is not
 * recomputed if callers later change the list handed out by GetSupportResolutionList, which is the
 * class's own list rather than a copy.
 */
using System;
using System.Collections.Generic;

namespace UsbDiagnosisTool
{
    /// <summary>
    /// Input resolution compare utility
    /// lAverageRate: (Byte / Secound) average rate
    /// m_listInfo: resolution info in this class
    /// </summary>
    public class InputResolutionUtil
    {
        /// <summary>
        /// Created here, so InitListInfo finds a list to add to on its first call.
        /// </summary>
        private List<InputResolutionItem> m_listInfo = new List<InputResolutionItem>();
        /// <summary>
        /// This starting value is overwritten by the constructor.
        /// </summary>
        private COMPARE_RESULT m_enumCompareResult = COMPARE_RESULT.ALL_ALLOW;

        public InputResolutionUtil(long lAverageRate)
        {
            InitListInfo(lAverageRate);
            m_enumCompareResult = CompateItems();
        }

        /// <summary>
        /// Init support resolution list
        /// </summary>
        private void InitListInfo(long lAverageRate)
        {
            if (m_listInfo == null)
            {
                m_listInfo = new List<InputResolutionItem>();
            }

            if (m_listInfo != null)
            {
                // Adds 28 entries, 12 of them with a scaled frame. Where a matching 30p entry
                // exists, the scaled bandwidth equals that entry's own bandwidth; for example
                // 1920x1080@60p falls back to 124608750, the 1920x1080@30p figure.
                InputResolutionItem item = new InputResolutionItem("1920x1080@60p", 241000000, "30p", 124608750, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("1920x1080@50p", 207553250, "25p", 103872625, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("1920x1080@30p", 124608750, "", 0, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("1920x1080@25p", 103872625, "", 0, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("1920x1080@24p", 99725400, "", 0, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("1920x1080@60i", 124609500, "", 0, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("1920x1080@50i", 103873250, "", 0, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("1680x1050@60p", 211873500, "30p", 106032750, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("1680x1050@30p", 106032750, "", 0, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("1440x900@60p", 155713500, "30p", 77952750, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("1440x900@30p", 77952750, "", 0, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("1360x768@60p", 125531100, "30p", 62861550, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("1360x768@30p", 62861550, "", 0, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("1280x1024@60p", 157479900, "30p", 78835950, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("1280x1024@30p", 78835950, "", 0, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("1280x800@60p", 123073500, "30p", 61632750, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("1280x800@30p", 61632750, "", 0, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("1280x768@60p", 118158300, "30p", 59175150, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("1280x768@30p", 59175150, "", 0, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("1280x720@60p", 110785500, "30p", 55488750, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("1280x720@50p", 92353250, "25p", 46272625, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("1280x720@30p", 55488750, "", 0, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("1024x768@60p", 94565340, "30p", 47378670, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("1024x768@30p", 47378670, "", 0, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("800x600@60p", 57793500, "30p", 28896750, lAverageRate);
                m_listInfo.Add(item);
                // 25 * 1666610 evaluates to 41665250, within int range before it is widened to
                // long.
                item = new InputResolutionItem("720x576@50p", 25 * 1666610, "", 0, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("720x480@60p", 41665500, "", 0, lAverageRate);
                m_listInfo.Add(item);
                item = new InputResolutionItem("640x480@60p", 37057500, "", 0, lAverageRate);
                m_listInfo.Add(item);
            }
        }

        /// <summary>
        /// Compare support resolution list and nLastValue
        /// </summary>
        /// <returns>COMPARE_RESULT</returns>
        private COMPARE_RESULT CompateItems()
        {
            COMPARE_RESULT result = COMPARE_RESULT.ALL_ALLOW;
            bool IsExistAllow = false;
            bool IsExistNotAllow = false;

            foreach (var item in m_listInfo)
            {
                if (!IsExistAllow)
                {
                    // An entry counts as allowed if it fits at either its own or its scaled
                    // bandwidth.
                    if (item.bSupportOriginSource || item.bSupportScaleredSource)
                    {
                        IsExistAllow = true;
                    }
                }

                if (!IsExistNotAllow)
                {
                    // For entries built by the constructor the scaled flag is true whenever the
                    // origin flag is, so this is true exactly when the own bandwidth exceeds the
                    // rate; an entry that fits only at its scaled bandwidth counts as both allowed
                    // and not allowed.
                    if (!item.bSupportOriginSource || !item.bSupportScaleredSource)
                    {
                        IsExistNotAllow = true;
                    }
                }

                // Once both kinds have been seen the outcome is fixed, so scanning stops early.
                if (IsExistAllow)
                {
                    if (IsExistNotAllow)
                    {
                        break;
                    }
                }
            }

            // Worked cases on this table: a rate of 250000000 covers every own bandwidth, giving
            // ALL_ALLOW; 30000000 covers only 800x600@60p at its scaled 28896750, giving
            // PART_ALLOW; anything below 28896750, the lowest figure in the table, gives
            // NOT_SUPPORT.
            if (IsExistAllow && !IsExistNotAllow)
            {
                result = COMPARE_RESULT.ALL_ALLOW;
            }
            else if (!IsExistAllow && IsExistNotAllow)
            {
                result = COMPARE_RESULT.NOT_SUPPORT;
            }
            else if (IsExistAllow && IsExistNotAllow)
            {
                result = COMPARE_RESULT.PART_ALLOW;
            }
            else
            {
                // Reached only when the list is empty; the result then stays ALL_ALLOW.
                HCDebug.Log("[ERROR] Compate items must be error!!");
            }
            return result;
        }

        /// <summary>
        /// Get support resolution list
        /// </summary>
        /// <returns>List<InputResolutionItem></returns>
        public List<InputResolutionItem> GetSupportResolutionList()
        {
            // Entries are structs, so changing one in this list means writing a modified copy back
            // by index.
            return m_listInfo;
        }

        /// <summary>
        /// Get Compare Result
        /// </summary>
        public COMPARE_RESULT CompareResult
        {
            get
            {
                // Computed once, in the constructor.
                return m_enumCompareResult;
            }
        }
    };
}
