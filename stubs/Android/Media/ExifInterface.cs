// Stand-in of Android.Media.ExifInterface: reads the EXIF orientation of a picture file through System.Drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using Gdi = System.Drawing;

namespace Android.Media
{
    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";

        // tag name -> EXIF tag id
        private static readonly Dictionary<string, int> tagIds = new Dictionary<string, int>
        {
            { TagOrientation, 0x0112 }
        };

        private readonly Dictionary<string, string> attributes = new Dictionary<string, string>();

        // A missing file throws; a file that is not a picture simply has no attributes.
        public ExifInterface(string filename)
        {
            if (!System.IO.File.Exists(filename))
            {
                throw new Java.IO.FileNotFoundException(filename + ": open failed: ENOENT (No such file or directory)");
            }
            try
            {
                using (var picture = Gdi.Image.FromFile(filename))
                {
                    foreach (var tag in tagIds)
                    {
                        if (!picture.PropertyIdList.Contains(tag.Value))
                        {
                            continue;
                        }
                        Gdi.Imaging.PropertyItem item = picture.GetPropertyItem(tag.Value);
                        // Orientation is a SHORT (type 3), 1 to 8. libgdiplus leaves it in the file's byte order, so a
                        // big-endian (Motorola) file's 6 reads as 0x0600 here.
                        if (item.Type == 3 && item.Value != null && item.Value.Length >= 2)
                        {
                            int value = BitConverter.ToUInt16(item.Value, 0);
                            if (value > 0xFF && (value & 0xFF) == 0)
                            {
                                value >>= 8;
                            }
                            attributes[tag.Key] = value.ToString();
                        }
                    }
                }
            }
            catch (Exception ex) when (ex is ArgumentException || ex is OutOfMemoryException)
            {
                // not a picture System.Drawing can read
            }
        }

        // The tag's value as text, or null when the picture has no such tag.
        public string GetAttribute(string tag)
        {
            string value;
            return attributes.TryGetValue(tag, out value) ? value : null;
        }

        public int GetAttributeInt(string tag, int defaultValue)
        {
            int value;
            return int.TryParse(GetAttribute(tag), out value) ? value : defaultValue;
        }
    }
}
