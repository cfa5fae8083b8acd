/*
 * Connected client that has an Id and receives coded replies with an optional change DTO.
 */
using Sellerix.Types.Interfaces;

namespace Sellerix.Protocol.Server
{
    public interface IPeer
    {
        string Id { get; }

        void Send(byte code, IBaseDTO dataContract, IBaseDTO changePropertiesDTO);
    }
}
