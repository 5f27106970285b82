/*
 * Duplex WCF contract that the client calls on the service, while the service calls the client
 * back through IManagementEvents on the same channel. Operations marked one-way return at once
 * with no reply and no fault, so the caller never learns the outcome of connecting, disconnecting,
 * signing in or out, purchase notices or event tracking from the call itself. It must read state
 * later through the get operations or receive it in callbacks. All the other operations are
 * request-reply and block until the service answers or faults.
 */
namespace Calnoren.Service.Management.Contract
{
    using System;
    using System.ServiceModel;

    [ServiceContract(CallbackContract = typeof(IManagementEvents))]
    public interface IManagementChannel
    {
        /// <summary>
        /// Request-reply, so the call does not complete until the service has handled it.
        /// </summary>
        [OperationContract]
        void SubscribeToEvents();

        [OperationContract]
        void UnsubscribeFromEvents();

        [OperationContract(IsOneWay = true)]
        void Connect();

        [OperationContract(IsOneWay = true)]
        void ConnectTo(string location);

        [OperationContract(IsOneWay = true)]
        void Disconnect();

        [OperationContract]
        ConnectionState GetConnectionState();

        [OperationContract]
        string[] GetAvailableVirtualLocations();

        [OperationContract]
        string GetVirtualLocation();

        [OperationContract]
        void SetVirtualLocation(string location);

        /// <summary>
        /// The caller supplies the Guid; because the call is one-way, any success or error can only
        /// come back through the callback contract.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SignIn(SignInInfo info, Guid operationId);

        [OperationContract(IsOneWay = true)]
        void SignOut(Guid operationId);

        [OperationContract(IsOneWay = true)]
        void RequestPurchaseNotification(Guid operationId);

        [OperationContract]
        GeneralSettingsData GetGeneralSettings();

        [OperationContract]
        void SetGeneralSettings(GeneralSettingsData settings);

        [OperationContract]
        NetworkSettingsData GetNetworkSettings();

        [OperationContract]
        void SetNetworkSettings(NetworkSettingsData settings);

        [OperationContract]
        AccountData GetAccountData();

        [OperationContract]
        BandwithData GetBandwithData();

        [OperationContract]
        string GetVersion();

        [OperationContract(IsOneWay = true)]
        void TrackEvent(string eventName, string eventBody);
    }
}
