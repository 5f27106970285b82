/*
 * General settings, read and written as a whole through the channel's get and set operations.
 */
namespace Calnoren.Service.Management.Contract
{
    using System.Runtime.Serialization;

    [DataContract]
    public class GeneralSettingsData
    {
        [DataMember]
        public bool RunOnWindowsLaunch;

        [DataMember]
        public bool PreventIpLeak;
    }
}
