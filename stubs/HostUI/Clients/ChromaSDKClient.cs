// Stand-in for the host UI's client of the service's SDK app list: the list lives in this stand-in, shared by its instances.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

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
        private static readonly ChromaSDK sdk = new ChromaSDK();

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
                return true;
            }
        }

        public Task<bool> SetGlobalState(bool enabled)
        {
            lock (sync)
                sdk.GlobalEnabled = enabled;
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
                return true;
            }
        }

        public void Dispose()
        {
        }
    }
}
