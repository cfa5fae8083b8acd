/*
 * A request DTO that says whether it is valid and why not.
 */
using Sellerix.Types.Interfaces;

namespace Sellerix.Protocol.RequestAndResponse
{
    public interface IBaseRequest : IBaseDTO
    {
        bool IsValid { get; }

        string GetErrorMessage();
    }
}
