/*
 * Empty marker interface for events, declaring no members at all.
 */
namespace Sellerix.Protocol.CustomEvents
{
    public interface IBaseEvent
    {
    }
}
