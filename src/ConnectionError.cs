/*
 * Error kind passed to the client's connection-error callback; Generic is its only value.
 */
namespace Calnoren.Service.Management.Contract
{
    public enum ConnectionError
    {
        Generic
    }
}
