/*
 * Pair of unsigned 64-bit counters returned by GetBandwithData; it has no attributes, so its
 * public properties are serialized.
 */
namespace Calnoren.Service.Management.Contract
{
    public class BandwithData
    {
        public ulong Rx { get; set; }
        public ulong Tx { get; set; }
    }
}
