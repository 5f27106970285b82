// Example host and client; ManagementService is a plain in-memory stand-in for the background service.
namespace Calnoren.Service.Management.Contract.Example
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Reflection;
    using System.ServiceModel;

    /// <summary>
    /// Program both hosts ManagementService on a net.tcp endpoint and talks to it through a duplex
    /// client channel. Each typed command travels over the wire, and the service's callbacks come
    /// back to ConsoleEvents. Both sides write to the same writer.
    /// </summary>
    public class Program : IDisposable
    {
        /// <summary>
        /// Client proxy that Run invokes by reflection. Callbacks arrive on the InstanceContext the
        /// factory was built with.
        /// </summary>
        private readonly IManagementChannel channel;
        private readonly ServiceHost host;
        private readonly DuplexChannelFactory<IManagementChannel> factory;
        private readonly TextWriter writer;

        /// <summary>
        /// The host is opened before the client channel is created because the client connects to
        /// the same address. The final SubscribeToEvents makes the service send the location list
        /// at once, so that list is the first line written.
        /// </summary>
        public Program(int port, string[] locations, TextWriter writer)
        {
            this.writer = writer;
            var address = "net.tcp://localhost:" + port + "/";
            // The same binding object, with security off, is passed to both host and client so the
            // two ends agree.
            var binding = new NetTcpBinding(SecurityMode.None);
            host = new ServiceHost(new ManagementService(locations, writer));
            host.AddServiceEndpoint(typeof(IManagementChannel), binding, address);
            host.Open();
            // Built as a DispatchProxy so a single Invoke handles every IManagementEvents method.
            var events = DispatchProxy.Create<IManagementEvents, ConsoleEvents>();
            ((ConsoleEvents)(object)events).Writer = writer;
            factory = new DuplexChannelFactory<IManagementChannel>(new InstanceContext(events), binding, address);
            channel = factory.CreateChannel();
            channel.SubscribeToEvents();
        }

        public static void Main(string[] args)
        {
            // args[0] is the port and the remaining arguments become the virtual locations, so
            // "9000 Amsterdam London" hosts on port 9000 with two locations. A missing or
            // non-numeric first argument throws before anything is opened.
            using (var program = new Program(int.Parse(args[0]), args.Skip(1).ToArray(), Console.Out))
            {
                string line;
                // Stops at end of input or at a line that is exactly "quit".
                while ((line = Console.ReadLine()) != null && line != "quit")
                {
                    program.Run(line);
                }
            }
        }

        public void Run(string line)
        {
            // Splits on single spaces, so two spaces in a row produce an empty word that is
            // consumed as an empty string.
            var words = new Queue<string>(line.Split(' '));
            try
            {
                // The first word must match an IManagementChannel method name. An unknown name
                // becomes an ArgumentException, which the catch below prints.
                var operation = typeof(IManagementChannel).GetMethod(words.Dequeue()) ?? throw new ArgumentException("Unknown operation");
                // Parameters are filled in declaration order from the remaining words, and
                // leftover words are ignored. For example, "SignIn ann secret" builds a SignInInfo
                // from two words and then a fresh Guid.
                var answer = operation.Invoke(channel, operation.GetParameters().Select(p => Value(p.ParameterType, words)).ToArray());
                // Void operations print nothing here, so one-way ones show up only through their
                // callbacks.
                if (operation.ReturnType != typeof(void))
                {
                    writer.WriteLine(Format(answer));
                }
            }
            catch (Exception e)
            {
                // Reflection wraps the proxy's exception, so the inner message is printed, e.g.
                // "Fault: Unknown virtual location: Paris".
                writer.WriteLine("Fault: " + (e.InnerException ?? e).Message);
            }
        }

        // Closing gracefully can hang the process at exit under Mono.
        public void Dispose()
        {
            // Aborting the factory also tears down the channel created from it, so no separate
            // channel close is needed.
            factory.Abort();
            host.Abort();
        }

        // A list comma-separated, a data contract as Name=value pairs.
        public static string Format(object value)
        {
            // A null value leaves type null, so the namespace test is true and the method returns
            // null.
            var type = value?.GetType();
            // Only non-enum types in the contract's namespace are expanded. Enums print their
            // names, string arrays are comma-joined, and everything else uses ToString.
            if (type?.Namespace != typeof(IManagementChannel).Namespace || type.IsEnum)
            {
                return value is string[] list ? string.Join(", ", list) : value?.ToString();
            }
            // Fields come first, then properties, each formatted recursively so nested contract
            // types expand inline, as in "AutoOn=UnsafeWifiHotspots=True SafeWifiHotspots=False
            // Other=True".
            var fields = type.GetFields().Select(f => f.Name + "=" + Format(f.GetValue(value)));
            return string.Join(" ", fields.Concat(type.GetProperties().Select(p => p.Name + "=" + Format(p.GetValue(value)))));
        }

        // The next word, a switch on or off, a data contract member by member, or a new id.
        private object Value(Type type, Queue<string> words)
        {
            // A Guid parameter takes no word. A fresh id is printed as "Operation <id>" so
            // callbacks carrying it can be matched to the command.
            if (type == typeof(Guid))
            {
                var id = Guid.NewGuid();
                writer.WriteLine("Operation " + id);
                return id;
            }
            if (type == typeof(string) || type == typeof(bool))
            {
                // When words run out, the value is an empty string, so "SignIn bob" sends an empty
                // password and a missing switch reads as false.
                var word = words.Count > 0 ? words.Dequeue() : string.Empty;
                // Only the exact word "on" is true; "On" or "yes" are false.
                return type == typeof(bool) ? (object)(word == "on") : word;
            }
            // Any other type must be creatable without arguments. Its members are filled
            // recursively from the words in order, so "SetGeneralSettings on off" gives True then
            // False. A creation failure lands in Run's catch.
            var value = Activator.CreateInstance(type);
            type.GetFields().ToList().ForEach(f => f.SetValue(value, Value(f.FieldType, words)));
            type.GetProperties().ToList().ForEach(p => p.SetValue(value, Value(p.PropertyType, words)));
            return value;
        }
    }

    // Writes each callback with its values.
    public class ConsoleEvents : DispatchProxy
    {
        /// <summary>
        /// Set after creation, since DispatchProxy.Create takes no constructor arguments.
        /// </summary>
        public TextWriter Writer;

        /// <summary>
        /// Every callback prints its name followed by each argument through Program.Format. Null is
        /// returned because the callbacks are one-way.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args)
        {
            Writer.WriteLine(method.Name + " " + string.Join(" ", args.Select(Program.Format)));
            return null;
        }
    }

    // Mono sends a fault's reason only with exception details included.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class ManagementService : IManagementChannel
    {
        // Keyed by session, as Mono hands out a new callback proxy on each call.
        private readonly Dictionary<string, IManagementEvents> subscribers = new Dictionary<string, IManagementEvents>();
        /// <summary>
        /// The fixed list given at startup, used to validate both ConnectTo and SetVirtualLocation.
        /// </summary>
        private readonly string[] locations;
        private readonly TextWriter writer;
        private ConnectionState state;
        private string location;
        /// <summary>
        /// Starts as the anonymous account: null user name and IsAnonymous true.
        /// </summary>
        private AccountData account = Account(null);
        private GeneralSettingsData generalSettings = new GeneralSettingsData();
        private NetworkSettingsData networkSettings = new NetworkSettingsData();

        public ManagementService(string[] locations, TextWriter writer)
        {
            this.locations = locations;
            this.writer = writer;
        }

        /// <summary>
        /// Keying by session means subscribing twice keeps one entry. Only the caller receives the
        /// location list right away.
        /// </summary>
        public void SubscribeToEvents()
        {
            var caller = OperationContext.Current.GetCallbackChannel<IManagementEvents>();
            subscribers[OperationContext.Current.SessionId] = caller;
            caller.OnAvailableVirtualLocationsChanged(locations);
        }

        /// <summary>
        /// Removing a session that never subscribed does nothing.
        /// </summary>
        public void UnsubscribeFromEvents() => subscribers.Remove(OperationContext.Current.SessionId);

        /// <summary>
        /// Moves through Connecting to Connected synchronously, raising one event for each step.
        /// </summary>
        public void Connect() => SetState(ConnectionState.Connecting, ConnectionState.Connected);

        /// <summary>
        /// ConnectTo is one-way, so an unknown location is reported as a Generic connection error
        /// callback rather than a fault, and the state stays unchanged.
        /// </summary>
        public void ConnectTo(string location)
        {
            if (!locations.Contains(location))
            {
                Raise(e => e.OnConnectionError(ConnectionError.Generic));
                return;
            }
            // For a valid location, the location-change event comes first, then the two state
            // events.
            SetVirtualLocation(location);
            Connect();
        }

        public void Disconnect() => SetState(ConnectionState.Disconnecting, ConnectionState.Disconnected);

        public ConnectionState GetConnectionState() => state;

        public string[] GetAvailableVirtualLocations() => locations;

        public string GetVirtualLocation() => location;

        public void SetVirtualLocation(string location)
        {
            if (!locations.Contains(location))
            {
                // SetVirtualLocation is request-reply, so this fault reaches the client, which
                // prints it through Run's catch.
                throw new FaultException("Unknown virtual location: " + location);
            }
            this.location = location;
            Raise(e => e.OnVirtualLocationChanged(location));
        }

        public void SignIn(SignInInfo info, Guid operationId)
        {
            // On failure, the result reuses the caller's operation id and the account is left as
            // it was.
            if (string.IsNullOrEmpty(info.Username) || string.IsNullOrEmpty(info.Password))
            {
                Raise(e => e.OnAccountOperationResult(new ManagementOperationStatus { Id = operationId, IsError = true, ErrorText = "Empty user name or password." }));
                return;
            }
            SetAccount(Account(info.Username), operationId);
        }

        /// <summary>
        /// Sign-out has no failure path; it resets to the anonymous account.
        /// </summary>
        public void SignOut(Guid operationId) => SetAccount(Account(null), operationId);

        public void RequestPurchaseNotification(Guid operationId)
        {
            var metadata = new NotificationMetadata { Center = true, Width = 480, Height = 320, MessageId = "purchase" };
            Raise(e => e.OnNotificationReceived(new ManagementOperationStatus { Id = operationId }, metadata));
        }

        public GeneralSettingsData GetGeneralSettings() => generalSettings;

        public void SetGeneralSettings(GeneralSettingsData settings) => generalSettings = settings;

        public NetworkSettingsData GetNetworkSettings() => networkSettings;

        public void SetNetworkSettings(NetworkSettingsData settings) => networkSettings = settings;

        public AccountData GetAccountData() => account;

        public BandwithData GetBandwithData()
        {
            // Sums received and sent bytes over all network interfaces.
            var statistics = NetworkInterface.GetAllNetworkInterfaces().Select(n => n.GetIPv4Statistics()).ToList();
            return new BandwithData { Rx = (ulong)statistics.Sum(s => s.BytesReceived), Tx = (ulong)statistics.Sum(s => s.BytesSent) };
        }

        public string GetVersion() => typeof(IManagementChannel).Assembly.GetName().Version.ToString();

        public void TrackEvent(string eventName, string eventBody) => writer.WriteLine("TrackEvent " + eventName + " " + eventBody);

        /// <summary>
        /// Every account is "Free", and a null name marks it anonymous.
        /// </summary>
        private static AccountData Account(string userName) => new AccountData { UserName = userName, AccountType = "Free", IsAnonymous = userName == null };

        private void SetState(params ConnectionState[] states)
        {
            foreach (var next in states)
            {
                // State is stored before its event, so a later GetConnectionState returns the last
                // state raised.
                state = next;
                Raise(e => e.OnConnectionStateChanged(next));
            }
        }

        private void SetAccount(AccountData account, Guid operationId)
        {
            this.account = account;
            // The result callback precedes the data-change callback, and the tests expect this
            // order.
            Raise(e => e.OnAccountOperationResult(new ManagementOperationStatus { Id = operationId }));
            Raise(e => e.OnAccountDataChanged(account));
        }

        /// <summary>
        /// Copies the subscribers to a list first so the dictionary is not enumerated while the
        /// callbacks run.
        /// </summary>
        private void Raise(Action<IManagementEvents> send) => subscribers.Values.ToList().ForEach(send);
    }
}
