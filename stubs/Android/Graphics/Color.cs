// Stand-in of Android.Graphics.Color for the device host.
namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb)
        {
            ToArgb = argb;
        }

        public Color(int r, int g, int b) : this(unchecked((int)0xFF000000) | (r & 0xFF) << 16 | (g & 0xFF) << 8 | (b & 0xFF))
        {
        }

        internal int ToArgb { get; private set; }

        public static Color White { get { return new Color(255, 255, 255); } }

        public static Color Black { get { return new Color(0, 0, 0); } }

        public static Color LightGray { get { return new Color(0xD3, 0xD3, 0xD3); } }

        public static Color Rgb(int red, int green, int blue)
        {
            return new Color(red, green, blue);
        }

        // "#RRGGBB" or "#AARRGGBB".
        public static Color ParseColor(string colorString)
        {
            // Names like "red" throw FormatException here; Android accepts such names and throws
            // IllegalArgumentException for unknown ones.
            string hex = colorString.TrimStart('#');
            uint value = System.Convert.ToUInt32(hex, 16);
            if (hex.Length <= 6)
            {
                value |= 0xFF000000;
            }
            return new Color(unchecked((int)value));
        }

        public override string ToString()
        {
            return "#" + ((uint)ToArgb).ToString("X8");
        }
    }
}
