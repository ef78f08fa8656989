/*
 * Builds a fixed table of input video formats with the bandwidth each one needs, and decides for
 * each whether a measured average transfer rate can carry it at full frame rate or as a lower
 * frame-rate variant (such as 30p for a 60p format). The InputResolutionUtil constructor fills the
 * table once from that rate, and each InputResolutionItem works out its two support flags in its
 * own constructor. The constructor then reduces the whole table to one COMPARE_RESULT. The flags
 * and the overall result are fixed from the rate passed in, and nothing recomputes them
 * afterwards.
 */
namespace UsbDiagnosisTool
{
    using System.Collections.Generic;

    /// <summary>
    /// One format row: the bandwidth it needs, an optional lower-rate variant, and whether the
    /// measured rate covers either. Because this is a struct, foreach and the list indexer hand out
    /// copies, so setting a property on such a copy does not change the stored row.
    /// </summary>
    public struct InputResolutionItem
    {
        /// <summary>
        /// Format label as text, such as "1920x1080@60p"; it is only stored and returned.
        /// </summary>
        private string m_strResolution;

        /// <summary>
        /// Bandwidth needed at full rate, in the same unit as the measured average rate it is
        /// compared against.
        /// </summary>
        private long m_lBandwidth;

        /// <summary>
        /// Holds only the rate suffix of the lower-rate variant, such as "30p" or "25p", and is
        /// empty when the format has no variant.
        /// </summary>
        private string m_strScaleredFrame;

        /// <summary>
        /// Bandwidth of the lower-rate variant. Zero or less means there is no variant, and the row
        /// is then reported playable at the lower rate only if it already plays at full rate.
        /// </summary>
        private long m_lScaleredBandwidth;

        /// <summary>
        /// Set in the constructor to true when the measured rate is at least lBandwidth.
        /// </summary>
        private bool m_bSupportOriginSource;

        /// <summary>
        /// Set in the constructor to true when the format plays at full rate, or when the measured
        /// rate is at least the variant's bandwidth.
        /// </summary>
        private bool m_bSupportScaleredSource;

        /// <summary>
        /// 建構輸入解析度項目
        /// </summary>
        /// <param name="strResolution">影像解析度</param>
        /// <param name="lBandwidth">影像頻寬</param>
        /// <param name="strScaleredFrame">影像解析度降低一半主顯示的解析度</param>
        /// <param name="lScaleredBandwidth">影像解析度降低一半主顯示的頻寬</param>
        /// <param name="lAverageRate">實際測得Usb3.0的頻寬平均值</param>
        public InputResolutionItem(string strResolution, long lBandwidth, string strScaleredFrame, long lScaleredBandwidth, long lAverageRate)
        {
            this.m_strResolution = strResolution;
            this.m_lBandwidth = lBandwidth;
            this.m_strScaleredFrame = strScaleredFrame;
            this.m_lScaleredBandwidth = lScaleredBandwidth;

            //判斷是否能播放原輸入影像解析度
            this.m_bSupportOriginSource = lAverageRate >= lBandwidth ? true : false;

            //判斷是否能播放降低一半解析度的輸入影像
            if (this.m_bSupportOriginSource)
            {
                // A format that plays at full rate is also treated as playable at the lower rate,
                // so the constructor never leaves the scaled flag false while the origin flag is
                // true.
                this.m_bSupportScaleredSource = true;
            }
            else if (this.m_lScaleredBandwidth <= 0)
            {
                //如果無測試降解數據, 則此為Scale解析度播放時實際頻寬不足
                this.m_bSupportScaleredSource = false;
            }
            else
            {
                // Example: a rate of 150000000 against 1920x1080@60p gives origin false (241000000
                // > 150000000) but scaled true (124608750 ≤ 150000000).
                this.m_bSupportScaleredSource = lAverageRate >= this.m_lScaleredBandwidth ? true : false;
            }
        }

        /// <summary>
        /// 取得或設定影像解析度
        /// </summary>
        public string strResolution
        {
            get { return this.m_strResolution; }
            set { this.m_strResolution = value; }
        }

        /// <summary>
        /// 取得或設定影像頻寬
        /// </summary>
        public long lBandwidth
        {
            get { return this.m_lBandwidth; }
            set { this.m_lBandwidth = value; }
        }

        /// <summary>
        /// 取得或設定降低一半解析度的影像解析度
        /// </summary>
        public string strScaleredFrame
        {
            get { return this.m_strScaleredFrame; }
            set { this.m_strScaleredFrame = value; }
        }

        /// <summary>
        /// 取得或設定降低一半解析度的影像頻寬
        /// </summary>
        public long lScaleredBandwidth
        {
            get { return this.m_lScaleredBandwidth; }
            set { this.m_lScaleredBandwidth = value; }
        }

        /// <summary>
        /// 取得或設定是否支援原始輸入解析度撥放
        /// </summary>
        public bool bSupportOriginSource
        {
            get { return this.m_bSupportOriginSource; }
            set { this.m_bSupportOriginSource = value; }
        }

        /// <summary>
        /// 取得或設定是否支援影像解析度降低一半的輸入影像撥放
        /// </summary>
        public bool bSupportScaleredSource
        {
            get { return this.m_bSupportScaleredSource; }
            set { this.m_bSupportScaleredSource = value; }
        }
    }

    /// <summary>
    /// 輸入訊號解析度比較工具
    /// </summary>
    public class InputResolutionUtil
    {
        /// <summary>
        /// 顯示的解析度清單
        /// </summary>
        private List<InputResolutionItem> m_listInfo = new List<InputResolutionItem>();

        /// <summary>
        /// 比較結果
        /// </summary>
        private COMPARE_RESULT m_enumCompareResult = COMPARE_RESULT.ALL_ALLOW;

