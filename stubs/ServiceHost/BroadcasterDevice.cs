// Stand-in for the broadcaster device (IChromaBroadcasterDeviceDetection): apps from a JSON file, state in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Common.Internal;
using Contract.ChromaBroadcasterLib;
using Contract.Common;
using Newtonsoft.Json;

namespace ServiceHost
{
    public class BroadcasterDevice : IChromaBroadcasterDeviceDetection
    {
        private static long s_nextHandle = 0x7700;
        private readonly string _appsFile;
        private readonly long _handle = Interlocked.Increment(ref s_nextHandle);
        private readonly object _lock = new object();
        private List<ChromaBroadcasterApp> _apps;
        private bool _globalEnabled = true;
        private bool _detecting;

        public BroadcasterDevice(string appsFile)
        {
            _appsFile = appsFile;
        }

        public event OnChromaBroadcasterStatusChanged ChromaBroadcasterStatusChanged;
        public event OnChromaBroadcasterStatusChanged ChromaBroadcasterStatusChangedSR;

        public bool Start() { _detecting = true; return true; }

        public bool Stop() { _detecting = false; return true; }

        /// <summary>
        /// Reports a status as the device does, on both events.
        /// </summary>
        public void ReportStatus(ChromaBroadcasterStatus status)
        {
            ChromaBroadcasterStatusChanged?.Invoke(status);
            ChromaBroadcasterStatusChangedSR?.Invoke(status);
        }

        public bool GetChromaBroadcaster(out ChromaBroadcaster broadcaster)
        {
            broadcaster = null;
            lock (_lock)
            {
                if (!LoadApps())
                    return false;
                broadcaster = new ChromaBroadcaster { State = _globalEnabled ? 1u : 0u, Apps = _apps.Select(a => a.Clone()).ToList() };
                return true;
            }
        }

        public bool SetGlobalEnabled(bool bOn)
        {
            lock (_lock) _globalEnabled = bOn;
            ReportStatus(bOn ? ChromaBroadcasterStatus.BROADCAST_ENABLED : ChromaBroadcasterStatus.BROADCAST_DISABLED);
            return true;
        }

        public bool SetAppEnabled(string appName, bool bOn)
        {
            lock (_lock)
            {
                ChromaBroadcasterApp app = LoadApps() ? _apps.FirstOrDefault(a => a.Name == appName) : null;
                if (app == null)
                    return false;
                app.State = (uint)(bOn ? APP_STATE.STREAMING : APP_STATE.DISABLED);
            }
            ReportStatus(ChromaBroadcasterStatus.APP_ENABLED_CHANGE);
            return true;
        }

        public bool GetAppStreamingState(string appName, ref bool bOn)
        {
            lock (_lock)
            {
                ChromaBroadcasterApp app = LoadApps() ? _apps.FirstOrDefault(a => a.Name == appName) : null;
                if (app == null)
                    return false;
                bOn = app.IsBroadcasting;
                return true;
            }
        }

        /// <summary>
        /// The device while detection runs, else null.
        /// </summary>
        public Device GetChromaBroadcasterDevice()
        {
            return _detecting ? new Device { Product_ID = 770, Vendor_ID = Constants.IXTELIN_VID, Handle = _handle } : null;
        }

        private bool LoadApps()
        {
            if (_apps != null)
                return true;
            try
            {
                _apps = JsonConvert.DeserializeObject<List<ChromaBroadcasterApp>>(File.ReadAllText(_appsFile));
            }
            catch (Exception)
            {
                _apps = null;
            }
            return _apps != null;
        }
    }
}
