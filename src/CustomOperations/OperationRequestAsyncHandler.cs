/*
 * Shape of async request handlers; BaseOperation uses TR as a task of a response and changed-DTO
 * pair.
 */
namespace Sellerix.Protocol.CustomOperations
{
    public delegate TR OperationRequestAsyncHandler<in T, out TR>(T request, IPeer peer);
}
