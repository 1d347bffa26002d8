using System.Runtime.Serialization;

namespace Contract.ChromaBroadcasterLib
{
    /// <summary>
    /// Values are fixed integers from -1 to 8 and are exchanged through EnumMember, so renaming or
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
        [EnumMember]
        Success = 4,
        [EnumMember]
        SdkAppDisconnected = 5,
        [EnumMember]
        BlockedIpAppDisconnected = 6,
        [EnumMember]
        WaitingForCheckInComplete = 7,
        [EnumMember]
        Error = 8,
    }

    /// <summary>
    /// State of one app; only STREAMING means the app is enabled.
    /// </summary>
    [DataContract]
    public enum APP_STATE : uint
    {
        [EnumMember]
        DISABLED = 0,
        [EnumMember]
        STREAMING = 1,
    }

    /// <summary>
    /// Delivers one status value per change notification.
    /// </summary>
    public delegate void OnChromaBroadcasterStatusChanged(ChromaBroadcasterStatus status);
}
