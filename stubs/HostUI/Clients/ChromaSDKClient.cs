// Stand-in for the host UI's client of the service's SDK app list: the host publishes the list here, shared by the instances.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixtelin.Synapse3.Common;

namespace Contract.ChromaSDKLib
{
    public interface IChromaSDKClient
    {
        Task<ChromaSDK> GetList();
        ChromaSDK GetListSync();
        bool SetAppState(string id, bool enabled);
        Task<bool> SetGlobalState(bool enabled);
        bool SetAppList(List<string> ids);
    }

    public class ChromaSDKClient : IChromaSDKClient, IDisposable
    {
        private static readonly object sync = new object();
        private static ChromaSDK sdk = new ChromaSDK();

        /// <summary>
        /// Host side: publishes the whole SDK app list and raises the SDK update event.
        /// </summary>
        public static void PublishList(ChromaSDK list)
        {
            lock (sync)
                sdk = System.ObjectExtensions.Copy(list);
            ApplicationEventsClient.getInstance().RaiseChromSDKAppUpdated();
        }

        public Task<ChromaSDK> GetList()
        {
            return Task.FromResult(GetListSync());
        }

        public ChromaSDK GetListSync()
        {
            lock (sync)
                return System.ObjectExtensions.Copy(sdk);
        }

        public bool SetAppState(string id, bool enabled)
        {
            lock (sync)
            {
                ChromaApplication app = sdk.ChromaApplications.FirstOrDefault(a => a.Id == id);
                if (app == null)
                    return false;
                app.Enabled = enabled;
            }
            ApplicationEventsClient.getInstance().RaiseChromSDKAppUpdated();
            return true;
        }

        public Task<bool> SetGlobalState(bool enabled)
        {
            lock (sync)
                sdk.GlobalEnabled = enabled;
            ApplicationEventsClient.getInstance().RaiseChromSDKAppUpdated();
            return Task.FromResult(true);
        }

        /// <summary>
        /// Puts the listed apps first, in the order given; the others keep their order after them.
        /// </summary>
        public bool SetAppList(List<string> ids)
        {
            lock (sync)
            {
                sdk.ChromaApplications = sdk.ChromaApplications.OrderBy(a => ids.IndexOf(a.Id) < 0 ? int.MaxValue : ids.IndexOf(a.Id)).ToList();
            }
            ApplicationEventsClient.getInstance().RaiseChromSDKAppUpdated();
            return true;
        }

        public void Dispose()
        {
        }
    }
}
