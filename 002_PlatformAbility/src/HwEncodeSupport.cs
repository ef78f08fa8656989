using System;

namespace PlatformAbility
{
    /// <summary>
    /// Hardware encoders reported by DisplayCardDetect.dll. A new instance reports none.
    /// </summary>
    public struct HwEncodeSupport
    {
        public bool bIsNvidiaSupport;
        public bool bIsAmdSupport;
        public bool bIsIntelSupport;
    }
}
