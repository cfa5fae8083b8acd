/*
 * Server type that is generic over a changed-DTO type and an event data type with a parameterless
 * constructor; its body only forwards constructor arguments to NetworkActionServer.
 */
using System;
using Microsoft.Extensions.Logging;
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.Protocol.Types.Interfaces;
using Sellerix.Types.Interfaces;

namespace Sellerix.Protocol.Server
{
    public class EventServer<TChangedDTO, TEventData> : NetworkActionServer
            where TEventData : IEventData, new()
            where TChangedDTO : IBaseDTO
    {
        /// <summary>
        /// The typed logger fits the base parameter because ILogger&lt;T&gt; is covariant and this
        /// class derives from NetworkActionServer.
        /// </summary>
        public EventServer(IProtocolSerializer serializer, ILogger<EventServer<TChangedDTO, TEventData>> logger)
            : base(serializer, logger)
        {
        }

        /// <summary>
        /// The inherited Logger stays null on this path.
        /// </summary>
        [Obsolete("Please use ctor with 'logger' parameter")]
        public EventServer(IProtocolSerializer serializer)
            : base(serializer)
        {
        }
    }
}
