/*
 * Storage for broadcaster data. DeleteAll removes the device's storage folder through the server
 * writer after checking the path it gets from Utility. Save merges app names into the stored
 * ChromaSDKData file. It reads the existing file first, and writes when the merge added a name or
 * when no readable file exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Storage;
using Common.Storage.Basic;
using Common.Internal;
using Contract.Common;
using Contract.ChromaBroadcasterLib;

namespace ChromaBroadcasterLib.Storage
{
    public class ChromaBroadcasterDataResolver : IChromaBroadcasterStorage
    {
        private readonly ITextLogger _logger;
        private IServerWriter _server;
        private ILocalWriter _local;
        private Utility _util;
        private readonly global::Common.ProfileLib.IDataProfileResolver _profile;

        /// <summary>
        /// 0x302 is 770, matching the device instance's Product_ID; it also becomes this resolver's
        /// Id.
        /// </summary>
        private readonly int ChromaBroadcaster_PID = 0x302;

        public ChromaBroadcasterDataResolver(ITextLogger logger, IServerWriter server, ILocalWriter local, Utility util, IEnumerable<global::Common.ProfileLib.IDataProfileResolver> profiles)
        {
            _logger = logger;
            _server = server;
            _local = local;
            _util = util;
            // FirstOrDefault leaves _profile null when no resolver has Id 0.
            _profile = profiles.FirstOrDefault(resolver => resolver.Id == 0);
            this.Id = ChromaBroadcaster_PID;
        }

        public int Id { get; set; }

        public bool DeleteAll()
        {
            bool result = false;
            try
            {
                // A Device holding only the vendor and product ids is enough to derive the storage
                // path. If _util is null, devicePath is null and the Contains call below throws,
                // which the catch turns into false.
                string devicePath = _util?.GetDeviceStoragePath(new Contract.Common.Device()
                {
                    Product_ID = (uint)this.ChromaBroadcaster_PID,
                    Vendor_ID = Constants.IXTELIN_VID
                });

                // ToString gives decimal text, so the path must contain "770", not "302", before
                // the folder is deleted; otherwise result stays false.
                if (devicePath.Contains(ChromaBroadcaster_PID.ToString()))
                {
                    result = _server.DeleteFolder(devicePath);
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"DeleteAll: Exception occured {ex.Message}");
                return false;
            }
            return result;
        }

        /// <summary>
        /// Merges the given app names into stored data: names already stored are skipped and the
        /// file is rewritten only if something was added. Returns false when there is no path or
        /// filename, or when the write fails.
        /// </summary>
        public bool Save(Contract.ChromaBroadcasterLib.ChromaSDKData data)
        {
            string filename = ChromaSDKData.FILENAME;
            // Save has no try block, so exceptions from _util or _server reach the caller.
            string path = _util.GetDataPath();

            if(string.IsNullOrEmpty(filename) || string.IsNullOrEmpty(path))
            {
                return false;
            }

            ChromaSDKData readData = new ChromaSDKData();
            // If the read fails or yields null, the incoming data is written as the whole file.
            if (_server.Read<ChromaSDKData>(path, filename, ref readData) && readData != null)
            {
                // Stays true unless an app name is added. Example: stored ChromaBroadcasterApps
                // {A} and incoming {A, B} appends B, sets it false and rewrites the file; incoming
                // {A} alone leaves it true and skips the write.
                bool shouldNotWrite = true;
                foreach(string app in data.ChromaBroadcasterApps)
                {
                    if (!readData.ChromaBroadcasterApps.Contains(app))
                    {
                        readData.ChromaBroadcasterApps.Add(app);
                        shouldNotWrite = false;
                    }
                }

                foreach (string app in data.ChromaSDKApps)
                {
                    if (!readData.ChromaSDKApps.Contains(app))
                    {
                        readData.ChromaSDKApps.Add(app);
                        shouldNotWrite = false;
                    }
                }

                if (!shouldNotWrite)
                {
                    if (!_server.Write<ChromaSDKData>(path, filename, readData))
                    {
                        _logger.Error("Failed to write ChromaSDKData to storage. - NEW");
                        return false;
                    }
                }
            }
            else
            {
                if (!_server.Write<ChromaSDKData>(path, filename, data))
                {
                    _logger.Error("Failed to write ChromaSDKData to storage. - NEW");
                    return false;
                }
            }

            // Also true when nothing new was found and no write was made.
            return true;
        }
    }
}
