// Stand-in of Android.Graphics.Matrix: a 2D affine transform (rotate, scale) that Bitmap.CreateBitmap applies to the pixels.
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

        // Scales about 0,0 before the current transform: this = this * [sx 0; 0 sy].
        public bool PreScale(float sx, float sy)
        {
            a *= sx; b *= sx; c *= sy; d *= sy;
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

        // The part (x, y, w, h) of the source mapped through the transform and moved so that its bounds start
        // at 0,0, at the rounded size of those bounds (as Android computes it).
        internal Gdi.Bitmap Apply(Gdi.Bitmap source, int x, int y, int w, int h)
        {
            double left = double.MaxValue, top = double.MaxValue, right = double.MinValue, bottom = double.MinValue;
            foreach (var corner in new[] { new[] { 0, 0 }, new[] { w, 0 }, new[] { 0, h }, new[] { w, h } })
            {
                double mappedX = a * corner[0] + c * corner[1] + e;
                double mappedY = b * corner[0] + d * corner[1] + f;
                left = Math.Min(left, mappedX);
                right = Math.Max(right, mappedX);
                top = Math.Min(top, mappedY);
                bottom = Math.Max(bottom, mappedY);
            }
            int newWidth = (int)Math.Floor(right - left + 0.5);
            int newHeight = (int)Math.Floor(bottom - top + 0.5);
            double det = a * d - b * c;
            if (newWidth <= 0 || newHeight <= 0 || det == 0)
            {
                throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            }
            return Bitmap.Sample(source, x, y, w, h, newWidth, newHeight, (double px, double py, out double qx, out double qy) =>
            {
                double u = px + left - e, v = py + top - f;
                qx = (d * u - c * v) / det;
                qy = (a * v - b * u) / det;
            });
        }
    }
}
