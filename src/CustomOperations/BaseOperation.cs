/*
 * Turns a typed client request into an operation response. It validates the request, logs it, runs
 * a synchronous or asynchronous handler delegate, and fills the response with either the handler's
 * result or error details. The non-generic base holds shared logging and two SetResponse
 * overloads, which set the return code, an optional operation code and, only at debug level, a
 * debug message. The generic class fixes the request type and handles OperationException apart
 * from other exceptions. It then attaches any changed DTO and logs return codes other than 0 and
 * 1. If the matching delegate is unset, invoking it throws inside the try block and the reply gets
 * the operation's ErrorCode.
 */
using System;
using System.Threading.Tasks;
using Sellerix.Logger;
using Sellerix.Types.Interfaces;
using Sellerix.Protocol.RequestAndResponse;

namespace Sellerix.Protocol.CustomOperations
{
    public abstract class BaseOperation : BaseNetwork.NetworkAction
    {
        #region Abstract

        /// <summary>
        /// Unique error code
        /// </summary>
        public abstract short ErrorCode { get; }

        /// <summary>
        /// Unique error name
        /// </summary>
        public abstract string ErrorCodeName { get; }

        #endregion

        #region Constructor

        protected BaseOperation()
        {
        }

        #endregion

        #region Abstract

        /// <summary>
        /// Supplies the response object that each entry method fills in and returns.
        /// </summary>
        protected abstract IOperationResponse ResponseInstance();

        #endregion

        #region Public

        protected static void LogRequest(IBaseRequest request)
        {
            LogDTO("Request", request);
        }

        protected static void LogResponse(IBaseResponse response)
        {
            LogDTO("Response", response);
        }

        /// <summary>
        /// Setting up response
        /// </summary>
        /// <param name="response"></param>
        /// <param name="type"></param>
        /// <param name="e"></param>
        /// <param name="errorCode"></param>
        /// <param name="operationCode"></param>
        /// <param name="logLevel">Log level by default</param>
        public static void SetResponse(IOperationResponse response, Type type, Exception e, short errorCode,
            byte? operationCode = null, LogLevel? logLevel = null)
        {
            // ToString includes the stack trace for the log, while the client message below uses
            // only e.Message.
            var message = e.ToString();
            // With no level given, the error level is used; a level not listed among the cases
            // also falls through to error.
            if (logLevel != null) {
                switch (logLevel) {
                    case LogLevel.Debug: InternalLog.d(message); break;
                    case LogLevel.Info: InternalLog.i(message); break;
                    case LogLevel.Warning: InternalLog.w(message); break;
                    default: InternalLog.e(message); break;
                }
            } else {
                InternalLog.e(message);
            }
            // For an operation class named Foo and an exception message "timeout", the message
            // becomes "Foo failed, exception=timeout".
            SetResponse(response, type.Name + " failed, exception=" + e.Message, errorCode, operationCode);
        }
        
        /// <summary>
        /// Setting up response
        /// </summary>
        /// <param name="response"></param>
        /// <param name="message"></param>
        /// <param name="errorCode"></param>
        /// <param name="operationCode"></param>
        public static void SetResponse(IOperationResponse response, string message, short errorCode,
            byte? operationCode = null)
        {
            // A null operationCode keeps the code already on the response; the entry methods set
            // it first, so their catch paths pass none.
            if (operationCode != null) {
                response.OperationCode = operationCode.Value;
            }
            // Below debug level the failure text never reaches the client and DebugMessage keeps
            // its earlier value.
            if (InternalLog.ShouldLog(LogLevel.Debug)) {
                response.DebugMessage = message;
            }
            // The return code is always overwritten, so the last SetResponse call on a response
            // decides it.
            response.ReturnCode = errorCode;
        }
        
        #endregion
    }
    
