/*
 * Process-wide fallback logger that stays null until Init builds it from a provider.
 */
using Microsoft.Extensions.Logging;

namespace Sellerix.Protocol.Server
{
    public static class InternalLog
    {
        public static ILogger Logger;

        /// <summary>
        /// Each call replaces Logger with a new one.
        /// </summary>
        public static void Init(ILoggerProvider provider)
        {
            Logger = LoggerFactory.
                Create(builder => builder.AddProvider(provider)).
                CreateLogger(typeof(InternalLog));
        }
    }
}
