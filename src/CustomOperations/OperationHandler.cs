/*
 * Handler signatures for requests arriving from a peer, in synchronous and asynchronous forms.
 */
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.Types.Interfaces;
using System;
using System.Threading.Tasks;

namespace Sellerix.Protocol.CustomOperations
{
    public delegate IBaseResponse OperationRequestHandler(IBaseRequest request, IPeer peer, out IBaseDTO changePropertiesDTO);

    /// <summary>
    /// Returns the response and the change-properties DTO together as one tuple.
    /// </summary>
    public delegate Task<Tuple<IBaseResponse, IBaseDTO>> OperationRequestAsyncHandler(IBaseRequest request, IPeer peer);
}