    /// <summary>
    /// Base operation
    /// Client requests operation, and on server operation huge by number code request 
    /// </summary>
    public abstract class BaseOperation<TRequest, TResponse, TChangedDTO>: BaseOperation 
        where TRequest: IBaseRequest where TResponse: IBaseResponse where TChangedDTO: IBaseDTO
    {
        #region Public
        
        protected override Type ActionRequestType
        {
            get => typeof(TRequest);
        }
        
        /// <summary>
        /// Delegate event on request operation
        /// </summary>
        public OperationRequestHandler<TRequest, TResponse, TChangedDTO> OnRequestHandler = null;
        
        /// <summary>
        /// The async handler returns the response and changed DTO together as a tuple, since async
        /// methods cannot use out parameters.
        /// </summary>
        public OperationRequestAsyncHandler<TRequest, Task<Tuple<TResponse, TChangedDTO>>> OnRequestHandlerAsync = null;
        
        public IOperationResponse OnOperationRequest(TRequest request, IPeer peer)
        {
            var operationResponse = ResponseInstance();
            operationResponse.OperationCode = Code;
        
            // An invalid request gets return code -1 and its own error message and returns early,
            // so it skips logging, the handler, the changed DTO and the return-code error log.
            if (!request.IsValid) {
                SetResponse(operationResponse, request.GetErrorMessage(), -1, Code);    // Bad request
                return operationResponse;
            }
        
            LogRequest(request);
        
            // The out argument writes straight into this variable, so a value the handler assigns
            // before throwing is still attached below; if it throws before assigning, the default
            // stays.
            TChangedDTO changePropertiesDTO = DefaultChangedProperties();
            try {
                var response = OnRequestHandler(request, peer, out changePropertiesDTO);
                LogResponse(response);
                // On success no SetResponse call is made, so ReturnCode is whatever
                // ResponseInstance and SetParameters leave on the response.
                operationResponse.SetParameters(response);
            }
            catch (OperationException e) {
                // A partial response carried by the exception is applied first; the code is then
                // e.ErrorCode when set, else this operation's ErrorCode, logged at warning level.
                if (e.Response != null) {
                    operationResponse.SetParameters(e.Response);
                }
                SetResponse(operationResponse, GetType(), e, e.ErrorCode ?? ErrorCode, logLevel: LogLevel.Warning);
            }
            catch (Exception e) {
                // Any other exception is logged at error level and always reports this operation's
                // ErrorCode.
                SetResponse(operationResponse, GetType(), e, ErrorCode);
            }
        
            // Runs after both success and failure, so changed properties are attached even when an
            // error code was set.
            ProcessAndSendOperationResponse(operationResponse, peer.Id, changePropertiesDTO);
        
            return operationResponse;
        }
        
        public async Task<IOperationResponse> OnOperationRequestAsync(TRequest request, IPeer peer)
        {
            var operationResponse = ResponseInstance();
            operationResponse.OperationCode = Code;
        
            if (!request.IsValid) {
                SetResponse(operationResponse, request.GetErrorMessage(), -1, Code);    // Bad request
                return operationResponse;
            }
        
            // Logging runs on a thread-pool task but is awaited, so it still finishes before the
            // handler starts.
            await Task.Run(() => LogRequest(request));
        
            TChangedDTO changePropertiesDTO = DefaultChangedProperties();
            try {
                var response = await OnRequestHandlerAsync(request, peer);
                // The changed DTO is taken only when the handler completes. On a throw it stays
                // default(TChangedDTO), so nothing is attached to the reply.
                changePropertiesDTO = response.Item2;
                await Task.Run(() => LogResponse(response.Item1));
                operationResponse.SetParameters(response.Item1);
            }
            catch (OperationException e) {
                if (e.Response != null) {
                    operationResponse.SetParameters(e.Response);
                }
                SetResponse(operationResponse, GetType(), e, e.ErrorCode ?? ErrorCode, logLevel: LogLevel.Warning);
            }
            catch (Exception e) {
                SetResponse(operationResponse, GetType(), e, ErrorCode);
            }
        
            ProcessAndSendOperationResponse(operationResponse, peer.Id, changePropertiesDTO);
        
            return operationResponse;
        }
        
        #endregion                  
        #region Private
        
        /// <summary>
        /// For a reference-type TChangedDTO this is null, which Process treats as no change.
        /// </summary>
        private static TChangedDTO DefaultChangedProperties() => default(TChangedDTO);

        private static void ProcessAndSendOperationResponse(IOperationResponse operationResponse, string userId,
            TChangedDTO changePropertiesDTO)
        {
            Process(operationResponse, changePropertiesDTO);

            // Return codes 0 and 1 pass silently; for example, ErrorCode 5 from a thrown exception
            // is logged once by SetResponse and again here with the user id.
            if (operationResponse.ReturnCode != 0 && operationResponse.ReturnCode != 1) {
                InternalLog.e("Operation: userId={0}, code={1}, returnCode={2}, debugMessage=[{3}]", userId,
                    operationResponse.OperationCode, operationResponse.ReturnCode, operationResponse.DebugMessage);
            }
        }
        
        private static void Process(IOperationResponse operationResponse, TChangedDTO changePropertiesDTO)
        {
            // When TChangedDTO is a reference type, null means nothing changed, and nothing is added to
            // the reply. A value-type TChangedDTO is never null, so it is always attached.
            if (changePropertiesDTO != null) {
                LogDTO("Changed", changePropertiesDTO);
                // Added after the handler's parameters have been set on the response.
                operationResponse.AddToParameters(changePropertiesDTO);
            } else {
                InternalLog.d("Changed: null");
            }
        }
        #endregion
    }
}
