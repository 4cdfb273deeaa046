// Stand-in of Microsoft.AppCenter.Crashes.Crashes: prints the errors the app reports to stderr; sends nothing.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            string text = exception == null ? "null" : exception.GetType().FullName + ": " + exception.Message;
            Console.Error.WriteLine("Crashes.TrackError: " + text);
        }
    }
}
