// Stand-in for the host UI's logger: writes each message to the console.
using System;

namespace Ixtelin.Synapse3.Logging
{
    public static class RzLogger
    {
        public static void Error(string message, Exception e = null)
        {
            Console.Error.WriteLine("ERROR " + message + (e == null ? "" : " " + e));
        }

        public static void Info(string message)
        {
            Console.WriteLine("INFO " + message);
        }

        public static void WriteLine(string message)
        {
            Console.WriteLine(message);
        }

        public static void WriteLogs(string message)
        {
            Console.WriteLine(message);
        }
    }
}
