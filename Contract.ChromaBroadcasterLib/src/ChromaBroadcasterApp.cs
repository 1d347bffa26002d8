/*
 * Describes one app as a data contract of text details, a numeric ID, a broadcasting flag and a
 * State, with identity resting on Name and ID alone. Equals and GetHashCode ignore the other six
 * members, so apps differing only in Description, Path, Author, Contact, IsBroadcasting or State
 * count as equal and hash alike, which also decides list comparisons in ChromaBroadcaster.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Contract.ChromaBroadcasterLib
{
    /// <summary>
    /// One broadcasting app. The constructor sets every string to empty rather than null, which the
    /// Equals and GetHashCode methods rely on because they call members on Name.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ChromaBroadcasterApp : IEquatable<ChromaBroadcasterApp>, ICloneable
    {
        #region PROPERTIES
        [DataMember(Order = 1)]
        [DefaultValue("")]
        public string Name { get; set; }

        [DataMember(Order = 2)]
        [DefaultValue("")]
        public string Description { get; set; }

        [DataMember(Order = 3)]
        [DefaultValue("")]
        public string Path { get; set; }

        [DataMember(Order = 4)]
        [DefaultValue("")]
        public string Author { get; set; }

        [DataMember(Order = 5)]
        [DefaultValue("")]
        public string Contact { get; set; }

        [DataMember(Order = 6)]
        [DefaultValue(0)]
        public UInt32 ID { get; set; }

        [DataMember(Order = 7)]
        [DefaultValue(false)]
        public bool IsBroadcasting { get; set; }

        [DataMember(Order = 8)]
        [DefaultValue(1)]
        public uint State { get; set; }
        #endregion //PROPERTIES

        #region CTOR
        public ChromaBroadcasterApp()
        {
            Name = string.Empty;
            Description = string.Empty;
            Path = string.Empty;
            Author = string.Empty;
            Contact = string.Empty;
            ID = 0;
            IsBroadcasting = false;
            // The DefaultValue attribute on State only describes a default and sets nothing, so
            // this line is what gives new apps the value 1.
            State = 1;
        }
        #endregion //CTOR

        #region ICloneable
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public ChromaBroadcasterApp Clone()
        {
            return System.ObjectExtensions.Copy(this);
        }

        /// <summary>
        /// Copies each of the eight members one by one; since strings are immutable, the new app
        /// stays independent of other afterwards, and a null other throws.
        /// </summary>
        public ChromaBroadcasterApp(ChromaBroadcasterApp other)
        {
            this.Name = other.Name;
            this.Description = other.Description;
            this.Path = other.Path;
            this.Author = other.Author;
            this.Contact = other.Contact;
            this.ID = other.ID;
            this.IsBroadcasting = other.IsBroadcasting;
            this.State = other.State;
        }
        #endregion ICLONEABLE

        #region IEQUATABLE
        /// <summary>
        /// Combines Name and ID, the fields Equals compares, by multiplying by 87 and adding each
        /// field's hash. It throws if Name is null.
        /// </summary>
        public override int GetHashCode()
        {
            // A uint hashes to its own value, so ID 5 adds 5 to the Name term multiplied by 87.
            return (19 * 87 + Name.GetHashCode()) * 87 + ID.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            ChromaBroadcasterApp app = obj as ChromaBroadcasterApp;
            if (null == app)
                return false;
            else
                return Equals(app);
        }

        public bool Equals(ChromaBroadcasterApp other)
        {
            // Name uses ordinal, case-sensitive equality, so "App" and "app" are different apps; a
            // null Name on this side throws, while a null Name on other just yields false.
            return (null != other && this.Name.Equals(other.Name) && this.ID.Equals(other.ID));
        }
        #endregion //IEQUATABLE

        #region ToString
        public override string ToString()
        {
            // Prints all eight members one per line, including those Equals ignores, so two equal
            // apps can print differently.
            return "Name: " + Name + Environment.NewLine +
                   "Description: " + Description + Environment.NewLine +
                   "Path: " + Path + Environment.NewLine +
                   "Author: " + Author + Environment.NewLine +
                   "Contact: " + Contact + Environment.NewLine +
                   "ID: " + ID + Environment.NewLine +
                   "IsBroadcasting: " + IsBroadcasting.ToString() + Environment.NewLine +
                   "State: " + State;
        }
        #endregion //ToString
    }
}
