/*
 * Routes the Debug, Info, Warning and Error helpers to one shared level logger; ShouldLog reports
 * whether a level passes its threshold.
 */
using Sellerix.Logger;

namespace Sellerix.Protocol
{
    /// <summary>
    /// The operations' log; the Server classes log through Server.InternalLog instead.
    /// </summary>
    public static class InternalLog
    {
        /// <summary>
        /// A settable static field, so changing its Level changes what every helper writes and
        /// whether replies get debug messages.
        /// </summary>
        public static LevelLogger Log = new LevelLogger();

        public static bool ShouldLog(LogLevel level) => Log.IsEnabled(level);

        public static void d(string format, params object[] args) => Log.ByLevel(LogLevel.Debug, format, args);

        public static void i(string format, params object[] args) => Log.ByLevel(LogLevel.Info, format, args);

        public static void w(string format, params object[] args) => Log.ByLevel(LogLevel.Warning, format, args);

        public static void e(string format, params object[] args) => Log.ByLevel(LogLevel.Error, format, args);
    }
}
