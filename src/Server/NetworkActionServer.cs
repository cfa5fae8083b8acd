/*
 * Common base for servers that holds the serializer and the logger that derived servers use for
 * requests and logging.
 */
using System;
using Sellerix.Protocol.BaseNetwork;
using Sellerix.Protocol.CustomOperations;
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.Protocol.Types.Interfaces;
using Microsoft.Extensions.Logging;
using Sellerix.Types.Interfaces;

namespace Sellerix.Protocol.Server
{
    public abstract class NetworkActionServer
    {
        protected readonly IProtocolSerializer Serializer;
        protected readonly ILogger Logger;

        protected NetworkActionServer(IProtocolSerializer serializer, ILogger<NetworkActionServer> logger)
        {
            Serializer = serializer;
            Logger = logger;
        }
        
        /// <summary>
        /// Leaves Logger null; OperationServer checks for this and falls back to
        /// InternalLog.Logger.
        /// </summary>
        [Obsolete("Please use ctor with 'logger' parameter")]
        protected NetworkActionServer(IProtocolSerializer serializer)
        {
            Serializer = serializer;
        }
    }
}
