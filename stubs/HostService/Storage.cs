// Stand-in for the host service's Common.Storage library: the storage writers and the storage paths.
using System.IO;
using Contract.Common;

namespace Common.Storage
{
    public interface IServerWriter
    {
        bool Read<T>(string path, string file, ref T data);
        bool Write<T>(string path, string file, T data);
        bool DeleteFolder(string path);
    }

    public interface ILocalWriter
    {
    }
}

namespace Common.Storage.Basic
{
    /// <summary>
    /// Storage paths below one data folder.
    /// </summary>
    public class Utility
    {
        private readonly string _dataPath;

        public Utility(string dataPath)
        {
            _dataPath = dataPath;
        }

        public virtual string GetDataPath()
        {
            return _dataPath;
        }

        public virtual string GetDeviceStoragePath(Device device)
        {
            return Path.Combine(_dataPath, "Devices", device.Product_ID.ToString());
        }
    }
}
