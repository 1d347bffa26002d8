// Stand-in for the host service's Common.Internal library: logger, thread-safe list, hub client record, device instance, constants and resolver shapes.
using System.Collections.Generic;
using System.Linq;

namespace Common.Internal
{
    public interface ITextLogger
    {
        void Debug(string format, params object[] args);
        void Info(string format, params object[] args);
        void Warn(string format, params object[] args);
        void Error(string format, params object[] args);
    }

    public interface IThreadSafeList<T>
    {
        /// <summary>
        /// A snapshot of the items.
        /// </summary>
        List<T> List { get; }
        bool Add(T item);
        bool Remove(T item);
    }

    /// <summary>
    /// A list guarded by a lock; items match by Equals and an equal item is held once.
    /// </summary>
    public abstract class ThreadSafeList<T> : IThreadSafeList<T>
    {
        private readonly ITextLogger _logger;
        private readonly List<T> _items = new List<T>();

        protected ThreadSafeList(ITextLogger logger)
        {
            _logger = logger;
        }

        protected abstract string Name { get; }

        public List<T> List
        {
            get { lock (_items) return _items.ToList(); }
        }

        public bool Add(T item)
        {
            lock (_items)
            {
                if (_items.Contains(item))
                    return false;
                _items.Add(item);
            }
            _logger?.Debug("{0}: added {1}", Name, item);
            return true;
        }

        public bool Remove(T item)
        {
            bool removed;
            lock (_items) removed = _items.Remove(item);
            if (removed)
                _logger?.Debug("{0}: removed {1}", Name, item);
            return removed;
        }
    }

    /// <summary>
    /// A hub client, equal to another with the same connection id.
    /// </summary>
    public class HubClient
    {
        public HubClient(string connectionid)
        {
            ConnectionId = connectionid;
        }

        public string ConnectionId { get; }

        public override bool Equals(object obj)
        {
            return obj is HubClient other && other.ConnectionId == ConnectionId;
        }

        public override int GetHashCode()
        {
            return ConnectionId?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            return ConnectionId;
        }
    }

    public interface IDeviceInstance
    {
        uint Edition_ID { get; }
        uint Product_ID { get; }
        string SKU_ID { get; }
        uint Vendor_ID { get; }
        uint Base_Product_ID { get; }
        string Name { get; }
        uint Type { get; }
        bool IsWireless { get; }
        List<string> SupportedBasicEffects { get; }
    }

    public static class Constants
    {
        public const uint IXTELIN_VID = 0x0F1E;
    }

    public interface IHubManager<T>
    {
    }

    /// <summary>
    /// Writes a feature to a device; Id is the product it serves, 0 for the default.
    /// </summary>
    public interface IDeviceFeatureResolver<T>
    {
        uint Id { get; }
        bool Set(T item);
    }
}
