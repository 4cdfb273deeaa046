// Stand-in of Microsoft.AppCenter.AppCenter: notes the start on stderr and sends nothing.
using System;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            Console.Error.WriteLine("AppCenter: started with " + string.Join(", ", services.Select(s => s.Name)) + " (nothing is sent)");
        }
    }
}
