// Stand-in of Java.IO's streams (InputStream, OutputStream, FileInputStream, FileOutputStream, FileDescriptor, IOException) for the device host.
using System.IO;

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message)
        {
        }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message)
        {
        }
    }

    public sealed class FileDescriptor : Java.Lang.Object
    {
        internal FileDescriptor(string path)
        {
            Path = path;
        }

        // The file it was opened from (MediaPlayer reads it).
        internal string Path { get; private set; }

    }

    public abstract class InputStream : Java.Lang.Object
    {
    }

    public abstract class OutputStream : Java.Lang.Object
    {
        public abstract void Write(byte[] buffer, int offset, int count);

        public virtual void Write(byte[] buffer)
        {
            Write(buffer, 0, buffer.Length);
        }
    }

    /// <summary>
    /// Unlike Java's, this stream has no read methods: it offers only its descriptor and closing.
    /// </summary>
    public class FileInputStream : InputStream
    {
        private readonly FileStream stream;

        public FileInputStream(File file) : this(file.Path)
        {
        }

        public FileInputStream(string path)
        {
            if (!System.IO.File.Exists(path))
            {
                throw new FileNotFoundException(path + ": open failed: ENOENT (No such file or directory)");
            }
            stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            FD = new FileDescriptor(System.IO.Path.GetFullPath(path));
        }

        public FileDescriptor FD { get; private set; }

        public void Close()
        {
            stream.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            stream.Dispose();
        }
    }

    // Writes with the system's own open/write/close, as Java does on Linux: no Windows-style sharing check
    // (Mono refuses a write while the app still holds a reader on the file, Android does not).
    public class FileOutputStream : OutputStream
    {
        private const int O_WRONLY = 0x1, O_CREAT = 0x40, O_TRUNC = 0x200, O_APPEND = 0x400;
        private int fd = -1;

        public FileOutputStream(File file) : this(file.Path, false)
        {
        }

        public FileOutputStream(string path, bool append)
        {
            string full = System.IO.Path.GetFullPath(path);
            fd = open(full, O_WRONLY | O_CREAT | (append ? O_APPEND : O_TRUNC), 420);
            if (fd < 0)
            {
                // The reason is guessed from whether the folder exists, not read from errno, so a
                // path that is itself a folder fails with EISDIR on Linux but is reported here as
                // EACCES.
                throw new FileNotFoundException(path + ": open failed: " + (Directory.Exists(System.IO.Path.GetDirectoryName(full)) ? "EACCES (Permission denied)" : "ENOENT (No such file or directory)"));
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (fd < 0)
            {
                throw new IOException("Stream Closed");
            }
            var part = new byte[count];
            // A bad offset or count makes Array.Copy throw ArgumentException here, where Java
            // throws IndexOutOfBoundsException.
            System.Array.Copy(buffer, offset, part, 0, count);
            int done = 0;
            while (done < count)
            {
                var rest = new byte[count - done];
                System.Array.Copy(part, done, rest, 0, rest.Length);
                long n = (long)write(fd, rest, (System.IntPtr)rest.Length);
                if (n <= 0)
                {
                    throw new IOException("write failed");
                }
                done += (int)n;
            }
        }

        public void Close()
        {
            if (fd >= 0)
            {
                close(fd);
                fd = -1;
            }
        }

        protected override void Dispose(bool disposing)
        {
            Close();
        }

        [System.Runtime.InteropServices.DllImport("libc", SetLastError = true)]
        private static extern int open(string pathname, int flags, int mode);

        [System.Runtime.InteropServices.DllImport("libc", SetLastError = true)]
        private static extern System.IntPtr write(int fd, byte[] buf, System.IntPtr count);

        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern int close(int fd);
    }
}
