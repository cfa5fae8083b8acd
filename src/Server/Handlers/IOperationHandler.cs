/*
 * Synchronous handler contract: it returns the response and hands back the changed DTO through an
 * out parameter.
 */
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.Types.Interfaces;

namespace Sellerix.Protocol.Server.Handlers
{
    public interface IOperationHandler<TChangedDTO> where TChangedDTO : IBaseDTO
    {
        IBaseResponse OnResponse(IBaseRequest request, IPeer peerBase, out TChangedDTO changedProperties);
    }
}
