/*
 * Registration side of the handler registry: it binds a handler to the code of an operation whose
 * request and response types match the handler's, so a mismatch fails at compile time.
 */
using System;
using Sellerix.Protocol.CustomOperations;
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.Protocol.Server.Handlers;
using Sellerix.Types.Interfaces;

namespace Sellerix.Protocol.Server
{
    public interface IOperationHandlerBindings<TChangedDTO> where TChangedDTO : IBaseDTO
    {
        /// <summary>
        /// Takes a handler instance; OperationHandlerBindings stores it and reuses it for every
        /// call.
        /// </summary>
        void BindHandler<TRequest, TResponse, TCodeType, TErrorType>(
            BaseOperation<TRequest, TResponse, TCodeType, TErrorType, TChangedDTO> baseOperation,
            OperationHandler<TRequest, TResponse, TChangedDTO> handler)
            where TRequest : IBaseRequest
            where TResponse : IBaseResponse
            where TCodeType: struct
            where TErrorType: struct;

        /// <summary>
        /// Takes a factory instead of an instance; OperationHandlerBindings runs it once per
        /// request.
        /// </summary>
        void BindHandlerAsync<TRequest, TResponse, TCodeType, TErrorType>(
            BaseOperation<TRequest, TResponse, TCodeType, TErrorType, TChangedDTO> baseOperation,
            Func<OperationHandlerAsync<TRequest, TResponse, TChangedDTO>> handler)
            where TRequest : IBaseRequest
            where TResponse : IBaseResponse
            where TCodeType: struct
            where TErrorType: struct;
    }
}
