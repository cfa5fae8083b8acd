// Stand-in for the maker's Sellerix.Logger library, which can't be had.
namespace Sellerix.Logger
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error
    }
}
