/*
 * Holds one capture resolution's bandwidth need and an optional lower-frame-rate fallback with its
 * own bandwidth, plus two flags saying whether an average rate covers either. The flags are
 * computed once in the constructor from the rate passed in, which is not kept. Setting a bandwidth
 * later through its property leaves the flags unchanged unless they are set as well.
 */
namespace UsbDiagnosisTool
{
    public struct InputResolutionItem
    {
        private string m_strResolution;
        private long m_lBandwidth;
        private string m_strScaleredFrame;
        /// <summary>
        /// A value of 0 or less turns off the scaled fallback in the constructor's check.
        /// </summary>
        private long m_lScaleredBandwidth;

        private bool m_bSupportOriginSource;
        private bool m_bSupportScaleredSource;

        /// <summary>
        /// Constructor for InputResolutionItem struct
        /// </summary>
        /// <param name="strResolution">Resolution</param>
        /// <param name="lBandwidth">Bandwidth</param>
        /// <param name="strScaleredFrame">Scalered overread frame</param>
        /// <param name="lScaleredBandwidth">Scalered Bandwidth</param>
        /// <param name="lAverageRate">Average Rate</param>
        public InputResolutionItem(
            string strResolution,
            long lBandwidth,
            string strScaleredFrame,
            long lScaleredBandwidth,
            long lAverageRate)
        {
            m_strResolution = strResolution;
            m_lBandwidth = lBandwidth;

            m_strScaleredFrame = strScaleredFrame;
            m_lScaleredBandwidth = lScaleredBandwidth;

            // Origin support needs the rate to be at least the full bandwidth; equality counts.
            // Example: a rate of 150000000 against 1920x1080@60p's 241000000 gives false.
            m_bSupportOriginSource = (lAverageRate >= lBandwidth) ? true : false;
            // Scaled support is always true when origin support is; otherwise it needs a positive
            // scaled bandwidth no greater than the rate. With 150000000 against a scaled 124608750
            // the flag is true; an entry with scaled bandwidth 0 gets the same value as its origin
            // flag.
            m_bSupportScaleredSource = (m_bSupportOriginSource) ? true : (((lScaleredBandwidth > 0) && (lAverageRate >= lScaleredBandwidth)) ? true : false);
        }

        /// <summary>
        /// Resolution
        /// </summary>
        public string strResolution
        {
            get
            {
                return m_strResolution;
            }
            set
            {
                m_strResolution = value;
            }
        }

        /// <summary>
        /// Bandwidth
        /// </summary>
        public long lBandwidth
        {
            get
            {
                return m_lBandwidth;
            }
            set
            {
                m_lBandwidth = value;
            }
        }

        /// <summary>
        /// Scalered Frame
        /// </summary>
        public string strScaleredFrame
        {
            get
            {
                return m_strScaleredFrame;
            }
            set
            {
                m_strScaleredFrame = value;
            }
        }

        /// <summary>
        /// Scalered Bandwidth
        /// </summary>
        public long lScaleredBandwidth
        {
            get
            {
                return m_lScaleredBandwidth;
            }
            set
            {
                m_lScaleredBandwidth = value;
            }
        }

        /// <summary>
        /// Is support origin resolution
        /// </summary>
        public bool bSupportOriginSource
        {
            get
            {
                return m_bSupportOriginSource;
            }
            set
            {
                m_bSupportOriginSource = value;
            }
        }

        /// <summary>
        /// Is support Scalered resolution
        /// </summary>
        public bool bSupportScaleredSource
        {
            get
            {
                return m_bSupportScaleredSource;
            }
            set
            {
                m_bSupportScaleredSource = value;
            }
        }
    };
    
}
