// Stand-in for the maker's Sellerix.Logger library, which can't be had: a logger that writes the
// lines at or above its level to standard error.
using System;

namespace Sellerix.Logger
{
    public class LevelLogger
    {
        public LogLevel Level { get; set; } = LogLevel.Info;

        public bool IsEnabled(LogLevel level) => level >= Level;

        public void ByLevel(LogLevel level, string format, params object[] args)
        {
            if (!IsEnabled(level))
                return;
            // Without arguments the text is written as it is, so braces in it need no escaping.
            Console.Error.WriteLine("{0} {1}", level, args.Length == 0 ? format : string.Format(format, args));
        }
    }
}
