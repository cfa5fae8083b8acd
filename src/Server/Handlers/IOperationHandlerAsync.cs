/*
 * Asynchronous handler contracts. The untyped interface is the one the dispatcher calls, and the
 * typed one adds an overload that takes the concrete request and returns the concrete response
 * together with the DTO.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.Types.Interfaces;

namespace Sellerix.Protocol.Server.Handlers
{
    public interface IOperationHandlerAsync<TChangedDTO>
        where TChangedDTO : IBaseDTO
    {
        Task<Tuple<IBaseResponse,TChangedDTO>> OnResponse(IBaseRequest request, IPeer peerBase, CancellationToken cancellationToken);
    }
    
    /// <summary>
    /// TRequest is contravariant, so a handler for a base request type can also serve a more
    /// derived request type.
    /// </summary>
    public interface IOperationHandlerAsync<in TRequest, TResponse, TChangedDTO> : IOperationHandlerAsync<TChangedDTO>
        where TRequest : IBaseRequest
        where TResponse : IBaseResponse
        where TChangedDTO : IBaseDTO
    {
        Task<Tuple<TResponse,TChangedDTO>> OnResponse(TRequest request, IPeer peerBase, CancellationToken cancellationToken);
    }
}
