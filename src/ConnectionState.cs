/*
 * Connection phases reported both by query and by callback; Disconnected is the default value.
 */
namespace Calnoren.Service.Management.Contract
{
    public enum ConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
        Disconnecting
    }
}
