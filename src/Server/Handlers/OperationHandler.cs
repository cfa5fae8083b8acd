/*
 * Base class for synchronous handlers: subclasses implement a typed, protected OnResponse, and the
 * public untyped IOperationHandler method forwards to it.
 */
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.Types.Interfaces;

namespace Sellerix.Protocol.Server.Handlers
{
    public abstract class OperationHandler<TRequest, TResponse, TChangedDTO> : IOperationHandler<TChangedDTO>
        where TRequest : IBaseRequest
        where TResponse : IBaseResponse
        where TChangedDTO : IBaseDTO
    {
        protected abstract TResponse OnResponse(TRequest request, IPeer peerBase, out TChangedDTO changedProperties);

        /// <summary>
        /// The cast picks the typed overload; a request of another type throws InvalidCastException
        /// here.
        /// </summary>
        public IBaseResponse OnResponse(IBaseRequest request, IPeer peerBase, out TChangedDTO changedProperties)
            => OnResponse((TRequest)request, peerBase, out changedProperties);
    }
}
