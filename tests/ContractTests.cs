/*
 * Checks the one-way rule that the comments of IManagementChannel and IManagementEvents state,
 * as read from the contract description that WCF builds.
 */
namespace Calnoren.Service.Management.Contract.Tests
{
    using System.Linq;
    using System.ServiceModel.Description;
    using Xunit;

    public class ContractTests
    {
        [Fact]
        public void CallbacksAndTheNamedOperationsAreOneWay()
        {
            var contract = ContractDescription.GetContract(typeof(IManagementChannel));
            var callbacks = contract.Operations.Where(o => o.Messages[0].Direction == MessageDirection.Output).ToList();
            var oneWay = contract.Operations.Except(callbacks).Where(o => o.IsOneWay).Select(o => o.Name).OrderBy(n => n);

            Assert.Equal(typeof(IManagementEvents), contract.CallbackContractType);
            Assert.Equal(typeof(IManagementEvents).GetMethods().Length, callbacks.Count);
            Assert.All(callbacks, o => Assert.True(o.IsOneWay, o.Name));
            Assert.Equal(new[] { "Connect", "ConnectTo", "Disconnect", "RequestPurchaseNotification", "SignIn", "SignOut", "TrackEvent" }, oneWay);
        }
    }
}
