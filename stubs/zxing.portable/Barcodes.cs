// Stand-in for the ZXing.Net types the pay page names: the barcode formats and the drawing options.
namespace ZXing
{
    public enum BarcodeFormat
    {
        CODE_128
    }
}

namespace ZXing.Common
{
    public class EncodingOptions
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
