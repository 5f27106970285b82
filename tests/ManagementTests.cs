// The one-way rule, then one case a job: commands ("> ") typed to the example and the lines they print.
namespace Calnoren.Service.Management.Contract.Tests
{
    using System;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.ServiceModel.Description;
    using System.Text;
    using Calnoren.Service.Management.Contract.Example;
    using Xunit;

    /// <summary>
    /// Checks the contract shape through WCF's own contract description.
    /// </summary>
    public class ContractTests
    {
        [Fact]
        public void CallbacksAndTheNamedOperationsAreOneWay()
        {
            var contract = ContractDescription.GetContract(typeof(IManagementChannel));
            // Callback operations appear in the description with an output first message;
            // everything else is a service operation.
            var callbacks = contract.Operations.Where(o => o.Messages[0].Direction == MessageDirection.Output).ToList();
            var oneWay = contract.Operations.Except(callbacks).Where(o => o.IsOneWay).Select(o => o.Name).OrderBy(n => n);

            Assert.Equal(typeof(IManagementEvents), contract.CallbackContractType);
            // Every IManagementEvents method must appear as a callback, and each one must be
            // one-way.
            Assert.Equal(typeof(IManagementEvents).GetMethods().Length, callbacks.Count);
            Assert.All(callbacks, o => Assert.True(o.IsOneWay, o.Name));
            // Exactly these seven service operations are one-way, sorted by name; all others must
            // be request-reply.
            Assert.Equal(new[] { "Connect", "ConnectTo", "Disconnect", "RequestPurchaseNotification", "SignIn", "SignOut", "TrackEvent" }, oneWay);
        }
    }

    /// <summary>
    /// The test class is itself the TextWriter handed to Program, so every line the example writes
    /// lands in the blocking queue.
    /// </summary>
    public class ExampleTests : TextWriter
    {
        private readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        private readonly Program program;

        public ExampleTests()
        {
            // Binding port 0 lets the system choose a free port, which is read and then released
            // for the host.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            program = new Program(port, new[] { "Amsterdam", "London" }, this);
            // Takes the location list sent on subscribe, which proves the callback path works and
            // leaves each script starting from an empty queue.
            Assert.True(lines.TryTake(out _, TimeSpan.FromSeconds(10)));
        }

        public override Encoding Encoding => Encoding.UTF8;

        /// <summary>
        /// Only this overload needs overriding because the example writes through WriteLine(string)
        /// alone.
        /// </summary>
        public override void WriteLine(string value) => lines.Add(value);

        /// <summary>
        /// Lines starting "&gt; " are commands. Other lines are regex prefixes for the next printed
        /// line, where {id} means the last printed operation id.
        /// </summary>
        [Theory]
        [InlineData("> UnsubscribeFromEvents", "> SetVirtualLocation London", "> SubscribeToEvents", "OnAvailableVirtualLocationsChanged Amsterdam, London")]
        [InlineData("> ConnectTo London", "OnVirtualLocationChanged London", "OnConnectionStateChanged Connecting", "OnConnectionStateChanged Connected", "> Disconnect", "OnConnectionStateChanged Disconnecting", "OnConnectionStateChanged Disconnected", "> ConnectTo Paris", "OnConnectionError Generic", "> GetConnectionState", "Disconnected")]
        [InlineData("> GetAvailableVirtualLocations", "Amsterdam, London", "> SetVirtualLocation Paris", "Fault: Unknown", "> SetVirtualLocation London", "OnVirtualLocationChanged London", "> GetVirtualLocation", "London")]
        [InlineData("> SignIn ann secret", "Operation {id}", "OnAccountOperationResult Id={id} IsError=False", "OnAccountDataChanged UserName=ann .*=0 IsAnonymous=False IsUnlimited=False", "> SignIn bob", "Operation {id}", "OnAccountOperationResult Id={id} IsError=True ErrorText=Empty", "> SignOut", "Operation {id}", "OnAccountOperationResult Id={id} IsError=False", "OnAccountDataChanged UserName= .*IsAnonymous=True")]
        [InlineData("> RequestPurchaseNotification", "Operation {id}", "OnNotificationReceived Id={id} .*Width=480")]
        [InlineData("> SetGeneralSettings on off", "> GetGeneralSettings", "RunOnWindowsLaunch=True PreventIpLeak=False", "> SetNetworkSettings on off on", "> GetNetworkSettings", "AutoOn=UnsafeWifiHotspots=True SafeWifiHotspots=False Other=True")]
        [InlineData("> GetBandwithData", "Rx=[1-9][0-9]* Tx=[1-9]", "> GetVersion", "1.0.0.0")]
        [InlineData("> TrackEvent launch {}", "TrackEvent launch {}")]
        public void CommandsPrintTheirAnswersAndCallbacks(params string[] script)
        {
            var id = string.Empty;
            foreach (var line in script)
            {
                if (line.StartsWith("> "))
                {
                    program.Run(line.Substring(2));
                    continue;
                }
                Assert.True(lines.TryTake(out var next, TimeSpan.FromSeconds(10)), line);
                // Keeps the text after "Operation ", which is ten characters long, as the id for
                // later {id} substitutions.
                id = next.StartsWith("Operation ") ? next.Substring(10) : id;
                // The pattern is anchored only at the start, so "Fault: Unknown" accepts the full
                // fault message.
                Assert.Matches("^" + line.Replace("{id}", id), next);
            }
        }

        /// <summary>
        /// Disposing aborts both the host and the client.
        /// </summary>
        protected override void Dispose(bool disposing) => program.Dispose();
    }
}
