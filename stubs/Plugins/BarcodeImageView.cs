// Stand-in for ZXing.Net.Mobile.Forms: a barcode image view whose value is encoded with ZXing.Net.
using Xamarin.Forms;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeValueProperty =
            BindableProperty.Create(nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView));
        public static readonly BindableProperty BarcodeFormatProperty =
            BindableProperty.Create(nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView), BarcodeFormat.QR_CODE);
        public static readonly BindableProperty BarcodeOptionsProperty =
            BindableProperty.Create(nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView),
                coerceValue: (b, v) => v ?? NewOptions(), defaultValueCreator: b => NewOptions());

        public string BarcodeValue
        {
            get => (string)GetValue(BarcodeValueProperty);
            set => SetValue(BarcodeValueProperty, value);
        }

        public BarcodeFormat BarcodeFormat
        {
            get => (BarcodeFormat)GetValue(BarcodeFormatProperty);
            set => SetValue(BarcodeFormatProperty, value);
        }

        public EncodingOptions BarcodeOptions
        {
            get => (EncodingOptions)GetValue(BarcodeOptionsProperty);
            set => SetValue(BarcodeOptionsProperty, value);
        }

        static EncodingOptions NewOptions() => new EncodingOptions { Width = 300, Height = 300 };

        /// <summary>
        /// No image is drawn: Source stays unset and the value is only encoded on request, whereas
        /// ZXing.Net.Mobile's view renders the barcode as its picture.
        /// </summary>
        public BitMatrix Encode() => string.IsNullOrEmpty(BarcodeValue) ? null
            : new BarcodeWriterGeneric { Format = BarcodeFormat, Options = BarcodeOptions }.Encode(BarcodeValue);
    }
}
