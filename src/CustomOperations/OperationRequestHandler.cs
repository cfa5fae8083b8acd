namespace Sellerix.Protocol.CustomOperations
{
    /// <summary>
    /// Changed data comes back through the out parameter, separate from the response.
    /// </summary>
    public delegate TR OperationRequestHandler<in T, out TR, TR1>(T request, IPeer peer, out TR1 changePropertiesDTO);
}
