/*
 * Identifies a network action by its byte code, readable code name and request type.
 */
using System;

namespace Sellerix.Protocol.BaseNetwork
{
    public interface INetworkAction
    {
        byte Code { get; }

        string CodeName { get; }

        Type RequestType { get; }
    }
}
