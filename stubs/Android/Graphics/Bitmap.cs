// Stand-in of Android.Graphics.Bitmap: a picture in memory, backed by System.Drawing (libgdiplus on Mono).
using System;
using System.Runtime.InteropServices;
using Gdi = System.Drawing;
using GdiImaging = System.Drawing.Imaging;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        private Gdi.Bitmap image;
        private readonly int width;
        private readonly int height;

        // Takes ownership of the picture.
        internal Bitmap(Gdi.Bitmap image)
        {
            this.image = image;
            width = image.Width;
            height = image.Height;
        }

        // Maps a point of the new picture back to the source picture.
        internal delegate void Inverse(double x, double y, out double sourceX, out double sourceY);

        // The size stays readable after Dispose, so a view can still tell what it shows.
        public int Width
        {
            get { return width; }
        }

        public int Height
        {
            get { return height; }
        }

        internal Gdi.Bitmap Image
        {
            get
            {
                if (image == null)
                {
                    throw new InvalidOperationException("Can't use a recycled bitmap");
                }
                return image;
            }
        }

        // The part (x, y, width, height) of the source mapped through the matrix and moved so that its bounds
        // start at 0,0, as Android does. Pixels are sampled nearest-neighbour (filter is only a quality hint),
        // so quarter turns are exact.
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            if (x < 0 || y < 0 || width <= 0 || height <= 0 || x + width > source.Width || y + height > source.Height)
            {
                throw new Java.Lang.IllegalArgumentException("x + width and y + height must be within the bitmap");
            }
            return new Bitmap((m ?? new Matrix()).Apply(source.Image, x, y, width, height));
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            if (dstWidth <= 0 || dstHeight <= 0)
            {
                throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            }
            double sx = (double)src.Width / dstWidth, sy = (double)src.Height / dstHeight;
            return new Bitmap(Sample(src.Image, 0, 0, src.Width, src.Height, dstWidth, dstHeight,
                (double px, double py, out double qx, out double qy) => { qx = px * sx; qy = py * sy; }));
        }

        // Writes the picture in the format to the stream; the quality is not used for PNG.
        public bool Compress(CompressFormat format, int quality, System.IO.Stream stream)
        {
            Image.Save(stream, format.ImageFormat);
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (image != null)
            {
                image.Dispose();
                image = null;
            }
            base.Dispose(disposing);
        }

        public override string ToString()
        {
            return "Bitmap " + width + "x" + height;
        }

        // A new picture whose pixel centres are mapped back into the part (x, y, w, h) of the source; what falls
        // outside it stays transparent.
        internal static Gdi.Bitmap Sample(Gdi.Bitmap source, int x, int y, int w, int h, int newWidth, int newHeight, Inverse inverse)
        {
            int[] from = ReadPixels(source);
            var to = new int[newWidth * newHeight];
            for (int row = 0; row < newHeight; row++)
            {
                for (int column = 0; column < newWidth; column++)
                {
                    double sourceX, sourceY;
                    inverse(column + 0.5, row + 0.5, out sourceX, out sourceY);
                    int ix = (int)Math.Floor(sourceX), iy = (int)Math.Floor(sourceY);
                    if (ix >= 0 && iy >= 0 && ix < w && iy < h)
                    {
                        to[row * newWidth + column] = from[(y + iy) * source.Width + x + ix];
                    }
                }
            }
            var result = new Gdi.Bitmap(newWidth, newHeight, GdiImaging.PixelFormat.Format32bppArgb);
            var area = new Gdi.Rectangle(0, 0, newWidth, newHeight);
            GdiImaging.BitmapData data = result.LockBits(area, GdiImaging.ImageLockMode.WriteOnly, GdiImaging.PixelFormat.Format32bppArgb);
            Marshal.Copy(to, 0, data.Scan0, to.Length);
            result.UnlockBits(data);
            return result;
        }

        private static int[] ReadPixels(Gdi.Bitmap source)
        {
            var area = new Gdi.Rectangle(0, 0, source.Width, source.Height);
            GdiImaging.BitmapData data = source.LockBits(area, GdiImaging.ImageLockMode.ReadOnly, GdiImaging.PixelFormat.Format32bppArgb);
            var pixels = new int[source.Width * source.Height];
            Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
            source.UnlockBits(data);
            return pixels;
        }

        public sealed class CompressFormat
        {
            private static readonly CompressFormat png = new CompressFormat(GdiImaging.ImageFormat.Png);

            private CompressFormat(GdiImaging.ImageFormat imageFormat)
            {
                ImageFormat = imageFormat;
            }

            public static CompressFormat Png
            {
                get { return png; }
            }

            internal GdiImaging.ImageFormat ImageFormat { get; }
        }
    }
}
