// Stand-in of Android.Graphics.Bitmap: a picture in memory, backed by System.Drawing (libgdiplus on Mono).
using System;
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

        // The whole picture of (x, y, width, height) of the source, mapped through the matrix and moved so
        // that its bounds start at 0,0, as Android does.
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            if (x < 0 || y < 0 || width <= 0 || height <= 0 || x + width > source.Width || y + height > source.Height)
            {
                throw new Java.Lang.IllegalArgumentException("x + width and y + height must be within the bitmap");
            }
            Gdi.Bitmap part = source.Image.Clone(new Gdi.Rectangle(x, y, width, height), GdiImaging.PixelFormat.Format32bppArgb);
            if (m == null)
            {
                return new Bitmap(part);
            }
            return new Bitmap(m.Apply(part, filter));
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            if (dstWidth <= 0 || dstHeight <= 0)
            {
                throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            }
            return new Bitmap(Scale(src.Image, dstWidth, dstHeight, filter));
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

        // A new picture of the given size; nearest neighbour without filter, bilinear with it.
        internal static Gdi.Bitmap Scale(Gdi.Bitmap source, int dstWidth, int dstHeight, bool filter)
        {
            var result = new Gdi.Bitmap(dstWidth, dstHeight, GdiImaging.PixelFormat.Format32bppArgb);
            using (var g = Gdi.Graphics.FromImage(result))
            using (var attributes = new GdiImaging.ImageAttributes())
            {
                g.InterpolationMode = filter ? Gdi.Drawing2D.InterpolationMode.HighQualityBilinear : Gdi.Drawing2D.InterpolationMode.NearestNeighbor;
                g.PixelOffsetMode = Gdi.Drawing2D.PixelOffsetMode.Half;
                g.CompositingMode = Gdi.Drawing2D.CompositingMode.SourceCopy;
                attributes.SetWrapMode(Gdi.Drawing2D.WrapMode.TileFlipXY);
                g.DrawImage(source, new Gdi.Rectangle(0, 0, dstWidth, dstHeight), 0, 0, source.Width, source.Height, Gdi.GraphicsUnit.Pixel, attributes);
            }
            return result;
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
