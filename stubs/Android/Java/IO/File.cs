// Stand-in of Java.IO.File for the device host: a path on the device's storage (a folder under $HOME).
using System.IO;
using System.Linq;

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        private readonly string path;

        public File(string pathname)
        {
            path = pathname;
        }

        public File(File parent, string child)
        {
            path = System.IO.Path.Combine(parent.Path, child);
        }

        public virtual string Path
        {
            get { return path; }
        }

        public virtual string AbsolutePath
        {
            // GetFullPath also folds "." and ".." segments, which Java's getAbsolutePath keeps.
            get { return System.IO.Path.GetFullPath(path); }
        }

        public virtual bool Exists()
        {
            return System.IO.File.Exists(path) || Directory.Exists(path);
        }

        public virtual bool Mkdirs()
        {
            if (Exists())
            {
                return false;
            }
            // A folder that cannot be made throws here, where Java's mkdirs returns false.
            Directory.CreateDirectory(path);
            return true;
        }

        public virtual bool Delete()
        {
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
                return true;
            }
            if (Directory.Exists(path) && !Directory.EnumerateFileSystemEntries(path).Any())
            {
                Directory.Delete(path);
                return true;
            }
            return false;
        }

        // The names in this folder, or null when it is not a folder (as Java does).
        public virtual string[] List()
        {
            if (!Directory.Exists(path))
            {
                return null;
            }
            return Directory.GetFileSystemEntries(path).Select(System.IO.Path.GetFileName).ToArray();
        }

        public override string ToString()
        {
            return path;
        }

        public override bool Equals(object obj)
        {
            var other = obj as File;
            return other != null && other.path == path;
        }

        public override int GetHashCode()
        {
            return path.GetHashCode();
        }
    }
}
