using System;
using Sellerix.Protocol.RequestAndResponse;

namespace Sellerix.Protocol.CustomOperations
{
    /// <summary>
    /// Thrown by handlers for an expected failure: its own error code, if any, wins over the
    /// operation's, and its response, if any, is sent with the error.
    /// </summary>
    public class OperationException : Exception
    {
        public short? ErrorCode { get; }

        public IBaseResponse Response { get; }

        public OperationException(string message, short? errorCode = null, IBaseResponse response = null)
            : base(message)
        {
            ErrorCode = errorCode;
            Response = response;
        }
    }
}
