/*
 * Shape of sync request handlers: the response is returned and the changed-properties DTO comes
 * back through the out parameter.
 */
namespace Sellerix.Protocol.CustomOperations
{
    public delegate TR OperationRequestHandler<in T, out TR, TChangedDTO>(T request, IPeer peer, out TChangedDTO changePropertiesDTO);
}
