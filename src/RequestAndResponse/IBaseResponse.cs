/*
 * A response DTO that carries a message text beside its own data.
 */
using Sellerix.Types.Interfaces;

namespace Sellerix.Protocol.RequestAndResponse
{
    public interface IBaseResponse : IBaseDTO
    {
        string ResponseMessage { get; }
    }
}
