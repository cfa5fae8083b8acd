/*
 * A request DTO that also carries a byte operation code.
 */
using Sellerix.Types.Interfaces;

namespace Sellerix.Protocol.RequestAndResponse
{
    public interface IOperationRequest : IOperationDTO<IBaseRequest, IBaseDTO>, IBaseDTO
    {
        byte OperationCode { get; set; }
    }
}
