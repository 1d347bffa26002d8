using System.Runtime.Serialization;

namespace Contract.ChromaBroadcasterLib
{
    /// <summary>
    /// Values are fixed integers from -1 to 3 and are exchanged through EnumMember, so renaming or
    /// renumbering them changes the contract.
    /// </summary>
    [DataContract]
    public enum ChromaBroadcasterStatus
    {
        [EnumMember]
        Invalid = -1,
        [EnumMember]
        BROADCAST_ENABLED = 0,
        [EnumMember]
        BROADCAST_DISABLED = 1,
        [EnumMember]
        APP_ENABLED_CHANGE = 2,
        [EnumMember]
        NEW_APP_LAUNCHED = 3,
    }

    /// <summary>
    /// Delivers one status value per change notification.
    /// </summary>
    public delegate void OnChromaBroadcasterStatusChanged(ChromaBroadcasterStatus status);
}
