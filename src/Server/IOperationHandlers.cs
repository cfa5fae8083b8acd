/*
 * Dispatch side of the registry: it runs the handler bound to operation.Code, either synchronously
 * with an out DTO or asynchronously with the response and DTO returned as a tuple.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Sellerix.Protocol.CustomOperations;
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.Types.Interfaces;

namespace Sellerix.Protocol.Server
{
    public interface IOperationHandlers<TChangedDTO> where TChangedDTO : IBaseDTO
    {
        IBaseResponse InvokeHandler(IBaseOperation operation, IBaseRequest request, IPeer peer, out TChangedDTO changedProperties);
        Task<Tuple<IBaseResponse,TChangedDTO>> InvokeHandlerAsync(IBaseOperation operation, IBaseRequest request, IPeer peer, CancellationToken cancellationToken);
    }
}
