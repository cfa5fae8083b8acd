using Sellerix.Protocol.RequestAndResponse;

namespace Sellerix.Protocol.Server
{
    public abstract partial class OperationServer<TCodeType, TErrorType, TChangedDTO, TPeer, TOperationResponse>
    {
        /// <summary>
        /// Puts the handler's response into the reply's parameters.
        /// </summary>
        private static void SetResponse(TOperationResponse operationResponse, IBaseResponse response)
        {
            operationResponse.SetParameters(response);
        }
    }
}
