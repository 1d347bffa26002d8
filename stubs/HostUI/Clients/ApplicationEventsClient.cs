// Stand-in for the host UI's client of the service's application events (SDK app list updates, app notifications).
using System;
using System.Threading.Tasks;
using Ixtelin.Synapse3.Common.Interfaces;

namespace Ixtelin.Synapse3.Common
{
    public class ApplicationEventsClient : IApplicationEventsClient
    {
        private static readonly ApplicationEventsClient instance = new ApplicationEventsClient();

        public static ApplicationEventsClient getInstance()
        {
            return instance;
        }

        public event Func<Task> OnChromSDKAppUpdated;
        public event Action<string> OnAppNotify;
    }
}

namespace Ixtelin.Synapse3.Common.Interfaces
{
    public interface IApplicationEventsClient
    {
        event Func<Task> OnChromSDKAppUpdated;
        event Action<string> OnAppNotify;
    }
}
