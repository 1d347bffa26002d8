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

        /// <summary>
        /// Host side: tells the UI that the SDK app list changed.
        /// </summary>
        public void RaiseChromSDKAppUpdated()
        {
            OnChromSDKAppUpdated?.Invoke();
        }

        /// <summary>
        /// Host side: passes on an app notification by its name, such as SwitchChromaVisualizerOn.
        /// </summary>
        public void RaiseAppNotify(string name)
        {
            OnAppNotify?.Invoke(name);
        }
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
