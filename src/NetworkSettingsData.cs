/*
 * Network settings, exchanged as a whole through the channel; AutoOn groups three boolean
 * switches.
 */
namespace Calnoren.Service.Management.Contract
{
    using System.Runtime.Serialization;

    [DataContract]
    public class NetworkSettingsData
    {
        [DataContract]
        public class NetworkTrigger
        {
            [DataMember]
            public bool UnsafeWifiHotspots;

            [DataMember]
            public bool SafeWifiHotspots;

            [DataMember]
            public bool Other;
        }

        /// <summary>
        /// Initialized so that a newly constructed instance never starts with a null AutoOn.
        /// </summary>
        [DataMember]
        public NetworkTrigger AutoOn = new NetworkTrigger();
    }
}
