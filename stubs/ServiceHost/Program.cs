// Stand-in for the host service's start: serves the service module until stopped.
using System;
using System.Threading;
using Contract.Common;

namespace ServiceHost
{
    public static class Program
    {
        /// <summary>
        /// args: the broadcaster's apps file (JSON list of apps), the data folder.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: ServiceHost.exe <apps.json> <data folder>");
                return 2;
            }

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            using (RunningHost.Start(ServiceAddress.BaseUrl, args[0], args[1]))
            {
                stop.WaitOne();
            }
            return 0;
        }
    }
}
