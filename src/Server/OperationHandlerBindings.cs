/*
 * Registry that maps operation codes to handlers and dispatches requests to them. BindHandler and
 * BindHandlerAsync fill two separate dictionaries keyed by the operation's byte Code, and
 * InvokeHandler and InvokeHandlerAsync look the code up in the matching one. A code bound only for
 * synchronous use is not found by InvokeHandlerAsync, and the reverse is also true. Both lookups
 * throw InvalidOperationException when the code is unbound.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Sellerix.Protocol.CustomOperations;
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.Protocol.Server.Handlers;
using Sellerix.Types.Interfaces;

namespace Sellerix.Protocol.Server
{
    public class OperationHandlerBindings<TChangedDTO> : IOperationHandlerBindings<TChangedDTO>, IOperationHandlers<TChangedDTO>
        where TChangedDTO : IBaseDTO
    {
        /// <summary>
        /// Holds shared synchronous handler instances; every call for a code reuses the same
        /// object.
        /// </summary>
        private readonly Dictionary<byte, IOperationHandler<TChangedDTO>> _onRequestHandler = new Dictionary<byte, IOperationHandler<TChangedDTO>>();
        /// <summary>
        /// Holds factories rather than instances; a Func returning OperationHandlerAsync fits here
        /// through Func covariance, since that class implements
        /// IOperationHandlerAsync&lt;TChangedDTO&gt;.
        /// </summary>
        private readonly Dictionary<byte, Func<IOperationHandlerAsync<TChangedDTO>>> _onRequestHandlerAsync = new Dictionary<byte, Func<IOperationHandlerAsync<TChangedDTO>>>();

        public void BindHandler<TRequest, TResponse, TCodeType, TErrorType>(
                    BaseOperation<TRequest, TResponse, TCodeType, TErrorType, TChangedDTO> baseOperation,
                    OperationHandler<TRequest, TResponse, TChangedDTO> handler)
                    where TRequest : IBaseRequest
                    where TResponse : IBaseResponse
                    where TCodeType : struct
                    where TErrorType : struct
        {
            // Indexer assignment, so binding the same code twice keeps the last handler instead of
            // throwing.
            _onRequestHandler[baseOperation.Code] = handler;
        }

        public void BindHandlerAsync<TRequest, TResponse, TCodeType, TErrorType>(
            BaseOperation<TRequest, TResponse, TCodeType, TErrorType, TChangedDTO> baseOperation,
            Func<OperationHandlerAsync<TRequest, TResponse, TChangedDTO>> handler)
            where TRequest : IBaseRequest
            where TResponse : IBaseResponse
            where TCodeType : struct
            where TErrorType : struct
        {
            // A second binding for the same code replaces the earlier factory.
            _onRequestHandlerAsync[baseOperation.Code] = handler;
        }

        public IBaseResponse InvokeHandler(IBaseOperation operation, IBaseRequest request, IPeer peer, out TChangedDTO changedProperties)
        {
            // The message names the code, the operation type and the request type, so a missing
            // binding can be traced to its registration.
            if (!_onRequestHandler.TryGetValue(operation.Code, out var handler))
                throw new InvalidOperationException(
                    $"No handler binded to operationCode: {operation.Code}, operation: {operation.GetType()}, request: {request.GetType()} handler.");

            return handler.OnResponse(request, peer, out changedProperties);
        }

        public Task<Tuple<IBaseResponse, TChangedDTO>> InvokeHandlerAsync(IBaseOperation operation, IBaseRequest request, IPeer peer, CancellationToken cancellationToken)
        {
            // This is not an async method, so a missing binding throws directly from this call
            // rather than inside the returned Task.
            if (!_onRequestHandlerAsync.TryGetValue(operation.Code, out var handler))
                throw new InvalidOperationException(
                    $"No handler binded to operationCode: {operation.Code}, operation: {operation.GetType()}, request: {request.GetType()} handler.");

            // The factory runs again on every call; a factory that returns new objects gives each
            // request its own handler.
            var handlerInstance = handler();
            return handlerInstance.OnResponse(request, peer, cancellationToken);
        }
    }
}
