// Stand-in for the host UI's interface of its HTTP client of the broadcaster controller.
using System;
using System.Threading.Tasks;
using Contract.ChromaBroadcasterLib;

namespace Ixtelin.Synapse3.Common.Interfaces
{
    public interface IChromaBroadcasterClient : IDisposable
    {
        ChromaBroadcaster GetChromaBroadcaster();
        Task<bool> SetChromaBroadcasterGlobalEnabledAsync(bool state);
        bool SetChromaBroadcasterApp(ChromaBroadcasterApp app);
        Task<bool> GetBroadcastingStatus(string appName);
    }
}
