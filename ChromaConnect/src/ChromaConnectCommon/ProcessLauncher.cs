/*
 * Wraps Process.Start behind IProcessLauncher so callers can be given another launcher.
 */
using System.Diagnostics;

namespace ChromaConnectCommon
{
    public interface IProcessLauncher
    {
        Process Start(string info);
    }

    public class ProcessLauncher: IProcessLauncher
    {
        public Process Start(string info)
        {
            return Process.Start( info);
        }
    }
}
