// Stand-in for the ZXing.Net types the pay page names: the barcode formats and the drawing options.
namespace ZXing
{
    public enum BarcodeFormat
    {
        QR_CODE,
        CODE_39,
        CODE_128,
        EAN_13,
        UPC_A
    }
}

namespace ZXing.Common
{
    public class EncodingOptions
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int Margin { get; set; }
        public bool PureBarcode { get; set; }
    }
}
