/*
 * Contract for a response container. T1 bounds the main data contract that is set and read back,
 * while T2 bounds the changed-property DTOs that are appended and read back.
 */
using Sellerix.Types.Interfaces;

namespace Sellerix.Protocol.RequestAndResponse
{
    public interface IOperationDTO<in T1, in T2> : IBaseDTO where T1: IBaseDTO where T2: IBaseDTO
    {
        void SetParameters<T>(T dataContract) where T : T1;

        void AddToParameters<T>(T dataContract) where T : T2;

        T GetResponseFromParameters<T>() where T : T1;

        T GetChangedFromParameters<T>() where T : T2;
    }
}
