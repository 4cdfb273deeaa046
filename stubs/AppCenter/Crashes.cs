// Stand-in of Microsoft.AppCenter.Crashes.Crashes: keeps the errors the app reports and prints them to stderr; sends nothing.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        private static readonly List<Exception> errors = new List<Exception>();

        // The errors reported so far (a copy).
        public static IList<Exception> TrackedErrors
        {
            get { lock (errors) { return errors.ToArray(); } }
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            lock (errors)
            {
                errors.Add(exception);
            }
            string text = exception == null ? "null" : exception.GetType().FullName + ": " + exception.Message;
            Console.Error.WriteLine("Crashes.TrackError: " + text);
        }
    }
}