        /// <summary>
        /// 初始化解析度比較工具, 並比較可播放的清單
        /// </summary>
        /// <param name="lAverageRate">測試的頻寬</param>
        public InputResolutionUtil(long lAverageRate)
        {
            //初始化清單
            this.InitListInfo(lAverageRate);

            //比較清單
            this.m_enumCompareResult = this.CompateItems();
        }

        /// <summary>
        /// 初始化解析度比較清單
        /// </summary>
        /// <param name="lAverageRate">測試的頻寬</param>
        private void InitListInfo(long lAverageRate)
        {
            if (this.m_listInfo == null)
            {
                this.m_listInfo = new List<InputResolutionItem>();
            }

            if (this.m_listInfo != null)
            {
                //載入偶數的影像解析度頻寬
                InputResolutionItem item;
                // Rows run from the largest HD formats down to SD. Each non-SD 60p or 50p row
                // names a lower-rate variant whose bandwidth equals the matching 30p or 25p row
                // where that row exists. The 30p, 25p, 24p and interlaced rows have no variant
                // (empty label, zero bandwidth). Add appends, so running this again would add
                // every row a second time; only the constructor calls it.
                item = new InputResolutionItem("1920x1080@60p", 241000000, "30p", 124608750, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("1920x1080@50p", 207553250, "25p", 103872625, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("1920x1080@30p", 124608750, string.Empty, 0, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("1920x1080@25p", 103872625, string.Empty, 0, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("1920x1080@24p", 99725400, string.Empty, 0, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("1920x1080@60i", 124609500, string.Empty, 0, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("1920x1080@50i", 103873250, string.Empty, 0, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("1680x1050@60p", 211873500, "30p", 106032750, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("1680x1050@30p", 106032750, string.Empty, 0, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("1440x900@60p", 155713500, "30p", 77952750, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("1440x900@30p", 77952750, string.Empty, 0, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("1360x768@60p", 125531100, "30p", 62861550, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("1360x768@30p", 62861550, string.Empty, 0, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("1280x1024@60p", 157479900, "30p", 78835950, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("1280x1024@30p", 78835950, string.Empty, 0, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("1280x800@60p", 123073500, "30p", 61632750, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("1280x800@30p", 61632750, string.Empty, 0, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("1280x768@60p", 118158300, "30p", 59175150, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("1280x768@30p", 59175150, string.Empty, 0, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("1280x720@60p", 110785500, "30p", 55488750, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("1280x720@50p", 92353250, "25p", 46272625, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("1280x720@30p", 55488750, string.Empty, 0, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("1024x768@60p", 94565340, "30p", 47378670, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("1024x768@30p", 47378670, string.Empty, 0, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("800x600@60p", 57793500, "30p", 28896750, lAverageRate);
                this.m_listInfo.Add(item);

                //加入SD訊號的頻寬
                item = new InputResolutionItem("720x576@50p", 41665250, string.Empty, 0, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("720x480@60p", 41665500, string.Empty, 0, lAverageRate);
                this.m_listInfo.Add(item);
                item = new InputResolutionItem("640x480@60p", 37057500, string.Empty, 0, lAverageRate);
                this.m_listInfo.Add(item);
            }
        }

        /// <summary>
        /// 比較解析度清單項目
        /// </summary>
        /// <returns>比較結果</returns>
        private COMPARE_RESULT CompateItems()
        {
            // Starts as ALL_ALLOW, which is also what an empty list returns, since neither flag
            // below is set then.
            COMPARE_RESULT enumResule = COMPARE_RESULT.ALL_ALLOW;
            bool bAllowSource = false;
            bool bNotAllowSource = false;
            foreach (InputResolutionItem item in this.m_listInfo)
            {
                // bAllowSource becomes true once any row plays at either rate.
                if (bAllowSource == false)
                {
                    if (item.bSupportOriginSource == true || item.bSupportScaleredSource == true)
                    {
                        bAllowSource = true;
                    }
                }

                if (bNotAllowSource == false)
                {
                    // With the flags as the constructor sets them, this holds exactly for rows
                    // that cannot play at full rate, even when their lower-rate variant can.
                    if (item.bSupportOriginSource == false || item.bSupportScaleredSource == false)
                    {
                        bNotAllowSource = true;
                    }
                }

                // Once both kinds have been seen, the answer is settled as PART_A_ALLOW, so the
                // remaining rows need not be read.
                if (bAllowSource == true && bNotAllowSource == true)
                {
                    break;
                }
            }

            // Thresholds for this table: a rate of at least 241000000 plays every row at full rate
            // and gives ALL_ALLOW. Below 28896750, the smallest variant bandwidth, nothing plays
            // and the result is NOT_SUPPORT. Any rate in between gives PART_A_ALLOW.
            if (bAllowSource == true && bNotAllowSource == false)
            {
                enumResule = COMPARE_RESULT.ALL_ALLOW;
            }
            else if (bAllowSource == false && bNotAllowSource == true)
            {
                enumResule = COMPARE_RESULT.NOT_SUPPORT;
            }
            else if (bAllowSource == true && bNotAllowSource == true)
            {
                enumResule = COMPARE_RESULT.PART_A_ALLOW;
            }

            return enumResule;
        }

        /// <summary>
        /// 取得可以撥放的輸入解析度清單
        /// </summary>
        /// <returns>可以撥放的輸入解析度清單</returns>
        public List<InputResolutionItem> GetSupportResolutionList()
        {
            // Hands back the held list itself with every row, playable or not, so callers must
            // check each row's flags; changing the list does not update CompareResult.
            return this.m_listInfo;
        }

        /// <summary>
        /// 取得比較的結果
        /// </summary>
        public COMPARE_RESULT CompareResult { get { return this.m_enumCompareResult; } }
    }
}
