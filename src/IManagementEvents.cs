/*
 * Callbacks that the service invokes on the client over the duplex channel of IManagementChannel.
 * Every operation is one-way, so the service does not wait for the client's handler and gets no
 * fault back if that handler throws.
 */
namespace Calnoren.Service.Management.Contract
{
    using System.ServiceModel;

    [ServiceContract]
    public interface IManagementEvents
    {
        [OperationContract(IsOneWay = true)]
        void OnConnectionStateChanged(ConnectionState connectionState);

        [OperationContract(IsOneWay = true)]
        void OnVirtualLocationChanged(string location);

        [OperationContract(IsOneWay = true)]
        void OnAvailableVirtualLocationsChanged(string[] locations);

        [OperationContract(IsOneWay = true)]
        void OnAccountDataChanged(AccountData account);

        /// <summary>
        /// Takes a ManagementOperationStatus whose IsError and ErrorText describe how an account
        /// operation ended.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void OnAccountOperationResult(ManagementOperationStatus status);

        /// <summary>
        /// Pairs a status with metadata that has no attributes.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void OnNotificationReceived(ManagementOperationStatus status, NotificationMetadata metadata);

        [OperationContract(IsOneWay = true)]
        void OnConnectionError(ConnectionError error);
    }
}
