// Stand-in of ZXing.Mobile.MobileBarcodeScanningOptions (ZXing.Net.Mobile): the options of a continuous scan.
namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public MobileBarcodeScanningOptions()
        {
        }

        // ms between two reads of a continuous scan (kept; the stand-in's pictures are each a new read)
        public int DelayBetweenContinuousScans { get; set; } = 1000;
    }
}
