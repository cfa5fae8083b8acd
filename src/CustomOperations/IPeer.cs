/*
 * A connection endpoint. Id labels log entries, and Send delivers a code together with a data
 * contract and a changes DTO.
 */
using Sellerix.Types.Interfaces;

namespace Sellerix.Protocol.CustomOperations
{
    public interface IPeer
    {
        string Id { get; }
        void Send(byte code, IBaseDTO dataContract, IBaseDTO changePropertiesDTO);
    }
}
