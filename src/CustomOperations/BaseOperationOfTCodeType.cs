/*
 * Turns one incoming request into an operation response. The request is validated, logged and
 * passed to a handler delegate. The handler's result is copied into the response, and any
 * changed-properties DTO is appended after it. The sync and async entry points follow the same
 * steps, and each needs its own delegate assigned first. Failures raised inside the try are
 * reported in the response rather than thrown. An OperationException keeps its own code when it
 * has one and is logged as a warning; any other exception gets this operation's ErrorCode and is
 * logged as an error.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Sellerix.Logger;
using Sellerix.Protocol.BaseNetwork;
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.Types.Interfaces;

namespace Sellerix.Protocol.CustomOperations
{
    [PublicAPI]
    public abstract class BaseOperation<TRequest, TResponse, TCodeType, TErrorType, TChangedDTO> :
        NetworkAction<TRequest, TCodeType>, IBaseOperation
        where TRequest : IBaseRequest
        where TResponse : IBaseResponse
        where TCodeType : struct
        where TErrorType : struct
        where TChangedDTO : IBaseDTO
    {
        /// <summary>
        /// If this is unassigned, invoking it throws inside the try, so the caller gets a generic
        /// failure response carrying ErrorCode.
        /// </summary>
        public OperationRequestHandler<TRequest, TResponse, TChangedDTO> OnRequestHandler;
        public OperationRequestAsyncHandler<TRequest, Task<Tuple<TResponse, TChangedDTO>>> OnRequestHandlerAsync;
        private short? _errorCode;
        private string _errorCodeName;

        /// <summary>
        /// Computed once and cached. Convert.ToInt16 takes the enum's underlying value, so a member
        /// with value 5 yields 5. A value outside the short range throws OverflowException.
        /// </summary>
        public short ErrorCode => _errorCode ?? (_errorCode = Convert.ToInt16(ErrorCodeType)).Value;

        /// <summary>
        /// Cached enum member name, computed on first read.
        /// </summary>
        public string ErrorCodeName => _errorCodeName ?? (_errorCodeName = ErrorCodeType.ToString());

        protected abstract TErrorType ErrorCodeType { get; }

        protected void LogRequest<T>(T request) where T : IBaseRequest
        {
            LogDTO("Request", request);
        }

        protected void LogResponse<T>(T response) where T : IBaseResponse
        {
            LogDTO("Response", response);
        }

        public IOperationResponse OnOperationRequest(TRequest request, IPeer peer)
        {
            IOperationResponse operationResponse = ResponseInstance();
            operationResponse.OperationCode = Code;

            // Invalid requests stop here with code -1. They are not logged and the handler never
            // runs.
            if (!request.IsValid)
            {
                operationResponse.SetResponse(request.GetErrorMessage(), -1);
                return operationResponse;
            }

            LogRequest(request);
            try
            {
                TResponse response = OnRequestHandler(request, peer, out TChangedDTO changePropertiesDTO);
                LogResponse(response);
                // Parameters are set before Process, so the changed DTO is added alongside the
                // response data rather than in place of it.
                operationResponse.SetParameters(response);

                Process(operationResponse, changePropertiesDTO);
            }
            catch (OperationException exception)
            {
                // An OperationException can carry a partial response, which is still returned
                // together with the error message and code.
                if (exception.Response != null)
                {
                    operationResponse.SetParameters(exception.Response);
                }

                // The exception's own code wins when present. For example, a null ErrorCode on the
                // exception falls back to this operation's ErrorCode.
                operationResponse.SetResponse(exception.Message, exception.ErrorCode ?? ErrorCode);
                LogException(peer.Id, exception, exception.ErrorCode, LogLevel.Warning);
            }
            catch (Exception exception)
            {
                operationResponse.SetResponse(exception.Message, ErrorCode);
                LogException(peer.Id, exception);
            }

            return operationResponse;
        }

        public async Task<IOperationResponse> OnOperationRequestAsync(TRequest request, IPeer peer)
        {
            IOperationResponse operationResponse = ResponseInstance();
            operationResponse.OperationCode = Code;

            if (!request.IsValid)
            {
                operationResponse.SetResponse(request.GetErrorMessage(), -1);
                return operationResponse;
            }

            // Logging runs on the thread pool but is awaited, so it still completes before the
            // handler is called.
            await Task.Run(() => LogRequest(request));

            try
            {
                // Item1 is the response and Item2 is the changed DTO, matching the two values the
                // sync handler returns and passes out.
                var response = await OnRequestHandlerAsync(request, peer);
                await Task.Run(() => LogResponse(response.Item1));

                operationResponse.SetParameters(response.Item1);

                Process(operationResponse, response.Item2);
            }
            catch (OperationException exception)
            {
                if (exception.Response != null)
                {
                    operationResponse.SetParameters(exception.Response);
                }

                operationResponse.SetResponse(exception.Message, exception.ErrorCode ?? ErrorCode);
                LogException(peer.Id, exception, exception.ErrorCode, LogLevel.Warning);
            }
            catch (Exception exception)
            {
                operationResponse.SetResponse(exception.Message, ErrorCode);
                LogException(peer.Id, exception);
            }

            return operationResponse;
        }

        protected abstract IOperationResponse ResponseInstance();

        /// <summary>
        /// With no arguments this logs at Error level and reports ErrorCode as the return code. The
        /// operation code, name and concrete class name identify the source.
        /// </summary>
        private void LogException(string userId, Exception e, short? errorCode = null, LogLevel? logLevel = null)
        {
            InternalLog.Log.ByLevel(logLevel ?? LogLevel.Error,
                "[{0}] '{1}' {2}: userId={3}, returnCode={4}, error=[{5}]",
                Code, CodeName, GetType().Name, userId, errorCode ?? ErrorCode, e.ToString());
        }

        private void Process(IOperationResponse operationResponse, TChangedDTO changePropertiesDTO)
        {
            // LogChanged is called even when the DTO is null. Only a non-null DTO is added to the
            // response.
            LogChanged(changePropertiesDTO);
            if (changePropertiesDTO != null)
            {
                operationResponse.AddToParameters(changePropertiesDTO);
            }
        }
    }
}
