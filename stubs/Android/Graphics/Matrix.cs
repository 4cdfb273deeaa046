// Stand-in of Android.Graphics.Matrix: a 2D affine transform that Bitmap.CreateBitmap applies with System.Drawing.
using System;
using Gdi = System.Drawing;

namespace Android.Graphics
{
    public class Matrix : Java.Lang.Object
    {
        // x' = a * x + c * y + e;  y' = b * x + d * y + f  (the identity to start with)
        private double a = 1, b = 0, c = 0, d = 1, e = 0, f = 0;

        public Matrix()
        {
        }

        // Rotates (clockwise on the screen, y points down) about 0,0 after the current transform.
        public bool PostRotate(float degrees)
        {
            double turn = ((degrees % 360) + 360) % 360;
            double cos, sin;
            if (turn == 0 || turn == 90 || turn == 180 || turn == 270)
            {
                int quarter = (int)(turn / 90);
                cos = new[] { 1, 0, -1, 0 }[quarter];
                sin = new[] { 0, 1, 0, -1 }[quarter];
            }
            else
            {
                cos = Math.Cos(turn * Math.PI / 180);
                sin = Math.Sin(turn * Math.PI / 180);
            }
            Post(cos, sin, -sin, cos);
            return true;
        }

        // Scales about 0,0 after the current transform.
        public bool PostScale(float sx, float sy)
        {
            Post(sx, 0, 0, sy);
            return true;
        }

        // this = [pa pc; pb pd] * this
        private void Post(double pa, double pb, double pc, double pd)
        {
            double na = pa * a + pc * b, nb = pb * a + pd * b;
            double nc = pa * c + pc * d, nd = pb * c + pd * d;
            double ne = pa * e + pc * f, nf = pb * e + pd * f;
            a = na; b = nb; c = nc; d = nd; e = ne; f = nf;
        }

        public override string ToString()
        {
            return "Matrix{[" + a + ", " + c + ", " + e + "][" + b + ", " + d + ", " + f + "]}";
        }

        // The picture mapped through the transform, moved so that its bounds start at 0,0, at the rounded size
        // of those bounds. Quarter turns and flips are exact; takes ownership of source.
        internal Gdi.Bitmap Apply(Gdi.Bitmap source, bool filter)
        {
            int w = source.Width, h = source.Height;
            double left = double.MaxValue, top = double.MaxValue, right = double.MinValue, bottom = double.MinValue;
            foreach (var corner in new[] { new[] { 0, 0 }, new[] { w, 0 }, new[] { 0, h }, new[] { w, h } })
            {
                double x = a * corner[0] + c * corner[1] + e;
                double y = b * corner[0] + d * corner[1] + f;
                left = Math.Min(left, x);
                right = Math.Max(right, x);
                top = Math.Min(top, y);
                bottom = Math.Max(bottom, y);
            }
            int newWidth = (int)Math.Floor(right - left + 0.5);
            int newHeight = (int)Math.Floor(bottom - top + 0.5);
            if (newWidth <= 0 || newHeight <= 0)
            {
                source.Dispose();
                throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            }

            const double tiny = 1e-9;
            Gdi.RotateFlipType? turn = null;
            if (Math.Abs(b) < tiny && Math.Abs(c) < tiny)
            {
                turn = a > 0 ? (d > 0 ? Gdi.RotateFlipType.RotateNoneFlipNone : Gdi.RotateFlipType.RotateNoneFlipY)
                             : (d > 0 ? Gdi.RotateFlipType.RotateNoneFlipX : Gdi.RotateFlipType.RotateNoneFlipXY);
            }
            else if (Math.Abs(a) < tiny && Math.Abs(d) < tiny)
            {
                // x' = c * y, y' = b * x
                turn = c < 0 ? (b > 0 ? Gdi.RotateFlipType.Rotate90FlipNone : Gdi.RotateFlipType.Rotate270FlipX)
                             : (b > 0 ? Gdi.RotateFlipType.Rotate90FlipX : Gdi.RotateFlipType.Rotate270FlipNone);
            }
            if (turn != null)
            {
                source.RotateFlip(turn.Value);
                if (source.Width == newWidth && source.Height == newHeight)
                {
                    return source;
                }
                using (source)
                {
                    return Bitmap.Scale(source, newWidth, newHeight, filter);
                }
            }

            var result = new Gdi.Bitmap(newWidth, newHeight, Gdi.Imaging.PixelFormat.Format32bppArgb);
            using (source)
            using (var g = Gdi.Graphics.FromImage(result))
            using (var transform = new Gdi.Drawing2D.Matrix((float)a, (float)b, (float)c, (float)d, (float)(e - left), (float)(f - top)))
            {
                g.InterpolationMode = filter ? Gdi.Drawing2D.InterpolationMode.HighQualityBilinear : Gdi.Drawing2D.InterpolationMode.NearestNeighbor;
                g.PixelOffsetMode = Gdi.Drawing2D.PixelOffsetMode.Half;
                g.Transform = transform;
                g.DrawImage(source, new Gdi.Rectangle(0, 0, w, h), 0, 0, w, h, Gdi.GraphicsUnit.Pixel);
            }
            return result;
        }
    }
}
