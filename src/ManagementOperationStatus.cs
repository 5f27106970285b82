/*
 * Success-or-error record that the account and notification callbacks carry.
 */
namespace Calnoren.Service.Management.Contract
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class ManagementOperationStatus
    {
        /// <summary>
        /// Gets a fresh random Guid each time an instance is constructed, unless the sender
        /// overwrites it.
        /// </summary>
        [DataMember]
        public Guid Id { get; set; } = Guid.NewGuid();

        [DataMember]
        public bool IsError { get; set; }

        [DataMember]
        public string ErrorText { get; set; } = string.Empty;
    }
}
