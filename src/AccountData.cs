/*
 * Account summary that the service returns on request and pushes to the client through the
 * account-change callback; every field crosses the wire.
 */
namespace Calnoren.Service.Management.Contract
{
    using System.Runtime.Serialization;

    [DataContract]
    public class AccountData
    {
        [DataMember]
        public string UserName;

        [DataMember]
        public string AccountType;

        [DataMember]
        public int DaysRemaining;

        [DataMember]
        public bool IsAnonymous;

        [DataMember]
        public bool IsUnlimited;
    }
}
