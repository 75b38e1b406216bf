// Stand-in for Silverlight's bitmaps: nothing is decoded; bytes are kept and the pixel size is read from a PNG or JPEG header.
using System.IO;
using Microsoft.Phone.Host;

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        internal byte[] Bytes;
        public int PixelWidth { get; internal set; }
        public int PixelHeight { get; internal set; }

        public void SetSource(Stream streamSource)
        {
            MemoryStream m = new MemoryStream();
            streamSource.CopyTo(m);
            Bytes = m.ToArray();
            ReadSize(Bytes);
        }

        void ReadSize(byte[] b)
        {
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == (byte)'P')
            {
                PixelWidth = Big(b, 16, 4);
                PixelHeight = Big(b, 20, 4);
            }
            for (int i = 2; b.Length > 1 && b[0] == 0xFF && b[1] == 0xD8 && i + 8 < b.Length && b[i] == 0xFF; i += 2 + Big(b, i + 2, 2))
                if (b[i + 1] >= 0xC0 && b[i + 1] <= 0xC3)
                {
                    PixelHeight = Big(b, i + 5, 2);
                    PixelWidth = Big(b, i + 7, 2);
                    break;
                }
        }

        static int Big(byte[] b, int at, int n)
        {
            int v = 0;
            for (int i = 0; i < n; i++) v = v << 8 | b[at + i];
            return v;
        }
    }

    public sealed class BitmapImage : BitmapSource
    {
        Uri uriSource;
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }

        // A package image is read from the package folder; one the package lacks is reported.
        public Uri UriSource
        {
            get { return uriSource; }
            set
            {
                uriSource = value;
                string s = value?.OriginalString;
                // A URI with a scheme is kept but never fetched, so its pixel size stays 0.
                // Silverlight downloads it.
                if (s == null || s.Contains("://")) return;
                string file = Path.Combine(PhoneHost.PackageDirectory, s.TrimStart('/'));
                if (File.Exists(file)) using (Stream f = File.OpenRead(file)) SetSource(f);
                else PhoneHost.Print("[image] missing " + s);
            }
        }
    }

    public sealed class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight) { PixelWidth = pixelWidth; PixelHeight = pixelHeight; }
        public WriteableBitmap(BitmapSource source) { PixelWidth = source.PixelWidth; PixelHeight = source.PixelHeight; Bytes = source.Bytes; }
        /// <summary>
        /// Both do nothing here. In Silverlight, Render draws the element into the bitmap's pixels
        /// and Invalidate makes them show.
        /// </summary>
        public void Render(UIElement element, Transform transform) { }
        public void Invalidate() { }
    }

    public static class Extensions
    {
        // Writes a JPEG frame header of the given size (no picture data).
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            // Orientation and quality are ignored, unlike Silverlight, which encodes the bitmap's
            // pixels at that quality.
            targetStream.Write(new byte[] { 0xFF, 0xD8, 0xFF, 0xC0, 0, 11, 8, (byte)(targetHeight >> 8), (byte)targetHeight, (byte)(targetWidth >> 8), (byte)targetWidth, 1, 1, 0x11, 0, 0xFF, 0xD9 });
        }
    }
}
