using System;

namespace AppAnalytics
{
    /// <summary>
    /// Marked as flags so that values combine bitwise; only None is defined.
    /// </summary>
    [Flags]
    enum PacketFlags : uint
    { 
        None = 0x00000000, //No flags set
    }
}
