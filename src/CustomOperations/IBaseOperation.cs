/*
 * Adds to a network action the short error code that is reported when handling fails.
 */
using Sellerix.Protocol.BaseNetwork;

namespace Sellerix.Protocol.CustomOperations
{
    public interface IBaseOperation : INetworkAction
    {
        short ErrorCode { get; }
    }
}
