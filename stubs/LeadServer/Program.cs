// Stand-in of the app's API server: the console start (mono LeadServer.exe --port 8080 [--seed FILE] [--data FILE]).
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace LeadServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8080;
            string seed = null;
            string data = null;
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--port":
                        port = int.Parse(value);
                        i++;
                        break;
                    case "--seed":
                        seed = value;
                        i++;
                        break;
                    case "--data":
                        data = value;
                        i++;
                        break;
                    default:
                        Console.Error.WriteLine("usage: LeadServer.exe [--port N] [--seed FILE] [--data FILE]");
                        return 2;
                }
            }

            // A data file saved by an earlier run holds the whole store (seed included): go on from it.
            bool resume = data != null && File.Exists(data);
            Server server = new Server(resume ? data : seed) { DataFile = data, Log = Console.Out };
            server.Start(port);

            Console.WriteLine("LeadServer (stand-in of the lead-retrieval API) listening on http://*:{0}/", port);
            Console.WriteLine("  app settings: SYDENEX_API_URL=http://localhost:{0}/lru/  http_proxy=http://localhost:{0}/", port);
            if (data != null)
            {
                Console.WriteLine("  data file: {0}{1}", data, resume ? " (resumed)" : string.Empty);
            }
            foreach (ActivationCode code in server.Store.activation_codes)
            {
                Show show = server.Store.Show(code.show_id);
                Console.WriteLine("  code {0}  {1}  {2}", code.code, code.mode, show?.show_name);
            }
            foreach (Attendee attendee in server.Store.attendees.Take(3))
            {
                Console.WriteLine("  badge {0}", server.Store.BadgeText(attendee.access_key));
            }
            Console.WriteLine("Ctrl+C, 'quit' or end of input stops it.");

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            // With stdin on /dev/null (started in the background) only Ctrl+C or a signal stops it.
            if (!StdinIsDevNull())
            {
                Thread reader = new Thread(() =>
                {
                    string line;
                    while ((line = Console.In.ReadLine()) != null && line.Trim() != "quit")
                    {
                    }
                    stop.Set();
                }) { IsBackground = true };
                reader.Start();
            }
            stop.WaitOne();
            server.Stop();
            return 0;
        }

        [System.Runtime.InteropServices.DllImport("libc")]
        static extern int readlink(string path, byte[] buffer, int size);

        static bool StdinIsDevNull()
        {
            try
            {
                byte[] target = new byte[256];
                int length = readlink("/proc/self/fd/0", target, target.Length);
                return length > 0 && System.Text.Encoding.ASCII.GetString(target, 0, length) == "/dev/null";
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
