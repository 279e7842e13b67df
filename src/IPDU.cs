using System;
using Windows.Foundation.Metadata;
using Windows.Storage.Streams;

namespace AppAnalytics
{
    /// <summary> 
    ///  A protocol packet interface
    /// </summary>    
    [Version(0x01000000)]
    public interface IPDU
    {
        /// <summary>
        /// Packets report their size here and write themselves through Serialize.
        /// </summary>
        uint Length { get; }
        void Serialize(DataWriter writer);
    }
}
