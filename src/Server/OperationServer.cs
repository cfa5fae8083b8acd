/*
 * Turns raw request bytes from a peer into a handler call and a reply. OnOperationRequestAsync
 * creates a response with ResponseInstance, GetRequest deserializes the bytes into the operation's
 * RequestType, the injected IOperationHandlers runs the handler bound to the operation code, and
 * peer.Send delivers the filled response together with the changed DTO. Any exception along the
 * way becomes an error response, which is sent without a change DTO and logged by the
 * ProcessException and LogException overloads. The instance Logger is used for logging when
 * present, and InternalLog.Logger is the fallback when it is null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Sellerix.Protocol.BaseNetwork;
using Sellerix.Protocol.CustomOperations;
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.Protocol.Types.Interfaces;
using Sellerix.Types.Interfaces;

namespace Sellerix.Protocol.Server
{
    public abstract partial class OperationServer<TCodeType, TErrorType, TChangedDTO, TPeer, TOperationResponse> : NetworkActionServer
        where TCodeType : struct
        where TErrorType : struct
        where TChangedDTO : IBaseDTO
        where TPeer : IPeer
        where TOperationResponse : IOperationResponse
    {
        /// <summary>
        /// Only invokes handlers; binding them goes through another interface such as
        /// IOperationHandlerBindings.
        /// </summary>
        private readonly IOperationHandlers<TChangedDTO> _operationHandlers;

        /// <summary>
        /// The typed logger fits the base ILogger&lt;NetworkActionServer&gt; parameter because
        /// ILogger&lt;T&gt; is covariant and this class derives from NetworkActionServer.
        /// </summary>
        protected OperationServer(IProtocolSerializer serializer, IOperationHandlers<TChangedDTO> operationHandlers,
            ILogger<OperationServer<TCodeType, TErrorType, TChangedDTO, TPeer, TOperationResponse>> logger)
            : base(serializer, logger)
        {
            _operationHandlers = operationHandlers;
        }

        /// <summary>
        /// Leaves the inherited Logger null, so request and OperationException logs go to
        /// InternalLog.Logger instead.
        /// </summary>
        [Obsolete("Please use ctor with 'logger' parameter")]
        protected OperationServer(IProtocolSerializer serializer, IOperationHandlers<TChangedDTO> operationHandlers)
            : base(serializer)
        {
            _operationHandlers = operationHandlers;
        }
        
        /// <summary>
        /// Logs the payload at Debug level, then deserializes it to operation.RequestType. Both
        /// failure checks throw InvalidOperationException, which OnOperationRequestAsync catches
        /// and turns into an error response carrying the operation's ErrorCode.
        /// </summary>
        protected IBaseRequest GetRequest(INetworkAction operation, byte[] bytes, TPeer peer)
        {
            if (Logger != null)
            {
                // IsEnabled is checked first so the Base64 copy of the whole payload is built only
                // when Debug output is wanted; for example, a 300-byte payload becomes a
                // 400-character string.
                if (Logger.IsEnabled(LogLevel.Debug))
                {
                    Logger.LogDebug("[{0}] '{1}' Request: peer={2}, base64='{3}', length={4}",
                        operation.Code, operation.CodeName, peer.Id, Convert.ToBase64String(bytes), bytes.Length);

                }
            }
            else if (InternalLog.Logger != null && InternalLog.Logger.IsEnabled(LogLevel.Debug))
            {
                InternalLog.Logger.LogDebug("[{0}] '{1}' Request: peer={2}, base64='{3}', length={4}",
                    operation.Code, operation.CodeName, peer.Id, Convert.ToBase64String(bytes), bytes.Length);
            }

            var requestType = operation.RequestType;

            var resultValue = Serializer.Deserialize(bytes, requestType);
            // A null result and a wrong type are reported separately, so the log tells a failed
            // deserialization apart from a RequestType that does not implement IBaseRequest.
            if (resultValue == null)
                throw new InvalidOperationException($"Failed to deserialize request of type {requestType}");

            if (!(resultValue is IBaseRequest request))
                throw new InvalidOperationException(
                    $"Failed to cast request of type {requestType} to {nameof(IBaseRequest)}");

            return request;
        }
        
        /// <summary>
        /// Always returns operationResponse, filled by the handler on success or carrying an error
        /// message and code after a failure. The logger parameter is used for the success log and
        /// for generic errors, while GetRequest and the OperationException path still use the
        /// instance Logger.
        /// </summary>
        protected async Task<TOperationResponse> OnOperationRequestAsync(IBaseOperation baseOperation, byte[] bytes, TPeer peer,  CancellationToken cancellationToken, ILogger logger)
        {
            // Created before the try so that the success path and the error path fill and send the
            // same object.
            var operationResponse = ResponseInstance();

            try
            {
                var request = GetRequest(baseOperation, bytes, peer);

                // Tuple deconstruction; the changed DTO is sent to the peer along with the
                // response.
                var (response, changeDto) =
                    await _operationHandlers.InvokeHandlerAsync(baseOperation, request, peer, cancellationToken);

                // A null response leaves the object from ResponseInstance as it is, and it is
                // still sent.
                if (response != null)
                    SetResponse(operationResponse, response);

                // отправляем ответ
                peer.Send(baseOperation.Code, operationResponse, changeDto);

                // Success is logged only when the response carries no message; a null response
                // also counts because response?.ResponseMessage is then null.
                if (string.IsNullOrWhiteSpace(response?.ResponseMessage))
                {
                    if (logger != null)
                    {
                        if(logger.IsEnabled(LogLevel.Debug))
                            logger.LogDebug("[{0}] '{1}' Request success: peer={2}", baseOperation.Code, baseOperation.CodeName, peer.Id);
                    }
                    else
                    {
                        // Logger is null too after the obsolete constructor.
                        Logger?.LogDebug("[{0}] '{1}' Request success: peer={2}", baseOperation.Code, baseOperation.CodeName, peer.Id);
                    }
                }

                return operationResponse;
            }
            catch (OperationException e)
            {
                ProcessException(baseOperation, peer, e, operationResponse);
            }
            catch (Exception e)
            {
                ProcessException(baseOperation, peer, operationResponse, e, logger);
            }

            // Reached only after a caught exception, and sends the error response with a null
            // change DTO. If the first peer.Send itself threw, this is a second attempt at
            // sending.
            try
            {
                peer.Send(baseOperation.Code, operationResponse, null);
            }
            catch (Exception e)
            {
                // A failing send is recorded in operationResponse and logged but not retried, and
                // the response is still returned.
                ProcessException(baseOperation, peer, operationResponse, e, logger);
            }

            return operationResponse;
        }

        /// <summary>
        /// Follows the same flow as the overload above, except that all logging goes through the
        /// instance Logger or InternalLog.Logger.
        /// </summary>
        [Obsolete("Please use method with 'logger' parameter")]
        protected async Task<TOperationResponse> OnOperationRequestAsync(IBaseOperation baseOperation, byte[] bytes, TPeer peer,  CancellationToken cancellationToken)
        {
            var operationResponse = ResponseInstance();

            try
            {
                var request = GetRequest(baseOperation, bytes, peer);

                var (response, changeDto) =
                    await _operationHandlers.InvokeHandlerAsync(baseOperation, request, peer, cancellationToken);

                if (response != null)
                    SetResponse(operationResponse, response);

                // отправляем ответ
                peer.Send(baseOperation.Code, operationResponse, changeDto);

                if (string.IsNullOrWhiteSpace(response?.ResponseMessage))
                    Logger?.LogDebug("[{0}] '{1}' Request success: peer={2}", baseOperation.Code, baseOperation.CodeName, peer.Id);

                return operationResponse;
            }
            catch (OperationException e)
            {
                ProcessException(baseOperation, peer, e, operationResponse);
            }
            catch (Exception e)
            {
                ProcessException(baseOperation, peer, operationResponse, e);
            }

            try
            {
                peer.Send(baseOperation.Code, operationResponse, null);
            }
            catch (Exception e)
            {
                ProcessException(baseOperation, peer, operationResponse, e);
            }

            return operationResponse;
        }


        /// <summary>
        /// Handles expected failures: e.Response, when present, is applied to operationResponse
        /// before the message and code are set. The code falls back to the operation's ErrorCode;
        /// for example, e.ErrorCode null and operation.ErrorCode 12 give code 12 in both the
        /// response and the log, at Information level.
        /// </summary>
        private void ProcessException(IBaseOperation operation, TPeer peer, OperationException e, TOperationResponse operationResponse)
        {
            if (e.Response != null)
            {
                SetResponse(operationResponse, e.Response);
            }

            // With no instance Logger, the SetResponse overload without a logger is used and the
            // entry goes to InternalLog.Logger.
            if (Logger != null)
            {
                operationResponse.SetResponse(e.Message, e.ErrorCode ?? operation.ErrorCode, Logger,
                    logLevel: null);
                LogException(Logger, operation, peer.Id, e, e.ErrorCode, LogLevel.Information);
            }
            else
            {
                operationResponse.SetResponse(e.Message, e.ErrorCode ?? operation.ErrorCode, logLevel: null);

                LogException(operation, peer.Id, e, e.ErrorCode, LogLevel.Information);
            }
        }

        /// <summary>
        /// This method is static, so it cannot read the instance Logger and takes the logger as a
        /// parameter. The response gets the exception message with the operation's ErrorCode, and
        /// the LogException defaults apply, which are the operation's code at Error level.
        /// </summary>
        private static void ProcessException(IBaseOperation operation, TPeer peer,
            TOperationResponse operationResponse, Exception e, ILogger logger)
        {
            // Without a logger the static fallback logs, as the obsolete path does.
            operationResponse.SetResponse(e.Message, operation.ErrorCode, logger, logLevel: null);
            if (logger != null)
                LogException(logger, operation, peer.Id, e);
            else
                LogException(operation, peer.Id, e);
        }
        
        /// <summary>
        /// Used only by the obsolete request path, and always logs through InternalLog.Logger.
        /// </summary>
        [Obsolete("Please use method with 'logger' parameter")]
        
        private static void ProcessException(IBaseOperation operation, TPeer peer,
            TOperationResponse operationResponse, Exception e)
        {
            operationResponse.SetResponse(e.Message, operation.ErrorCode, logLevel: null);
            LogException(operation, peer.Id, e);
        }

        /// <summary>
        /// Fills in defaults before delegating: a null errorCode becomes baseOperation.ErrorCode
        /// and a null logLevel becomes Error. The logger must not be null, because the overload it
        /// calls dereferences it.
        /// </summary>
        protected static void LogException(ILogger logger,
            IBaseOperation baseOperation, string userId, Exception e,
            short? errorCode = null, LogLevel? logLevel = null)
        {
            LogException(logger,
                baseOperation.Code,
                baseOperation.CodeName, userId, e,
                errorCode ?? baseOperation.ErrorCode, logLevel ?? LogLevel.Error);
        }

        /// <summary>
        /// Applies the same defaults as the overload above, but writes to InternalLog.Logger.
        /// </summary>
        [Obsolete("Please use method with 'logger' parameter")]
        protected static void LogException(
            IBaseOperation baseOperation, string userId, Exception e,
            short? errorCode = null, LogLevel? logLevel = null)
        {
            LogException(
                baseOperation.Code,
                baseOperation.CodeName, userId, e,
                errorCode ?? baseOperation.ErrorCode, logLevel ?? LogLevel.Error);
        }
        
        /// <summary>
        /// Guarded by IsEnabled so that e.ToString(), which includes the stack trace, is built only
        /// when the entry will actually be written.
        /// </summary>
        protected static void LogException(ILogger logger, byte operationCode, string operationCodeName, string userId, Exception e,
            short errorCode, LogLevel? logLevel = null)
        {
            if (logger.IsEnabled(logLevel ?? LogLevel.Error))
                logger.Log(logLevel ?? LogLevel.Error,
                    "[{0}] '{1}' {2}: userId={3}, code={4}, error=[{5}]",
                    operationCode, operationCodeName, e.GetType().Name, userId, errorCode, e.ToString());
        }

        /// <summary>
        /// Writes nothing until InternalLog.Init has been called, because InternalLog.Logger is
        /// null before then.
        /// </summary>
        [Obsolete("Please use method with 'logger' parameter")]
        protected static void LogException(byte operationCode, string operationCodeName, string userId, Exception e,
            short errorCode, LogLevel? logLevel = null)
        {
            InternalLog.Logger?.Log(logLevel ?? LogLevel.Error,
                "[{0}] '{1}' {2}: userId={3}, code={4}, error=[{5}]",
                operationCode, operationCodeName, e.GetType().Name, userId, errorCode, e.ToString());
        }
        
        /// <summary>
        /// Called once at the start of each OnOperationRequestAsync call; the object it returns is
        /// filled and sent on every path.
        /// </summary>
        protected abstract TOperationResponse ResponseInstance();
    }
}
