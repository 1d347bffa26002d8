/*
 * Carries two ordered lists of names, one of SDK apps and one of broadcaster apps, as a data
 * contract with equality, hashing, text output and copying, plus a per-machine FILENAME. Two
 * instances are equal only when both lists hold equal strings in the same order, and the hash
 * folds every string of each list in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Contract.ChromaBroadcasterLib
{
    [Serializable]
    [DataContract]
    public class ChromaSDKData : IEquatable<ChromaSDKData>, ICloneable
    {
        #region PROPERTIES
        [DataMember(Order = 2, IsRequired = true)]
        public List<string> ChromaSDKApps { get; set; }
        [DataMember(Order = 2, IsRequired = true)]
        public List<string> ChromaBroadcasterApps { get; set; }
        #endregion //PROPERTIES

        #region CTOR
        public ChromaSDKData()
        {
            ChromaSDKApps = new List<string>();
            ChromaBroadcasterApps = new List<string>();
        }
        #endregion //CTOR

        #region IEQUATABLE
        public override int GetHashCode()
        {
            // Each list folds from seed 19 by hash * 87 + item hash, and the two results combine
            // the same way; a null entry in either list throws here.
            return (19 * 87 + ChromaSDKApps.Aggregate(19, (hash, app) => hash * 87 + app.GetHashCode())) * 87 +
                   ChromaBroadcasterApps.Aggregate(19, (hash, app) => hash * 87 + app.GetHashCode());
        }

        public override bool Equals(object obj)
        {
            ChromaSDKData data = obj as ChromaSDKData;
            if (null == data)
                return false;
            else
                return Equals(data);
        }

        public bool Equals(ChromaSDKData other)
        {
            // Strings compare with default ordinal equality; a null list on either object throws.
            return (null != other &&
                    ChromaSDKApps.SequenceEqual(other.ChromaSDKApps) &&
                    ChromaBroadcasterApps.SequenceEqual(other.ChromaBroadcasterApps));
        }
        #endregion //IEQUATABLE
       
        #region ToString
        public override string ToString()
        {
            string strChromaSDKApps = string.Join(Environment.NewLine, ChromaSDKApps.ToArray());
            string strChromaBroadcasterApps = string.Join(Environment.NewLine, ChromaBroadcasterApps.ToArray());
            return "ChromaSDKApps: " +
                    strChromaSDKApps + Environment.NewLine +
                    "ChromaBroadcasterApps: " +
                    strChromaBroadcasterApps;
        }
        #endregion //ToString

        #region ICloneable
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public ChromaSDKData Clone()
        {
            return System.ObjectExtensions.Copy(this);
        }

        public ChromaSDKData(ChromaSDKData other)
        {
            // Both lists are shared with other rather than copied, so changes to either list show
            // in both objects.
            this.ChromaSDKApps = other.ChromaSDKApps;
            this.ChromaBroadcasterApps = other.ChromaBroadcasterApps;
        }
        #endregion ICLONEABLE

        #region FILENAME
        /// <summary>
        /// Computed once when the type initializes, from the machine name at that moment:
        /// "ChromaSDKData_" followed by the host's name.
        /// </summary>
        public static readonly string FILENAME = "ChromaSDKData_" + Environment.MachineName;
        #endregion FILENAME
    }
}
