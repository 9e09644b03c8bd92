// Stands in for iTextSharp 5's BarcodeQRCode, which the served iTextSharp.LGPLv2.Core port lacks.
// Only what GridXmlSystem calls: the constructor and GetImage(). The QR encoding is done by QRCoder;
// the module matrix (quiet zone included) becomes a 1-bit gray iTextSharp image of the asked size.
using System.Collections;
using QRCoder;

namespace iTextSharp.text.pdf
{
    public class BarcodeQRCode
    {
        private readonly BitArray[] modules;
        private readonly int width;
        private readonly int height;

        public BarcodeQRCode(string content, int width, int height, IDictionary hints)
        {
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(content, QRCodeGenerator.ECCLevel.L))
                modules = data.ModuleMatrix.ToArray();
            this.width = width;
            this.height = height;
        }

        public Image GetImage()
        {
            int size = modules.Length;
            int stride = (size + 7) / 8;
            byte[] bits = new byte[stride * size];
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                    if (!modules[y][x])
                        bits[y * stride + x / 8] |= (byte)(0x80 >> (x % 8)); // 1 = white in DeviceGray
            Image image = Image.GetInstance(size, size, 1, 1, bits);
            image.ScaleAbsolute(width, height);
            return image;
        }
    }
}
