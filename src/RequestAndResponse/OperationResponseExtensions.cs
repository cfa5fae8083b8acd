using Microsoft.Extensions.Logging;
using Sellerix.Protocol.CustomOperations;

namespace Sellerix.Protocol.RequestAndResponse
{
    public static class OperationResponseExtensions
    {
        /// <summary>
        /// Sets the return code and, by BaseOperation.SetResponse's rule, the debug message; a
        /// non-null logLevel also writes the message to the logger.
        /// </summary>
        public static void SetResponse(this IOperationResponse response, string message, short errorCode,
            ILogger logger = null, LogLevel? logLevel = null)
        {
            BaseOperation.SetResponse(response, message, errorCode);
            if (logLevel != null)
            {
                logger?.Log(logLevel.Value, "{Message}", message);
            }
        }
    }
}
