/*
 * Base class for asynchronous handlers: subclasses implement the typed OnResponse, and the
 * IBaseRequest overload casts the request, awaits the typed result and rewraps it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.Types.Interfaces;

namespace Sellerix.Protocol.Server.Handlers
{
    public abstract class OperationHandlerAsync<TRequest, TResponse, TChangedDTO> : IOperationHandlerAsync<TRequest, TResponse, TChangedDTO>, IOperationHandlerAsync<TChangedDTO>
        where TRequest : IBaseRequest
        where TResponse : IBaseResponse
        where TChangedDTO : IBaseDTO
    {
        public abstract Task<Tuple<TResponse, TChangedDTO>> OnResponse(TRequest request, IPeer peerBase, CancellationToken cancellationToken); 
    
        public async Task<Tuple<IBaseResponse, TChangedDTO>> OnResponse(IBaseRequest request, IPeer peerBase, CancellationToken cancellationToken)
        {
            // The cast picks the typed overload; without it the call would resolve to this method
            // again. Rewrapping is needed because Task<Tuple<TResponse, ...>> does not convert to
            // Task<Tuple<IBaseResponse, ...>>.
            var (response, data) = await OnResponse((TRequest)request, peerBase, cancellationToken);
            return new Tuple<IBaseResponse, TChangedDTO>(response, data);
        }
    }
}
