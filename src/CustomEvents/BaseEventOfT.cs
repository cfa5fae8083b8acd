/*
 * Base for pushed events: a typed response plus a changed-properties DTO goes to one peer under
 * the inherited Code. LogEvent routes the response through the shared DTO logging with an "Event"
 * label.
 */
using JetBrains.Annotations;
using Sellerix.Protocol.BaseNetwork;
using Sellerix.Protocol.CustomOperations;
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.Types.Interfaces;

namespace Sellerix.Protocol.CustomEvents
{
    [PublicAPI]
    public abstract class BaseEvent<T, TCodeType, TChangedDTO> : NetworkAction<T, TCodeType>, IBaseEvent
        where T : IBaseResponse
        where TCodeType : struct
        where TChangedDTO : IBaseDTO
    {
        protected void LogEvent(T response)
        {
            LogDTO("Event", response);
        }

        /// <summary>
        /// The data contract and the changes DTO travel together in a single peer.Send call, so the
        /// peer receives both under the same code.
        /// </summary>
        public void Send(T dataContract, TChangedDTO changePropertiesDTO, IPeer peer)
        {
            peer.Send(Code, dataContract, changePropertiesDTO);
        }
    }
}
