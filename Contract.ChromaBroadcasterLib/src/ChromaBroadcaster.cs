/*
 * Holds a State number and an ordered app list as a data contract, with equality, hashing and text
 * all built from both; app comparisons go through each app's own Equals and GetHashCode, so list
 * order counts.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace Contract.ChromaBroadcasterLib
{
    [Serializable]
    [DataContract]
    public class ChromaBroadcaster : IEquatable<ChromaBroadcaster>, ICloneable
    {
        #region PROPERTIES
        [DataMember(Order = 1)]
        [DefaultValue(1)]
        public uint State { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public List<ChromaBroadcasterApp> Apps { get; set; }
        #endregion //PROPERTIES

        #region CTOR
        public ChromaBroadcaster()
        {
            State = 1;  
            Apps = new List<ChromaBroadcasterApp>();
        }
        #endregion //CTOR

        #region ICloneable
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public ChromaBroadcaster Clone()
        {
            return System.ObjectExtensions.Copy(this);
        }

        public ChromaBroadcaster(ChromaBroadcaster other)
        {
            this.State = other.State;
            // The new object shares the same list instance, so adding or removing apps through
            // either object shows in both.
            this.Apps = other.Apps;
        }
        #endregion ICLONEABLE

        #region IEQUATABLE
        public override int GetHashCode()
        {
            // An empty list leaves the Aggregate seed at 19, so State 1 gives (1653 + 1) * 87 + 19
            // = 143917; a null Apps throws here.
            return (19 * 87 + State.GetHashCode()) * 87 + Apps.Aggregate(19, (hash, app) => hash * 87 + app.GetHashCode());
        }

        public override bool Equals(object obj)
        {
            ChromaBroadcaster broadcaster = obj as ChromaBroadcaster;
            if (null == broadcaster)
                return false;
            else
                return Equals(broadcaster);
        }

        public bool Equals(ChromaBroadcaster other)
        {
            // SequenceEqual needs equal length and matching apps at each index, so the same apps
            // in another order are unequal.
            return (null != other &&
                    this.State.Equals(other.State) &&
                    this.Apps.SequenceEqual(other.Apps));
        }
        #endregion //IEQUATABLE

        #region ToString
        public override string ToString()
        {
            string strApps = string.Join(Environment.NewLine, Apps);
            return "State: " + State + Environment.NewLine +
                   "Apps: " + strApps;
        }
        #endregion //ToString
    }
}
