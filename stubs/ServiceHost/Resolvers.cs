// Stand-in for the host service's default feature resolvers (Id 0): profiles and per-profile data kept in memory, device writes recorded.
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Internal;
using Common.ProfileLib;
using Contract.Common;

namespace ServiceHost
{
    /// <summary>
    /// Each device's profiles, one of them active (the first added, then the last set).
    /// </summary>
    public class ProfileResolver : IDataProfileResolver
    {
        private readonly Dictionary<uint, List<Profile>> _profiles = new Dictionary<uint, List<Profile>>();
        private readonly Dictionary<uint, Guid> _active = new Dictionary<uint, Guid>();

        public uint Id => 0;

        public bool Count(Device device, ref int item)
        {
            lock (_profiles) item = Of(device).Count;
            return true;
        }

        public bool GetAt(int index, ref Profile item)
        {
            lock (_profiles)
            {
                List<Profile> list = Of(item.Device);
                if (index < 0 || index >= list.Count)
                    return false;
                item = ObjectExtensions.Copy(list[index]);
                return true;
            }
        }

        /// <summary>
        /// The profile with the item's Guid, or the active one when the Guid is empty.
        /// </summary>
        public bool Get(ref Profile item)
        {
            lock (_profiles)
            {
                Guid guid = item.Guid;
                if (guid == Guid.Empty && !_active.TryGetValue(item.Device.Product_ID, out guid))
                    return false;
                Profile found = Find(item.Device, guid);
                if (found == null)
                    return false;
                item = ObjectExtensions.Copy(found);
                return true;
            }
        }

        /// <summary>
        /// Stores the profile and makes it the active one.
        /// </summary>
        public bool Set(Profile item)
        {
            lock (_profiles)
            {
                List<Profile> list = Of(item.Device);
                int index = list.FindIndex(p => p.Guid == item.Guid);
                if (index < 0)
                    return false;
                list[index] = ObjectExtensions.Copy(item);
                _active[item.Device.Product_ID] = item.Guid;
                return true;
            }
        }

        public bool Add(ref Profile item)
        {
            item = ObjectExtensions.Copy(item);
            item.Guid = Guid.NewGuid();
            return Store(ref item);
        }

        public bool Import(ref Profile item)
        {
            item = ObjectExtensions.Copy(item);
            if (item.Guid == Guid.Empty || Find(item.Device, item.Guid) != null)
                item.Guid = Guid.NewGuid();
            return Store(ref item);
        }

        public bool Duplicate(ref Profile item)
        {
            Profile source = Find(item.Device, item.Guid);
            if (source == null)
                return false;
            item = ObjectExtensions.Copy(source);
            item.Guid = Guid.NewGuid();
            item.Name = source.Name + " Copy";
            return Store(ref item);
        }

        public bool Delete(Profile item)
        {
            lock (_profiles)
            {
                if (Of(item.Device).RemoveAll(p => p.Guid == item.Guid) == 0)
                    return false;
                if (_active.TryGetValue(item.Device.Product_ID, out Guid active) && active == item.Guid)
                    _active.Remove(item.Device.Product_ID);
                return true;
            }
        }

        public bool Rename(Profile item)
        {
            lock (_profiles)
            {
                Profile found = Find(item.Device, item.Guid);
                if (found == null)
                    return false;
                found.Name = item.Name;
                return true;
            }
        }

        private bool Store(ref Profile item)
        {
            lock (_profiles)
            {
                List<Profile> list = Of(item.Device);
                if (string.IsNullOrEmpty(item.Name))
                    item.Name = "Profile " + (list.Count + 1);
                list.Add(ObjectExtensions.Copy(item));
                if (!_active.ContainsKey(item.Device.Product_ID))
                    _active[item.Device.Product_ID] = item.Guid;
                return true;
            }
        }

        private Profile Find(Device device, Guid guid)
        {
            lock (_profiles) return Of(device).FirstOrDefault(p => p.Guid == guid);
        }

        private List<Profile> Of(Device device)
        {
            if (!_profiles.TryGetValue(device.Product_ID, out List<Profile> list))
                _profiles[device.Product_ID] = list = new List<Profile>();
            return list;
        }
    }

    /// <summary>
    /// One stored item per key (its profile, or its profile and region).
    /// </summary>
    public class DataFeatureResolver<T> : IDataFeatureResolver<T>
    {
        private readonly Func<T, string> _key;
        private readonly Dictionary<string, T> _items = new Dictionary<string, T>();

        public DataFeatureResolver(Func<T, string> key)
        {
            _key = key;
        }

        public uint Id => 0;

        public int Count
        {
            get { lock (_items) return _items.Count; }
        }

        public bool Add(ref T item)
        {
            lock (_items)
            {
                string key = _key(item);
                if (_items.ContainsKey(key))
                    return false;
                _items[key] = ObjectExtensions.Copy(item);
                return true;
            }
        }

        public bool Delete(T item)
        {
            lock (_items) return _items.Remove(_key(item));
        }

        public bool Get(ref T item)
        {
            lock (_items)
            {
                if (!_items.TryGetValue(_key(item), out T found))
                    return false;
                item = ObjectExtensions.Copy(found);
                return true;
            }
        }

        public bool Set(T item)
        {
            lock (_items) _items[_key(item)] = ObjectExtensions.Copy(item);
            return true;
        }
    }

    /// <summary>
    /// Records each item sent to the device.
    /// </summary>
    public class DeviceFeatureResolver<T> : IDeviceFeatureResolver<T>
    {
        public uint Id => 0;

        public List<T> Sent { get; } = new List<T>();

        public bool Set(T item)
        {
            lock (Sent) Sent.Add(ObjectExtensions.Copy(item));
            return true;
        }
    }
}
