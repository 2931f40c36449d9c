namespace AllCommon.Helper
{
    using System.Drawing;
    using ZXing;
    using ZXing.QrCode;

    public static class QRCode
    {
        /// <summary>
        /// Encodes content as a square QR image, 232 pixels a side, with a narrow quiet border.
        /// </summary>
        public static Image CreateQRCodeImage(string content)
        {
            QrCodeEncodingOptions options = new QrCodeEncodingOptions();
            options.Width = 0xe8;
            options.Height = 0xe8;
            options.Margin = 1;
            BarcodeWriter writer = new BarcodeWriter();
            writer.Format = BarcodeFormat.QR_CODE;
            writer.Options = options;
            // A 32bpp copy: Mono's PictureBox draws nothing of ZXing's 24bpp bitmap.
            return new Bitmap(writer.Write(content));
        }
    }
}
