/*
 * Credentials carried by the one-way SignIn operation; both properties are data members.
 */
namespace Calnoren.Service.Management.Contract
{
    using System.Runtime.Serialization;

    [DataContract]
    public class SignInInfo
    {
        [DataMember]
        public string Username { get; set; }

        [DataMember]
        public string Password { get; set; }
    }
}
