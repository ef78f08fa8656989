/*
 * Plain value struct holding four Int32 results of a memory copy speed test.
 */
using System;

namespace PlatformAbility
{
    public struct MemoryCpoySpeedTest
    {
        public Int32 Multi4K60MS;
        public Int32 Single4K60MS;
        public Int32 Multi1080P60MS;
        public Int32 Single1080P60MS;
    }
}
