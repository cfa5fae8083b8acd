/*
 * Declares the handler signatures for one operation. Async forms return a tuple pairing the
 * response with a changed DTO, and sync forms return the response and pass the DTO out. Internal
 * forms use the base request and response interfaces, while public forms are generic over them.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.Types.Interfaces;

namespace Sellerix.Protocol.Server
{
    /// <summary>
    /// Handles the request for one operation.
    /// </summary>
    internal delegate Task<Tuple<IBaseResponse, TChangedDTO>> OperationRequestHandlerAsync<TChangedDTO>(
        IBaseRequest request,
        IPeer peer,
        CancellationToken cancellationToken)
        where TChangedDTO : IBaseDTO;

    /// <summary>
    /// This is the synchronous counterpart of the internal async handler, so it hands back the
    /// changed DTO through an out parameter instead of a tuple.
    /// </summary>
    internal delegate IBaseResponse OperationRequestHandler<TChangedDTO>(
        IBaseRequest request,
        IPeer peer,
        out TChangedDTO changePropertiesDTO);

    /// <summary>
    /// Handles the request for one operation.
    /// </summary>
    public delegate Task<Tuple<TResponse, TChangedDTO>> OperationRequestHandlerAsync<in TBaseRequest, TResponse, TChangedDTO>(
        TBaseRequest request,
        IPeer peer,
        CancellationToken cancellationToken)
        where TBaseRequest : IBaseRequest
        where TResponse : IBaseResponse
        where TChangedDTO : IBaseDTO;

    /// <summary>
    /// Unlike the other forms, this one puts no constraints on its type parameters. The in and out
    /// variance lets a handler for a base request type, or one returning a more derived response,
    /// be assigned here.
    /// </summary>
    public delegate TR OperationRequestHandler<in T, out TR, TChangedDTO>(
        T request,
        IPeer peer,
        out TChangedDTO changePropertiesDTO);
}
