using Sellerix.Types.Interfaces;

namespace Sellerix.Protocol.RequestAndResponse
{
    public interface IOperationResponse : IOperationDTO<IBaseResponse, IBaseDTO>
    {
        byte OperationCode { get; set; }

        /// <summary>
        /// 0 on success; -1 for an invalid request; else the error code.
        /// </summary>
        short ReturnCode { get; set; }

        string DebugMessage { get; set; }
    }
}
